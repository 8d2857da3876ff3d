// Stand-in for RhinoCommon's Rhino.Geometry.Brep and Extrusion.
// Simplifications: a Brep is a list of planar polygon faces, each one outer loop (no holes, no trims,
// no curved surfaces); faces meet where their vertices coincide (within 1e-6). CreatePlanarBreps makes one
// single-face Brep per closed planar loop (nested loops are not turned into holes); CreateFromMesh makes
// one face per mesh face. An Extrusion is a
// planar polygon profile swept along a straight path (height times the profile plane's normal, whose
// direction follows the profile's orientation); ToBrep gives its side faces plus, when capped, the two caps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public class Brep : GeometryBase
    {
        internal List<List<Point3d>> Loops;

        internal Brep(IEnumerable<List<Point3d>> loops)
        {
            Loops = loops.Select(l => new List<Point3d>(l)).ToList();
        }

        public bool IsSolid => Loops.Count > 0 && EdgeUse().Values.All(e => e.Count == 2);

        // Each undirected edge (by vertex position) with the segments that use it.
        private Dictionary<(Key, Key), List<(Point3d, Point3d)>> EdgeUse()
        {
            var edges = new Dictionary<(Key, Key), List<(Point3d, Point3d)>>();
            foreach (var loop in Loops)
            {
                for (int i = 0; i < loop.Count; i++)
                {
                    Point3d a = loop[i], b = loop[(i + 1) % loop.Count];
                    Key ka = Key.Of(a), kb = Key.Of(b);
                    if (ka.Equals(kb))
                        continue;
                    var k = ka.CompareTo(kb) < 0 ? (ka, kb) : (kb, ka);
                    if (!edges.TryGetValue(k, out var list))
                        edges[k] = list = new List<(Point3d, Point3d)>();
                    list.Add((a, b));
                }
            }
            return edges;
        }

        /// <summary>
        /// With no argument this gives only naked edges, because nakedOnly defaults to true. In
        /// Rhino the parameterless overload returns all edges. Each edge here comes out as a single
        /// two-point segment.
        /// </summary>
        public Curve[] DuplicateEdgeCurves(bool nakedOnly = true)
        {
            return EdgeUse().Values.Where(e => !nakedOnly || e.Count == 1)
                .Select(e => (Curve)new NurbsCurve(new[] { e[0].Item1, e[0].Item2 })).ToArray();
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Loops.SelectMany(l => l));

        public override bool Transform(Transform xform)
        {
            foreach (var loop in Loops)
            {
                for (int i = 0; i < loop.Count; i++)
                    loop[i] = xform * loop[i];
            }
            return true;
        }

        public override GeometryBase Duplicate() => new Brep(Loops);

        internal override IEnumerable<IList<Point3d>> ShapeParts() => Loops.Select(Poly.Closed);

        /// <summary>
        /// The trimmedTriangles argument is ignored. Every mesh face, triangle or quad, becomes one
        /// planar polygon face.
        /// </summary>
        public static Brep CreateFromMesh(Mesh mesh, bool trimmedTriangles)
        {
            return new Brep(mesh.FaceLoops().Select(loop => loop.Select(i => mesh.V[i]).ToList()));
        }

        public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance = 0.01)
        {
            return CreatePlanarBreps(new[] { inputLoop }, tolerance);
        }

        public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance = 0.01)
        {
            var breps = new List<Brep>();
            foreach (Curve curve in inputLoops)
            {
                if (curve == null || !curve.IsClosed)
                    continue;
                var loop = Poly.Open(curve.Pts);
                Plane plane = Poly.PlaneOf(loop);
                if (Poly.Area(loop) > Poly.Eps && loop.All(p => Math.Abs(plane.DistanceTo(p)) <= tolerance))
                    breps.Add(new Brep(new[] { loop }));
            }
            return breps.Count == 0 ? null : breps.ToArray();
        }
    }

    public class Extrusion : GeometryBase
    {
        internal List<Point3d> Profile;
        internal Vector3d Path;
        internal bool Capped;
        internal bool IsClosedProfile;

        internal Extrusion(IEnumerable<Point3d> profile, Vector3d path, bool capped)
        {
            Profile = new List<Point3d>(profile);
            Path = path;
            Capped = capped;
        }

        public static Extrusion Create(Curve planarCurve, double height, bool cap)
        {
            if (planarCurve == null || !planarCurve.TryGetPlane(out Plane plane))
                return null;
            bool closed = planarCurve.IsClosed;
            var profile = closed ? Poly.Open(planarCurve.Pts) : new List<Point3d>(planarCurve.Pts);
            return new Extrusion(profile, plane.ZAxis * height, cap && closed) { IsClosedProfile = closed };
        }

        public Brep ToBrep() => ToBrep(false);

        /// <summary>
        /// The splitKinkyFaces argument is ignored, so there is always one side face per profile
        /// segment. In Rhino this argument chooses whether kinked side faces are split.
        /// </summary>
        public Brep ToBrep(bool splitKinkyFaces)
        {
            var profile = new List<Point3d>(Profile);
            if (IsClosedProfile && Poly.Newell(profile) * Path < 0)
                profile.Reverse();
            var faces = new List<List<Point3d>>();
            int n = profile.Count, sides = IsClosedProfile ? n : n - 1;
            for (int i = 0; i < sides; i++)
            {
                Point3d a = profile[i], b = profile[(i + 1) % n];
                faces.Add(new List<Point3d> { a, b, b + Path, a + Path });
            }
            if (Capped)
            {
                faces.Add(Enumerable.Reverse(profile).ToList());
                faces.Add(profile.Select(p => p + Path).ToList());
            }
            return new Brep(faces);
        }

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            return new BoundingBox(Profile.Concat(Profile.Select(p => p + Path)));
        }

        public override bool Transform(Transform xform)
        {
            Point3d start = Profile.Count > 0 ? Profile[0] : Point3d.Origin;
            Path = xform * (start + Path) - xform * start;
            for (int i = 0; i < Profile.Count; i++)
                Profile[i] = xform * Profile[i];
            return true;
        }

        public override GeometryBase Duplicate() => new Extrusion(Profile, Path, Capped) { IsClosedProfile = IsClosedProfile };

        internal override IEnumerable<IList<Point3d>> ShapeParts()
        {
            yield return IsClosedProfile ? Poly.Closed(Profile) : Profile;
            yield return new[] { Profile[0], Profile[0] + Path };
        }
    }

    // Position key: coordinates rounded to 1e-6, used to weld vertices and match edges.
    internal struct Key : IEquatable<Key>, IComparable<Key>
    {
        private long x, y, z;

        internal static Key Of(Point3d p) => new Key
        {
            x = (long)Math.Round(p.X * 1e6),
            y = (long)Math.Round(p.Y * 1e6),
            z = (long)Math.Round(p.Z * 1e6)
        };

        public bool Equals(Key o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object obj) => obj is Key k && Equals(k);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() * 397) ^ (z.GetHashCode() * 7919);
        public int CompareTo(Key o) => x != o.x ? x.CompareTo(o.x) : y != o.y ? y.CompareTo(o.y) : z.CompareTo(o.z);
    }
}
