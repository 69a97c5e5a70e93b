/*
 * Computes a planet's heliocentric position from Keplerian elements that drift linearly per Julian
 * century, then places and spins the planet in the scene. Propagate applies the rates, adds the b,
 * c, s and f terms to the mean anomaly, solves Kepler's equation and rotates the orbit-plane point
 * into ecliptic coordinates. Without useIcrf it also fills V and maps the ecliptic onto Unity's
 * x-z plane. Start samples one orbital period to build the orbit line and a label. Update
 * repositions the planet each frame and turns it by GMST under the Tilt rotation.
 */
using UnityEngine;
using System;

public class PlanetPropagation : MonoBehaviour
{
    public Texture Tex;

    #region Variables

    // Keplerian-Elements
    public double a;        // Semi-major axis
    public double e;        // Eccentricity
    public double I;        // Inclination
    public double L;        // Mean longitude
    public double long_peri;// Longitude of Periapsis
    public double long_node;// Longitude of the Ascending Node

    // First Derivative - Time Dependence
    public double a_dot;
    public double e_dot;
    public double I_dot;
    public double L_dot;
    public double long_peri_dot;
    public double long_node_dot;

    // Sets Extra Inputs - Over 1800 AD
    public double b;
    public double c;
    public double s;
    public double f;

    // Identifier
    public int PlanetNumber;

    // T = Julian centuries since J2000
    double T;

    // Variables needed for other conversions
    double a_now;
    double e_now;
    double I_now;
    double L_now;
    double long_peri_now;
    double long_node_now;
    double omega;
    double M;           // Mean Anomaly

    // Constants
    const double epsilon = 23.43928; // Earth average

    // H.V and P.R
    double p;
    double r;
    double he_on_rp;
    double h_on_r;
    double nu;           // True Anomaly

    // Intermediate Parameters
    double x;
    double y;
    double z;
    double x_prime;
    double y_prime;

    // Heliocentric Ecliptic Coordinates
    double x_ecl;
    double y_ecl;
    double z_ecl;

    // Obliquity
    public float Tilt;

    Vector3 Pfloat;
    Vector3 Vfloat;

    // Cartesian
    public Vector3d P;
    public Vector3d V;
    public Quaternion Obl;
    Quaternion Rp;

    public float OrbitSteps;

    GameObject orb;

    bool useIcrf;

    JulianDate _JD;

    GameObject OrbitLine;

    #endregion

    /// <summary>
    /// Solves M = E - e·sin E in degrees: angleFactor is e in degrees, the guess is M + e°·sin M,
    /// and Newton steps run until a correction falls below 1e-5 degrees or 1000 steps pass; with e
    /// = 0 the guess equals M and the first correction is zero.
    /// </summary>
    double keplerEqnSolver(double meanAnomaly, double ecc)
    {
        double angleFactor = (180 / Math.PI) * ecc;
        double eccentricAnomaly = meanAnomaly + angleFactor * sin_deg(meanAnomaly); // Eccentric Anomaly   Initial Guess

        double deltaEccentric, remainder;

        //Newton's Method
        for (int i = 0; i < 1000; i++)
        {
            remainder = meanAnomaly - (eccentricAnomaly - angleFactor * sin_deg(eccentricAnomaly));
            deltaEccentric = remainder / (1 - ecc * cos_deg(eccentricAnomaly));
            eccentricAnomaly = eccentricAnomaly + deltaEccentric;

            if (Math.Abs(deltaEccentric) < 1e-5) break;
        }

        return eccentricAnomaly;
    }

    #region Trigonometry

    double sin_deg(double degrees)
    {
        return Math.Sin((Math.PI / 180) * degrees);
    }

    double cos_deg(double degrees)
    {
        return Math.Cos((Math.PI / 180) * degrees);
    }

    double tan_deg(double degrees)
    {
        return Math.Tan((Math.PI / 180) * degrees);
    }

    double atan_deg(double ratio)
    {
        return Math.Atan(ratio) / (Math.PI / 180);
    }

    #endregion

    double century(double t)
    {
        // t = 2451545 gives 0, and one century later gives 1.
        return (t - 2451545) / 36525;
    }

