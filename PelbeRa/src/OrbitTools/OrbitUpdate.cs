using System;

namespace OrbitTools
{
    // Two-body helpers: classical elements from a state vector, and universal-variable (Kepler)
    // propagation about the Sun, after Vallado, Fundamentals of Astrodynamics and Applications.
    public class OrbitUpdate
    {
        const double SunMu = 1.32712440018E11;   // km^3/s^2
        const double Small = 1.0E-8;

        // Angles in radians in [0, 2pi). An angle that a circular or equatorial orbit leaves
        // undefined is 0, and nu is then measured from the node (arglat) or the x axis (truelon).
        // a is infinite for a parabola.
        public void rv2coe(Vector3d r, Vector3d v, double mu, out double p, out double a, out double ecc, out double incl,
            out double raan, out double argp, out double nu, out double m, out double arglat, out double truelon, out double lonper)
        {
            double rmag = r.magnitude, vmag = v.magnitude, rv = Vector3d.Dot(r, v);
            var h = new Vector3d(r.y * v.z - r.z * v.y, r.z * v.x - r.x * v.z, r.x * v.y - r.y * v.x);
            double hmag = h.magnitude;
            double c1 = vmag * vmag - mu / rmag;
            var e = new Vector3d((c1 * r.x - rv * v.x) / mu, (c1 * r.y - rv * v.y) / mu, (c1 * r.z - rv * v.z) / mu);
            ecc = e.magnitude;
            double sme = vmag * vmag / 2.0 - mu / rmag;
            a = Math.Abs(sme) > Small ? -mu / (2.0 * sme) : double.PositiveInfinity;
            p = hmag * hmag / mu;
            incl = Math.Acos(Mathd.Clamp(h.z / hmag, -1, 1));
            bool circular = ecc < Small, equatorial = incl < Small || Math.Abs(incl - Math.PI) < Small;

            // Node vector n = k x h = (-h.y, h.x, 0).
            raan = equatorial ? 0.0 : Side(Angle(-h.y, h.x, 0, 1, 0, 0), h.x < 0);
            argp = circular || equatorial ? 0.0 : Side(Angle(-h.y, h.x, 0, e.x, e.y, e.z), e.z < 0);
            arglat = equatorial ? 0.0 : Side(Angle(-h.y, h.x, 0, r.x, r.y, r.z), r.z < 0);
            lonper = circular || !equatorial ? 0.0 : Side(Side(Math.Acos(Mathd.Clamp(e.x / ecc, -1, 1)), e.y < 0), incl > Math.PI / 2);
            truelon = circular && equatorial ? Side(Side(Math.Acos(Mathd.Clamp(r.x / rmag, -1, 1)), r.y < 0), incl > Math.PI / 2) : 0.0;
            nu = circular ? (equatorial ? truelon : arglat) : Side(Angle(e.x, e.y, e.z, r.x, r.y, r.z), rv < 0);

            // Mean anomaly from the eccentric (or hyperbolic / parabolic) anomaly.
            if (circular) m = nu;
            else if (ecc < 1.0 - 1.0E-6)
            {
                double ea = Math.Atan2(Math.Sqrt(1 - ecc * ecc) * Math.Sin(nu), ecc + Math.Cos(nu));
                m = ea - ecc * Math.Sin(ea);
            }
            else if (ecc > 1.0 + 1.0E-6)
            {
                double f = 2.0 * Math.Atanh(Math.Sqrt((ecc - 1) / (ecc + 1)) * Math.Tan(nu / 2));
                m = ecc * Math.Sinh(f) - f;
            }
            else
            {
                double b = Math.Tan(nu / 2);
                m = b + b * b * b / 3.0;
            }
            if (ecc < 1.0) m = (m % Globals.TwoPi + Globals.TwoPi) % Globals.TwoPi;
        }

        static double Angle(double ax, double ay, double az, double bx, double by, double bz) =>
            Math.Acos(Mathd.Clamp((ax * bx + ay * by + az * bz) / Math.Sqrt((ax * ax + ay * ay + az * az) * (bx * bx + by * by + bz * bz)), -1, 1));

