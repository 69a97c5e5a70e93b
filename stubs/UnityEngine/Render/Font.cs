// Stand-in for the Unity engine: Font, CharacterInfo, FontStyle (glyph advances from an Arial-like width table).
namespace UnityEngine
{
    public enum FontStyle { Normal }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance { get; set; }
    }

    public sealed class Font : Object
    {
        public Font(string name) { this.name = name; }

        public int fontSize { get; } = 16;

        // A dynamic font: every character can be requested, so nothing needs recording.
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            if (size == 0) size = fontSize;
            float em = "ijl.,:;'!|".IndexOf(ch) >= 0 ? 0.25f
                : "frtI()[]-/ \"".IndexOf(ch) >= 0 ? 0.33f
                : "mwMW@%".IndexOf(ch) >= 0 ? 0.85f
                : char.IsUpper(ch) ? 0.68f : 0.56f;
            info = new CharacterInfo { index = ch, size = size, style = style, advance = (int)System.Math.Round(em * size) };
            return true;
        }
    }
}
