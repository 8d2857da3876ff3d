// Stand-in helper for the RhinoCommon stand-in (no RhinoCommon counterpart): plain polygon algorithms
// shared by Curve, Brep, Mesh and Intersection. Polygons are lists of Point3d; a closed loop is given
// without its closing duplicate ("open loop"). 2D work is done in plane coordinates (X=u, Y=v).
// Simplifications: region overlap is Sutherland-Hodgman clipping, exact only when one of the two
// polygons is convex (it is used as the clip region); triangulation is ear clipping of a simple polygon.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    internal static class Poly
    {
        internal const double Eps = 1e-9;

        internal static Point3d Last(IList<Point3d> pts) => pts[pts.Count - 1];

        internal static bool Near(Point3d a, Point3d b, double tol) => a.DistanceTo(b) <= tol;

        internal static List<Point3d> Open(IList<Point3d> pts)
        {
            var list = new List<Point3d>(pts);
            if (list.Count > 1 && Near(list[0], Last(list), Eps))
                list.RemoveAt(list.Count - 1);
            return list;
        }

        internal static List<Point3d> Closed(IList<Point3d> loop)
        {
            var list = new List<Point3d>(loop);
            if (list.Count > 0)
                list.Add(list[0]);
            return list;
        }

        // Newell's normal of an open loop: its length is twice the enclosed area.
        internal static Vector3d Newell(IList<Point3d> loop)
        {
            var n = Vector3d.Zero;
            for (int i = 0; i < loop.Count; i++)
                n += Vector3d.CrossProduct(new Vector3d(loop[i]), new Vector3d(loop[(i + 1) % loop.Count]));
            return n;
        }

        internal static double Area(IList<Point3d> loop) => Newell(loop).Length / 2;

        internal static Plane PlaneOf(IList<Point3d> loop)
        {
            Vector3d n = Newell(loop);
            if (n.Length < Eps)
                n = Vector3d.ZAxis;
            return new Plane(loop.Count > 0 ? loop[0] : Point3d.Origin, n);
        }

        internal static Point3d Centroid(IList<Point3d> loop, out double area)
        {
            Vector3d n = Newell(loop);
            area = n.Length / 2;
            if (area < Eps)
                return loop.Aggregate(Point3d.Origin, (s, p) => s + p) / Math.Max(1, loop.Count);
            n.Unitize();
            var sum = Point3d.Origin;
            double total = 0;
            for (int i = 1; i + 1 < loop.Count; i++)
            {
                double a = Vector3d.CrossProduct(loop[i] - loop[0], loop[i + 1] - loop[0]) * n / 2;
                sum += (loop[0] + loop[i] + loop[i + 1]) * (a / 3);
                total += a;
            }
            return sum / total;
        }

        // Removes repeated points and points lying on the line through their neighbours.
        internal static List<Point3d> Simplify(IList<Point3d> pts, bool closed)
        {
            var list = closed ? Open(pts) : new List<Point3d>(pts);
            bool changed = true;
            while (changed && list.Count > 2)
            {
                changed = false;
                for (int i = 0; i < list.Count && list.Count > 2; i++)
                {
                    if (!closed && (i == 0 || i == list.Count - 1))
                        continue;
                    Point3d prev = list[(i + list.Count - 1) % list.Count], next = list[(i + 1) % list.Count];
                    Vector3d a = list[i] - prev, b = next - list[i];
                    if (a.Length < 1e-7 || Vector3d.CrossProduct(a, b).Length < 1e-9 * Math.Max(1, a.Length * b.Length) && a * b > 0)
                    {
                        list.RemoveAt(i);
                        changed = true;
                        i--;
                    }
                }
            }
            return closed ? Closed(list) : list;
        }

        internal static Point3d ClosestOnSegment(Point3d p, Point3d a, Point3d b, out double t)
        {
            Vector3d d = b - a;
            double l2 = d * d;
            t = l2 == 0 ? 0 : Math.Max(0, Math.Min(1, (p - a) * d / l2));
            return a + d * t;
        }

        internal static double SignedArea2d(IList<Point3d> loop)
        {
            double s = 0;
            for (int i = 0; i < loop.Count; i++)
            {
                Point3d p = loop[i], q = loop[(i + 1) % loop.Count];
                s += p.X * q.Y - q.X * p.Y;
            }
            return s / 2;
        }

        // Point in an open 2D loop (Z ignored): boundary within tol, then even-odd crossing count.
        internal static PointContainment Contains2d(IList<Point3d> loop, Point3d p, double tol)
        {
            var flat = new Point3d(p.X, p.Y, 0);
            bool inside = false;
            for (int i = 0, j = loop.Count - 1; i < loop.Count; j = i++)
            {
                Point3d a = new Point3d(loop[i].X, loop[i].Y, 0), b = new Point3d(loop[j].X, loop[j].Y, 0);
                if (ClosestOnSegment(flat, a, b, out _).DistanceTo(flat) <= tol)
                    return PointContainment.Coincident;
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside ? PointContainment.Inside : PointContainment.Outside;
        }

        internal static bool IsConvex2d(IList<Point3d> loop)
        {
            double sign = 0;
            for (int i = 0; i < loop.Count; i++)
            {
                Point3d a = loop[i], b = loop[(i + 1) % loop.Count], c = loop[(i + 2) % loop.Count];
                double cross = (b.X - a.X) * (c.Y - b.Y) - (b.Y - a.Y) * (c.X - b.X);
                if (Math.Abs(cross) < Eps)
                    continue;
                if (sign != 0 && Math.Sign(cross) != Math.Sign(sign))
                    return false;
                sign = cross;
            }
            return true;
        }

        // Sutherland-Hodgman: clips the subject by a convex, counter-clockwise clip loop.
        internal static List<Point3d> Clip(IList<Point3d> subject, IList<Point3d> clip)
        {
            var output = new List<Point3d>(subject);
            for (int i = 0; i < clip.Count && output.Count > 0; i++)
            {
                Point3d a = clip[i], b = clip[(i + 1) % clip.Count];
                Func<Point3d, double> side = p => (b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X);
                var input = output;
                output = new List<Point3d>();
                for (int j = 0; j < input.Count; j++)
                {
                    Point3d p = input[j], q = input[(j + 1) % input.Count];
                    double sp = side(p), sq = side(q);
                    if (sp >= 0)
                        output.Add(p);
                    if ((sp >= 0) != (sq >= 0))
                        output.Add(p + (q - p) * (sp / (sp - sq)));
                }
            }
            return output;
        }

        // Overlap region of two coplanar open loops, as an open loop in world coordinates, or null.
        internal static List<Point3d> Overlap(IList<Point3d> a, IList<Point3d> b, Plane plane)
        {
            var la = a.Select(plane.Local).Select(p => new Point3d(p.X, p.Y, 0)).ToList();
            var lb = b.Select(plane.Local).Select(p => new Point3d(p.X, p.Y, 0)).ToList();
            if (SignedArea2d(la) < 0)
                la.Reverse();
            if (SignedArea2d(lb) < 0)
                lb.Reverse();
            var clipped = !IsConvex2d(lb) && IsConvex2d(la) ? Clip(lb, la) : Clip(la, lb);
            if (clipped.Count < 3 || Math.Abs(SignedArea2d(clipped)) < Eps)
                return null;
            return Open(Simplify(clipped.Select(p => plane.PointAt(p.X, p.Y)).ToList(), true));
        }

        // Ear clipping of an open planar loop; triangles keep the loop's orientation.
        internal static List<int[]> Triangulate(IList<Point3d> loop)
        {
            Plane plane = PlaneOf(loop);
            var p2 = loop.Select(plane.Local).ToList();
            var idx = Enumerable.Range(0, loop.Count).ToList();
            bool flip = SignedArea2d(p2) < 0;
            if (flip)
                idx.Reverse();
            var tris = new List<int[]>();
            Func<int, int, int, double> cross = (i, j, k) =>
                (p2[j].X - p2[i].X) * (p2[k].Y - p2[i].Y) - (p2[j].Y - p2[i].Y) * (p2[k].X - p2[i].X);
            while (idx.Count > 3)
            {
                int ear = -1, convex = -1;
                for (int n = 0; n < idx.Count && ear < 0; n++)
                {
                    int i = idx[(n + idx.Count - 1) % idx.Count], j = idx[n], k = idx[(n + 1) % idx.Count];
                    if (cross(i, j, k) <= Eps)
                        continue;
                    if (convex < 0)
                        convex = n;
                    if (idx.Select((m, r) => (m, r)).All(x => x.m == i || x.m == j || x.m == k
                        || cross(idx[(x.r + idx.Count - 1) % idx.Count], x.m, idx[(x.r + 1) % idx.Count]) > Eps
                        || cross(i, j, x.m) < -Eps || cross(j, k, x.m) < -Eps || cross(k, i, x.m) < -Eps))
                        ear = n;
                }
                if (ear < 0)
                    ear = Math.Max(0, convex);
                tris.Add(new[] { idx[(ear + idx.Count - 1) % idx.Count], idx[ear], idx[(ear + 1) % idx.Count] });
                idx.RemoveAt(ear);
            }
            if (idx.Count == 3)
                tris.Add(idx.ToArray());
            if (flip)
                tris = tris.Select(t => new[] { t[0], t[2], t[1] }).ToList();
            return tris;
        }

        // Joins point chains that meet end to end (in any direction) into longer chains.
        internal static List<List<Point3d>> Join(IEnumerable<IList<Point3d>> pieces, double tol)
        {
            var open = pieces.Where(p => p.Count >= 2).Select(p => new List<Point3d>(p)).ToList();
            var result = new List<List<Point3d>>();
            while (open.Count > 0)
            {
                var chain = open[0];
                open.RemoveAt(0);
                bool grown = true;
                while (grown && !(chain.Count > 3 && Near(chain[0], Last(chain), tol)))
                {
                    grown = false;
                    for (int i = 0; i < open.Count && !grown; i++)
                    {
                        var s = open[i];
                        grown = true;
                        if (Near(Last(chain), s[0], tol))
                            chain.AddRange(s.Skip(1));
                        else if (Near(Last(chain), Last(s), tol))
                            chain.AddRange(Enumerable.Reverse(s).Skip(1));
                        else if (Near(chain[0], Last(s), tol))
                            chain.InsertRange(0, s.Take(s.Count - 1));
                        else if (Near(chain[0], s[0], tol))
                            chain.InsertRange(0, Enumerable.Reverse(s).Take(s.Count - 1));
                        else
                            grown = false;
                        if (grown)
                            open.RemoveAt(i);
                    }
                }
                if (chain.Count > 3 && Near(chain[0], Last(chain), tol))
                    chain[chain.Count - 1] = chain[0];
                result.Add(chain);
            }
            return result;
        }
    }
}
