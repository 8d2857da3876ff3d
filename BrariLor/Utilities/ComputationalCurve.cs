/*
 * Reduces Rhino geometry to closed outline curves flattened onto the world XY plane. Solids are
 * meshed through ComputationalMesh.ConvertToClosedMesh, flattened along Z and outlined in
 * ProjectAndGetCurve. Open breps and meshes are reduced to their joined boundary edges, and each
 * result passes through ProjectCurve. Failures raise RuntimeException, and IsEqualTo compares
 * outlines loosely by area, centre and length.
 */
using System;
using System.Linq;
using Rhino.Geometry;
using BrariLor.Validations;

namespace BrariLor.Utilities
{
    public static class ComputationalCurve
    {
        /// <summary>
        /// Squashes a duplicate of the closed mesh onto XY along Z, so the caller's mesh is left
        /// unchanged, then converts the first outline polyline to a curve. It returns null when
        /// there is no mesh or no outline. Only the first outline is kept.
        /// </summary>
        public static Curve ProjectAndGetCurve(GeometryBase geometry)
        {
            var mesh = ComputationalMesh.ConvertToClosedMesh(geometry);
            if (mesh == null) return null;
            var plane = Plane.WorldXY;
            var dir = Vector3d.ZAxis;

            var xf = Transform.ProjectAlong(plane, dir);
            var projectedMesh = mesh.Duplicate() as Rhino.Geometry.Mesh;
            projectedMesh.Transform(xf);
            var vp = new Rhino.DocObjects.ViewportInfo();
            var polylines = projectedMesh.GetOutlines(vp, plane);
            return polylines?.Length > 0 ? polylines[0].ToNurbsCurve() : null;
        }

        public static Curve ProjectCurve(Curve curve)
        {
            return Curve.ProjectToPlane(curve, Plane.WorldXY);
        }

        /// <summary>
        /// refId appears only in the solid-brep error message.
        /// </summary>
        public static Curve ConvertToClosedCurve(GeometryBase geometry, Guid refId = default)
        {
            switch (geometry)
            {
                case Curve curve when curve.IsClosed:
                    return ProjectCurve(curve);
                case Curve curve:
                    throw new RuntimeException("Invalid curves: all curves need to be closed.");
                case Brep brep:
                    Curve brepCurve;
                    if (brep.IsSolid)
                    {
                        brepCurve = ProjectAndGetCurve(brep);
                        if (brepCurve == null) throw new RuntimeException("Invalid brep: " + refId);
                    }
                    else
                    {
                        // Takes only naked edges and keeps the first joined curve. Indexing [0]
                        // throws if joining yields nothing.
                        var curves = brep.DuplicateEdgeCurves(true);
                        brepCurve = Curve.JoinCurves(curves)[0];
                    }
                    return ProjectCurve(brepCurve);
                case Mesh mesh:

                    Curve meshCurve;
                    if (mesh.IsClosed)
                    {
                        meshCurve = ProjectAndGetCurve(mesh);
                        if (meshCurve == null) throw new RuntimeException("Invalid mesh.");
                    }
                    else
                    {
                        var curves = mesh.GetNakedEdges().Select(x => x.ToNurbsCurve()).ToList();
                        meshCurve = Curve.JoinCurves(curves)[0];
                    }
                    return ProjectCurve(meshCurve);
                case Extrusion extrusion:
                    Curve extrusionCurve = ProjectAndGetCurve(extrusion);
                    if (extrusionCurve == null) throw new RuntimeException("Invalid extrusion.");
                    return ProjectCurve(extrusionCurve);
                default: throw new RuntimeException("Geometry type not supported. Please, provide Surface, Brep, Mesh or closed Curve.");
            }
        }

        public static Curve ConvertToPlanarCurve(Curve curve)
        {
            return ProjectCurve(curve);
        }

        /// <summary>
        /// Treats curves as equal when area, bounding-box centre and length each differ by at most
        /// 0.01. Area counts as 0 when it cannot be computed, so two such curves are compared only
        /// by centre and length. Example: areas 10.000 and 10.005 pass the first test.
        /// </summary>
        public static bool IsEqualTo(Curve crv1, Curve crv2)
        {
            AreaMassProperties areaCrv1 = AreaMassProperties.Compute(crv1);
            AreaMassProperties areaCrv2 = AreaMassProperties.Compute(crv2);

            const double tol = 0.01;

            if (Math.Abs((areaCrv1?.Area ?? 0) - (areaCrv2?.Area ?? 0)) > tol) return false;
            if (crv1.GetBoundingBox(true).Center.DistanceTo(crv2.GetBoundingBox(true).Center) > tol) return false;
            if (Math.Abs(crv1.GetLength() - crv2.GetLength()) > tol) return false;

            return true;
        }
    }
}
