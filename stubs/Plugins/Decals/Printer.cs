// Stand-in for the decal plug-in's Printer base (PelbeRa.Decals): places a copy of a decal prefab at a hit.
using UnityEngine;

namespace PelbeRa.Decals
{
    public abstract class Printer : MonoBehaviour
    {
        public ProjectionRenderer print;
        public bool parentToSurface = true;

        public void Print(Vector3 position, Quaternion rotation, Transform surface, int layer)
        {
            if (print == null) return;
            GameObject copy = Instantiate(print.gameObject);
            if (parentToSurface && surface != null) copy.transform.parent = surface;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.layer = layer;
            copy.SetActive(true);
        }
    }
}
