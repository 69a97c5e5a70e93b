/*
 * Checks the space-weather panel's graphs against the data they are drawn from: the X-ray graph
 * against a downloaded day list, the particle and alpha graphs against CSV files under the data
 * path, and the alert bars against a geomagnetic index file. Column and Drawn rebuild, apart from
 * the program, how a graph turns a CSV column into plotted points, so whole point lists can be
 * compared. SetRange fills and applies a graph's date form. PinAndRelease drives the readout's UTC
 * box, and Readouts collects its printed values in order. A test that edits data works on a copy
 * and restores the previous paths in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Vectrosity;
using Xunit;

namespace Tests
{
    /// <summary>Jobs J21-J24: the X-ray, particle and alpha graphs and the alert levels.</summary>
    public class WeatherTests
    {
        /// <summary>
        /// Both prefixes end in a slash so object names can be appended.
        /// </summary>
        const string Panel = "Canvas/SpaceWeather/", Xray = Panel + "Graphs/XrayGraph/";

        static List<Vector2> Points(string path)
        {
            // Returns the 2D points of the graph's VectorObject2D line, which is what the
            // assertions compare.
            return GameObject.Find(path).GetComponent<VectorObject2D>().vectorLine.points2;
        }

        static string SetRange(string graph, DateTime day)
        {
            string form = graph + "RangeOptions/";
            // Day, month and year are typed as plain integers, day first, before Apply.
            return $"type {form}Dates/Day {day.Day}\ntype {form}Dates/Month {day.Month}\ntype {form}Dates/Year {day.Year}\nclick {form}Apply\n";
        }

        static string Csv(string name)
        {
            // Resolved against the current Application.dataPath, so after SetPaths it points into
            // the copied data.
            return Path.Combine(Application.dataPath, "Resources/_DataFiles/SpaceWeatherCSVs", name);
        }

        /// <summary>
        /// A CSV column as the graphs read it: line 0 and the blank line 3 skipped; gaps longer than
        /// fillStep (if given) filled at that step with the value before the gap.
        /// </summary>
        static List<KeyValuePair<DateTime, double>> Column(string file, int column, TimeSpan? fillStep = null)
        {
            var samples = new List<KeyValuePair<DateTime, double>>();
            // Lines are split on bare commas, and cell 0 is the timestamp in the ParseExact
            // format.
            foreach (string line in File.ReadLines(Csv(file)).Where((l, n) => n != 0 && n != 3))
            {
                string[] cells = line.Split(',');
                DateTime t = DateTime.ParseExact(cells[0], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                // Example with a 2-minute step, where the last sample is 03:00 and the next is
                // 03:08: fillers go in at 03:02, 03:04 and 03:06, each carrying 03:00's value, and
                // then 03:08 is added itself.
                if (fillStep.HasValue && samples.Count > 0)
                    for (DateTime f = samples[^1].Key + fillStep.Value; t - f >= fillStep.Value; f += fillStep.Value)
                        samples.Add(new KeyValuePair<DateTime, double>(f, samples[^1].Value));
                samples.Add(new KeyValuePair<DateTime, double>(t, double.Parse(cells[column], CultureInfo.InvariantCulture)));
            }
            return samples;
        }

        /// <summary>
        /// The points a graph draws from its samples on a 700x300 lines area: the first and last
        /// samples are left out of the plot, and its last two are not drawn.
        /// </summary>
        static List<Vector2> Drawn(List<KeyValuePair<DateTime, double>> samples)
        {
            // Skip(1) then Take(Count - 2) drops the first and last samples; with fewer than three
            // samples the plot is empty and Min throws.
            var plot = samples.Skip(1).Take(samples.Count - 2).ToList();
            double min = plot.Min(p => p.Value), max = plot.Max(p => p.Value);
            // Pixels per minute across the 700-wide area; for example, a 1400-minute span gives
            // 0.5.
            double scale = 700.0 / (plot[^1].Key - plot[0].Key).TotalMinutes;
            // x and y are truncated to int, and y maps min..max onto 0..300, so the smallest value
            // sits at 0.
            return plot.Take(plot.Count - 2).Select(p => new Vector2(
                (int)((p.Key - plot[0].Key).TotalMinutes * scale), (int)(300.0 / (max - min) * (p.Value - min)))).ToList();
        }

        // The readout at the X1 label; a click in the lines area pins it, so a click on the X3 label leaves it; a
        // second click there lets it follow the pointer again.
        static string PinAndRelease(string graph) => $"click {graph}GraphArea/XAxis/X1\nwait 0.3\nshow {graph}Readout/Boxes/UTC\n"
            + $"click {graph}GraphArea/LinesArea\nclick {graph}GraphArea/XAxis/X3\nwait 0.3\nshow {graph}Readout/Boxes/UTC\n"
            + $"click {graph}GraphArea/LinesArea\nwait 0.3\nshow {graph}Readout/Boxes/UTC\n";

        /// <summary>
        /// Collects every UTC readout value printed for the graph, in output order.
        /// </summary>
        static string[] Readouts(string output, string graph) =>
            output.Split('\n').Where(l => l.StartsWith(graph + "Readout/Boxes/UTC = ")).Select(l => l.Split(" = ")[1].Trim()).ToArray();

        [Fact]
        public void XrayDayWithAListIsDrawnReadOutPinnedAndSaved()
        {
            // The screenshot is saved to the Pictures folder; deleting it first means an old file
            // cannot pass the PNG check.
            string png = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "ScreenShot.png");
            File.Delete(png);
            // Turns on the short X-ray channel, sets the date range and toggles DataPoint. It then
            // moves to the X3 label, shows the graph, saves it, and finishes with pin-and-release.
            string output = PlayerRun.Run(PlayerRun.Login + $"click {Panel}Toggles/Xray/ShortXray\nwait 2\n"
                + SetRange(Xray, new DateTime(2018, 3, 7)) + $"wait 2\nclick {Xray}DataPoint\nclick {Xray}GraphArea/XAxis/X3\nwait 0.3\n"
                + $"show {Xray.TrimEnd('/')}\nclick {Xray}Save\nwait 0.5\n" + PinAndRelease(Xray), PlayerRun.NewHome());

            Assert.Contains("Downloading data from: ftp://ftp.swpc.noaa.gov/pub/lists/xray/20180307_Gs_xr_1m.txt", output);

            // Walks up from the test output folder to the first folder that contains stubs/ftp.
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs/ftp"))) dir = Path.GetDirectoryName(dir);
            // Skips 19 header lines and takes whitespace-split field 6; parsing as float before
            // widening gives the values float precision.
            double[] flux = File.ReadLines(Path.Combine(dir, "stubs/ftp/pub/lists/xray/20180307_Gs_xr_1m.txt")).Skip(19)
                .Select(l => (double)float.Parse(l.Split(' ', StringSplitOptions.RemoveEmptyEntries)[6], CultureInfo.InvariantCulture)).ToArray();
            Assert.Contains(Xray + "Title = 07/03/2018", output);
            // Y-axis labels show flux times 1e8 with two decimals: Y0 the minimum and Y4 the
            // maximum.
            Assert.Contains(Xray + "GraphArea/YAxis/Y0/Text = " + (flux.Min() * 1e8).ToString("###0.00"), output);
            Assert.Contains(Xray + "GraphArea/YAxis/Y4/Text = " + (flux.Max() * 1e8).ToString("###0.00"), output);
            Assert.Contains(Xray + "GraphArea/XAxis/X0/Text = 00:00", output);
            Assert.Contains(Xray + "GraphArea/XAxis/X4/Text = 23:59", output);
            List<Vector2> line = Points(Xray + "GraphArea/LinesArea/LinesArea2/ShortXray");
            // The point list is two shorter than the flux list.
            Assert.Equal(flux.Length - 2, line.Count);
            // The peak point shares its index with the largest flux, so points index the same way
            // as samples.
            Assert.Equal(Array.IndexOf(flux, flux.Max()), line.FindIndex(p => p.y == line.Max(q => q.y)));
            Assert.Equal(0f, line[Array.IndexOf(flux, flux.Min())].y);

            // The readout at the X3 label, three quarters along the day: 17:59.
            Assert.Contains(Xray + "Readout/Boxes/UTC = 17:59", output);
            // Minute 1079 is 17:59 (17 × 60 + 59) when one-minute samples start at 00:00.
            Assert.Contains(Xray + "Readout/Boxes/ShortXray/Value = " + flux[1079].ToString("0.00E00"), output);
            // The X3 reading from earlier comes first. Then come PinAndRelease's three: 05:59 at
            // X1, still 05:59 while pinned despite the X3 click, and 11:59 once the readout
            // follows the pointer again.
            Assert.Equal(new[] { "17:59", "05:59", "05:59", "11:59" }, Readouts(output, Xray));
            // 137, 80, 78 and 71 open the PNG file signature.
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(png).Take(4));
            File.Delete(png);
        }

        [Fact]
        public void ParticleAndAlphaChannelsDrawTheirCsvSamplesFillingGapsAndAClickedWindowComesForward()
        {
            string particles = Panel + "Graphs/ParticleGraph/", alphas = Panel + "Graphs/AlphaGraph/";
            // Particles P1 first, then alphas A1 (opened last), then clicks on the particle
            // window, a tree of the windows, then clicks on the alpha window.
            string output = PlayerRun.Run(PlayerRun.Login + $"click {Panel}Toggles/Particles/P1\nwait 4\nclick {Panel}Toggles/Alphas/A1\nwait 3\n"
                + $"click {particles}DataPoint\n" + PinAndRelease(particles) + $"tree {Panel}Graphs\nclick {alphas}DataPoint\n" + PinAndRelease(alphas),
                PlayerRun.NewHome());

            // The particle list has no samples from 03:02 to 03:06: fillers repeat 03:00, and 03:08 is drawn.
            Assert.Equal(Drawn(Column("ace_epam_32s-pt2.csv", 1, TimeSpan.FromMinutes(2))), Points(Panel + "Graphs/ParticleGraph/GraphArea/LinesArea/LinesArea2/P1"));
            Assert.Equal(Drawn(Column("goes15_alphas_5m-pt2.csv", 1)), Points(Panel + "Graphs/AlphaGraph/GraphArea/LinesArea/LinesArea2/A1"));

            // The alpha window, opened last, is behind the particle window after the particle clicks, then in front again.
            string[] windows = output.Split("Graphs []\n")[1].Split('\n').TakeWhile(l => l.StartsWith("  ")).Where(l => l[2] != ' ').ToArray();
            Assert.StartsWith("  ParticleGraph [", windows.Last());
            Transform alphaWindow = GameObject.Find(alphas.TrimEnd('/')).transform;
            // At the end the alpha window is the last sibling again, back in front after its own
            // clicks.
            Assert.Equal(alphaWindow.parent.childCount - 1, alphaWindow.GetSiblingIndex());
            foreach (string[] shown in new[] { Readouts(output, particles), Readouts(output, alphas) })
            {
                // In each graph, the pinned readout holds its X1 value and changes once released.
                Assert.Equal(shown[0], shown[1]);
                Assert.NotEqual(shown[1], shown[2]);
            }
        }

        [Fact]
        public void AlphaGapBeforeTheLastSampleIsFilledInStepWithEveryChannel()
        {
            string home = PlayerRun.NewHome(), data = PlayerRun.DataCopy(home), dataPath = Application.dataPath;
            string file = Path.Combine(data, "Resources/_DataFiles/SpaceWeatherCSVs/goes15_alphas_5m-pt2.csv");
            // Moves the 11:55 alpha sample to 12:15, leaving a 25-minute gap before it.
            File.WriteAllText(file, File.ReadAllText(file).Replace("2018-03-08 11:55:00", "2018-03-08 12:15:00"));
            Application.SetPaths(data, home);
            try { PlayerRun.Run(PlayerRun.Login + $"click {Panel}Toggles/Alphas/A1\nwait 3\n", home); }
            finally { Application.SetPaths(dataPath, null); }

            // 11:50 to 12:15: zeros at 11:55, 12:00, 12:05 and 12:10, then the late sample in every channel.
            AlphaGraph alpha = UnityEngine.Object.FindObjectOfType<AlphaGraph>();
            int n = alpha.alphaUTCFull.Count;
            // Each of the first eight channel lists must keep the timestamp list's length.
            Assert.All(alpha.alphaFullLists.Take(8), channel => Assert.Equal(n, channel.Count));
            Assert.Equal(new[] { 50, 55, 0, 5, 10, 15 }, alpha.alphaUTCFull.Skip(n - 6).Select(t => t.Minute));
            // Channel 0 ends with four zero fillers followed by the moved sample's value.
            Assert.Equal(new[] { 0.0, 0.0, 0.0, 0.0, 0.05248 }, alpha.alphaFullLists[0].Skip(n - 5));
            // Channel 6 must end on the last value of the high-energy alpha file, so it was filled
            // in step.
            Assert.Equal(Column("goes15_high_energy_alphas_5m-pt2.csv", 1).Last().Value, alpha.alphaFullLists[6].Last());
        }

        [Fact]
        public void AlertBadgeAndBarsShowTheLastThreeDaysOfPlanetaryK()
        {
            string output = PlayerRun.Run(PlayerRun.Login + $"show {Panel}AlertLevels\n", PlayerRun.NewHome());

            // Skips 38 header lines and takes the last eight fields of each day, mapped to 1 -
            // K/9, so K 0 gives 1 and K 9 gives 0.
            float[] geo = File.ReadLines(Csv("daily-geomagnetic-indices_08_Mar.txt")).Skip(38).SelectMany(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .TakeLast(8)).Select(k => 1f - float.Parse(k, CultureInfo.InvariantCulture) / 9f).ToArray();
            // Three days of eight values each.
            Assert.Equal(24, geo.Length);
            // The badge shows the latest value with one decimal.
            Assert.Contains(Panel + "AlertLevels/Badges/Geo/Value = " + geo[23].ToString("0.0"), output);
            Assert.Contains(Panel + "AlertLevels/GraphArea/Geo/Dates/D3 = 08 Mar", output);
            for (int i = 0; i < 24; i++)
                Assert.Equal(71f - geo[i] * 71f, Points(Panel + "AlertLevels/GraphArea/Geo/LinesArea/Bar" + i)[1].y, 3);
        }

        [Fact]
        public void RangeFormRefusesImpossibleEarlyAndFutureDates()
        {
            // Each error is shown and then closed, so the next Apply starts with no dialog open.
            string error = $"show {Panel}Error\nclick {Panel}Error/Close\n";
            // Three refused ranges: a 31st of February made by editing Day 28, a date before the
            // earliest data, and tomorrow.
            string output = PlayerRun.Run(PlayerRun.Login + $"click {Panel}Toggles/Xray/ShortXray\nwait 1\n"
                + SetRange(Xray, new DateTime(2018, 2, 28)).Replace("Day 28", "Day 31") + error
                + SetRange(Xray, new DateTime(2015, 1, 20)) + error + SetRange(Xray, DateTime.UtcNow.Date.AddDays(1)) + error, PlayerRun.NewHome());

            string[] shown = output.Split('\n').Where(l => l.StartsWith(Panel + "Error/Message = ")).ToArray();
            Assert.Equal(new[] { "Please enter a valid date (DD/MM/YYYY).",
                "Data is only available from 21/01/2015. Please insert a later start date.", "Dates must not be in the future." },
                shown.Select(l => l.Substring((Panel + "Error/Message = ").Length).TrimEnd('\r')));
            // Only the first load downloads a day list; the three refused ranges fetch nothing.
            Assert.Single(output.Split("Downloading data from"), s => s.Contains("_Gs_xr_1m.txt"));
        }
    }
}
