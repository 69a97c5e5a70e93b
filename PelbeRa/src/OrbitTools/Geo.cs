using System;

namespace OrbitTools
{
    // Geodetic latitude and longitude (radians, longitude east in (-pi, pi]) and height above the ellipsoid (km).
    public class Geo
    {
        public Geo(double radLat, double radLon, double kmAlt)
        {
            LatitudeRad = radLat;
            LongitudeRad = radLon;
            Altitude = kmAlt;
        }

        public Geo(Geo geo)
            : this(geo.LatitudeRad, geo.LongitudeRad, geo.Altitude)
        {
        }

        // The Earth turns under the inertial frame by the sidereal angle of the date.
        public Geo(Eci eci, Julian date)
        {
            Vector3d r = eci.Position;
            double lon = (Math.Atan2(r.y, r.x) - date.ToGmst()) % Globals.TwoPi;
            LongitudeRad = lon > Math.PI ? lon - Globals.TwoPi : lon <= -Math.PI ? lon + Globals.TwoPi : lon;

            const double e2 = Globals.F * (2.0 - Globals.F);
            double rxy = Math.Sqrt(r.x * r.x + r.y * r.y);
            double lat = Math.Atan2(r.z, rxy);
            for (int i = 0; i < 20; i++)
            {
                double prev = lat, s = Math.Sin(lat);
                lat = Math.Atan2(r.z + Globals.Re * e2 * s / Math.Sqrt(1.0 - e2 * s * s), rxy);
                if (Math.Abs(lat - prev) < 1E-12) break;
            }
            LatitudeRad = lat;
            Altitude = rxy * Math.Cos(lat) + r.z * Math.Sin(lat) - Globals.Re * Math.Sqrt(1.0 - e2 * Math.Sin(lat) * Math.Sin(lat));
        }

        public double LatitudeRad { get; private set; }

        public double LongitudeRad { get; private set; }

        public double Altitude { get; private set; }
    }
}
