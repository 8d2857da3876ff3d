// Stand-in for Grasshopper.Kernel.GH_Convert (conversions between values, goo and Rhino geometry).
// Simplification: geometry goo exists for curves, breps, meshes, extrusions and points; a Guid is read
// from RhinoDoc.ActiveDoc and gives referenced goo.
using System;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public static class GH_Convert
    {
        public static GeometryBase ToGeometryBase(object data)
        {
            switch (data)
            {
                case GeometryBase geometry:
                    return geometry;
                case Point3d point:
                    return new Point(point);
                case IGH_GeometricGoo goo:
                    return goo.CastTo(out GeometryBase value) ? value : null;
                case IGH_Goo goo:
                    return ToGeometryBase(goo.ScriptVariable());
                case Guid id:
                    return RhinoDoc.ActiveDoc?.Objects.Find(id)?.Geometry;
            }
            return null;
        }

        public static IGH_GeometricGoo ToGeometricGoo(object data)
        {
            switch (data)
            {
                case IGH_GeometricGoo goo:
                    return goo;
                case IGH_Goo goo:
                    return ToGeometricGoo(goo.ScriptVariable());
                case Guid id:
                    IGH_GeometricGoo referenced = ToGeometricGoo(RhinoDoc.ActiveDoc?.Objects.Find(id)?.Geometry?.Duplicate());
                    if (referenced != null)
                        referenced.ReferenceID = id;
                    return referenced;
                case Curve curve:
                    return new GH_Curve(curve);
                case Brep brep:
                    return new GH_Brep(brep);
                case Mesh mesh:
                    return new GH_Mesh(mesh);
                case Extrusion extrusion:
                    return new GH_Extrusion(extrusion);
                case Point point:
                    return new GH_Point(point.Location);
                case Point3d point:
                    return new GH_Point(point);
            }
            return null;
        }
    }
}
