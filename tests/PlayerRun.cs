using System;
using System.IO;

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

        public const string Login = "wait 11\ntype Canvas/Menus/Login/UserField demo\ntype Canvas/Menus/Login/PassField spacedata\nclick Canvas/Menus/Login/LoginButton\nwait 9\n";
    }
}
