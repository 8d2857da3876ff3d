// Stand-in for RhinoCommon's Rhino.Geometry.Curve, NurbsCurve, Polyline and
// Rhino.Geometry.Collections.NurbsCurvePointList.
// Simplifications: every curve is a polyline (NurbsCurve keeps the polyline vertices as its control
// points, degree 1); the curve parameter is the arc length from the start. A curve is closed when its
// last vertex repeats the first. DivideByCount/DivideByLength include both ends for an open curve (the
// end of a closed curve is its start and is given once). Contains(point) works in world XY with a
// 1e-9 boundary tolerance. CreateBooleanIntersection clips one loop by the other with Sutherland-Hodgman,
// in the first curve's plane: exact when one of the two loops is convex, and it gives one region at most.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public abstract class Curve : GeometryBase
    {
        internal List<Point3d> Pts;

        internal Curve(IEnumerable<Point3d> points)
        {
            Pts = new List<Point3d>(points);
        }

        public bool IsClosed => Pts.Count > 3 && Poly.Near(Pts[0], Poly.Last(Pts), 1e-8);

        public double GetLength()
        {
            double l = 0;
            for (int i = 1; i < Pts.Count; i++)
                l += Pts[i].DistanceTo(Pts[i - 1]);
            return l;
        }

        public Point3d PointAt(double t)
        {
            for (int i = 1; i < Pts.Count; i++)
            {
                double l = Pts[i].DistanceTo(Pts[i - 1]);
                if (t <= l || i == Pts.Count - 1)
                    return l == 0 ? Pts[i] : Pts[i - 1] + (Pts[i] - Pts[i - 1]) * Math.Max(0, Math.Min(1, t / l));
                t -= l;
            }
            return Pts[0];
        }

        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = 0;
            double best = double.MaxValue, start = 0;
            for (int i = 1; i < Pts.Count; i++)
            {
                double l = Pts[i].DistanceTo(Pts[i - 1]);
                double d = Poly.ClosestOnSegment(testPoint, Pts[i - 1], Pts[i], out double s).DistanceTo(testPoint);
                if (d < best)
                {
                    best = d;
                    t = start + s * l;
                }
                start += l;
            }
            return Pts.Count > 0;
        }

        public double[] DivideByCount(int segmentCount, bool includeEnds)
        {
            if (segmentCount < 1)
                return null;
            double length = GetLength();
            return Divide(Enumerable.Range(0, segmentCount + 1).Select(k => length * k / segmentCount), length, includeEnds);
        }

        public double[] DivideByLength(double segmentLength, bool includeEnds)
        {
            double length = GetLength();
            if (segmentLength <= 0 || length < segmentLength)
                return null;
            var ts = new List<double>();
            for (int k = 0; k * segmentLength <= length + 1e-9; k++)
                ts.Add(Math.Min(k * segmentLength, length));
            if (length - ts[ts.Count - 1] > 1e-9)
                ts.Add(length);
            return Divide(ts, length, includeEnds);
        }

        private double[] Divide(IEnumerable<double> ts, double length, bool includeEnds)
        {
            bool closed = IsClosed;
            return ts.Where(t => !(closed && t >= length - 1e-9 && t > 0) && (includeEnds || (t > 1e-9 && t < length - 1e-9)))
                .ToArray();
        }

        public bool IsPolyline() => true;

        public NurbsCurve ToNurbsCurve() => new NurbsCurve(Pts);

        public bool TryGetPlane(out Plane plane)
        {
            var loop = Poly.Open(Pts);
            Vector3d n = Poly.Newell(loop);
            if (n.Length < Poly.Eps && Pts.Count > 1)
            {
                Vector3d d = Poly.Last(Pts) - Pts[0];
                n = Vector3d.CrossProduct(d, Vector3d.ZAxis);
                if (n.Length < Poly.Eps)
                    n = Vector3d.CrossProduct(d, Vector3d.XAxis);
            }
            plane = new Plane(Pts.Count > 0 ? Pts[0] : Point3d.Origin, n.Length < Poly.Eps ? Vector3d.ZAxis : n);
            Plane p = plane;
            double size = Math.Max(1, GetBoundingBox(true).Min.DistanceTo(GetBoundingBox(true).Max));
            return n.Length >= Poly.Eps && Pts.All(x => Math.Abs(p.DistanceTo(x)) <= 1e-6 * size);
        }

        public PointContainment Contains(Point3d testPoint)
        {
            if (!IsClosed)
                return PointContainment.Unset;
            return Poly.Contains2d(Poly.Open(Pts), testPoint, 1e-9);
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Pts);

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < Pts.Count; i++)
                Pts[i] = xform * Pts[i];
            return true;
        }

        public override GeometryBase Duplicate() => new NurbsCurve(Pts);

        internal override IEnumerable<IList<Point3d>> ShapeParts()
        {
            yield return Poly.Simplify(Pts, IsClosed);
        }

        public static Curve ProjectToPlane(Curve curve, Plane plane)
        {
            return curve == null ? null : new NurbsCurve(curve.Pts.Select(plane.ClosestPoint));
        }

        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance = 0.001)
        {
            return Poly.Join(inputCurves.Where(c => c != null).Select(c => (IList<Point3d>)c.Pts), joinTolerance)
                .Select(c => (Curve)new NurbsCurve(c)).ToArray();
        }

        public static Curve[] CreateBooleanIntersection(Curve curveA, Curve curveB, double tolerance)
        {
            if (curveA == null || curveB == null || !curveA.IsClosed || !curveB.IsClosed)
                return new Curve[0];
            curveA.TryGetPlane(out Plane plane);
            if (curveB.Pts.Any(p => Math.Abs(plane.DistanceTo(p)) > Math.Max(tolerance, 1e-6)))
                return new Curve[0];
            var region = Poly.Overlap(Poly.Open(curveA.Pts), Poly.Open(curveB.Pts), plane);
            return region == null || Poly.Area(region) <= tolerance * tolerance
                ? new Curve[0]
                : new Curve[] { new NurbsCurve(Poly.Closed(region)) };
        }
    }

    public class NurbsCurve : Curve
    {
        internal NurbsCurve(IEnumerable<Point3d> points) : base(points) { }

        public NurbsCurvePointList Points => new NurbsCurvePointList(Pts);
    }

    public class Polyline : List<Point3d>
    {
        public Polyline() { }

        public Polyline(IEnumerable<Point3d> points) : base(points) { }

        public bool IsClosed => Count > 3 && Poly.Near(this[0], this[Count - 1], 1e-8);

        public double Length => new NurbsCurve(this).GetLength();

        public NurbsCurve ToNurbsCurve() => Count < 2 ? null : new NurbsCurve(this);
    }
}

namespace Rhino.Geometry.Collections
{
    public class NurbsCurvePointList : IEnumerable<ControlPoint>
    {
        private readonly List<Point3d> points;

        internal NurbsCurvePointList(List<Point3d> points)
        {
            this.points = points;
        }

        public int Count => points.Count;

        /// <summary>
        /// The indexer here is read-only, and each call wraps a fresh ControlPoint. Rhino's indexer
        /// also has a setter that moves the control point.
        /// </summary>
        public ControlPoint this[int index] => new ControlPoint(points[index]);

        public IEnumerator<ControlPoint> GetEnumerator() => points.Select(p => new ControlPoint(p)).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
