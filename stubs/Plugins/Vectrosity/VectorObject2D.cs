// Stand-in for the Vectrosity plug-in: VectorObject2D, the component that holds a canvas VectorLine.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public class VectorObject2D : MonoBehaviour
    {
        public VectorLine vectorLine = new VectorLine("Line", new List<Vector2>(), 2f);
    }
}
