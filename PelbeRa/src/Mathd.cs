// Double-precision counterparts of the Mathf helpers the project uses.
public static class Mathd
{
    // t is clamped to [0, 1], as Mathf.Lerp does.
    public static double Lerp(double a, double b, double t) => a + (b - a) * Clamp(t, 0, 1);

    public static double Clamp(double value, double min, double max) => value < min ? min : value > max ? max : value;
}
