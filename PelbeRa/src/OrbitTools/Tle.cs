using System;
using System.Globalization;

namespace OrbitTools
{
    // A two-line element set: a name line and the two fixed-format data lines.
    public class Tle
    {
        public enum Line { Zero, One, Two }

        internal string Name;
        internal DateTime Epoch;
        internal double BStar, Incl, Raan, Ecc, ArgP, MeanAnom, MeanMotion;   // degrees, rev/day

        public Tle(string name, string line1, string line2)
        {
            TleUpdate(name, line1, line2);
        }

        // The form fields show decimal values: eccentricity with its implied point, angles in degrees.
        public string Eccentricity => Ecc.ToString();

        public string Inclination => Incl.ToString();

        public string RAAscendingNode => Raan.ToString();

        public string ArgPerigee => ArgP.ToString();

        public void TleUpdate(string name, string line1, string line2)
        {
            Name = name == null ? string.Empty : name.Trim();
            ParseLine1(line1.Trim(), out Epoch, out BStar);
            ParseLine2(line2.Trim(), out Incl, out Raan, out Ecc, out ArgP, out MeanAnom, out MeanMotion);
        }

        // The name line may be empty and holds at most 24 characters. A data line must be 69
        // characters, start with its line number and a space, and hold readable fields. The checksum
        // is not checked: the program writes its own lines with a fixed checksum digit.
        public static bool IsValidFormat(string str, Line line)
        {
            if (str == null) return false;
            str = str.Trim();
            if (line == Line.Zero) return str.Length <= 24;
            if (str.Length != 69 || str[0] != (line == Line.One ? '1' : '2') || str[1] != ' ') return false;
            try
            {
                if (line == Line.One) ParseLine1(str, out _, out _);
                else ParseLine2(str, out _, out _, out _, out _, out _, out _);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Line 1 is read by fields from column 19 on (epoch, ndot, nddot, B*, ...), so an epoch
        // written with fewer day digits still reads.
        static void ParseLine1(string line, out DateTime epoch, out double bstar)
        {
            string[] f = line.Substring(18).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int year = int.Parse(f[0].Substring(0, 2), CultureInfo.InvariantCulture);
            double day = Num(f[0].Substring(2));
            epoch = new DateTime(year < 57 ? 2000 + year : 1900 + year, 1, 1, 0, 0, 0, DateTimeKind.Utc)
                .AddTicks((long)Math.Round((day - 1.0) * TimeSpan.TicksPerDay));
            bstar = Exp(f[3]);
        }

        // Line 2 fields are read in order; the mean motion has 8 decimals and may run into the
        // revolution number.
        static void ParseLine2(string line, out double incl, out double raan, out double ecc, out double argp, out double ma, out double n)
        {
            string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            incl = Num(f[2]);
            raan = Num(f[3]);
            ecc = Num("0." + f[4]);
            argp = Num(f[5]);
            ma = Num(f[6]);
            n = Num(f[7].Substring(0, f[7].IndexOf('.') + 9));
            if (!(n > 0)) throw new FormatException("mean motion");
        }

        static double Num(string s) => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

        // Assumed-decimal exponent form: "-11606-4" is -0.11606E-4.
        static double Exp(string s)
        {
            string m = s.Substring(0, s.Length - 2);
            double v = Num("0." + m.TrimStart('+', '-')) * Math.Pow(10, int.Parse(s.Substring(s.Length - 2), CultureInfo.InvariantCulture));
            return m.StartsWith("-") ? -v : v;
        }
    }
}
