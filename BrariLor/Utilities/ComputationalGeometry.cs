/*
 * Returns closed curves unchanged, throws ArgumentException for open curves, and returns null for
 * meshes, breps and any other geometry.
 */
using System;
using Rhino.Geometry;

namespace BrariLor.Utilities
{
    public static class ComputationalGeometry
    {
        public static Curve ConvertToCurve(GeometryBase geometry)
        {
            Curve curve = null;

            switch (geometry)
            {
                case Curve curveRhino when !curveRhino.IsClosed:
                    throw new ArgumentException("Invalid curves: all curves need to be closed.");
                case Curve curveRhino:
                    curve = curveRhino;
                    break;
                case Mesh mesh:
                    break;
                case Brep brep:
                    break;
            }

            return curve;
        }
    }
}
