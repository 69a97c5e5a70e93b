// Stand-in for the decal plug-in's ProjectionRenderer (PelbeRa.Decals): the projected decal component.
using UnityEngine;

namespace PelbeRa.Decals
{
    public class ProjectionRenderer : MonoBehaviour { }
}
