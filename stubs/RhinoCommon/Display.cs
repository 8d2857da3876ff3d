// Stand-in for RhinoCommon's Rhino.Display: DisplayPipeline, DisplayMaterial and PointStyle.
// Simplification: nothing is rendered. The pipeline keeps each draw call it gets (kind, geometry,
// colour, size or material) in its Calls list, so that a run can read back what would be drawn.
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum PointStyle
    {
        Simple,
        ControlPoint,
        ActivePoint,
        RoundControlPoint,
        RoundActivePoint,
        X,
        Circle,
        Square
    }

    public class DisplayMaterial
    {
        public DisplayMaterial(Color diffuse, double transparency)
        {
            Diffuse = diffuse;
            Transparency = transparency;
        }

        public Color Diffuse { get; set; }
        public double Transparency { get; set; }
    }

    public class DisplayPipeline
    {
        public class DrawCall
        {
            public string Kind;
            public object Geometry;
            public Color Color;
            public double Size;
            public DisplayMaterial Material;
        }

        public List<DrawCall> Calls { get; } = new List<DrawCall>();

        private void Keep(string kind, object geometry, Color color, double size = 0, DisplayMaterial material = null)
        {
            Calls.Add(new DrawCall { Kind = kind, Geometry = geometry, Color = color, Size = size, Material = material });
        }

        public void DrawCurve(Curve curve, Color color, int thickness) => Keep("Curve", curve, color, thickness);

        public void DrawPoint(Point3d point, PointStyle style, float radius, Color color) => Keep("Point " + style, point, color, radius);

        public void DrawBrepShaded(Brep brep, DisplayMaterial material) => Keep("BrepShaded", brep, material.Diffuse, 0, material);

        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) => Keep("MeshShaded", mesh, material.Diffuse, 0, material);

        /// <summary>
        /// RhinoCommon draws this mesh in its own vertex colours; the stub records Color.Empty, so
        /// the kept colour says nothing about them.
        /// </summary>
        public void DrawMeshFalseColors(Mesh mesh) => Keep("MeshFalseColors", mesh, Color.Empty);

        public void DrawText(TextEntity text, Color color) => Keep("Text", text, color, text.TextHeight);
    }
}
