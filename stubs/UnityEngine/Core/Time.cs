// Stand-in for the Unity engine: Time (the frame clock, advanced by EngineLoop.Frame).
namespace UnityEngine
{
    public static class Time
    {
        static float s_LevelLoad;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeSinceLevelLoad => time - s_LevelLoad;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            frameCount++;
        }
        internal static void LevelLoaded() => s_LevelLoad = time;
        internal static void Reset() { deltaTime = time = s_LevelLoad = 0f; frameCount = 0; }
    }
}
