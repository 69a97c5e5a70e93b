/*
 * Tests the OrbitTools library directly, without the player. Each Orbit is built from TLE lines,
 * and its position and velocity (in km and km/s) are compared with reference vectors for
 * near-Earth SGP4 and for deep-space SDP4 orbits. A separate test converts an inertial position to
 * geodetic coordinates through sidereal time.
 */
using System;
using OrbitTools;
using Xunit;

namespace Tests
{
    public class OrbitToolsTests
    {
        /// <summary>
        /// A near-equatorial element set at about one revolution per day, which sends propagation
        /// down the deep-space path.
        /// </summary>
        const string GeoL1 = "1 28626U 05008A   06176.46683397 -.00000205  00000-0  10000-3 0  2190";
        const string GeoL2 = "2 28626   0.0019 286.9433 0000335  13.7918  55.6504  1.00270176  4891";

        /// <summary>
        /// The element-set name is irrelevant to propagation, so it is left empty.
        /// </summary>
        static Orbit Make(string l1, string l2) => new Orbit(new Tle("", l1, l2));

        /// <summary>
        /// Compares each component within an absolute tolerance, position in km and velocity in
        /// km/s. It also requires that the propagator has not flagged re-entry.
        /// </summary>
        static void Near(double[] expected, EciTime e, double tolKm, double tolKms)
        {
            Assert.Equal(expected[0], e.Position.x, tolKm);
            Assert.Equal(expected[1], e.Position.y, tolKm);
            Assert.Equal(expected[2], e.Position.z, tolKm);
            Assert.Equal(expected[3], e.Velocity.x, tolKms);
            Assert.Equal(expected[4], e.Velocity.y, tolKms);
            Assert.Equal(expected[5], e.Velocity.z, tolKms);
            Assert.False(e.Reentered);
        }

        // Vallado et al. (2006) verification case 00005 (SGP4, near Earth) at 0 and 360 minutes.
        [Fact]
        public void Sgp4MatchesVerificationVectors()
        {
            var o = Make("1 00005U 58002B   00179.78495062  .00000023  00000-0  28098-4 0  4753",
                         "2 00005  34.2682 348.7242 1859667 331.7664  19.3264 10.82419157413667");
            // The double overload takes minutes since the epoch.
            Near(new[] { 7022.46529266, -1400.08296755, 0.03995155, 1.893841015, 6.405893759, 4.534807250 }, o.PositionEci(0.0), 1e-4, 1e-7);
            Near(new[] { -7154.03120202, -3783.17682504, -3536.19412294, 4.741887409, -4.151817765, -2.093935425 }, o.PositionEci(360.0), 1e-4, 1e-7);
            // The DateTime overload, fed the epoch plus 360 minutes, must land on the same
            // vectors; it gets the looser tolerances.
            Near(new[] { -7154.03120202, -3783.17682504, -3536.19412294, 4.741887409, -4.151817765, -2.093935425 }, o.PositionEci(o.EpochTime.AddMinutes(360)), 1e-3, 1e-6);
        }

        // SDP4: 24 h resonance with the low-inclination (Lyddane) periodics, and 12 h Molniya resonance.
        // Reference values from Vallado's reference implementation (improved mode).
        [Fact]
        public void Sdp4GivesGeoAndMolniyaOrbits()
        {
            var geo = Make(GeoL1, GeoL2);
            Near(new[] { 42119.96263499, -1925.77567263, -0.19827433, 0.140521206, 3.071541613, 0.000179561 }, geo.PositionEci(1440.0), 1e-4, 1e-7);
            Near(new[] { -31101.05591752, -28476.55991027, -123.68458477, 2.076322343, -2.267550084, 0.004061313 }, geo.PositionEci(100000.0), 1e-3, 1e-7);
            // 1440 minutes divided by 1.00270176 revolutions per day gives about 1436.13 minutes,
            // one sidereal day.
            Assert.Equal(1436.1, geo.OrbitPeriod.TotalMinutes, 0.5);
            // Three days on, the orbit radius must stay within 100 km of the geostationary 42164
            // km.
            Assert.Equal(42164, geo.PositionEci(4320.0).Position.magnitude, 100.0);

            var mol = Make("1 08195U 75081A   06176.33215444  .00000099  00000-0  11873-3 0   813",
                           "2 08195  64.1586 279.0717 6877146 264.7651  20.2257  2.00491383225656");
            Near(new[] { 2890.80638268, -15446.43952300, 948.77010176, 2.654407490, -2.909344895, 4.486437362 }, mol.PositionEci(1440.0), 1e-4, 1e-7);
            Near(new[] { 15901.74863656, -16948.56229679, 31867.15575939, 0.830765881, 1.175672868, 1.769995635 }, mol.PositionEci(100000.0), 1e-3, 1e-7);
            double min = double.MaxValue, max = 0;
            // Sampling every 5 minutes over 2880 minutes covers about four revolutions at 2 per
            // day, so both perigee and apogee are passed more than once.
            for (double t = 0; t < 2880; t += 5)
            {
                double r = mol.PositionEci(t).Position.magnitude;
                min = Math.Min(min, r);
                max = Math.Max(max, r);
            }
            Assert.InRange(min, 7800, 8800);    // a(1 - e) ~ 8290 km
            Assert.InRange(max, 44000, 45200);  // a(1 + e) ~ 44730 km
        }

        // At J2000.0 the sidereal angle is 280.4606 deg, so the inertial x axis lies at 79.5394 deg east.
        [Fact]
        public void GeoFromEciUsesSiderealTime()
        {
            var date = new Julian(new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc));
            // A point on the inertial x axis 6478.135 km out, with zero velocity, so at the
            // equator it should read 100 km in altitude.
            var geo = new Geo(new Eci(new Vector3d(6478.135, 0, 0), new Vector3d()), date);
            Assert.Equal(79.5394, geo.LongitudeRad * Globals.Rad2Deg, 0.001);
            Assert.Equal(0, geo.LatitudeRad, 1e-9);
            Assert.Equal(100, geo.Altitude, 1e-6);
            // A point on the z axis 10 km beyond a 6356.75 km polar radius should read latitude 90
            // and altitude 10.
            var pole = new Geo(new Eci(new Vector3d(0, 0, 6356.75 + 10), new Vector3d()), date);
            Assert.Equal(90, pole.LatitudeRad * Globals.Rad2Deg, 1e-6);
            Assert.Equal(10, pole.Altitude, 0.01);
        }
    }
}
