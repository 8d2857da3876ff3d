using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Intersect;
using Rhino.Runtime;
using BrariLor.Validations;

namespace BrariLor.Utilities
{
    /// <summary>
    /// Static intersection calculations.
    /// </summary>
    /// <keywords>intersection, utilities, geometry, rhino</keywords>
    public static class Intersection
    {
        /// <summary>
        /// Checks if a Point3d is inside a Curve.
        /// </summary>
        /// <param name="crv">A closed Curve.</param>
        /// <param name="pt">A Point.</param>
        /// <returns>True if Pooint lies inside the curve or False otherwise.</returns>
        public static bool IsPointInside(Rhino.Geometry.Curve crv, Rhino.Geometry.Point3d pt)
        {
            // Only Outside counts as not inside, so Coincident points and Unset results count as
            // inside.
            var result = crv.Contains(pt);
            if (result == Rhino.Geometry.PointContainment.Outside)
                return false;

            return true;
        }

        /// <summary>
        /// Checks if a Curve is inside another Curve.
        /// </summary>
        /// <param name="crv1">A closed Curve.</param>
        /// <param name="crv2">Another closed Curve.</param>
        /// <returns>1 if crv1 is inside crv2 entirely, 0 if crv2 is inside crv1 entirely or -1 if they intersect.</returns>
        public static int IsCurveInside(Rhino.Geometry.Curve crv1, Rhino.Geometry.Curve crv2, double tol = 2)
        {
            // Samples lie on crv2 and are tested against crv1. tol is a count of outside samples,
            // not a distance. The result is 1 when fewer than tol samples fall outside, 0 when tol
            // or more fall outside and none inside, and -1 otherwise. Coincident samples count
            // toward neither.
            List<Rhino.Geometry.Point3d> pts = GetPointsSmartMode(crv2);
            int ins = 0, outs = 0;

            foreach (var pt in pts)
            {
                var result = crv1.Contains(pt);
                if (result == Rhino.Geometry.PointContainment.Outside)
                    outs++;

                if (result == Rhino.Geometry.PointContainment.Inside)
                    ins++;

                // Returns -1 as soon as both sides are seen, without sampling the rest.
                if (ins > 0 && outs >= tol)
                    return -1;
            }

            if (outs >= tol)
                return 0;

            return 1;
        }

        /// <summary>
        /// Get Points along a curve in a smart way.
        /// </summary>
        /// <param name="c">Input curve.</param>
        /// <param name="divisions">Number of divisions of the curve.</param>
        private static List<Rhino.Geometry.Point3d> GetPointsSmartMode(Rhino.Geometry.Curve c, int divisions = 30)
        {
            // Fewer than two divisions are raised to two.
            if (divisions < 2)
                divisions = 2;

            List<Rhino.Geometry.Point3d> pts = new();

            // A polyline's control points are its vertices, so these are used instead of even
            // division.
            if (c.IsPolyline())
            {
                var poly = c.ToNurbsCurve();
                pts = poly.Points.Select(x => x.Location).ToList();
            }
            else
            {
                var divisionPts = c.DivideByCount(divisions, true);
                pts = divisionPts.Select(x => c.PointAt(x)).ToList();

                // Repeats the start point so a closed curve's samples end where they began.
                if (c.IsClosed)
                    pts.Add(pts.ElementAt(0));
            }

            return pts;
        }

        /// <summary>
        /// Gets a list of points of a curve calculated by division by length.
        /// </summary>
        /// <param name="crv">A Curve.</param>
        /// <param name="length">The length of the division.</param>
        /// <returns>A List of Point3d.</returns>
        public static List<Rhino.Geometry.Point3d> GetPointsByLengthDivision(Rhino.Geometry.Curve crv, double length = 2)
        {
            if (crv.IsPolyline())
                crv = crv.ToNurbsCurve();

            // DivideByLength gives null when no division is possible, for example when length
            // exceeds the curve. The fallback is a single-segment division.
            var divisionPts = crv.DivideByLength(length, true) ?? crv.DivideByCount(1, true);

            var pts = divisionPts.Select(x => crv.PointAt(x));

            if (crv.IsClosed)
                pts = pts.Append(pts.ElementAt(0));

            return pts.ToList();
        }

        /// <summary>
        /// Calculates the Intersection between a Geometry and a Curve.
        /// </summary>
        /// <param name="geometry">Polysurface Geometry (PolySurface).</param>
        /// <param name="crv">Curve (Curve).</param>
        /// <exception cref="RuntimeException"></exception>
        public static List<Rhino.Geometry.Curve> IntersectionGeometryCurve(Rhino.Geometry.GeometryBase geometry, Rhino.Geometry.Curve crv)
        {
            Rhino.Geometry.Curve[] segs = null;
            Rhino.Geometry.Point3d[] pts = null;

            if (crv == null)
            {
                throw new RuntimeException("Invalid curve.");
            }

            if (geometry is Rhino.Geometry.Brep brep)
            {
                // Only Brep geometry is intersected; any other type gives an empty list. The
                // intersection points are discarded.
                Rhino.Geometry.Intersect.Intersection.CurveBrep(crv, brep, 0.01, out segs, out pts);
            }

            return segs?.ToList() ?? new List<Rhino.Geometry.Curve>();

        }

        /// <summary>
        /// Calculates the Intersection between a Curve and another Curve.
        /// </summary>
        /// <param name="crv1">Curve1.</param>
        /// <param name="crv2">Curve2.</param>
        /// <param name="result">Out result containing a curve result from intersection.</param>
        /// <returns>True if there is an intersection or False otherwise.</returns>
        public static bool IntersectionCurveCurve(Rhino.Geometry.Curve crv1, Rhino.Geometry.Curve crv2, out Rhino.Geometry.Curve result)
        {
            result = null;

            // Each curve becomes a planar region, so regions rather than outlines are intersected.
            // Only the first resulting curve is returned.
            Rhino.Geometry.Brep[] breps1 = Rhino.Geometry.Brep.CreatePlanarBreps(crv1, 0.01);
            Rhino.Geometry.Brep[] breps2 = Rhino.Geometry.Brep.CreatePlanarBreps(crv2, 0.01);
            if (breps1 == null || breps2 == null || breps1.Length == 0 || breps2.Length == 0) return false;

            if (Rhino.Geometry.Intersect.Intersection.BrepBrep(breps1[0], breps2[0], 0.01, out Rhino.Geometry.Curve[] curves, out Rhino.Geometry.Point3d[] pts))
            {
                if (curves.Length > 0)
                {
                    result = curves[0];
                    return true;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Only the volume's bounding-box center, dropped onto the curve's plane, is tested; the
        /// volume's extent is ignored.
        /// </summary>
        public static bool IsVolumeInsideCurve(Rhino.Geometry.GeometryBase volume, Rhino.Geometry.Curve crv)
        {
            Rhino.Geometry.Plane plane;
            crv.TryGetPlane(out plane);
            var ptOnPlane = plane.ClosestPoint(volume.GetBoundingBox(true).Center);
            return IsPointInside(crv, ptOnPlane);
        }
    }
}
