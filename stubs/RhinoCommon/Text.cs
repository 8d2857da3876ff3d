// Stand-in for RhinoCommon's Rhino.Geometry.TextEntity and TextJustification.
// Simplifications: no font metrics and no text runs. The text box is estimated in the entity's plane:
// each character is 0.6 x TextHeight wide (the longest line counts), each line is TextHeight high,
// and the box is placed by the justification. IsAllBold/IsAllItalic read the entity's Font.
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    public enum TextJustification
    {
        BottomLeft,
        BottomCenter,
        BottomRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        TopLeft,
        TopCenter,
        TopRight
    }

    public class TextEntity : GeometryBase
    {
        public TextEntity()
        {
        }

        public double TextHeight { get; set; } = 1.0;
        public Plane Plane { get; set; } = Plane.WorldXY;
        public string PlainText { get; set; } = string.Empty;
        public TextJustification Justification { get; set; } = TextJustification.BottomLeft;
        public Font Font { get; set; } = new Font("Arial", Font.FontWeight.Normal, Font.FontStyle.Upright, false, false);

        public bool IsAllBold() => Font != null && Font.Bold;

        public bool IsAllItalic() => Font != null && Font.Italic;

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            string[] lines = (PlainText ?? string.Empty).Split('\n');
            double width = lines.Max(l => l.TrimEnd('\r').Length) * 0.6 * TextHeight;
            double height = lines.Length * TextHeight;
            string name = Justification.ToString();
            double x = name.EndsWith("Left") ? 0 : name.EndsWith("Center") ? -width / 2 : -width;
            double y = name.StartsWith("Bottom") ? 0 : name.StartsWith("Middle") ? -height / 2 : -height;
            Plane plane = Plane;
            return new BoundingBox(new[]
            {
                plane.PointAt(x, y), plane.PointAt(x + width, y),
                plane.PointAt(x + width, y + height), plane.PointAt(x, y + height)
            });
        }

        public override bool Transform(Transform xform)
        {
            Plane plane = Plane;
            bool done = plane.Transform(xform);
            Plane = plane;
            return done;
        }

        public override GeometryBase Duplicate() => (TextEntity)MemberwiseClone();
    }
}
