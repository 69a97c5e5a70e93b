using System;
using System.IO;
using System.Linq;

namespace Tests
{
    /// <summary>Runs the player in-process on typed commands and returns what it printed.</summary>
    static class PlayerRun
    {
        public static string NewHome()
        {
            string home = Path.Combine(Path.GetTempPath(), "pelbera-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            return home;
        }

        /// <summary>
        /// A copy of the build's data files in the home folder, to edit before a run that uses it
        /// (Application.SetPaths); returns its path.
        /// </summary>
        public static string DataCopy(string home)
        {
            string data = Path.Combine(home, "Data");
            foreach (string file in Directory.GetFiles(Path.Combine(UnityEngine.Application.dataPath, "Resources"), "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(data, Path.GetRelativePath(UnityEngine.Application.dataPath, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return data;
        }

        /// <summary>Runs the action in a locale whose decimal separator is a comma (de-DE).</summary>
        public static void WithCommaDecimals(Action action)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { action(); }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        }

        public static string Run(string commands, string home)
        {
            StringWriter text = new StringWriter();
            TextWriter output = TextWriter.Synchronized(text);
            TextWriter oldOut = Console.Out, oldError = Console.Error;
            Console.SetOut(output);
            Console.SetError(output);
            try { Player.Run(new StringReader(commands), home); }
            finally { Console.SetOut(oldOut); Console.SetError(oldError); }
            return text.ToString();
        }

        /// <summary>
        /// The service stand-in's ISS lines with the run's date as their epoch and line 1's checksum
        /// made again, as a user types a fresh TLE: SGP4 decays elements months past their epoch.
        /// </summary>
        public static string[] Iss()
        {
            string dir = AppContext.BaseDirectory, file = "stubs/SpaceData/tle/payload.txt";
            while (!File.Exists(Path.Combine(dir, file))) dir = Path.GetDirectoryName(dir);
            string[] lines = File.ReadAllLines(Path.Combine(dir, file)).Select(l => l.Trim()).ToArray();
            int i = Array.IndexOf(lines, "0 ISS (ZARYA)");
            DateTime today = DateTime.UtcNow;
            string line1 = lines[i + 1].Substring(0, 18) + today.ToString("yy") + today.DayOfYear.ToString("000") + ".00000000" + lines[i + 1].Substring(32, 36);
            return new[] { line1 + line1.Sum(c => char.IsDigit(c) ? c - '0' : c == '-' ? 1 : 0) % 10, lines[i + 2] };
        }

        public const string Login = "wait 11\ntype Canvas/Menus/Login/UserField demo\ntype Canvas/Menus/Login/PassField spacedata\nclick Canvas/Menus/Login/LoginButton\nwait 9\n";
    }
}
