namespace OrbitTools
{
    // Earth-centred inertial (TEME) position in km and velocity in km/s.
    public class Eci
    {
        public Eci(Vector3d position, Vector3d velocity)
        {
            Position = position;
            Velocity = velocity;
        }

        public Vector3d Position { get; private set; }

        public Vector3d Velocity { get; private set; }
    }
}
