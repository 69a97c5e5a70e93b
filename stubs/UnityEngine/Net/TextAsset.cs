// Stand-in for the Unity engine: TextAsset (a text or binary file loaded from Resources).
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] content;

        internal TextAsset(byte[] content) { this.content = content; }

        public string text => new StreamReader(new MemoryStream(content)).ReadToEnd();
    }
}
