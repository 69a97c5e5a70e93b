using System;

// Double-precision 3-vector for orbital states (km, km/s), with the Vector3-like members the project uses.
public struct Vector3d
{
    public double x, y, z;

    public Vector3d(double x, double y, double z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public double magnitude => Math.Sqrt(x * x + y * y + z * z);

    public Vector3d normalized => Normalize(this);

    public static double Dot(Vector3d a, Vector3d b) => a.x * b.x + a.y * b.y + a.z * b.z;

    // t is clamped to [0, 1], as Vector3.Lerp does.
    public static Vector3d Lerp(Vector3d a, Vector3d b, double t)
    {
        t = Mathd.Clamp(t, 0, 1);
        return new Vector3d(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    // A vector too short to give a direction normalises to zero, as Vector3.Normalize does.
    public static Vector3d Normalize(Vector3d v)
    {
        double m = v.magnitude;
        return m > 1E-15 ? v / m : new Vector3d();
    }

    public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);

    public static Vector3d operator *(Vector3d a, double d) => new Vector3d(a.x * d, a.y * d, a.z * d);

    public static Vector3d operator /(Vector3d a, double d) => new Vector3d(a.x / d, a.y / d, a.z / d);
}
