/*
 * Normalises geometry into a few supported forms and reports which form through the type label.
 */
using System.Linq;
using Rhino.Geometry;

namespace BrariLor.Utilities
{
    public static class GenericGeometry
    {
        /// <summary>
        /// Curves are flattened onto XY and labelled open or closed. Points, extrusions and closed
        /// meshes pass through unchanged. Everything else, including breps and open meshes, goes to
        /// ConvertToClosedCurve, which throws for unsupported input.
        /// </summary>
        public static GeometryBase ConvertToGeneric(GeometryBase geometry, out string type)
        {
            switch (geometry)
            {
                case Curve curve:
                    var crv = ComputationalCurve.ConvertToPlanarCurve(curve);
                    if (crv.IsClosed)
                        type = "closed curve";
                    else
                        type = "open curve";
                    return crv;
                case Point point:
                    type = "point";
                    return point;
                case Extrusion extrusion:
                    type = "closed extrusion";
                    return extrusion;
                case Mesh mesh when mesh.IsClosed:
                    type = "closed mesh";
                    return mesh;
                default:
                    var closedCurve = ComputationalCurve.ConvertToClosedCurve(geometry);
                    type = "closed curve";
                    return closedCurve;
            }
        }

        /// <summary>
        /// Fills the curve as a planar brep at 0.01 tolerance and returns the first brep, or null
        /// when none is produced.
        /// </summary>
        public static Brep ConvertToBrep(Curve geometry)
        {
            return Brep.CreatePlanarBreps(geometry, 0.01)?.FirstOrDefault();
        }
    }
}
