// Stand-in for the Vectrosity plug-in: VectorLine (a line's points, colours and state; draws nothing) and LineType.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete, Points }

    [Serializable]
    public class VectorLine
    {
        public string name;
        public List<Vector2> points2;
        public LineType lineType;
        public bool active = true;
        Color lineColor = Color.white;
        List<Color> colors = new List<Color>();

        public VectorLine(string name, List<Vector2> points, float width) : this(name, points, width, LineType.Discrete) { }

        public VectorLine(string name, List<Vector2> points, float width, LineType lineType)
        {
            this.name = name;
            points2 = points;
            this.lineType = lineType;
        }

        public Color color
        {
            get { return lineColor; }
            set { lineColor = value; for (int i = 0; i < colors.Count; i++) colors[i] = value; }
        }

        int SegmentCount
        {
            get
            {
                int n = points2 == null ? 0 : points2.Count;
                return lineType == LineType.Continuous ? Math.Max(n - 1, 0) : lineType == LineType.Discrete ? n / 2 : n;
            }
        }

        public void SetColor(Color c, int index)
        {
            while (colors.Count <= index) colors.Add(lineColor);
            colors[index] = c;
        }

        // Rebuilding the mesh in Vectrosity: here the segment colours follow the point count.
        public void Draw()
        {
            int n = SegmentCount;
            while (colors.Count < n) colors.Add(lineColor);
            if (colors.Count > n) colors.RemoveRange(n, colors.Count - n);
        }
    }
}
