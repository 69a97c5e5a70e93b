// Stand-in for the Unity engine: Mesh (vertices, indices, colours, bounds, CombineMeshes), CombineInstance.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology { LineStrip = 4 }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Color[] cols = new Color[0];
        int[] indices = new int[0];
        internal Object owner; // the MeshFilter whose own instance this is

        public Mesh() { }

        internal Mesh CopyFor(Object newOwner) => new Mesh
        {
            name = name + " Instance", verts = verts, cols = cols, indices = indices, owner = newOwner
        };

        // Arrays are copied in and out, as Unity does, so the stored ones are never changed in place.
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])value.Clone(); }
        public Color[] colors { get => (Color[])cols.Clone(); set => cols = (Color[])value.Clone(); }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds = true)
        {
            this.indices = (int[])indices.Clone();
        }

        public void Clear()
        {
            verts = new Vector3[0];
            cols = new Color[0];
            indices = new int[0];
        }

        public Bounds bounds => RenderMaths.Enclose(verts);

        // Merges the meshes into this one, their vertices moved by each instance's matrix.
        public void CombineMeshes(CombineInstance[] combine)
        {
            var v = new List<Vector3>();
            var c = new List<Color>();
            var ix = new List<int>();
            bool anyColours = false;
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int first = v.Count;
                foreach (Vector3 p in m.verts) v.Add(ci.transform.MultiplyPoint3x4(p));
                anyColours |= m.cols.Length > 0;
                for (int i = 0; i < m.verts.Length; i++) c.Add(i < m.cols.Length ? m.cols[i] : Color.white);
                foreach (int i in m.indices) ix.Add(first + i);
            }
            verts = v.ToArray();
            cols = anyColours ? c.ToArray() : new Color[0];
            indices = ix.ToArray();
        }
    }
}
