/*
 * Drives the player in-process through typed command scripts with PlayerRun.Run, each run starting
 * with the login script and a fresh home folder. It then checks two things: what the `show` and
 * `tree` commands printed, and the live scene objects, which are still reachable through
 * GameObject.Find after Run returns. The small helpers build the TLE-form commands, parse the HUD
 * rows out of the printed text and fetch a satellite's propagator by name. The tests cover the
 * clock, planet placement, adding satellites from TLE lines or from elements, selecting a
 * satellite and editing satellites and stations.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Jobs J6-J9, J11, J12: clock, solar system, satellites from TLE and elements, selection, editing.</summary>
    public class MainCoreTests
    {
        /// <summary>
        /// Fills the three fields of the TLE form and clicks Add, so the form must already be open
        /// (see OpenTle). The trailing 0.5 s wait gives the satellite time to be created before the
        /// next command looks for it.
        /// </summary>
        static string AddTle(string name, string line1, string line2) =>
            "type Canvas/AddSatTLE/Name " + name + "\ntype Canvas/AddSatTLE/TLE1 " + line1 + "\ntype Canvas/AddSatTLE/TLE2 " + line2
            + "\nclick Canvas/AddSatTLE/Add\nwait 0.5\n";

        /// <summary>
        /// Opens the TLE form that AddTle types into; the second IssFromItsTle test reopens it
        /// after clicking the Earth.
        /// </summary>
        static readonly string OpenTle = "click Canvas/AddSatellite\nclick Canvas/AddSatelliteMenu/FromTLE\n";

        // The value rows of the HUD (semi-major axis, inclination, eccentricity, perigee, RAAN, true anomaly, period).
        static double[] Hud(string output)
        {
            // LastIndexOf picks the most recent InfoBox `show`, and 24 is the length of the
            // "Canvas/InfoBox/Values = " marker, so the substring starts at the first value row.
            string values = output.Substring(output.LastIndexOf("Canvas/InfoBox/Values = ") + 24);
            // The "mins" suffix is stripped from the period row and blank lines are skipped; the
            // first seven rows are kept and parsed with the invariant culture, so "92.9 mins"
            // becomes 92.9.
            return values.Split('\n').Select(s => s.Replace("mins", "").Trim()).Where(s => s.Length > 0).Take(7)
                .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// Reads the scene after the run has ended, so the satellite must have been added under
        /// Satellites by that name.
        /// </summary>
        static SatellitePropagator Sat(string name) => GameObject.Find("Satellites/" + name).GetComponent<SatellitePropagator>();

        [Fact]
        public void PauseThenAddDayMovesTheShownDateOneDay()
        {
            string output = PlayerRun.Run(PlayerRun.Login + "click Canvas/Clock/Pause\nwait 1.2\nshow Canvas/Clock\nclick Canvas/Clock/AddDay\n"
                + "click Canvas/Clock/Pause\nwait 1.2\nshow Canvas/Clock\n", PlayerRun.NewHome());
            string[] shown = output.Split('\n').Where(l => l.StartsWith("Canvas/Clock = ")).Select(l => l.Substring(15).Trim()).ToArray();
            DateTime[] dates = shown.Select(s => DateTime.ParseExact(s, "ddd, dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture)).ToArray();
            // The second Pause click sets the clock running again (SIMULATED is asserted below),
            // so the second 1.2 s wait is added on top of the day. That is why the window runs up
            // to 86400 + 3 s rather than being exactly one day.
            Assert.InRange((dates[1] - dates[0]).TotalSeconds, 86400 - 1, 86400 + 3);
            Assert.Contains("Canvas/Clock/Status = PAUSE", output);
            Assert.Contains("Canvas/Clock/Status = SIMULATED", output);
        }

        /// <summary>
        /// Gives the heliocentric longitude in degrees, measured in the x–z plane. Atan2 returns
        /// values in (-180, 180], so adding 360 and taking % 360 maps them to [0, 360): -90 becomes
        /// 270.
        /// </summary>
        static double Longitude(PlanetPropagation p, DateTime utc)
        {
            // OADate 0 is midnight at the start of the OLE epoch, which is Julian day 2415018.5,
            // so the sum is a Julian date. Propagate sets p.P for that instant, so each call moves
            // the planet's stored position.
            p.Propagate(utc.ToOADate() + 2415018.5);
            return (Math.Atan2(p.P.z, p.P.x) * 180 / Math.PI + 360) % 360;
        }

        [Fact]
        public void PlanetsSitAtTheirPublishedHeliocentricLongitudesAndTheCameraOrbitsThem()
        {
            // Only the scene state left behind by the run is checked, so the printed output is
            // discarded.
            PlayerRun.Run(PlayerRun.Login + "key RightArrow\nwait 0.3\n", PlayerRun.NewHome());
            // One frame of the Horizontal axis turns the camera about the Earth by xSpeed * speedBase = 1.2 degrees.
            Assert.InRange(Quaternion.Angle(Quaternion.identity, Camera.main.transform.rotation), 1.1f, 1.3f);
            Transform planets = GameObject.Find("Planets").transform;
            // Child 0 is not checked; the loop proves that child n has PlanetNumber n, which is
            // what makes GetChild(3) the Earth and GetChild(4) Mars below.
            for (int n = 1; n < planets.childCount; n++)
                Assert.Equal(n, planets.GetChild(n).GetComponent<PlanetPropagation>().PlanetNumber);
            PlanetPropagation earth = planets.GetChild(3).GetComponent<PlanetPropagation>(), mars = planets.GetChild(4).GetComponent<PlanetPropagation>();
            // Shown where its elements put it for the simulated date.
            Vector3 shown = earth.transform.localPosition;
            // The shown position is captured before this call, because Longitude repropagates the
            // Earth at the clock's current time.
            double now = Longitude(earth, JulianDate.Instance.TimeNow());
            Assert.InRange(Math.Abs((Math.Atan2(shown.z, shown.x) * 180 / Math.PI + 360) % 360 - now), 0, 0.01);
            // March equinox 2020-03-20 03:50 UTC: the Sun at 0 degrees of date, so the Earth at 180,
            // less 0.28 degrees of precession since J2000.
            Assert.InRange(Longitude(earth, new DateTime(2020, 3, 20, 3, 50, 0)), 179.72 - 1, 179.72 + 1);
            // Mars at opposition 2020-10-13 23:20 UTC lies at the Earth's heliocentric longitude.
            DateTime opposition = new DateTime(2020, 10, 13, 23, 20, 0);
            // At opposition the two planets should share a heliocentric longitude, so the
            // difference must be within one degree.
            Assert.InRange(Longitude(mars, opposition) - Longitude(earth, opposition), -1, 1);
            Assert.Equal(9, GameObject.Find("Orbits").transform.childCount);
            string[] labels = GameObject.Find("Canvas/Labels").GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
            Assert.Contains("Sun", labels);
            Assert.Contains("Earth", labels);
        }

        [Fact]
        public void IssFromItsTleFliesNear400KmAndBadOrDecayedLinesAreHandled()
        {
            string[] iss = PlayerRun.Iss();
            string output = PlayerRun.Run(PlayerRun.Login + OpenTle + AddTle("ISS", iss[0].Substring(0, 68), iss[1])
                + "show Canvas/AddSatTLE/Error\n" + AddTle("ISS", iss[0], iss[1]) + "click Satellites/ISS\nwait 3\nshow Canvas/InfoBox\n"
                + "click Planets/Earth\nwait 0.2\n" + OpenTle
                + AddTle("Old", iss[0].Substring(0, 18) + "20" + iss[0].Substring(20), iss[1]), PlayerRun.NewHome());
            Assert.Contains("Canvas/AddSatTLE/Error = Line 1 format is incorrect", output);
            Assert.Contains("Canvas/InfoBox/Name = ISS", output);
            // The first HUD row is the semi-major axis in km; subtracting the 6378.137 km
            // equatorial radius gives a mean height, so for example 6798 km becomes about 420 km.
            Assert.InRange(Hud(output)[0] - 6378.137, 370, 450);
            Assert.InRange(Sat("ISS").Altitude, 370, 450);
            Assert.Contains("ISS", GameObject.Find("Canvas/Passes/SatelliteRows").GetComponentsInChildren<Text>().Select(t => t.text));
            // The same elements six years older have decayed by now: the satellite is marked crashed at its re-entry point.
            SatellitePropagator old = Sat("Old");
            // Old keeps the ISS lines but has its two epoch-year digits (0-based 18–19) replaced
            // by "20", as the AddTle call above shows.
            Assert.True(old.Crashed);
            Assert.InRange(old.Altitude, -100, 200);
        }

        [Fact]
        public void OutOfRangeElementsDisableAddAndGoodOnesGiveThatOrbit()
        {
            // A month on puts the simulated date in January, where the epoch day has fewer than three digits.
            string output = PlayerRun.Run(PlayerRun.Login + "click Canvas/Clock/AddMonth\nwait 0.2\nclick Canvas/AddSatellite\n"
                + "click Canvas/AddSatelliteMenu/Models/ModelButton(Clone)\nclick Canvas/AddSatelliteMenu/FromElements\n"
                + "type Canvas/AddSatElements/Name Sat2\ntype Canvas/AddSatElements/SemiMajor 7200\ntype Canvas/AddSatElements/Inc 45\n"
                + "type Canvas/AddSatElements/Ecc 1.5\nclick Canvas/AddSatElements/Add\nwait 0.3\ntree /Satellites\n"
                + "type Canvas/AddSatElements/Ecc 0.01\nclick Canvas/AddSatElements/Add\nwait 0.5\nclick Satellites/Sat2\nwait 3\nshow Canvas/InfoBox\n",
                PlayerRun.NewHome());
            // Only the output before the InfoBox `show` is searched, which covers the tree printed
            // right after the Add with eccentricity 1.5. So no Sat2 entry at that point means the
            // out-of-range Add created nothing.
            Assert.DoesNotContain("  Sat2 [", output.Substring(0, output.IndexOf("Canvas/InfoBox")));
            double[] hud = Hud(output);
            // The elements typed for the accepted Add: semi-major axis 7200 km within 15 km,
            // inclination 45 degrees within 0.2.
            Assert.InRange(hud[0], 7185, 7215);
            Assert.InRange(hud[1], 44.8, 45.2);
            SatellitePropagator sat = Sat("Sat2");
            // The first model button picked in the menu must appear as a CubeSat model, with its
            // left panel, under the satellite.
            Assert.NotNull(sat.transform.Find("Model/CubeSat(Clone)/SolarPanelLeft"));
            DateTime now = JulianDate.Instance.TimeNow();
            Assert.Equal(now.ToString("yy") + now.DayOfYear.ToString("000") + ".", sat.Line1.Substring(18, 6));
        }

        [Fact]
        public void SelectingASatelliteFromItsRowShowsItsElementsAndTooltipsShow()
        {
            string[] iss = PlayerRun.Iss();
            string output = PlayerRun.Run(PlayerRun.Login + "click Canvas/Clock\nwait 1.5\nshow Canvas/TooltipText\n"
                + OpenTle + AddTle("ISS", iss[0], iss[1]) + "click Canvas/Passes/SatelliteRows/SatelliteRow(Clone)/Focus\nwait 3\nshow Canvas/InfoBox\n",
                PlayerRun.NewHome());
            Assert.Contains("Canvas/TooltipText = Simulated date and time (UTC)", output);
            Assert.Contains("Canvas/InfoBox/Name = ISS", output);
            double[] hud = Hud(output);
            // The HUD rows are inclination at index 1, eccentricity at index 2 and period in
            // minutes at index 6, with "mins" already stripped by Hud.
            Assert.InRange(hud[1], 51.5, 51.8);
            Assert.InRange(hud[2], 0, 0.003);
            Assert.InRange(hud[6], 92, 94);
        }

        [Fact]
        public void EditingTheSelectedSatelliteChangesItsInclinationAndKeepsLine2Valid()
        {
            string[] iss = PlayerRun.Iss();
            string output = PlayerRun.Run(PlayerRun.Login + OpenTle + AddTle("ISS", iss[0], iss[1]) + "click Satellites/ISS\nwait 3\n"
                + "click Canvas/InfoBox/Edit\nshow Canvas/EditSatellite/TrueAnom\ntype Canvas/EditSatellite/Inc 60\n"
                + "type Canvas/EditSatellite/TrueAnom 300\nclick Canvas/EditSatellite/Save\nwait 2\nshow Canvas/InfoBox\n", PlayerRun.NewHome());
            // The true anomaly is shown in degrees, as the other angles.
            string shown = output.Split('\n').First(l => l.StartsWith("Canvas/EditSatellite/TrueAnom [InputField] = ")).Substring(45);
            // The length of the printed prefix is 45, so the substring is the field's value as
            // shown before any typing.
            Assert.InRange(double.Parse(shown, CultureInfo.InvariantCulture), 200, 360);
            Assert.InRange(Hud(output)[1], 59.8, 60.2);
            string line2 = Sat("ISS").Line2;
            Assert.Equal(69, line2.Length);
            // The inclination field (0-based 8, eight wide) is fixed-width with leading zeros, so
            // the typed 60 must read "060.0000".
            Assert.Equal("060.0000", line2.Substring(8, 8));
            // The mean-anomaly field (0-based 43, eight wide) must land within 0.1 of the typed
            // 300. This relies on the ISS orbit being near-circular, so mean and true anomaly stay
            // close.
            Assert.InRange(double.Parse(line2.Substring(43, 8), CultureInfo.InvariantCulture), 299.9, 300.1);
        }

        [Fact]
        public void EditingRefusesALowSemiMajorAxisRevivesACrashedSatelliteAndTakesAClearedStationField()
        {
            string[] iss = PlayerRun.Iss();
            // s and g are the command prefixes for typing into the satellite edit form and the
            // station add form.
            string s = "type Canvas/EditSatellite/", g = "type Canvas/AddStationMenu/";
            string output = PlayerRun.Run(PlayerRun.Login + OpenTle + AddTle("Old", iss[0].Substring(0, 18) + "20" + iss[0].Substring(20), iss[1])
                + "click Satellites/Old\nwait 3\nclick Canvas/InfoBox/Edit\n" + s + "SemiMajor 6000\nclick Canvas/EditSatellite/Save\nwait 0.2\n"
                + "show Canvas/EditSatellite/SemiMajor\n" + s + "SemiMajor 42164\nclick Canvas/EditSatellite/Save\nwait 1\n"
                + "click Planets/Earth\nwait 3\nclick Canvas/AddStation\n" + g + "Name Kiruna\n" + g + "Latitude 67.86\n" + g + "Longitude 20.96\n"
                + "click Canvas/AddStationMenu/Add\nwait 0.3\nclick Planets/Earth/Kiruna\nwait 3\nclick Canvas/InfoBox/Edit\n"
                + "type Canvas/EditStation/latitudeField\nclick Canvas/EditStation/Save\nwait 0.3\n", PlayerRun.NewHome());
            // Below the 6578 km limit Save is off, so the form stays open.
            Assert.Contains("Canvas/EditSatellite/SemiMajor [InputField] = 6000", output);
            // The decayed satellite, raised to a geostationary orbit, flies again.
            SatellitePropagator old = Sat("Old");
            Assert.False(old.Crashed);
            // The typed 42164 km minus the 6378.137 km equatorial radius is about 35786 km, which
            // lies in this range.
            Assert.InRange(old.Altitude, 35000, 36600);
            // An emptied latitude is taken as 0, as the form's check takes it.
            GroundstationPropagator station = GameObject.Find("Planets/Earth/Kiruna").GetComponent<GroundstationPropagator>();
            // The latitude command carries no value, which leaves the field empty.
            Assert.Equal(0, station.Lat);
            // The edit form is gone, which shows that Save accepted the emptied field.
            Assert.Null(GameObject.Find("Canvas/EditStation"));
        }
    }
}
