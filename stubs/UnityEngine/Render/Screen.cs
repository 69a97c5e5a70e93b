// Stand-in for the Unity engine: Screen, Display, QualitySettings, Cursor (settings held in memory).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        public static Resolution[] resolutions => new[] { Res(1280, 720), Res(1600, 900), Res(1920, 1080) };

        static Resolution Res(int w, int h) => new Resolution { width = w, height = h, refreshRate = 60 };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public sealed class Display
    {
        public static Display[] displays { get; } = { new Display() };
        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
        public static int masterTextureLimit { get; set; }
    }

    public enum CursorLockMode { None, Locked }
    public enum CursorMode { Auto }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        // The stand-in has no pointer image to change.
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    // For EngineLoop.Reset: puts the render-side static state back to its start values.
    static class RenderState
    {
        internal static void Reset()
        {
            Screen.SetResolution(1920, 1080, true);
            QualitySettings.antiAliasing = 0;
            QualitySettings.masterTextureLimit = 0;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Camera.ResetMain();
        }
    }
}

namespace UnityEngine.Assertions.Must
{
    // Placeholder so `using UnityEngine.Assertions.Must;` compiles; the project calls nothing in it.
    public static class MustExtensions { }
}
