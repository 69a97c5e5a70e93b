/*
 * Wraps an Orbit built from a Tle under a display name and forwards position queries, by UTC time
 * or by mpe, to that Orbit.
 */
using System;

namespace OrbitTools
{
    public class SatMov
    {
        public SatMov(Tle tle, string name = "")
        {


            Orbit = new Orbit(tle);

            // The default empty name falls back to the orbit's SatName; a null name is not equal
            // to Empty and is stored as given.
            if (name == string.Empty)
            {
                Name = Orbit.SatName;
            }
            else
            {
                Name = name;
            }
        }

        public string Name { get; private set; }

        public Orbit Orbit { get; private set; }

        public EciTime PositionEci(DateTime utc)
        {
            return Orbit.PositionEci(utc);
        }

        public EciTime PositionEci(double mpe)
        {        
            return Orbit.PositionEci(mpe);          
        }


    }
}