        static double Side(double angle, bool far) => far ? Globals.TwoPi - angle : angle;

        // Moves a heliocentric state (km, km/s) from one date to another on its conic.
        public static void UVPropagate(ref Vector3d pos, ref Vector3d vel, DateTime from, DateTime to)
        {
            double dt = (to - from).TotalSeconds;
            if (dt == 0) return;
            double r0 = pos.magnitude, rv = Vector3d.Dot(pos, vel), sqmu = Math.Sqrt(SunMu);
            double alpha = 2.0 / r0 - Vector3d.Dot(vel, vel) / SunMu;   // 1/a
            double chi;
            if (alpha * r0 > 1.0E-6)
            {
                // Whole revolutions of an ellipse are dropped.
                double period = Globals.TwoPi / (sqmu * Math.Pow(alpha, 1.5));
                dt %= period;
                chi = sqmu * dt * alpha;
            }
            else if (alpha * r0 < -1.0E-6)
            {
                double a = 1.0 / alpha, s = Math.Sign(dt);
                chi = s * Math.Sqrt(-a) * Math.Log(-2.0 * SunMu * alpha * dt / (rv + s * Math.Sqrt(-SunMu * a) * (1.0 - r0 * alpha)));
            }
            else chi = sqmu * dt / r0;

            double psi = 0, c2 = 0.5, c3 = 1.0 / 6.0, r = r0;
            for (int i = 0; i < 100; i++)
            {
                psi = chi * chi * alpha;
                c2 = CStumpff(psi);
                c3 = SStumpff(psi);
                r = chi * chi * c2 + rv / sqmu * chi * (1.0 - psi * c3) + r0 * (1.0 - psi * c2);
                double step = (sqmu * dt - chi * chi * chi * c3 - rv / sqmu * chi * chi * c2 - r0 * chi * (1.0 - psi * c3)) / r;
                chi += step;
                if (Math.Abs(step) < 1.0E-12 * Math.Max(1.0, Math.Abs(chi))) break;
            }

            double f = 1.0 - chi * chi * c2 / r0, g = dt - chi * chi * chi * c3 / sqmu;
            double fdot = sqmu * chi * (psi * c3 - 1.0) / (r * r0), gdot = 1.0 - chi * chi * c2 / r;
            Vector3d p0 = pos, v0 = vel;
            pos = new Vector3d(f * p0.x + g * v0.x, f * p0.y + g * v0.y, f * p0.z + g * v0.z);
            vel = new Vector3d(fdot * p0.x + gdot * v0.x, fdot * p0.y + gdot * v0.y, fdot * p0.z + gdot * v0.z);
        }

        // Stumpff function c2(psi) = (1 - cos sqrt psi) / psi; near 0 its series, which avoids the
        // cancellation of the closed form.
        public static double CStumpff(double psi)
        {
            if (psi > 1.0E-2) return (1.0 - Math.Cos(Math.Sqrt(psi))) / psi;
            if (psi < -1.0E-2) return (1.0 - Math.Cosh(Math.Sqrt(-psi))) / psi;
            return 1.0 / 2.0 - psi * (1.0 / 24.0 - psi * (1.0 / 720.0 - psi / 40320.0));
        }

        // Stumpff function c3(psi) = (sqrt psi - sin sqrt psi) / sqrt(psi^3).
        public static double SStumpff(double psi)
        {
            if (psi > 1.0E-2)
            {
                double s = Math.Sqrt(psi);
                return (s - Math.Sin(s)) / (s * psi);
            }
            if (psi < -1.0E-2)
            {
                double s = Math.Sqrt(-psi);
                return (Math.Sinh(s) - s) / (-s * psi);
            }
            return 1.0 / 6.0 - psi * (1.0 / 120.0 - psi * (1.0 / 5040.0 - psi / 362880.0));
        }
    }
}
