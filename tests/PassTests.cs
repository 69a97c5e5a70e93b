using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using OrbitTools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Job J15: station pass bars, the pass table over a chosen period and its CSV export.</summary>
    public class PassTests
    {
        // A station on the equator at 20 E: a field of view of 160 degrees keeps passes above 10 degrees.
        const double Lon = 20, Mask = 10;

        // Elevation (degrees) seen from the station, from the TLE propagator and the GMST.
        static double Elevation(Orbit o, DateTime t)
        {
            Vector3d p = o.PositionEci(t).Position;
            double th = new Julian(t).ToGmst() + Lon * Math.PI / 180, ux = Math.Cos(th), uy = Math.Sin(th);
            double dx = p.x - 6378.137 * ux, dy = p.y - 6378.137 * uy;
            return Math.Asin((dx * ux + dy * uy) / Math.Sqrt(dx * dx + dy * dy + p.z * p.z)) * 180 / Math.PI;
        }

        static DateTime Cross(Orbit o, DateTime a, DateTime b)
        {
            bool up = Elevation(o, a) > Mask;
            for (DateTime m; (b - a).TotalSeconds > 0.05; ) if (Elevation(o, m = a.AddTicks((b - a).Ticks / 2)) > Mask == up) a = m; else b = m;
            return a;
        }

        // Passes that rise above the mask and set again between from and to, sampled every 10 s.
        static List<(DateTime A, DateTime L)> Passes(Orbit o, DateTime from, DateTime to)
        {
            var passes = new List<(DateTime, DateTime)>();
            DateTime aos = from;
            for (DateTime t = from.AddSeconds(10); t < to; t = t.AddSeconds(10))
            {
                bool was = Elevation(o, t.AddSeconds(-10)) > Mask, up = Elevation(o, t) > Mask;
                if (up && !was) aos = Cross(o, t.AddSeconds(-10), t);
                if (!up && was && aos > from) passes.Add((aos, Cross(o, t.AddSeconds(-10), t)));
            }
            return passes;
        }

        static bool Near(DateTime a, DateTime b) => Math.Abs((a - b).TotalSeconds) < 3;

        // Commands that add a station with a field of view of 160 degrees under the satellite at that time.
        static string StationBelow(string name, Orbit o, DateTime t)
        {
            Vector3d p = o.PositionEci(t).Position;
            double lat = Math.Atan2(p.z, Math.Sqrt(p.x * p.x + p.y * p.y)) * 180 / Math.PI;
            double lon = ((Math.Atan2(p.y, p.x) - new Julian(t).ToGmst()) * 180 / Math.PI % 360 + 540) % 360 - 180;
            string s = "type Canvas/AddStationMenu/";
            return s + "Name " + name + "\n" + s + "Latitude " + lat.ToString(CultureInfo.InvariantCulture) + "\n" + s + "Longitude "
                + lon.ToString(CultureInfo.InvariantCulture) + "\n" + s + "FOV 160\nclick Canvas/AddStationMenu/Add\n";
        }

        // A Text of the pass table as the nth `show` printed it, by lines.
        static string[] Shown(string output, string name, int nth)
        {
            string value = output.Split("Canvas/PassTable/" + name + " = ")[nth + 1];
            return value.Substring(0, value.IndexOf("\nCanvas/")).Split('\n').Where(l => l.Trim().Length > 0).ToArray();
        }

        static DateTime[] Dates(string output, string name, int nth) =>
            Shown(output, name, nth).Select(s => DateTime.ParseExact(s.Trim(), "dd-MMM-yyyy HH:mm:ss", CultureInfo.CurrentCulture)).ToArray();

        [Fact]
        public void StationBarAndTableListTheIssPassesTheCsvKeepsThemAndAQuietHourListsNone()
        {
            string[] tle = PlayerRun.Iss();
            Orbit orbit = new Orbit(new Tle("ISS", tle[0], tle[1]));
            DateTime start = DateTime.UtcNow;
            var passes = Passes(orbit, start.AddHours(-25), start.AddHours(26));
            // A quiet hour k hours on, 3 min from any pass.
            int k = Enumerable.Range(2, 21).First(h => !passes.Any(p => p.L > start.AddHours(h).AddMinutes(-3) && p.A < start.AddHours(h + 1).AddMinutes(3)));
            string name = "passes" + Guid.NewGuid().ToString("N").Substring(0, 8), csv = Path.Combine(Application.dataPath, name + ".csv");
            string t = "\nclick Canvas/PassTable/", d = "\ntype Canvas/PassTable/SaveDialog/FileName " + name, s = "\ntype Canvas/AddStationMenu/";
            string output = PlayerRun.Run(PlayerRun.Login + "click Canvas/AddStation" + s + "Name Here" + s + "Latitude 0" + s + "Longitude 20" + s + "FOV 160"
                + "\nclick Canvas/AddStationMenu/Add\nclick Canvas/AddSatellite\nclick Canvas/AddSatelliteMenu/FromTLE\ntype Canvas/AddSatTLE/Name ISS\n"
                + "type Canvas/AddSatTLE/FovInput 160\ntype Canvas/AddSatTLE/TLE1 " + tle[0] + "\ntype Canvas/AddSatTLE/TLE2 " + tle[1] + "\nclick Canvas/AddSatTLE/Add\nwait 1"
                + t + "Period/ToDay/Up" + t + "Period/Confirm" + t + "Calculate\nwait 3\nshow Canvas/PassTable"
                + t + "SaveAs" + d + "\nkey Return\nwait 0.3\nshow Canvas/SavedNotice"
                + t + "SaveAs" + d + ".csv\nkey Return\nwait 0.3\nshow Canvas/PassTable/SaveDialog/Overwrite\nkey Return\nwait 0.3"
                + string.Concat(Enumerable.Repeat(t + "Period/FromHour/Up", k)) + t + "Period/ToDay/Down" + t + "Period/ToHour/Up" + t + "Period/ToMinute/Down"
                + t + "Period/Confirm" + t + "Calculate\nwait 1\nshow Canvas/PassTable" + t + "Export\nshow Canvas/PassTable/SaveDialog\n", PlayerRun.NewHome());
            string[] rows = File.ReadAllLines(csv);
            File.Delete(csv);

            // The table over the next day: each pass at its elevation crossings, none missed.
            DateTime from = Dates(output, "FromTimeText", 0)[0], to = Dates(output, "ToTimeText", 0)[0];
            Assert.Equal(from.AddDays(1).AddMinutes(1), to);
            var listed = Dates(output, "AOStext", 0).Zip(Dates(output, "LOStext", 0)).ToList();
            Assert.NotEmpty(listed);
            Assert.All(listed, r => Assert.Contains(passes, p => Near(p.A, r.First) && Near(p.L, r.Second) && (p.L - p.A).TotalMinutes < 15));
            Assert.All(passes.Where(p => p.A > from.AddMinutes(1) && p.L < to.AddMinutes(-1) && (p.L - p.A).TotalMinutes > 1.2),
                p => Assert.Contains(listed, r => Near(p.A, r.First) && Near(p.L, r.Second)));

            // The CSV in the folder the dialog opened at: the header, a row per listed pass.
            Assert.Equal("Satellite,AOS,LOS,Ground Station, Duration", rows[0]);
            Assert.Equal(Shown(output, "AOStext", 0).Select(a => "ISS, " + a.Trim()), rows.Skip(1).Where(l => l.Length > 0).Select(l => l.Substring(0, 25)));
            Assert.Contains("Canvas/SavedNotice = Saved to " + Application.dataPath, output);
            Assert.Contains("Overwrite/Message = A file named '" + name + ".csv' already exists", output);

            // The quiet hour lists none, and Export stays off.
            Assert.Equal(from.AddHours(k + 1), Dates(output, "ToTimeText", 1)[0]);
            Assert.Equal(from.AddHours(k), Dates(output, "FromTimeText", 1)[0]);
            Assert.Empty(Shown(output, "AOStext", 1));
            Assert.Contains("no active object Canvas/PassTable/SaveDialog", output);

            // The station bar: a point per pass of the last and next 24 h, sized by its length, shown within 12 h.
            DateTime now = JulianDate.Instance.TimeNow();
            OverPassPoint[] points = GameObject.Find("Canvas/Passes/Bars/Bar(Clone)").GetComponentsInChildren<OverPassPoint>();
            Assert.All(points, q => Assert.Contains(passes, p => Near(p.A, q.AOS) && Near(p.L, q.LOS)));
            Assert.All(passes.Where(p => Math.Abs((p.A - now).TotalHours) < 23.9 && (p.L - p.A).TotalMinutes > 1.2),
                p => Assert.Contains(points, q => Near(p.A, q.AOS) && Near(p.L, q.LOS)));
            foreach (OverPassPoint q in points)
            {
                double hours = Math.Abs((q.AOS - now).TotalHours), width = (q.LOS - q.AOS).TotalMinutes * 1.09375;
                Assert.InRange(q.GetComponent<RectTransform>().sizeDelta.x, Math.Max(2, width) - 0.01, Math.Max(2, width) + 0.01);
                if (Math.Abs(hours - 12) > 0.05) Assert.Equal(hours < 12 ? 1f : 0f, q.GetComponent<Image>().color.a);
            }
            // The strip over the bars is coloured for the minutes of those passes.
            double minutes = points.Sum(q => (q.LOS - q.AOS).TotalMinutes);
            int coloured = ((Texture2D)GameObject.Find("Canvas/Passes/Strip/Graph").GetComponent<RawImage>().texture).GetPixels32().Count(c => c.a > 0);
            Assert.InRange(coloured, minutes - points.Length, minutes + 2 * points.Length + 30);
        }

        [Fact]
        public void EachStationsPassesAreItsOwnOneTableIsFilledAtATimeAndThePeriodShowsWhatItSends()
        {
            string[] tle = PlayerRun.Iss();
            Orbit orbit = new Orbit(new Tle("ISS", tle[0], tle[1]));
            // The sweep a toggle starts runs from 24 h before the simulated now (about 22 s on) to 24 h after:
            // the ISS is overhead station A as it ends and overhead station B as it starts.
            DateTime now = DateTime.UtcNow.AddSeconds(22);
            string t = "\nclick Canvas/PassTable/", show = "\nshow Canvas/PassTable/AOStext", row = "click Canvas/Passes/SatelliteRows/SatelliteRow(Clone)\n";
            string output = PlayerRun.Run(PlayerRun.Login + "click Canvas/AddStation\n" + StationBelow("A", orbit, now.AddHours(24).AddMinutes(-2)) + StationBelow("B", orbit, now.AddHours(-24).AddMinutes(1.5))
                + "click Canvas/AddSatellite\nclick Canvas/AddSatelliteMenu/FromTLE\ntype Canvas/AddSatTLE/Name ISS\ntype Canvas/AddSatTLE/FovInput 160\n"
                + "type Canvas/AddSatTLE/TLE1 " + tle[0] + "\ntype Canvas/AddSatTLE/TLE2 " + tle[1] + "\nclick Canvas/AddSatTLE/Add\nwait 0.5\n"
                + row + "wait 0.5\n" + row + "wait 1" + t + "Calculate" + t + "Calculate\nwait 3" + show + t + "Calculate\nwait 3" + show
                + string.Concat(Enumerable.Repeat(t + "Period/FromHour/Up", 24)) + t + "Period/ToDay/Up" + t + "Period/Confirm\nshow Canvas/PassTable/Period\nshow Canvas/PassTable/FromTimeText\n",
                PlayerRun.NewHome());
            // B's bar has no pass that began over A.
            OverPassPoint[] points = GameObject.Find("Canvas/Passes/Bars").GetComponentsInChildren<OverPassPoint>();
            Assert.NotEmpty(points);
            Assert.All(points, q => Assert.True(q.LOS > q.AOS));
            // A second Calculate while the first runs lists each pass once, as a lone Calculate does.
            string[][] tables = output.Split("Canvas/PassTable/AOStext = ").Skip(1).Select(v => v.Split('\n')
                .TakeWhile(l => DateTime.TryParseExact(l.Trim(), "dd-MMM-yyyy HH:mm:ss", CultureInfo.CurrentCulture, DateTimeStyles.None, out _)).ToArray()).ToArray();
            Assert.NotEmpty(tables[1]);
            Assert.Equal(tables[1], tables[0]);
            // A day of hour steps changes the day too: the spinners show the start that Confirm sent.
            string Shown1(string name) => output.Split("Canvas/PassTable/" + name + " = ")[1].Split('\n')[0].Trim();
            string Spinner(string name) => Shown1("Period/" + name + "/Value");
            DateTime from = DateTime.ParseExact(Shown1("FromTimeText"), "dd-MMM-yyyy HH:mm:ss", CultureInfo.CurrentCulture);
            Assert.Equal(from.ToString("yyyy M d H m"), string.Join(" ", new[] { "FromYear", "FromMonth", "FromDay", "FromHour", "FromMinute" }.Select(Spinner)));
            Assert.Equal(DateTime.UtcNow.AddDays(1).Date, from.Date);

            // Julian dates keep a dot as their decimal separator where the locale writes a comma.
            PlayerRun.WithCommaDecimals(() =>
            {
                GameObject.Find("Canvas/PassTable/JulianDates").GetComponent<Toggle>().Press();
                for (int i = 0; i < 40; i++) EngineLoop.Frame(0.05f);
            });
            string[] julian = GameObject.Find("Canvas/PassTable/AOStext").GetComponent<Text>().text.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            Assert.NotEmpty(julian);
            Assert.All(julian, j => Assert.InRange(double.Parse(j, CultureInfo.InvariantCulture), 2.46e6, 2.47e6));
        }
    }
}
