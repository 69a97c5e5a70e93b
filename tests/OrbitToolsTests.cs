using System;
using OrbitTools;
using Xunit;

namespace Tests
{
    public class OrbitToolsTests
    {
        const string IssL1 = "1 25544U 98067A   17235.96491645  .00000504  00000-0  14863-4 0  9997";
        const string IssL2 = "2 25544  51.6378  10.4473 0004967 171.1019 343.0877 15.54186924 72294";
        const string GeoL1 = "1 28626U 05008A   06176.46683397 -.00000205  00000-0  10000-3 0  2190";
        const string GeoL2 = "2 28626   0.0019 286.9433 0000335  13.7918  55.6504  1.00270176  4891";

        static Orbit Make(string l1, string l2) => new Orbit(new Tle("", l1, l2));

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
            Near(new[] { 7022.46529266, -1400.08296755, 0.03995155, 1.893841015, 6.405893759, 4.534807250 }, o.PositionEci(0.0), 1e-4, 1e-7);
            Near(new[] { -7154.03120202, -3783.17682504, -3536.19412294, 4.741887409, -4.151817765, -2.093935425 }, o.PositionEci(360.0), 1e-4, 1e-7);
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
            Assert.Equal(1436.1, geo.OrbitPeriod.TotalMinutes, 0.5);
            Assert.Equal(42164, geo.PositionEci(4320.0).Position.magnitude, 100.0);

            var mol = Make("1 08195U 75081A   06176.33215444  .00000099  00000-0  11873-3 0   813",
                           "2 08195  64.1586 279.0717 6877146 264.7651  20.2257  2.00491383225656");
            Near(new[] { 2890.80638268, -15446.43952300, 948.77010176, 2.654407490, -2.909344895, 4.486437362 }, mol.PositionEci(1440.0), 1e-4, 1e-7);
            Near(new[] { 15901.74863656, -16948.56229679, 31867.15575939, 0.830765881, 1.175672868, 1.769995635 }, mol.PositionEci(100000.0), 1e-3, 1e-7);
            double min = double.MaxValue, max = 0;
            for (double t = 0; t < 2880; t += 5)
            {
                double r = mol.PositionEci(t).Position.magnitude;
                min = Math.Min(min, r);
                max = Math.Max(max, r);
            }
            Assert.InRange(min, 7800, 8800);    // a(1 - e) ~ 8290 km
            Assert.InRange(max, 44000, 45200);  // a(1 + e) ~ 44730 km
        }

        [Fact]
        public void IssTleGivesLowOrbitAndUpdateRereadsTle()
        {
            var o = Make(IssL1, IssL2);
            Assert.Equal(92.66, o.OrbitPeriod.TotalMinutes, 0.1);
            for (double t = 0; t < 93; t += 10)
            {
                EciTime e = o.PositionEci(t);
                var geo = new Geo(e, e.Date);
                Assert.InRange(geo.Altitude, 380, 430);
                Assert.InRange(Math.Abs(geo.LatitudeRad * Globals.Rad2Deg), 0, 51.9);
                Assert.Equal(7.66, e.Velocity.magnitude, 0.05);
            }
            o.Tle.TleUpdate("GEO", GeoL1, GeoL2);
            o.UpdateOrbit();
            Assert.Equal(1436.1, o.OrbitPeriod.TotalMinutes, 0.5);
            Assert.Equal("GEO", o.SatName);
        }

