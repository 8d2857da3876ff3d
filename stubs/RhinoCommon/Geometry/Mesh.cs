// Stand-in for RhinoCommon's Rhino.Geometry.Mesh and the Rhino.Geometry.Collections lists
// MeshVertexList, MeshFaceList and MeshVertexColorList.
// Simplifications: vertices, triangle/quad faces (a quad is split a-b-c / a-c-d where triangles are
// needed) and optional vertex colours; no normals, texture coordinates or ngons. Topology (closed, solid,
// naked edges) is taken by vertex position (welded within 1e-6). CreateFromBrep returns one welded mesh of
// all faces (ear-clipped) instead of one mesh per face. GetOutlines gives, seen along the viewport's
// camera direction, the boundary of the faces that face away from the camera (for a top view: the
// down-facing faces) projected onto the plane; that is the outline for solids that lines along the view
// direction cross at most twice. IsPointInside casts one ray and counts face crossings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public class Mesh : GeometryBase
    {
        internal readonly List<Point3d> V = new List<Point3d>();
        internal readonly List<MeshFace> F = new List<MeshFace>();
        internal readonly List<Color> C = new List<Color>();

        public Mesh()
        {
            Vertices = new MeshVertexList(V);
            Faces = new MeshFaceList(F);
            VertexColors = new MeshVertexColorList(C);
        }

        public MeshVertexList Vertices { get; }
        public MeshFaceList Faces { get; }
        public MeshVertexColorList VertexColors { get; }

        public void Append(Mesh other)
        {
            if (other == null)
                return;
            int offset = V.Count;
            bool colors = C.Count == offset && other.C.Count == other.V.Count;
            V.AddRange(other.V);
            F.AddRange(other.F.Select(f => new MeshFace(f.A + offset, f.B + offset, f.C + offset, f.D + offset)));
            if (colors)
                C.AddRange(other.C);
            else
                C.Clear();
        }

        public void Append(IEnumerable<Mesh> meshes)
        {
            if (meshes == null)
                return;
            foreach (Mesh m in meshes)
                Append(m);
        }

        // Adds a planar loop as triangles, welding vertices that already exist at the same position.
        private void AddLoop(IList<Point3d> loop, Dictionary<Key, int> weld)
        {
            var index = loop.Select(p =>
            {
                Key k = Key.Of(p);
                if (!weld.TryGetValue(k, out int i))
                {
                    weld[k] = i = V.Count;
                    V.Add(p);
                }
                return i;
            }).ToList();
            foreach (int[] t in Poly.Triangulate(loop))
                F.Add(new MeshFace(index[t[0]], index[t[1]], index[t[2]]));
        }

        /// <summary>
        /// The meshingParameters argument is ignored, and the same holds for parameters in
        /// CreateFromPlanarBoundary. Density and quality settings have no effect on the result.
        /// </summary>
        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            if (brep == null)
                return null;
            var mesh = new Mesh();
            var weld = new Dictionary<Key, int>();
            foreach (var loop in brep.Loops)
                mesh.AddLoop(loop, weld);
            return new[] { mesh };
        }

        public static Mesh CreateFromPlanarBoundary(Curve boundary, MeshingParameters parameters)
        {
            if (boundary == null || !boundary.IsClosed || !boundary.TryGetPlane(out _))
                return null;
            var mesh = new Mesh();
            mesh.AddLoop(Poly.Open(boundary.Pts), new Dictionary<Key, int>());
            return mesh;
        }

        internal IEnumerable<int[]> FaceLoops() => F.Select(f => f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C });

        internal IEnumerable<(Point3d A, Point3d B, Point3d C, int Face)> Triangles()
        {
            for (int i = 0; i < F.Count; i++)
            {
                MeshFace f = F[i];
                yield return (V[f.A], V[f.B], V[f.C], i);
                if (f.IsQuad)
                    yield return (V[f.A], V[f.C], V[f.D], i);
            }
        }

        // Directed edges by welded position: how often each is used in each direction.
        private Dictionary<(Key, Key), (int Fwd, int Bwd)> EdgeUse(IEnumerable<int[]> loops)
        {
            var edges = new Dictionary<(Key, Key), (int, int)>();
            foreach (int[] loop in loops)
            {
                for (int i = 0; i < loop.Length; i++)
                {
                    Key a = Key.Of(V[loop[i]]), b = Key.Of(V[loop[(i + 1) % loop.Length]]);
                    if (a.Equals(b))
                        continue;
                    bool fwd = a.CompareTo(b) < 0;
                    var k = fwd ? (a, b) : (b, a);
                    edges.TryGetValue(k, out var use);
                    edges[k] = fwd ? (use.Item1 + 1, use.Item2) : (use.Item1, use.Item2 + 1);
                }
            }
            return edges;
        }

        public bool IsClosed => F.Count > 0 && EdgeUse(FaceLoops()).Values.All(e => e.Fwd + e.Bwd >= 2);

        public bool IsSolid => F.Count > 0 && EdgeUse(FaceLoops()).Values.All(e => e.Fwd == 1 && e.Bwd == 1);

        public double Volume()
        {
            double v = Triangles().Sum(t => new Vector3d(t.A) * Vector3d.CrossProduct(new Vector3d(t.B), new Vector3d(t.C))) / 6;
            return Math.Abs(v);
        }

        // Boundary chains of a set of face loops: edges used by one face only, joined.
        private Polyline[] Boundary(List<int[]> loops)
        {
            var naked = new HashSet<(Key, Key)>(EdgeUse(loops).Where(e => e.Value.Fwd + e.Value.Bwd == 1).Select(e => e.Key));
            var segments = new List<IList<Point3d>>();
            foreach (int[] loop in loops)
            {
                for (int i = 0; i < loop.Length; i++)
                {
                    Point3d a = V[loop[i]], b = V[loop[(i + 1) % loop.Length]];
                    Key ka = Key.Of(a), kb = Key.Of(b);
                    if (naked.Contains((ka, kb)) || naked.Contains((kb, ka)))
                        segments.Add(new[] { a, b });
                }
            }
            return Poly.Join(segments, 1e-6).Select(c => new Polyline(c)).ToArray();
        }

        public Polyline[] GetNakedEdges()
        {
            var edges = Boundary(FaceLoops().ToList());
            return edges.Length == 0 ? null : edges;
        }

        public Polyline[] GetOutlines(ViewportInfo viewport, Plane plane)
        {
            Vector3d dir = viewport?.CameraDirection ?? -Vector3d.ZAxis;
            var away = FaceLoops().Where(l => Poly.Newell(l.Select(i => V[i]).ToList()) * dir > 1e-9).ToList();
            Transform project = Rhino.Geometry.Transform.ProjectAlong(plane, dir);
            return Boundary(away)
                .Select(pl => new Polyline(Poly.Simplify(pl.Select(p => project * p).ToList(), pl.IsClosed)))
                .OrderByDescending(pl => pl.IsClosed ? Poly.Area(Poly.Open(pl)) : 0)
                .ToArray();
        }

        public MeshPoint ClosestMeshPoint(Point3d testPoint, double maxDistance)
        {
            MeshPoint best = null;
            double bestDistance = maxDistance > 0 ? maxDistance : double.MaxValue;
            foreach (var t in Triangles())
            {
                Point3d q = ClosestOnTriangle(testPoint, t.A, t.B, t.C);
                double d = q.DistanceTo(testPoint);
                if (d <= bestDistance)
                {
                    bestDistance = d;
                    best = new MeshPoint { Point = q, FaceIndex = t.Face };
                }
            }
            return best;
        }

        private static Point3d ClosestOnTriangle(Point3d p, Point3d a, Point3d b, Point3d c)
        {
            Vector3d n = Vector3d.CrossProduct(b - a, c - a);
            if (n.Length > Poly.Eps)
            {
                Point3d q = p - n * ((p - a) * n / (n * n));
                if (Vector3d.CrossProduct(b - a, q - a) * n >= 0 && Vector3d.CrossProduct(c - b, q - b) * n >= 0
                    && Vector3d.CrossProduct(a - c, q - c) * n >= 0)
                    return q;
            }
            return new[] { Poly.ClosestOnSegment(p, a, b, out _), Poly.ClosestOnSegment(p, b, c, out _), Poly.ClosestOnSegment(p, c, a, out _) }
                .OrderBy(q => q.DistanceTo(p)).First();
        }

        public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn)
        {
            MeshPoint near = ClosestMeshPoint(point, 0);
            if (near != null && near.Point.DistanceTo(point) <= tolerance)
                return !strictlyIn;
            var ray = new Vector3d(0.5377, 0.3119, 0.7832);
            int hits = 0;
            foreach (var t in Triangles())
            {
                Vector3d e1 = t.B - t.A, e2 = t.C - t.A, h = Vector3d.CrossProduct(ray, e2);
                double det = e1 * h;
                if (Math.Abs(det) < 1e-14)
                    continue;
                Vector3d s = point - t.A, q = Vector3d.CrossProduct(s, e1);
                double u = s * h / det, v = ray * q / det;
                if (u >= 0 && v >= 0 && u + v <= 1 && e2 * q / det > 0)
                    hits++;
            }
            return hits % 2 == 1;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(V);

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < V.Count; i++)
                V[i] = xform * V[i];
            return true;
        }

        public override GeometryBase Duplicate()
        {
            var mesh = new Mesh();
            mesh.Append(this);
            return mesh;
        }

        internal override IEnumerable<IList<Point3d>> ShapeParts()
        {
            yield return V;
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList : IEnumerable<Point3d>
    {
        private readonly List<Point3d> items;

        internal MeshVertexList(List<Point3d> items)
        {
            this.items = items;
        }

        public int Count => items.Count;

        /// <summary>
        /// Vertices are stored and returned as Point3d at full double precision, whereas Rhino's
        /// list gives Point3f.
        /// </summary>
        public Point3d this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        public int Add(Point3d vertex)
        {
            items.Add(vertex);
            return items.Count - 1;
        }

        public int Add(double x, double y, double z) => Add(new Point3d(x, y, z));

        public IEnumerator<Point3d> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshFaceList : IEnumerable<MeshFace>
    {
        private readonly List<MeshFace> items;

        internal MeshFaceList(List<MeshFace> items)
        {
            this.items = items;
        }

        public int Count => items.Count;

        /// <summary>
        /// The indexer is read-only here, while Rhino's MeshFaceList indexer can also replace a
        /// face.
        /// </summary>
        public MeshFace this[int index] => items[index];

        public int AddFace(MeshFace face)
        {
            items.Add(face);
            return items.Count - 1;
        }

        public int AddFace(int vertex1, int vertex2, int vertex3) => AddFace(new MeshFace(vertex1, vertex2, vertex3));

        public int AddFace(int vertex1, int vertex2, int vertex3, int vertex4) => AddFace(new MeshFace(vertex1, vertex2, vertex3, vertex4));

        public IEnumerator<MeshFace> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshVertexColorList : IEnumerable<Color>
    {
        private readonly List<Color> items;

        internal MeshVertexColorList(List<Color> items)
        {
            this.items = items;
        }

        public int Count => items.Count;

        /// <summary>
        /// The indexer is read-only here, while Rhino's MeshVertexColorList indexer can also set a
        /// colour.
        /// </summary>
        public Color this[int index] => items[index];

        public int Add(Color color)
        {
            items.Add(color);
            return items.Count - 1;
        }

        public IEnumerator<Color> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
