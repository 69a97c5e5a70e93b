// Stand-in for the Unity engine: ParticleSystem, Animator, VideoPlayer (hold their state; nothing moves on screen).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        MinMaxGradient startColor = new MinMaxGradient(Color.white);

        /// <summary>
        /// Play has an empty body here, whereas Unity starts the system emitting particles.
        /// </summary>
        public void Play() { }
        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    public sealed class Animator : Behaviour
    {
        internal string stateName;
        public void Play(string stateName) => this.stateName = stateName;
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public float targetCameraAlpha { get; set; } = 1f;
    }
}
