// Stand-in for the Unity engine: Renderer, MeshRenderer, LineRenderer, MeshFilter, LODGroup (hold their data).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] shared = new Material[0];

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set => shared = value == null ? new Material[0] : (Material[])value.Clone();
        }

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set { Material[] m = shared.Length > 0 ? (Material[])shared.Clone() : new Material[1]; m[0] = value; shared = m; }
        }

        // As in Unity, reading these gives this renderer its own copies of the shared materials, once.
        public Material[] materials
        {
            get
            {
                Material[] m = (Material[])shared.Clone();
                for (int i = 0; i < m.Length; i++)
                    if (m[i] != null && !ReferenceEquals(m[i].owner, this))
                        m[i] = new Material(m[i]) { name = m[i].name + " (Instance)", owner = this };
                shared = m;
                return (Material[])m.Clone();
            }
            set => sharedMaterials = value;
        }

        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set => sharedMaterial = value;
        }

        public Bounds bounds => RenderMaths.ToWorld(LocalBounds(), transform.localToWorldMatrix);
        internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.zero);
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : base.LocalBounds();
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared;
        public Mesh sharedMesh { get => shared; set => shared = value; }

        // As in Unity, reading mesh gives this filter its own copy of a mesh it does not own yet.
        public Mesh mesh
        {
            get
            {
                if (shared == null) shared = new Mesh { owner = this };
                else if (!ReferenceEquals(shared.owner, this)) shared = shared.CopyFor(this);
                return shared;
            }
            set { shared = value; if (value != null && value.owner is null) value.owner = this; }
        }
    }

    public sealed class LineRenderer : Renderer
    {
        /// <summary>
        /// Bounds here come from the base Renderer, a zero-size box at the object's origin, whereas
        /// Unity's LineRenderer bounds enclose the line's points and width.
        /// </summary>
        Vector3[] points = { Vector3.zero, Vector3.forward };

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public void SetPosition(int index, Vector3 position)
        {
            Vector3[] p = (Vector3[])points.Clone();
            p[index] = position;
            points = p;
        }

        public Vector3 GetPosition(int index) => points[index];
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
        }
    }

    public sealed class LODGroup : Component
    {
        // A new group has Unity's default three levels, with no renderers.
        LOD[] lods = { new LOD(0.6f, new Renderer[0]), new LOD(0.3f, new Renderer[0]), new LOD(0.1f, new Renderer[0]) };

        public Vector3 localReferencePoint { get; set; }
        public float size { get; set; } = 1f;

        public LOD[] GetLODs()
        {
            LOD[] copy = new LOD[lods.Length];
            for (int i = 0; i < lods.Length; i++)
                copy[i] = new LOD(lods[i].screenRelativeTransitionHeight, (Renderer[])lods[i].renderers?.Clone() ?? new Renderer[0]);
            return copy;
        }

        public void SetLODs(LOD[] scenes)
        {
            lods = new LOD[scenes.Length];
            for (int i = 0; i < scenes.Length; i++)
                lods[i] = new LOD(scenes[i].screenRelativeTransitionHeight, (Renderer[])scenes[i].renderers?.Clone() ?? new Renderer[0]);
        }

        // Fits the reference point and size to the bounds of every renderer of every level.
        public void RecalculateBounds()
        {
            Bounds all = default;
            bool any = false;
            foreach (LOD l in lods)
                foreach (Renderer r in l.renderers)
                {
                    if (r == null) continue;
                    if (any) all.Encapsulate(r.bounds); else { all = r.bounds; any = true; }
                }
            if (!any) return;
            localReferencePoint = transform.InverseTransformPoint(all.center);
            Vector3 s = transform.lossyScale;
            float scale = System.Math.Max(Mathf.Abs(s.x), System.Math.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            size = System.Math.Max(all.size.x, System.Math.Max(all.size.y, all.size.z)) / (scale == 0f ? 1f : scale);
        }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// These enums have only their first two members here; Unity also has TwoSided and ShadowsOnly,
    /// UseProxyVolume and CustomProvided, and BlendProbesAndSkybox and Simple.
    /// </summary>
    public enum ShadowCastingMode { Off, On }
    public enum LightProbeUsage { Off, BlendProbes }
    public enum ReflectionProbeUsage { Off, BlendProbes }
}
