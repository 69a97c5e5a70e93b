// Stand-in for the Unity engine: Material and Shader (hold their properties; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        internal Object owner; // the Renderer whose own instance this is

        public Shader shader { get; set; }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (KeyValuePair<string, object> p in source.props) props[p.Key] = p.Value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out object v) && v is Color c ? c : Color.white;
        public void SetFloat(string name, float value) => props[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => props[name + "_ST.offset"] = value;
    }

    public sealed class Shader : Object
    {
        Shader() { }

        // Every name is found: the stand-in has no shader files to miss.
        public static Shader Find(string name) => new Shader { name = name };
    }
}
