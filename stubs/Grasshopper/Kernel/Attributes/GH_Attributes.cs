// Stand-in for the attributes of Grasshopper.Kernel.Attributes (an object's place on the canvas).
// Simplification: no drawing; a component is a box of fixed width whose height grows by one row per
// param; its input params are rows at its left edge and its outputs rows at its right edge.
using System;
using System.Drawing;

namespace Grasshopper.Kernel.Attributes
{
    internal class GH_Attributes : IGH_Attributes
    {
        private const float Row = 20f;
        private const float ParamWidth = 50f;
        private const float ComponentWidth = 150f;
        private const float FloatingWidth = 100f;

        public GH_Attributes(IGH_DocumentObject owner)
        {
            DocObject = owner;
        }

        public IGH_DocumentObject DocObject { get; }
        public IGH_Attributes Parent { get; set; }
        public PointF Pivot { get; set; }

        public RectangleF Bounds
        {
            get
            {
                if (DocObject is GH_Component component)
                {
                    int rows = Math.Max(1, Math.Max(component.Params.Input.Count, component.Params.Output.Count));
                    return new RectangleF(Pivot.X, Pivot.Y, ComponentWidth, rows * Row);
                }
                if (Parent?.DocObject is GH_Component owner && DocObject is IGH_Param param)
                {
                    RectangleF box = Parent.Bounds;
                    int input = owner.Params.Input.IndexOf(param);
                    return input >= 0
                        ? new RectangleF(box.Left, box.Top + input * Row, ParamWidth, Row)
                        : new RectangleF(box.Right - ParamWidth, box.Top + owner.Params.Output.IndexOf(param) * Row, ParamWidth, Row);
                }
                return new RectangleF(Pivot.X, Pivot.Y, FloatingWidth, Row);
            }
        }
    }
}
