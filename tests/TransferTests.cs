using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Job J18: interplanetary transfer search, its listed windows, and the satellite's flight to Mars.</summary>
    public class TransferTests
    {
        const string Rows = "Canvas/Transfer/Windows/TransferRow(Clone)/";

        // Clock clicks that bring the simulated date to that day, then a satellite on elements,
        // selected, with the transfer window open.
        static string Setup(DateTime day)
        {
            DateTime now = DateTime.UtcNow;
            int months = (day.Year - now.Year) * 12 + day.Month - now.Month, years = months / 12;
            int days = (day - now.AddYears(years).AddMonths(months % 12).Date).Days;
            string Clicks(string unit, int n) => string.Concat(Enumerable.Repeat("click Canvas/Clock/" + (n > 0 ? "Add" : "Back") + unit + "\n", Math.Abs(n)));
            return PlayerRun.Login + Clicks("Year", years) + Clicks("Month", months % 12) + Clicks("Day", days)
                + "click Canvas/AddSatellite\nclick Canvas/AddSatelliteMenu/Models/ModelButton(Clone)\nclick Canvas/AddSatelliteMenu/FromElements\n"
                + "type Canvas/AddSatElements/Name Probe\ntype Canvas/AddSatElements/SemiMajor 7000\ntype Canvas/AddSatElements/Inc 30\n"
                + "type Canvas/AddSatElements/Ecc 0.001\nclick Canvas/AddSatElements/Add\nwait 0.5\nclick Satellites/Probe\nwait 2\n"
                + "click Canvas/InfoBox/Transfer\n";
        }

        static string[] Shown(string output, string name) =>
            output.Split('\n').Where(l => l.StartsWith(Rows + name + " = ")).Select(l => l.Substring(Rows.Length + name.Length + 3).Trim()).ToArray();

        [Fact]
        public void EarthToMarsWindowHasTheMinimumEnergyFiguresAndTheSatelliteFliesToMars()
        {
            string output = PlayerRun.Run(Setup(new DateTime(2028, 11, 20)) + "click Canvas/Transfer/Search\nwait 6\nshow Canvas/Transfer/Windows\n"
                + "click " + Rows.TrimEnd('/') + "\nclick Canvas/Transfer/Set\nwait 0.3\n" + string.Concat(Enumerable.Repeat("click Canvas/Clock/AddMonth\n", 5))
                + "wait 1.5\nshow Canvas/InfoBox/Values\n", PlayerRun.NewHome());
            // The first window opens at the simulated date, in the 2028 Earth-Mars opportunity: the
            // Hohmann transfer's v-infinity is 2.9 km/s at Earth and 2.6 km/s at Mars, over 259 days.
            DateTime departure = DateTime.Parse(Shown(output, "Departure")[0], CultureInfo.CurrentCulture);
            DateTime arrival = DateTime.Parse(Shown(output, "Arrival")[0], CultureInfo.CurrentCulture);
            Assert.InRange((arrival - departure).TotalDays, 240, 320);
            Assert.InRange(double.Parse(Shown(output, "StartDeltaV")[0], CultureInfo.InvariantCulture), 2.7, 3.3);
            Assert.InRange(double.Parse(Shown(output, "EndDeltaV")[0], CultureInfo.InvariantCulture), 2.4, 3.4);
            Assert.True(Shown(output, "Departure").Length >= 19);
            // Five months on, the satellite flies the transfer about the Sun: a about 1.26 AU, near the ecliptic.
            double[] hud = output.Substring(output.IndexOf("Canvas/InfoBox/Values = ") + 24).Split('\n').Where(l => l.Trim().Length > 0)
                .Take(2).Select(l => double.Parse(l, CultureInfo.InvariantCulture)).ToArray();
            Assert.InRange(hud[0] / 1.495978707e8, 1.1, 1.4);
            Assert.InRange(hud[1], 0, 5);
            NewTransferButton chosen = GameObject.Find(Rows.TrimEnd('/')).GetComponent<NewTransferButton>();
            Vector3d p = chosen.Pos, v = chosen.Vel;
            OrbitTools.OrbitUpdate.UVPropagate(ref p, ref v, chosen.Depart, JulianDate.Instance.TimeNow());
            Transform probe = GameObject.Find("Satellites/Probe").transform;
            Assert.InRange(Vector3.Distance(probe.position, new Vector3((float)p.x, (float)p.y, (float)p.z) / 1.495978707e6f), 0, 0.1f);
            Assert.Equal(11, GameObject.Find("Orbits").transform.childCount);
            // Past arrival it belongs to Mars and orbits it.
            GameObject.Find("Canvas/Clock/AddYear").GetComponent<Button>().onClick.Invoke();
            for (int i = 0; i < 10; i++) EngineLoop.Frame(0.05f);
            Transform planet = probe.GetComponent<SatellitePropagator>().Planet;
            Assert.Equal("Mars", planet.name);
            Assert.InRange(Vector3.Distance(probe.position, planet.position), 0.3f, 0.4f);
            // The planet velocity the search uses is the rate of its position, in the same axes, whatever the date before.
            PlanetPropagation mars = planet.GetComponent<PlanetPropagation>();
            mars.Propagate(2462000.5 - 1 / 24.0);
            Vector3d early = mars.P;
            mars.Propagate(2462000.5 + 1 / 24.0);
            Vector3d rate = (mars.P - early) * (1.495978707e8 / 7200);
            mars.Propagate(2461900.5);
            mars.Propagate(2462000.5);
            Assert.InRange((mars.V - rate).magnitude, 0, 0.01);
        }

        [Fact]
        public void SearchAfterClosingTheWindowListsEachWindowOnce()
        {
            string search = "click Canvas/Transfer/Search\nwait 5\ntree Canvas/Transfer/Windows\n";
            string output = PlayerRun.Run(Setup(DateTime.UtcNow.Date) + "click Canvas/Transfer/Search\nwait 0.3\nclick Canvas/Transfer/Close\n"
                + "click Canvas/InfoBox/Transfer\n" + search + search, PlayerRun.NewHome());
            string[] lists = output.Split("Windows []").Skip(1).ToArray();
            int rows = lists[0].Split("TransferRow(Clone) [").Length - 1;
            Assert.True(rows >= 19);
            Assert.Equal(rows, lists[1].Split("TransferRow(Clone) [").Length - 1);
        }
    }
}
