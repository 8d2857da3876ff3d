// Stand-in for RhinoCommon's Rhino.Geometry.Intersect.Intersection (the three members the project calls).
// Simplifications: MeshPlane cuts every mesh triangle with the plane and joins the pieces into polylines
// (closed where the mesh is closed); a triangle lying in the plane gives nothing. CurveBrep returns the
// parts of the polyline that lie on a planar face region (within tolerance of the face plane, inside or on
// its loop). BrepBrep only handles coplanar planar faces: it returns the boundary of each face pair's
// overlap (Sutherland-Hodgman clipping, exact when one of the two faces is convex); faces that are not
// coplanar give no curve.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Intersect
{
    public static class Intersection
    {
        public static Polyline[] MeshPlane(Mesh mesh, Plane plane)
        {
            if (mesh == null)
                return null;
            var segments = new List<IList<Point3d>>();
            foreach (var t in mesh.Triangles())
            {
                var corners = new[] { t.A, t.B, t.C };
                var cut = new List<Point3d>();
                for (int i = 0; i < 3; i++)
                {
                    Point3d a = corners[i], b = corners[(i + 1) % 3];
                    if (Key.Of(a).CompareTo(Key.Of(b)) > 0)
                    {
                        Point3d s = a;
                        a = b;
                        b = s;
                    }
                    double da = plane.DistanceTo(a), db = plane.DistanceTo(b);
                    if ((da >= 0) != (db >= 0))
                        cut.Add(a + (b - a) * (da / (da - db)));
                }
                if (cut.Count == 2)
                    segments.Add(cut);
            }
            var loops = Poly.Join(segments, 1e-9)
                .Select(c => new Polyline(Poly.Simplify(c, c.Count > 3 && c[0] == Poly.Last(c))))
                .Where(p => p.Count > 1).ToArray();
            return loops.Length == 0 ? null : loops;
        }

        public static bool CurveBrep(Curve curve, Brep brep, double tolerance, out Curve[] overlapCurves, out Point3d[] intersectionPoints)
        {
            overlapCurves = new Curve[0];
            intersectionPoints = new Point3d[0];
            if (curve == null || brep == null)
                return false;
            var faces = brep.Loops.Select(l => (Plane: Poly.PlaneOf(l), Loop: l)).ToList();
            var local = faces.Select(f => f.Loop.Select(f.Plane.Local).ToList()).ToList();
            Func<Point3d, bool> onRegion = p => faces.Select((f, i) =>
                Math.Abs(f.Plane.DistanceTo(p)) <= tolerance && Poly.Contains2d(local[i], f.Plane.Local(p), tolerance) != PointContainment.Outside)
                .Any(x => x);

            var pieces = new List<List<Point3d>>();
            var points = new List<Point3d>();
            List<Point3d> current = null;
            bool? wasInside = null;
            var pts = curve.Pts;
            for (int s = 1; s < pts.Count; s++)
            {
                Point3d a = pts[s - 1], b = pts[s];
                var ts = new List<double> { 0, 1 };
                for (int i = 0; i < faces.Count; i++)
                {
                    Point3d la = faces[i].Plane.Local(a), lb = faces[i].Plane.Local(b);
                    for (int j = 0; j < local[i].Count; j++)
                    {
                        double? t = SegmentCross(la, lb, local[i][j], local[i][(j + 1) % local[i].Count]);
                        if (t.HasValue)
                            ts.Add(t.Value);
                    }
                }
                ts = ts.Distinct().OrderBy(t => t).ToList();
                for (int k = 1; k < ts.Count; k++)
                {
                    if (ts[k] - ts[k - 1] < 1e-12)
                        continue;
                    Point3d p0 = a + (b - a) * ts[k - 1], p1 = a + (b - a) * ts[k];
                    bool inside = onRegion(a + (b - a) * ((ts[k - 1] + ts[k]) / 2));
                    // Points are recorded only where the curve moves onto or off a face region, so
                    // a segment that just passes through a face adds no point here, whereas
                    // RhinoCommon reports such piercing points in intersectionPoints.
                    if (wasInside.HasValue && inside != wasInside.Value)
                        points.Add(p0);
                    wasInside = inside;
                    if (inside)
                    {
                        if (current == null)
                            pieces.Add(current = new List<Point3d> { p0 });
                        current.Add(p1);
                    }
                    else
                    {
                        current = null;
                    }
                }
            }
            overlapCurves = pieces.Select(p => (Curve)new NurbsCurve(Poly.Simplify(p, false))).ToArray();
            intersectionPoints = points.ToArray();
            return true;
        }

        // Parameter on segment a-b (plane coordinates, Z ignored) where it crosses segment c-d.
        private static double? SegmentCross(Point3d a, Point3d b, Point3d c, Point3d d)
        {
            double rx = b.X - a.X, ry = b.Y - a.Y, sx = d.X - c.X, sy = d.Y - c.Y;
            double den = rx * sy - ry * sx;
            if (Math.Abs(den) < 1e-15)
                return null;
            double qx = c.X - a.X, qy = c.Y - a.Y;
            double t = (qx * sy - qy * sx) / den, u = (qx * ry - qy * rx) / den;
            return t >= 0 && t <= 1 && u >= 0 && u <= 1 ? t : (double?)null;
        }

        public static bool BrepBrep(Brep brepA, Brep brepB, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            intersectionCurves = new Curve[0];
            intersectionPoints = new Point3d[0];
            if (brepA == null || brepB == null)
                return false;
            var curves = new List<Curve>();
            foreach (var a in brepA.Loops)
            {
                Plane plane = Poly.PlaneOf(a);
                foreach (var b in brepB.Loops)
                {
                    if (b.Any(p => Math.Abs(plane.DistanceTo(p)) > tolerance))
                        continue;
                    var region = Poly.Overlap(a, b, plane);
                    if (region != null)
                        curves.Add(new NurbsCurve(Poly.Closed(region)));
                }
            }
            intersectionCurves = curves.ToArray();
            return true;
        }
    }
}