        // At J2000.0 the sidereal angle is 280.4606 deg, so the inertial x axis lies at 79.5394 deg east.
        [Fact]
        public void GeoFromEciUsesSiderealTime()
        {
            var date = new Julian(new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc));
            var geo = new Geo(new Eci(new Vector3d(6478.135, 0, 0), new Vector3d()), date);
            Assert.Equal(79.5394, geo.LongitudeRad * Globals.Rad2Deg, 0.001);
            Assert.Equal(0, geo.LatitudeRad, 1e-9);
            Assert.Equal(100, geo.Altitude, 1e-6);
            var pole = new Geo(new Eci(new Vector3d(0, 0, 6356.75 + 10), new Vector3d()), date);
            Assert.Equal(90, pole.LatitudeRad * Globals.Rad2Deg, 1e-6);
            Assert.Equal(10, pole.Altitude, 0.01);
        }

        // Perigee about 150 km and heavy drag: the orbit has decayed within a month (and stays so).
        [Fact]
        public void DecayedOrbitReportsReentered()
        {
            var o = Make("1 99999U 24001A   24001.00000000  .00100000  00000-0  50000-3 0  9990",
                         "2 99999  51.6000 100.0000 0010000  90.0000 270.0000 16.30000000    00");
            Assert.False(o.PositionEci(0.0).Reentered);
            Assert.True(o.PositionEci(o.EpochTime.AddDays(30)).Reentered);
            Assert.True(o.PositionEci(o.EpochTime.AddDays(365)).Reentered);
            // Perigee radius a(1 - e) ~ 6090 km lies inside the Earth: reentered at perigee, not at apogee.
            var sub = Make("1 99998U 24001A   24001.00000000  .00000000  00000-0  00000-0 0  9990",
                           "2 99998  51.6000 100.0000 1500000  90.0000   0.0000 14.00000000    00");
            Assert.True(sub.PositionEci(0.0).Reentered);
            Assert.False(sub.PositionEci(sub.OrbitPeriod.TotalMinutes / 2).Reentered);
        }

        [Fact]
        public void IsValidFormatChecksLengthAndLineNumber()
        {
            Assert.True(Tle.IsValidFormat("", Tle.Line.Zero));
            Assert.True(Tle.IsValidFormat("ISS (ZARYA)", Tle.Line.Zero));
            Assert.False(Tle.IsValidFormat("A NAME FAR LONGER THAN A TLE TITLE", Tle.Line.Zero));
            Assert.True(Tle.IsValidFormat(IssL1, Tle.Line.One));
            Assert.True(Tle.IsValidFormat(IssL2 + " \n", Tle.Line.Two));
            Assert.False(Tle.IsValidFormat(IssL1.Substring(0, 68), Tle.Line.One));
            Assert.False(Tle.IsValidFormat(IssL1 + "0", Tle.Line.One));
            Assert.False(Tle.IsValidFormat("2" + IssL1.Substring(1), Tle.Line.One));
            Assert.False(Tle.IsValidFormat(IssL2, Tle.Line.One));
            Assert.False(Tle.IsValidFormat(IssL1, Tle.Line.Two));
            Assert.False(Tle.IsValidFormat(IssL2.Replace("51.6378", "51.63x8"), Tle.Line.Two));
        }

        // Vallado, Fundamentals of Astrodynamics, Example 2-5.
        [Fact]
        public void Rv2coeGivesClassicalElements()
        {
            new OrbitUpdate().rv2coe(new Vector3d(6524.834, 6862.875, 6448.296), new Vector3d(4.901327, 5.533756, -1.976341), 398600.4418,
                out double p, out double a, out double ecc, out double incl, out double raan, out double argp, out double nu,
                out double m, out double arglat, out _, out _);
            double d = Globals.Rad2Deg;
            Assert.Equal(11067.79, p, 0.02);
            Assert.Equal(36127.34, a, 0.02);
            Assert.Equal(0.832853, ecc, 1e-6);
            Assert.Equal(87.870, incl * d, 0.001);
            Assert.Equal(227.898, raan * d, 0.001);
            Assert.Equal(53.385, argp * d, 0.001);
            Assert.Equal(92.335, nu * d, 0.001);
            Assert.Equal(7.6047, m * d, 0.001);
            Assert.Equal(145.720, arglat * d, 0.001);
        }

        [Fact]
        public void UVPropagateFollowsTheConic()
        {
            const double mu = 1.32712440018e11, au = 1.495978707e8;
            var t0 = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Circular: a quarter period forward is 90 degrees on, a quarter back is -90 degrees.
            double vc = Math.Sqrt(mu / au), quarter = Math.PI / 2 * Math.Sqrt(au * au * au / mu);
            var p = new Vector3d(au, 0, 0);
            var v = new Vector3d(0, vc, 0);
            OrbitUpdate.UVPropagate(ref p, ref v, t0, t0.AddSeconds(quarter));
            Assert.Equal(0, p.x, 1.0);
            Assert.Equal(au, p.y, 1.0);
            Assert.Equal(-vc, v.x, 1e-6);
            p = new Vector3d(au, 0, 0);
            v = new Vector3d(0, vc, 0);
            OrbitUpdate.UVPropagate(ref p, ref v, t0, t0.AddSeconds(-quarter));
            Assert.Equal(-au, p.y, 1.0);
            // Inclined ellipse (e ~ 0.25): back at the start after one period, elsewhere half-way.
            var p0 = new Vector3d(au, 0, 0);
            var v0 = new Vector3d(0, 33.0, 5.0);
            double sma = 1 / (2 / au - Vector3d.Dot(v0, v0) / mu), period = 2 * Math.PI * Math.Sqrt(sma * sma * sma / mu);
            p = p0;
            v = v0;
            OrbitUpdate.UVPropagate(ref p, ref v, t0, t0.AddSeconds(period / 2));
            Assert.Equal(2 * sma - au, p.magnitude, 10.0);
            p = p0;
            v = v0;
            OrbitUpdate.UVPropagate(ref p, ref v, t0, t0.AddSeconds(period));
            Assert.Equal(0, (p - p0).magnitude, 10.0);
            Assert.Equal(0, (v - v0).magnitude, 1e-5);
        }

        [Fact]
        public void StumpffFunctions()
        {
            Assert.Equal(Math.Cosh(1) - 1, OrbitUpdate.CStumpff(-1), 12);
            Assert.Equal(Math.Sinh(1) - 1, OrbitUpdate.SStumpff(-1), 12);
            Assert.Equal(0.5, OrbitUpdate.CStumpff(0), 12);
            Assert.Equal(1.0 / 6, OrbitUpdate.SStumpff(0), 12);
            Assert.Equal(2 / (Math.PI * Math.PI), OrbitUpdate.CStumpff(Math.PI * Math.PI), 12);
            Assert.Equal(1 / (Math.PI * Math.PI), OrbitUpdate.SStumpff(Math.PI * Math.PI), 12);
            Assert.Equal(0.5 - 2e-6 / 24, OrbitUpdate.CStumpff(2e-6), 12);
            Assert.Equal(1.0 / 6 - 2e-6 / 120, OrbitUpdate.SStumpff(2e-6), 12);
        }
    }
}
