// Stand-in for RhinoCommon's Rhino.Geometry.AreaMassProperties and VolumeMassProperties.
// Simplifications: exact for the polygonal model (closed planar polyline curves, planar polygon brep faces,
// mesh triangles); no error estimates or moments. Volume needs a closed, consistently oriented boundary
// (divergence theorem); for an open brep or mesh Compute returns null.
using System;
using System.Linq;

namespace Rhino.Geometry
{
    public class AreaMassProperties
    {
        private AreaMassProperties(double area, Point3d centroid)
        {
            Area = area;
            Centroid = centroid;
        }

        public double Area { get; }
        public Point3d Centroid { get; }

        public static AreaMassProperties Compute(Curve closedPlanarCurve)
        {
            // Only closedness is checked, so a closed curve that is not planar still gets an area
            // and centroid from its vertices, whereas RhinoCommon returns null for a curve that is
            // not planar.
            if (closedPlanarCurve == null || !closedPlanarCurve.IsClosed)
                return null;
            Point3d c = Poly.Centroid(Poly.Open(closedPlanarCurve.Pts), out double area);
            return new AreaMassProperties(area, c);
        }

        public static AreaMassProperties Compute(Brep brep)
        {
            if (brep == null)
                return null;
            return Weighted(brep.Loops.Select(l => (Poly.Centroid(l, out double a), a)).ToList());
        }

        public static AreaMassProperties Compute(Mesh mesh)
        {
            if (mesh == null)
                return null;
            return Weighted(mesh.Triangles()
                .Select(t => ((t.A + t.B + t.C) / 3, Vector3d.CrossProduct(t.B - t.A, t.C - t.A).Length / 2)).ToList());
        }

        private static AreaMassProperties Weighted(System.Collections.Generic.List<(Point3d C, double A)> parts)
        {
            double area = parts.Sum(p => p.A);
            var sum = parts.Aggregate(Point3d.Origin, (s, p) => s + p.C * p.A);
            return new AreaMassProperties(area, area > 0 ? sum / area : sum);
        }
    }

    public class VolumeMassProperties
    {
        private VolumeMassProperties(double volume)
        {
            Volume = volume;
        }

        public double Volume { get; }

        public static VolumeMassProperties Compute(Brep brep)
        {
            if (brep == null || !brep.IsSolid)
                return null;
            var mesh = Mesh.CreateFromBrep(brep, new MeshingParameters())[0];
            return new VolumeMassProperties(mesh.Volume());
        }

        public static VolumeMassProperties Compute(Mesh mesh)
        {
            if (mesh == null || !mesh.IsClosed)
                return null;
            return new VolumeMassProperties(mesh.Volume());
        }
    }
}
