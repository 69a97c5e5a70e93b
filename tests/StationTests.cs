/*
 * Tests ground stations and satellites in the main scene: station placement, removal, favourites,
 * saved scenes, the ground trace and minimap shading, the sensor footprint and the display keys.
 * Each test joins PlayerRun.Login and further commands into one script, then reads the result from
 * live objects found by path (F) or by type (One). HomeWithDefault seeds SaveData/Default.json so
 * the ISS and Kiruna exist from the start. AddStation fills and submits the station form with a
 * chosen latitude. Positions are turned into angles in degrees in the Earth's own frame, with its
 * rotation undone first.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using Xunit;

namespace Tests
{
    /// <summary>Jobs J13, J14, J16, J17, J26, J27.</summary>
    public class StationTests
    {
        // Its Default.json, loaded at start, holds the ISS and the station Kiruna.
        static string HomeWithDefault()
        {
            string home = PlayerRun.NewHome();
            string[] iss = PlayerRun.Iss();
            // File.WriteAllText needs the SaveData folder to exist already.
            Directory.CreateDirectory(Path.Combine(home, "SaveData"));
            File.WriteAllText(Path.Combine(home, "SaveData/Default.json"), "{\"Satellite\":[{\"name\":\"ISS\",\"line1\":\"" + iss[0] + "\",\"line2\":\"" + iss[1]
                + "\",\"planet\":3}],\"Groundstation\":[{\"name\":\"Kiruna\",\"latitude\":67.86,\"longitude\":20.96,\"planet\":3}]}");
            return home;
        }

        /// <summary>
        /// The latitude is passed as text so an out-of-range value such as 95 can be tried; the
        /// name and longitude stay fixed, and 0.3 s is left for the add.
        /// </summary>
        static string AddStation(string lat) => "type Canvas/AddStationMenu/Name Kiruna\ntype Canvas/AddStationMenu/Latitude " + lat
            + "\ntype Canvas/AddStationMenu/Longitude 20.96\nclick Canvas/AddStationMenu/Add\nwait 0.3\n";

        static GameObject F(string path) => GameObject.Find(path);
        /// <summary>
        /// FindObjectOfType returns one instance of the type, so this suits managers that exist
        /// once in the scene.
        /// </summary>
        static T One<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        [Fact]
        public void StationOutOfRangeIsRefusedAndAGoodOneSitsAtItsPlace()
        {
            // The refused latitude 95 comes first, then a tree of Earth's children, then the good
            // latitude 67.86 and a click on the station for its info box.
            string output = PlayerRun.Run(PlayerRun.Login + "click Canvas/AddStation\n" + AddStation("95") + "tree /Planets/Earth\n"
                + AddStation("67.86") + "click Planets/Earth/Kiruna\nwait 3\nshow Canvas/InfoBox\n", PlayerRun.NewHome());
            // Everything printed before the info box, including the tree after the refused add,
            // must be free of Kiruna.
            Assert.DoesNotContain("Kiruna", output.Substring(0, output.IndexOf("Canvas/InfoBox")));
            Assert.Contains("Canvas/InfoBox/Name = Kiruna", output);
            Assert.Contains("Canvas/InfoBox/Values = 67.86\n \n20.96", output);
            Transform earth = F("Planets/Earth").transform, station = earth.Find("Kiruna");
            // The offset from Earth's centre is rotated back into Earth's own axes, so the atan2
            // calls give latitude and longitude whatever Earth's current spin.
            Vector3 p = Quaternion.Inverse(earth.rotation) * (station.position - earth.position);
            // Geocentric latitude on the flattened surface: atan(0.99330562 tan(lat)).
            Assert.InRange(Math.Atan2(p.y, Math.Sqrt(p.x * p.x + p.z * p.z)) * 180 / Math.PI, 67.70, 67.75);
            Assert.InRange(Math.Atan2(p.z, p.x) * 180 / Math.PI, 20.95, 20.97);
        }

        [Fact]
        public void FavouriteRetargetsAndTrashRemovesSatelliteAndStation()
        {
            // Selects ISS, makes it a favourite, moves to Earth, comes back through the favourite
            // button and trashes ISS. It then trashes Kiruna, searches asteroids for h, opens Hebe
            // and trashes its orbit.
            string output = PlayerRun.Run(PlayerRun.Login + "click Satellites/ISS\nwait 3\nclick Canvas/Favourite\nclick Planets/Earth\nwait 3\n"
                + "show Canvas/FavouriteList\nclick Canvas/FavouriteList/FavButton(Clone)\nwait 3\nshow Canvas/InfoBox/Name\nclick Canvas/Trash\nwait 3\n"
                + "click Planets/Earth/Kiruna\nwait 3\nclick Canvas/Trash\nwait 3\nclick Canvas/AsteroidsMenu\ntype Canvas/AsteroidSearch/SearchField h\n"
                + "click Canvas/AsteroidSearch/SearchButton\nwait 1\nclick Canvas/AsteroidSearch/List/Content/AsteroidButton(Clone)\nwait 0.5\n"
                + "click Asteroids/Hebe\nwait 3\nclick Canvas/Trash\nwait 0.5\n", HomeWithDefault());
            Assert.Contains("Canvas/FavouriteList/FavButton(Clone)/Name = ISS", output);
            Assert.Contains("Canvas/InfoBox/Name = ISS", output);
            // Both managers' lists and the scene children are emptied, and the favourite entry
            // goes with its satellite.
            Assert.Empty(One<SatelliteManager>().SatProp);
            Assert.Empty(One<GroundStationManager>().GSProp);
            Assert.Equal(0, F("Satellites").transform.childCount);
            Assert.Equal(0, F("Canvas/FavouriteList").transform.childCount);
            // An asteroid's orbit goes, and the trash with it; the asteroid stays selected.
            Assert.False(F("Asteroids/Hebe").GetComponent<AsteroidBillboard>().orbitAndTracked);
            // GameObject.Find skips inactive objects, so null here also holds for a trash button
            // that is only hidden.
            Assert.Null(F("Canvas/Trash"));
            Assert.Equal(F("Asteroids/Hebe").transform, Camera.main.GetComponent<CameraControl>().target);
        }

        [Fact]
        public void SavedSceneComesBackAfterClearAndDeleteRemovesItsFile()
        {
            string home = PlayerRun.NewHome();
            string[] iss = PlayerRun.Iss();
            // Opens the scene panel, names the scene one, and ends on a ScenePanel path so that
            // Save, Clear or Load can be appended.
            string panel = "click Canvas/Scenes\ntype Canvas/ScenePanel/SceneName one\nclick Canvas/ScenePanel/";
            // Adds ISS from TLE lines and Kiruna by form, favourites ISS, saves and clears, prints
            // the two trees, then loads the scene back. It then deletes the file, tries to load
            // nothere, and quits through Escape.
            string output = PlayerRun.Run(PlayerRun.Login + "click Canvas/AddSatellite\nclick Canvas/AddSatelliteMenu/FromTLE\ntype Canvas/AddSatTLE/Name ISS\n"
                + "type Canvas/AddSatTLE/TLE1 " + iss[0] + "\ntype Canvas/AddSatTLE/TLE2 " + iss[1] + "\nclick Canvas/AddSatTLE/Add\nwait 0.5\nclick Canvas/AddStation\n"
                + AddStation("67.86") + "click Satellites/ISS\nwait 3\nclick Canvas/Favourite\n" + panel + "Save\nwait 0.3\n" + panel + "Clear\nwait 3\n"
                + "tree /Satellites\ntree /Planets/Earth\n" + panel + "Load\nwait 1\nclick Canvas/Scenes\nclick Canvas/ScenePanel/Files/FileButton(Clone)\n"
                + "click Canvas/ScenePanel/Delete\nwait 0.2\ntype Canvas/ScenePanel/SceneName nothere\nclick Canvas/ScenePanel/Load\nwait 0.2\n"
                + "key Escape\nwait 0.1\nclick Canvas/QuitPanel/QuitButton\n", home);
            // After Clear, the Satellites tree line is followed at once by Earth's: no satellite
            // children, and no Kiruna in Earth's tree.
            Assert.Contains("Satellites [SatelliteManager]\nEarth [", output);
            Assert.DoesNotContain("Kiruna [", output);
            SatellitePropagator sat = F("Satellites/ISS").GetComponent<SatellitePropagator>();
            // The loaded satellite keeps the typed TLE lines and the model child it was added
            // with.
            Assert.Equal(iss, new[] { sat.Line1, sat.Line2 });
            Assert.NotNull(sat.transform.Find("Model/CubeSat(Clone)"));
            GroundstationPropagator station = F("Planets/Earth/Kiruna").GetComponent<GroundstationPropagator>();
            // FOV reads 90 even though no FOV was typed into the station form.
            Assert.Equal(new[] { 67.86, 20.96, 90 }, new[] { station.Lat, station.Long, station.FOV });
            Assert.Equal("ISS", F("Canvas/FavouriteList").GetComponentsInChildren<Text>().Single().text);
            // Delete removed the file for the scene named one.
            Assert.False(File.Exists(Path.Combine(home, "SaveData/one.json")));
            // Loading a name with no file (nothere) kept the scene; quit writes Default.json.
            Assert.Contains("\"name\":\"Kiruna\",\"latitude\":67.86", File.ReadAllText(Path.Combine(home, "SaveData/Default.json")));
        }

        [Fact]
        public void GroundTracePassesUnderTheSatelliteAndMinimapShowsNight()
        {
            // The SatellitePosition click followed by a show of the map prints the Latitude: and
            // Longitude: lines that Shown reads.
            string output = PlayerRun.Run(PlayerRun.Login + "click Satellites/ISS\nwait 3\nclick Canvas/MiniMap/Map/SatellitePosition\nwait 0.1\n"
                + "show Canvas/MiniMap/Map\n", HomeWithDefault());
            SatellitePropagator sat = F("Satellites/ISS").GetComponent<SatellitePropagator>();
            var trace = One<GroundTrace>().GetComponent<VectorObject2D>().vectorLine.points2;
            // Trace points are (longitude, latitude) pairs; at least one must lie within 2.5
            // degrees of the satellite's sub-point.
            Assert.InRange(trace.Min(q => Vector2.Distance(q, new Vector2((float)sat.Longitude, (float)sat.Latitude))), 0, 2.5);
            // Takes the last printed value for the label and parses it invariantly.
            double Shown(string what) => double.Parse(output.Split(what + ": ").Last().Split('\n')[0], CultureInfo.InvariantCulture);
            Assert.InRange(Shown("Latitude") - sat.Latitude, -0.3, 0.3);
            Assert.InRange(Shown("Longitude") - sat.Longitude, -0.3, 0.3);
            // Day at the sub-solar point on the equator, night opposite; the map runs from 180 W on its left.
            Texture2D shade = (Texture2D)F("Canvas/MiniMap/Map/Shade").GetComponent<RawImage>().texture;
            // Sub-solar longitude is 15 degrees per hour from noon UTC; for example, 18:00 gives
            // -90.
            double sun = (12 - JulianDate.Instance.TimeNow().TimeOfDay.TotalHours) * 15;
            // Maps a longitude to a pixel column from 180 W, with the double modulo handling
            // negatives: -190 becomes 350, and 0 becomes 180.
            int X(double lon) => (int)(((lon + 180) % 360 + 360) % 360);
            // Row 90 is the equator: alpha 0 under the sun and 120/255 opposite it, to three
            // decimals.
            Assert.Equal(0f, shade.GetPixel(X(sun), 90).a, 3);
            Assert.Equal(120 / 255f, shade.GetPixel(X(sun + 180), 90).a, 3);
        }

        [Fact]
        public void DisplayKeysSetQualityAndHelperTogglesWork()
        {
            // Reset first so the 4 asserted later must come from the key press, not from an
            // earlier test.
            QualitySettings.antiAliasing = 0;
            string[] iss = PlayerRun.Iss();
            PlayerRun.Run(PlayerRun.Login + "click Canvas/AddSatellite\nclick Canvas/AddSatelliteMenu/FromTLE\ntype Canvas/AddSatTLE/Name ISS\n"
                + "type Canvas/AddSatTLE/FovInput 60\ntype Canvas/AddSatTLE/TLE1 " + iss[0] + "\ntype Canvas/AddSatTLE/TLE2 " + iss[1] + "\nclick Canvas/AddSatTLE/Add\n"
                + "wait 0.5\nclick Satellites/ISS\nwait 3\nclick Planets/Earth\nwait 3\n"
                + "key K\nwait 0.1\nkey I\nwait 0.1\nclick Canvas/Helpers/Plane\nclick Canvas/Helpers/Labels\nwait 0.2\n", PlayerRun.NewHome());
            // The footprint of the 60-degree sensor: a 30-degree half-angle against the Earth's angular radius.
            double angularRadius = Math.Asin(6378 / (6378 + F("Satellites/ISS").GetComponent<SatellitePropagator>().Altitude));
            // Expected x scale: the half-angle sine 0.5 divided by the sine of the angular radius
            // gives 1 - (cos(that) + 1) / 2, checked to three decimals.
            Assert.Equal(1 - (Math.Cos(Math.Sin(Math.PI / 6) / Math.Sin(angularRadius)) + 1) / 2, F("FovDecal").transform.localScale.x, 3);
            Assert.Equal(4, QualitySettings.antiAliasing);
            // The key presses leave antialiasing at 4 and the texture limit at 1.
            Assert.Equal(1, QualitySettings.masterTextureLimit);
            Transform plane = F("EquatorialPlane").transform, earth = F("Planets/Earth").transform;
            // The plane and axis helpers sit at Earth's centre, and the Labels canvas is disabled
            // by its toggle.
            Assert.Equal(earth.position, plane.position);
            Assert.Equal(earth.position, F("/Axis").transform.position);
            Assert.False(F("Canvas/Labels").GetComponent<Canvas>().enabled);
        }
    }
}
