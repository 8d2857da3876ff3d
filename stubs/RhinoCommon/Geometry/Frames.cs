// Stand-in for RhinoCommon's Rhino.Geometry.Plane, BoundingBox, Transform and Rectangle3d structs.
// Simplifications: a Plane keeps an orthonormal frame (axes are re-orthonormalised after a transform);
// Transform is a plain 4x4 matrix with the few factories the project uses; BoundingBox is world-aligned;
// a Rectangle3d keeps its plane, width and height (a transform moves the plane only).
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public struct Plane
    {
        public Plane(Point3d origin, Vector3d normal)
        {
            normal.Unitize();
            Vector3d x = Math.Abs(normal.X) < 1e-12 && Math.Abs(normal.Y) < 1e-12
                ? Vector3d.XAxis
                : Vector3d.CrossProduct(Vector3d.ZAxis, normal);
            x.Unitize();
            Origin = origin;
            ZAxis = normal;
            XAxis = x;
            YAxis = Vector3d.CrossProduct(normal, x);
        }

        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            xDirection.Unitize();
            Vector3d z = Vector3d.CrossProduct(xDirection, yDirection);
            z.Unitize();
            Origin = origin;
            XAxis = xDirection;
            ZAxis = z;
            YAxis = Vector3d.CrossProduct(z, xDirection);
        }

        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }
        public Vector3d Normal => ZAxis;

        public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.ZAxis);

        public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;

        public double DistanceTo(Point3d point) => (point - Origin) * ZAxis;

        public Point3d ClosestPoint(Point3d point) => point - ZAxis * DistanceTo(point);

        // Plane coordinates (u, v, height above the plane) of a world point.
        internal Point3d Local(Point3d point)
        {
            Vector3d d = point - Origin;
            return new Point3d(d * XAxis, d * YAxis, d * ZAxis);
        }

        public bool Transform(Transform xform)
        {
            Point3d o = xform * Origin;
            Vector3d x = xform * (Origin + XAxis) - o;
            Vector3d y = xform * (Origin + YAxis) - o;
            if (Vector3d.CrossProduct(x, y).Length < 1e-12)
                return false;
            this = new Plane(o, x, y);
            return true;
        }
    }

    public struct BoundingBox
    {
        public BoundingBox(Point3d min, Point3d max)
        {
            Min = min;
            Max = max;
        }

        public BoundingBox(IEnumerable<Point3d> points)
        {
            this = Empty;
            foreach (Point3d p in points)
                Union(p);
        }

        public Point3d Min { get; set; }
        public Point3d Max { get; set; }

        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));

        public bool IsValid => Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;

        public Point3d Center => (Min + Max) * 0.5;

        public void Union(Point3d point)
        {
            if (!IsValid)
            {
                Min = point;
                Max = point;
                return;
            }
            Min = new Point3d(Math.Min(Min.X, point.X), Math.Min(Min.Y, point.Y), Math.Min(Min.Z, point.Z));
            Max = new Point3d(Math.Max(Max.X, point.X), Math.Max(Max.Y, point.Y), Math.Max(Max.Z, point.Z));
        }

        public void Union(BoundingBox other)
        {
            if (!other.IsValid)
                return;
            if (!IsValid)
            {
                this = other;
                return;
            }
            Union(other.Min);
            Union(other.Max);
        }
    }

    public struct Transform
    {
        public double M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33;

        public static Transform Identity => new Transform { M00 = 1, M11 = 1, M22 = 1, M33 = 1 };

        public static Transform Translation(double dx, double dy, double dz)
        {
            Transform t = Identity;
            t.M03 = dx;
            t.M13 = dy;
            t.M23 = dz;
            return t;
        }

        public static Transform Translation(Vector3d motion) => Translation(motion.X, motion.Y, motion.Z);

        // Rotation about the world Z axis through center.
        public static Transform Rotation(double angleRadians, Point3d center)
        {
            double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians);
            Transform t = Identity;
            t.M00 = c;
            t.M01 = -s;
            t.M10 = s;
            t.M11 = c;
            t.M03 = center.X - c * center.X + s * center.Y;
            t.M13 = center.Y - s * center.X - c * center.Y;
            return t;
        }

        // Moves every point along direction until it lies on plane.
        public static Transform ProjectAlong(Plane plane, Vector3d direction)
        {
            Vector3d n = plane.ZAxis;
            double dn = direction * n;
            if (Math.Abs(dn) < 1e-12)
                return Identity;
            Vector3d d = direction / dn;
            double on = new Vector3d(plane.Origin) * n;
            return new Transform
            {
                M00 = 1 - d.X * n.X, M01 = -d.X * n.Y, M02 = -d.X * n.Z, M03 = d.X * on,
                M10 = -d.Y * n.X, M11 = 1 - d.Y * n.Y, M12 = -d.Y * n.Z, M13 = d.Y * on,
                M20 = -d.Z * n.X, M21 = -d.Z * n.Y, M22 = 1 - d.Z * n.Z, M23 = d.Z * on,
                M33 = 1
            };
        }

        public static Point3d operator *(Transform t, Point3d p)
        {
            double w = t.M30 * p.X + t.M31 * p.Y + t.M32 * p.Z + t.M33;
            if (w == 0)
                w = 1;
            return new Point3d(
                (t.M00 * p.X + t.M01 * p.Y + t.M02 * p.Z + t.M03) / w,
                (t.M10 * p.X + t.M11 * p.Y + t.M12 * p.Z + t.M13) / w,
                (t.M20 * p.X + t.M21 * p.Y + t.M22 * p.Z + t.M23) / w);
        }

        public static Vector3d operator *(Transform t, Vector3d v)
        {
            return new Vector3d(
                t.M00 * v.X + t.M01 * v.Y + t.M02 * v.Z,
                t.M10 * v.X + t.M11 * v.Y + t.M12 * v.Z,
                t.M20 * v.X + t.M21 * v.Y + t.M22 * v.Z);
        }
    }

    public struct Rectangle3d
    {
        public Rectangle3d(Plane plane, double width, double height)
        {
            Plane = plane;
            Width = width;
            Height = height;
        }

        public Plane Plane { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Point3d Center => Plane.PointAt(Width / 2, Height / 2);

        public Point3d Corner(int index)
        {
            switch (index % 4)
            {
                case 0: return Plane.PointAt(0, 0);
                case 1: return Plane.PointAt(Width, 0);
                case 2: return Plane.PointAt(Width, Height);
                default: return Plane.PointAt(0, Height);
            }
        }

        public bool Transform(Transform xform)
        {
            Plane p = Plane;
            bool ok = p.Transform(xform);
            Plane = p;
            return ok;
        }

        public NurbsCurve ToNurbsCurve() => new NurbsCurve(new[] { Corner(0), Corner(1), Corner(2), Corner(3), Corner(0) });
    }
}
