/*
 * Drives the player with newline-separated command scripts (login, click, type, key, wait, show
 * and tree) and checks three things: the text it returns, the catalogue JSON files written under
 * the given home directory, and live scene objects found afterwards. The catalogue tests open the
 * panel with the Open fragment and read the stored files back through Stored. The token test swaps
 * a private static ApiHandler property from a background task while the run is going. The patcher
 * test runs Player.dll in its own dotnet process and reads that process's output and exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Jobs J10, J20, J28 and J29: catalogue, weather scales, connectivity, patcher.</summary>
    public class ServiceTests
    {
        /// <summary>
        /// Path prefix for every catalogue-panel object; the trailing slash lets names be appended
        /// directly, as in Panel + "Info".
        /// </summary>
        const string Panel = "Canvas/Catalog/";
        /// <summary>
        /// Opens the catalogue panel; each command ends in a newline, so the fragment can sit
        /// between Login and later commands.
        /// </summary>
        const string Open = "click Canvas/AddSatellite\nclick Canvas/AddSatelliteMenu/FromCatalog\n";

        /// <summary>
        /// Parses one stored catalogue file under SaveData/Catalog in the given home;
        /// File.ReadAllText throws if the run never wrote it.
        /// </summary>
        static TleRequest Stored(string home, string file) =>
            JsonConvert.DeserializeObject<TleRequest>(File.ReadAllText(Path.Combine(home, "SaveData/Catalog", file)));

        /// <summary>
        /// GameObject.Find returns null for a path not in the scene, so a wrong path ends in an
        /// exception here rather than in an assertion message.
        /// </summary>
        static Text Find(string path) => GameObject.Find(path).GetComponent<Text>();

        [Fact]
        public void UpdateAllFillsTheListPickShowsTheElementsAndAddCreatesTheSatellite()
        {
            string home = PlayerRun.NewHome();
            // Update All, a 5 s wait for the downloads, a pick of the row named ISS (ZARYA) under
            // List/Content, then Add.
            PlayerRun.Run(PlayerRun.Login + Open + "click " + Panel + "UpdateAllButton\nwait 5\nclick " + Panel
                + "List/Content/ISS (ZARYA)\nclick " + Panel + "AddButton\nwait 1\n", home);
            TleRequest stored = Stored(home, "Payload.json");
            // The stored file and the panel's list rows must agree on the same count of 18.
            Assert.Equal(18, stored.tle_results.Count);
            Assert.Contains(stored.tle_results, t => t.tle_line_0 == "HST");
            Assert.Equal(18, GameObject.Find(Panel + "List/Content").transform.childCount);
            // Info rows line up with the Labels rows: 8 inclination, 10 eccentricity, 12 RAAN (ISS TLE 51.6400, 0004123, 212.3710).
            string[] rows = Find(Panel + "Info").text.Split('\n');
            // The TLE eccentricity field has an implied leading decimal point, so 0004123 reads
            // 0.0004123; 51.6400 and 212.3710 lose their trailing zeros.
            Assert.Equal(new[] { "51.64", "0.0004123", "212.371" }, new[] { rows[8], rows[10], rows[12] });
            Assert.Equal("ISS (ZARYA)", Find(Panel + "Name").text);
            // Add must leave an entry named after the picked row in SatelliteManager.SatProp, not
            // just a selected row in the panel.
            Assert.Contains(UnityEngine.Object.FindObjectOfType<SatelliteManager>().SatProp, p => p.Name == "ISS (ZARYA)");
        }

        [Fact]
        public void UpdateTleReplacesOnlyThePickedEntryOfTheStoredCatalogue()
        {
            string home = PlayerRun.NewHome();
            // File.WriteAllText does not create missing folders, so the catalogue directory is
            // made first.
            Directory.CreateDirectory(Path.Combine(home, "SaveData/Catalog"));
            // Two hand-written entries with older elements; only the picked one may change.
            File.WriteAllText(Path.Combine(home, "SaveData/Catalog/Payload.json"), "{\"tle_results\":["
                + "{\"last_updated\":\"2026-10-27 12:00:00\",\"norad_cat_id\":25544,\"object_type\":\"PAYLOAD\",\"tle_line_0\":\"ISS (ZARYA)\","
                + "\"tle_line_1\":\"1 25544U 98067A   26300.50000000  .00012000  00000-0  22000-3 0  9996\","
                + "\"tle_line_2\":\"2 25544  51.6400 300.0000 0005000  60.0000 300.0000 15.49000000525006\"},"
                + "{\"last_updated\":\"2026-10-27 04:48:00\",\"norad_cat_id\":20580,\"object_type\":\"PAYLOAD\",\"tle_line_0\":\"HST\","
                + "\"tle_line_1\":\"1 20580U 90037B   26300.20000000  .00002000  00000-0  10000-3 0  9993\","
                + "\"tle_line_2\":\"2 20580  28.4700 150.0000 0002500 110.0000 250.0000 15.28000000820006\"}]}");
            // Shows Info before the update, to catch its age text, and Message after the 2 s wait.
            string output = PlayerRun.Run(PlayerRun.Login + Open + "click " + Panel + "List/Content/ISS (ZARYA)\nshow " + Panel
                + "Info\nclick " + Panel + "UpdateTleButton\nwait 2\nshow " + Panel + "Message\n", home);
            Assert.Contains("days old", output); // the stored entry is 47 days old
            Assert.Contains("Canvas/Catalog/Message = Done", output);
            TleRequest stored = Stored(home, "Payload.json");
            Assert.Equal(2, stored.tle_results.Count);
            Assert.StartsWith("1 25544U 98067A   26345.51782528", stored.tle_results[0].tle_line_1);
            Assert.Equal("ISS (ZARYA)", stored.tle_results[0].tle_line_0);
            Assert.StartsWith("1 20580U 90037B   26300.2", stored.tle_results[1].tle_line_1);
            Assert.StartsWith("2 25544  51.6400 212.3710", Find(Panel + "Info").text.Split('\n')[2]);
        }

        [Fact]
        public void KeyBDownloadsTheCataloguesScalesTakeTheHazardColoursAndChecksSeeTheService()
        {
            string home = PlayerRun.NewHome();
            // Key B downloads all three catalogues; the login-test click and the ServerStatus show
            // give the service checks asserted last.
            string output = PlayerRun.Run(PlayerRun.Login + "key B\nkey KeypadMinus\nclick Canvas/LoginTest/TestButton\nwait 3\nshow Canvas/ServerStatus\n", home);
            Assert.Equal(18, Stored(home, "Payload.json").tle_results.Count);
            // Single throws unless exactly one RocketBody entry has NORAD id 22285, so a duplicate
            // also fails here.
            Assert.Equal("SL-16 R/B", Stored(home, "RocketBody.json").tle_results.Single(t => t.norad_cat_id == 22285).tle_line_0);
            Assert.Equal(5, Stored(home, "Debris.json").tle_results.Count);
            // stubs/SpaceData/spwx.json: r 2.3e-5 is index 2, s 1.2 index 1, g 5.33 index 2.
            ApiWeatherScales scales = UnityEngine.Object.FindObjectOfType<ApiWeatherScales>();
            // The three indicator colours are compared as one array, so a single failure message
            // shows all of them.
            Assert.Equal(new[] { scales.HazardScaleColors[2], scales.HazardScaleColors[1], scales.HazardScaleColors[2] },
                new[] { scales.RCurrent.color, scales.SCurrent.color, scales.GCurrent.color });
            Assert.Contains("Yarp", output);
            Assert.Contains("Success", output);
            Assert.Contains("Canvas/ServerStatus = Server online", output);
        }

        [Fact]
        public void ForeignTokenGetsNoDataAndAnUnreachableServerShowsTheBadStatus()
        {
            // AccessToken is private and static, so it is reached by reflection. It is cleared
            // first so that the watcher below fires only on the token this run's login sets, not
            // on one left by an earlier test in the same process.
            PropertyInfo token = typeof(ApiHandler).GetProperty("AccessToken", BindingFlags.Static | BindingFlags.NonPublic);
            token.SetValue(null, null);
            // A token of the same dot-separated form; the assertions below expect the server to
            // answer it with 401.
            string foreign = "access." + Convert.ToBase64String(Encoding.UTF8.GetBytes("demo")) + ".4102444800.000000000000000000000000." + new string('0', 64);
            // Waits up to 60 s for the login to set a token and then overwrites it, so later
            // requests in the run carry the foreign one; if no token appears in time, nothing is
            // changed.
            Task swap = Task.Run(() => { if (SpinWait.SpinUntil(() => token.GetValue(null) != null, 60000)) token.SetValue(null, foreign); });
            string home = PlayerRun.NewHome();
            // Update All in the panel, then key B for the full download, both with the swapped
            // token.
            string output = PlayerRun.Run(PlayerRun.Login + Open + "click " + Panel + "UpdateAllButton\nwait 2\nshow " + Panel + "AllMessage\nkey B\nwait 3\n", home);
            Assert.Contains("Canvas/Catalog/AllMessage = Failed!", output);
            Assert.Contains("failed 401 UNAUTHORIZED", output);
            // Key B: every page refused, so the download ends with no catalogue written.
            Assert.Contains("\ndone\n", output);
            Assert.False(File.Exists(Path.Combine(home, "SaveData/Catalog/Payload.json")));
            Assert.False(File.Exists(Path.Combine(home, "SaveData/Catalog/Debris.json")));
            ApiWeatherScales scales = UnityEngine.Object.FindObjectOfType<ApiWeatherScales>();
            // No weather data reached the scales, so G keeps the level-0 colour.
            Assert.Equal(scales.HazardScaleColors[0], scales.GCurrent.color);
            // RefreshNeeded, another private static, must be set after the 401 answers.
            Assert.True((bool)typeof(ApiHandler).GetProperty("RefreshNeeded", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));

            // The status icon polls its URL every 3 s: point it at a closed local port and run on.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the OS choose a free port; stopping the listener at once leaves a port
            // that nothing listens on, so connections to it are refused.
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            GameObject status = GameObject.Find("Canvas/ServerStatus");
            // The URL is changed on the live component; its next poll uses it.
            status.GetComponent<SaberConnectionTest>().Connection = "http://127.0.0.1:" + port + "/";
            // Frames are stepped by hand at 0.05 s until the text reads offline or 10 s of wall
            // time pass; the sleep lets the failing request finish between frames.
            for (Stopwatch clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 10 && status.GetComponent<Text>().text != "Server offline"; Thread.Sleep(20))
                EngineLoop.Frame(0.05f);
            Assert.Equal("Server offline", status.GetComponent<Text>().text);
            // The first child's Image must switch to the sprite named Bad.
            Assert.Equal("Bad", status.transform.GetChild(0).GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void KeyRStartsThePatcherAndEndsTheProgram()
        {
            // Stdin and stdout are redirected, so the script can be written in and the output read
            // back.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
                { RedirectStandardInput = true, RedirectStandardOutput = true };
            // The home goes through the HOME variable here, because the script reaches this
            // process through stdin instead of through Run.
            start.Environment["HOME"] = PlayerRun.NewHome();
            using Process player = Process.Start(start);
            player.StandardInput.Write(PlayerRun.Login + "key R\nwait 2\nshow Canvas/ServerStatus\n");
            // Closing stdin ends the script; ReadToEnd then returns once the player closes its
            // output.
            player.StandardInput.Close();
            string output = player.StandardOutput.ReadToEnd();
            player.WaitForExit();
            // The patcher must run in the Patcher folder one level above the test output folder,
            // compared as a full path.
            Assert.Contains("Patcher stand-in ran in " + Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../Patcher")), output);
            // No ServerStatus line: the program ended at key R before the show ran, and it ended
            // with a non-zero exit code.
            Assert.DoesNotContain("Canvas/ServerStatus", output);
            Assert.NotEqual(0, player.ExitCode);
        }
    }
}
