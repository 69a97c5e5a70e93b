using System;

namespace OrbitTools
{
    // Constants shared by the orbit classes; the Earth model is WGS-72, the one SGP4 is defined with.
    public static class Globals
    {
        public const double Rad2Deg = 180.0 / Math.PI;
        public const double Deg2Rad = Math.PI / 180.0;
        public const double TwoPi = 2.0 * Math.PI;
        public const double Mu = 398600.8;           // km^3/s^2
        public const double Re = 6378.135;           // equatorial radius, km
        public const double F = 1.0 / 298.26;        // flattening
        public const double J2 = 0.001082616, J3 = -0.00000253881, J4 = -0.00000165597;
    }
}
