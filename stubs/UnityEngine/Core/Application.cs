// Stand-in for the Unity engine: Application (paths, version, OpenURL, Quit).
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Application
    {
        static string s_Data, s_Persistent;
        public static string dataPath => s_Data ??= AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string persistentDataPath
        {
            get
            {
                if (s_Persistent == null)
                {
                    s_Persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "PelbeRa");
                    Directory.CreateDirectory(s_Persistent);
                }
                return s_Persistent;
            }
        }
        public static void SetPaths(string data, string persistent)
        {
            s_Data = data; s_Persistent = persistent;
            if (persistent != null) Directory.CreateDirectory(persistent);
        }
        public static string version
        {
            get
            {
                string v = EngineLoop.s_Game.Length > 0 ? EngineLoop.s_Game[0].GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion : null;
                return string.IsNullOrEmpty(v) ? "1.0" : v.Split('+')[0];
            }
        }
        /// <summary>
        /// OpenURL only writes the address to standard output in this stub, whereas Unity hands it
        /// to the system's default handler, such as a web browser.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL " + url);
        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
            if (!EngineLoop.s_InFrame) EngineLoop.SendQuit();
        }
    }
}
