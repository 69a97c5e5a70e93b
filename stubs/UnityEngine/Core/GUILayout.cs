// Stand-in for the Unity engine: GUILayout (immediate-mode GUI called from OnGUI; draws nothing).
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void Label(string text) { }
    }
}
