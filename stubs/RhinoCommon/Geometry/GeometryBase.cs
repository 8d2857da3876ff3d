// Stand-in for RhinoCommon's Rhino.Geometry.GeometryBase, Point, SpaceMorph, PointContainment,
// MeshingParameters, MeshPoint and MeshFace.
// Simplifications: a subclass only has to give GetBoundingBox(bool), Transform(Transform) and Duplicate().
// GeometryEquals compares the kind and the defining points (curve vertices, brep face loops, extrusion
// profile and path, mesh vertices, point location; for other kinds the bounding box) within 1e-6;
// closed loops may start anywhere and run either way, and collinear curve vertices are ignored.
// MeshingParameters carries no settings: faces are planar polygons and are meshed exactly.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public enum PointContainment
    {
        Unset,
        Inside,
        Outside,
        Coincident
    }

    public abstract class GeometryBase
    {
        public abstract BoundingBox GetBoundingBox(bool accurate);

        public BoundingBox GetBoundingBox(Transform xform)
        {
            GeometryBase copy = Duplicate();
            copy.Transform(xform);
            return copy.GetBoundingBox(true);
        }

        public abstract bool Transform(Transform xform);

        public abstract GeometryBase Duplicate();

        // The points that define the shape, as chains (a chain whose ends meet is a closed loop).
        internal virtual IEnumerable<IList<Point3d>> ShapeParts()
        {
            BoundingBox box = GetBoundingBox(true);
            yield return new[] { box.Min, box.Max };
        }

        public static bool GeometryEquals(GeometryBase first, GeometryBase second)
        {
            if (first == null || second == null)
                return ReferenceEquals(first, second);
            if (first.GetType() != second.GetType())
                return false;
            var a = first.ShapeParts().ToList();
            var b = second.ShapeParts().ToList();
            return a.Count == b.Count && a.Zip(b, PartEquals).All(x => x);
        }

        private static bool PartEquals(IList<Point3d> a, IList<Point3d> b)
        {
            const double tol = 1e-6;
            bool closed = a.Count > 2 && Poly.Near(a[0], Poly.Last(a), tol);
            if (!closed)
                return a.Count == b.Count && a.Zip(b, (p, q) => Poly.Near(p, q, tol)).All(x => x);
            var la = Poly.Open(a);
            var lb = Poly.Open(b);
            if (la.Count != lb.Count || !(b.Count > 2 && Poly.Near(b[0], Poly.Last(b), tol)))
                return false;
            int n = la.Count;
            for (int shift = 0; shift < n; shift++)
            {
                bool fwd = true, bwd = true;
                for (int i = 0; i < n && (fwd || bwd); i++)
                {
                    fwd &= Poly.Near(la[i], lb[(i + shift) % n], tol);
                    bwd &= Poly.Near(la[i], lb[(shift - i + n) % n], tol);
                }
                if (fwd || bwd)
                    return true;
            }
            return false;
        }
    }

    public class Point : GeometryBase
    {
        public Point(Point3d location)
        {
            Location = location;
        }

        public Point3d Location { get; set; }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Location, Location);

        public override bool Transform(Transform xform)
        {
            Location = xform * Location;
            return true;
        }

        public override GeometryBase Duplicate() => new Point(Location);

        internal override IEnumerable<IList<Point3d>> ShapeParts()
        {
            yield return new[] { Location };
        }
    }

    public abstract class SpaceMorph
    {
        public abstract Point3d MorphPoint(Point3d point);
    }

    /// <summary>
    /// RhinoCommon's MeshingParameters has settings such as MaximumEdgeLength; this one has none,
    /// so code that sets them will not compile against the stub.
    /// </summary>
    public class MeshingParameters
    {
    }

    public class MeshPoint
    {
        public Point3d Point { get; internal set; }
        public int FaceIndex { get; internal set; }
    }

    public struct MeshFace
    {
        public MeshFace(int a, int b, int c) : this(a, b, c, c) { }

        public MeshFace(int a, int b, int c, int d)
        {
            A = a;
            B = b;
            C = c;
            D = d;
        }

        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public bool IsQuad => C != D;
    }
}