    public void Propagate(double t)
    {
        T = century(t);

        a_now = a + a_dot * T;
        e_now = e + e_dot * T;
        I_now = I + I_dot * T;
        L_now = L + L_dot * T;
        long_peri_now = long_peri + long_peri_dot * T;
        long_node_now = long_node + long_node_dot * T;

        omega = long_peri_now - long_node_now;
        // Mean anomaly is mean longitude minus longitude of perihelion plus the extra terms, which
        // vanish when b, c and s are zero.
        M = (L_now - long_peri_now + b * Math.Pow(T, 2) + c * cos_deg(f * T) + s * sin_deg(f * T));
        // Example: 400 becomes 580 % 360 - 180 = 40; C#'s % keeps the sign of a negative dividend,
        // so only values from -180 upward land in [-180, 180).
        M = (M + 180) % 360 - 180;

        // From here M holds the eccentric anomaly, which the lines below use.
        M = keplerEqnSolver(M, e_now);

        // Position in the orbit plane with perihelion on the x axis, in the units of a.
        x_prime = a_now * (cos_deg(M) - e_now);
        y_prime = a_now * Math.Sqrt(1 - Math.Pow(e_now, 2)) * sin_deg(M);

        // These rotate by the argument of perihelion, the inclination and the node longitude into
        // heliocentric ecliptic coordinates.
        x_ecl = (cos_deg(omega) * cos_deg(long_node_now) - sin_deg(omega) * sin_deg(long_node_now) * cos_deg(I_now)) * x_prime +
            (-sin_deg(omega) * cos_deg(long_node_now) - cos_deg(omega) * sin_deg(long_node_now) *
            cos_deg(I_now)) * y_prime;

        y_ecl = (cos_deg(omega) * sin_deg(long_node_now) + sin_deg(omega) * cos_deg(long_node_now) *
            cos_deg(I_now)) * x_prime + (-sin_deg(omega) * sin_deg(long_node_now) + cos_deg(omega) *
            cos_deg(long_node_now) * cos_deg(I_now)) * y_prime;

        z_ecl = (sin_deg(omega) * sin_deg(I_now)) * x_prime + (cos_deg(omega) * sin_deg(I_now)) * y_prime;

        if (useIcrf)
        {
            // Rotates about x by the fixed obliquity epsilon, turning ecliptic axes into
            // equatorial ones.
            P.x = x_ecl;
            P.y = cos_deg(epsilon) * y_ecl - sin_deg(epsilon) * z_ecl;
            P.z = sin_deg(epsilon) * y_ecl + cos_deg(epsilon) * z_ecl;

            Pfloat.x = (float)x_ecl;
            Pfloat.y = (float)P.y;
            Pfloat.z = (float)P.z;
        }
        else
        {
            // Semi-latus rectum a(1 - e²) and radius a(1 - e cos E), with a scaled by the same
            // factor OrbitalPeriod uses for a_km.
            p = a_now * 1.495978707e+8 * (1 - e_now * e_now);

            r = (a_now * 1.495978707e+8) * (1 - e_now * cos_deg(M));

            h_on_r = Math.Sqrt(1.32712440018e+11 * p) / r;

            // True anomaly from the eccentric anomaly by the half-angle tangent relation;
            // multiplying position by he_on_rp gives V's radial part.
            nu = 2 * atan_deg(Math.Sqrt((1 + e_now) / (1 - e_now)) * tan_deg(M / 2));
            he_on_rp = (Math.Sqrt(1.32712440018e+11 * p) * e_now) / (r * p) * sin_deg(nu);

            x = r * (cos_deg(long_node_now) * cos_deg(omega + nu) - sin_deg(long_node_now) * sin_deg(omega + nu) * cos_deg(I_now));
            y = r * (sin_deg(long_node_now) * cos_deg(omega + nu) + cos_deg(long_node_now) * sin_deg(omega + nu) * cos_deg(I_now));
            z = r * (sin_deg(omega + nu) * sin_deg(I_now));

            // V combines that radial part with h_on_r along the direction of motion.
            V.x = x * he_on_rp - h_on_r * (cos_deg(long_node_now) * sin_deg(omega + nu) + sin_deg(long_node_now) * cos_deg(omega + nu) * cos_deg(I_now));
            V.z = y * he_on_rp - h_on_r * (sin_deg(long_node_now) * sin_deg(omega + nu) - cos_deg(long_node_now) * cos_deg(omega + nu) * cos_deg(I_now));
            V.y = z * he_on_rp + h_on_r * (sin_deg(I_now) * cos_deg(omega + nu));


            // Y and Z are swapped, in V above and in P here, so the ecliptic plane lies on Unity's horizontal x-z plane.
            P.x = x_ecl;
            P.y = z_ecl;
            P.z = y_ecl;

            Pfloat.x = (float)x_ecl;
            Pfloat.y = (float)z_ecl;
            Pfloat.z = (float)y_ecl;
        }
    }

    public double OrbitalPeriod()
    {
        // Orbital Periods of the Planets (s)
        double a_km = (a + a_dot * century(_JD.JulianNumber())) * 1.49597871e+8;
        double period = 2 * Math.PI * Math.Sqrt((a_km * a_km * a_km) / (1.32712440018e+11));

        return period;
    }

    void Start()
    {
        _JD = JulianDate.Instance;

        Propagate(_JD.JulianNumber());

        transform.position = Pfloat * 100;

        // Earth's Tilt
        Obl.eulerAngles = Vector3.right * Tilt;

        // Scales the period by a fixed factor and divides by OrbitSteps, the Julian-date step
        // between the samples below; the int cast truncates.
        int pointCount = (int)(OrbitalPeriod() * (1.15741e-5 / OrbitSteps));
        Vector3[] points = new Vector3[pointCount + 1];
        int[] index = new int[pointCount + 1];
        Color[] colors = new Color[pointCount + 1];
        for (int i = 0; i < pointCount; i++)
        {
            index[i] = i;
            colors[i] = Color.red;

            Propagate(_JD.JulianNumber() + i * OrbitSteps);
            points[i] = Pfloat * 100;
        }
        // The extra last point repeats the first to close the loop; index and colors keep default
        // values in that slot.
        points[pointCount] = points[0];

        OrbitLine = LineManager.Instance.CreatePoints(points, index, colors);

        GameObject label = LabelManager.Instance.Create();
        label.GetComponent<TextLabel>().SetTarget(transform);
        label.GetComponent<TextLabel>().SetName(transform.name);
        label.GetComponent<TextLabel>().SetColor(Color.green);
        label.GetComponent<TextLabel>().SetOffset(1.7f);
        label.GetComponent<TextLabel>().SetDistance(0);
    }

    void Update()
    {
        Propagate(_JD.JulianNumber());

        transform.localPosition = Pfloat * 100;

        // LiveGmst is scaled by -180/π, so it is treated as radians and turned into a negative
        // angle in degrees about y.
        Rp.eulerAngles = Vector3.up * (float)(-(180 / Math.PI) * _JD.LiveGmst());

        // Obl * Rp applies the spin about y first and then the tilt.
        transform.rotation = Obl * Rp;
           
        if (Input.GetKeyDown(KeyCode.M))
        {
        }
    }
}
