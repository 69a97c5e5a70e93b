using System;

namespace OrbitTools
{
    // A UTC instant as a Julian date.
    public class Julian
    {
        static readonly DateTime J2000 = new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc);

        public Julian(DateTime utc)
        {
            Date = (utc - J2000).TotalDays + 2451545.0;
        }

        public double Date { get; private set; }

        // Greenwich mean sidereal time in radians (IAU 1982 model).
        public double ToGmst()
        {
            double t = (Date - 2451545.0) / 36525.0;
            double sec = 67310.54841 + (876600.0 * 3600.0 + 8640184.812866) * t + 0.093104 * t * t - 6.2E-6 * t * t * t;
            double g = (sec * Globals.Deg2Rad / 240.0) % Globals.TwoPi;
            return g < 0 ? g + Globals.TwoPi : g;
        }
    }
}
