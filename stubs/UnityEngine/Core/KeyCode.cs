// Stand-in for the Unity engine: KeyCode (Unity's key names and values).
namespace UnityEngine
{
    public enum KeyCode
    {
        Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B = 98, D = 100, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109, O = 111, P = 112, R = 114, S = 115, U = 117, V = 118, W = 119,
        KeypadMinus = 269, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278, PageUp = 280, PageDown = 281,
        RightShift = 303, LeftShift = 304, LeftControl = 306
    }
}
