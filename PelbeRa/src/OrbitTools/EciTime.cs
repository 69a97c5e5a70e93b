namespace OrbitTools
{
    // An Eci state with the instant it applies to; Reentered is set when the orbit has decayed by then.
    public sealed class EciTime : Eci
    {
        public EciTime(Vector3d position, Vector3d velocity, Julian date, bool reentered)
            : base(position, velocity)
        {
            Date = date;
            Reentered = reentered;
        }

        public Julian Date { get; private set; }

        public bool Reentered { get; private set; }
    }
}
