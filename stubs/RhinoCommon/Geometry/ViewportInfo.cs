// Stand-in for RhinoCommon's Rhino.DocObjects.ViewportInfo.
// Simplification: only a parallel view direction; the default is Rhino's Top view (looking down -Z).
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class ViewportInfo
    {
        public ViewportInfo()
        {
            CameraDirection = -Vector3d.ZAxis;
        }

        public Vector3d CameraDirection { get; set; }
    }
}
