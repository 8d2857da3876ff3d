/*
 * These tests check the model's geometry rules with exact numbers from rectangles and one 10 x 10
 * x 9 box. They cover: areas, perimeters and centroids of blocks and masses; inside, crossing and
 * outside tests; trimming a curve to a region; curve equality within a tolerance; slicing a mass
 * into floors; and converting shapes to closed curves or meshes. The Box helper builds the same
 * solid as a Brep, an Extrusion or a hand-made Mesh, so one theory checks every kind of mass
 * input. Failing conversions are expected to throw RuntimeException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariLor.Models.Areas;
using BrariLor.Models.Buildings;
using BrariLor.Utilities;
using BrariLor.Validations;
using Rhino.Geometry;
using Xunit;
using static BrariLor.Tests.Host;

namespace BrariLor.Tests
{
    // The core model's geometry rules, computed through the RhinoCommon stand-in.
    public class GeometryTests
    {
        // A 10 x 10 x 9 box standing on world XY, as a closed Brep, an Extrusion or a closed Mesh.
        private static GeometryBase Box(string kind)
        {
            // Every kind of box is this capped extrusion or an equivalent of it, so volume 900 and
            // footprint 100 hold for all three.
            Extrusion extrusion = Extrusion.Create(Rectangle(0, 0, 10, 10), 9, true);
            switch (kind)
            {
                case "brep":
                    return extrusion.ToBrep();
                case "extrusion":
                    return extrusion;
                default:
                    // Eight vertices: indices 0 to 3 form the ring at z 0 and 4 to 7 the ring at z
                    // 9, both counterclockwise from above.
                    var mesh = new Mesh();
                    foreach (double z in new[] { 0.0, 9.0 })
                    {
                        mesh.Vertices.Add(new Point3d(0, 0, z));
                        mesh.Vertices.Add(new Point3d(10, 0, z));
                        mesh.Vertices.Add(new Point3d(10, 10, z));
                        mesh.Vertices.Add(new Point3d(0, 10, z));
                    }
                    // The bottom face lists its ring in reverse so its normal points down and out,
                    // while the top face 4, 5, 6, 7 points up. With every face facing outward the
                    // mesh is a closed solid.
                    mesh.Faces.AddFace(0, 3, 2, 1);
                    mesh.Faces.AddFace(4, 5, 6, 7);
                    for (int i = 0; i < 4; i++)
                        mesh.Faces.AddFace(i, (i + 1) % 4, (i + 1) % 4 + 4, i + 4);
                    return mesh;
            }
        }

        [Fact]
        public void BlockFromRectangleHasAreaAndPerimeter()
        {
            var block = new Block(Guid.NewGuid(), Rectangle(0, 0, 100, 50), "block");

            // 100 x 50 gives area 5000, perimeter 2 x (100 + 50) = 300 and centroid (50, 25, 0).
            Assert.Equal(5000, block.Properties.Standards.GetDouble("area"), 6);
            Assert.Equal(300, block.Properties.Standards.GetDouble("perimeter"), 6);
            Assert.Equal(new Point3d(50, 25, 0), block.Centroid);
        }

        [Theory]
        [InlineData("brep")]
        [InlineData("extrusion")]
        [InlineData("mesh")]
        public void MassFromBoxHasVolumeAndFootprint(string kind)
        {
            // Guid.Empty means the mass has no document object behind it; everything comes from
            // the geometry.
            var mass = new Mass(Box(kind), Guid.Empty);

            Assert.Equal(900, mass.Volume, 6);
            Assert.Equal(100, mass.Properties.Standards.GetDouble("area"), 6);
            Assert.True(mass.ComputedCurve.IsClosed);
            // The computed curve is the 10 x 10 footprint, so its length is 40 and it lies at z 0.
            // The centroid is at half the height, 4.5.
            Assert.Equal(40, mass.ComputedCurve.GetLength(), 6);
            Assert.Equal(0, mass.ComputedCurve.GetBoundingBox(true).Max.Z, 6);
            Assert.Equal(new Point3d(5, 5, 4.5), mass.Centroid);
        }

        [Fact]
        public void IsCurveInsideTellsInsideFromCrossing()
        {
            Curve outer = Rectangle(0, 0, 100, 50);

            // 1 means wholly inside, -1 means crossing (x 80 to 120 passes the edge at 100), and 0
            // means wholly outside (x 200 to 220).
            Assert.Equal(1, Intersection.IsCurveInside(outer, Rectangle(10, 10, 20, 20)));
            Assert.Equal(-1, Intersection.IsCurveInside(outer, Rectangle(80, 10, 40, 30)));
            Assert.Equal(0, Intersection.IsCurveInside(outer, Rectangle(200, 10, 20, 20)));
            // A point 7 above the rectangle's plane still counts as inside.
            Assert.True(Intersection.IsPointInside(outer, new Point3d(50, 25, 7)));
            Assert.False(Intersection.IsPointInside(outer, new Point3d(150, 25, 0)));
        }

        [Fact]
        public void IntersectionGeometryCurveKeepsThePartInside()
        {
            Brep region = GenericGeometry.ConvertToBrep(Rectangle(0, 0, 100, 50));
            // Inside the 100 x 50 region, the first segment runs from x 0 to 60 (60 long) and the
            // second from y 25 to 50 (25 long). They join into one piece 85 long.
            var line = new Polyline(new[] { new Point3d(-20, 25, 0), new Point3d(60, 25, 0), new Point3d(60, 80, 0) }).ToNurbsCurve();

            List<Curve> inside = Intersection.IntersectionGeometryCurve(region, line);

            Assert.Single(inside);
            Assert.Equal(85, inside[0].GetLength(), 6);
            // A mesh region gives an empty list, and an open curve cannot become a Brep, so it
            // gives null.
            Assert.Empty(Intersection.IntersectionGeometryCurve((GeometryBase)Box("mesh"), line));
            Assert.Null(GenericGeometry.ConvertToBrep(line));
            Assert.False(Intersection.IntersectionCurveCurve(Rectangle(0, 0, 100, 50), line, out Curve none));
        }

        [Fact]
        public void IsEqualToComparesAreaCentreAndLengthWithinATolerance()
        {
            var line = new Polyline(new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0) }).ToNurbsCurve();
            // The same 0.6 x 0.2 rectangle traced clockwise; it is still equal, so direction is
            // ignored.
            Curve reversed = new Polyline(new[] { new Point3d(0.1, 0.1, 0), new Point3d(0.1, 0.3, 0), new Point3d(0.7, 0.3, 0), new Point3d(0.7, 0.1, 0), new Point3d(0.1, 0.1, 0) }).ToNurbsCurve();

            Assert.True(ComputationalCurve.IsEqualTo(Rectangle(0.1, 0.1, 0.6, 0.2), reversed));
            Assert.True(ComputationalCurve.IsEqualTo(line, line.ToNurbsCurve()));
            // The lengths are close (10.002 against 10), but the centres are 2.5 apart, so the
            // curves are not equal.
            Assert.False(ComputationalCurve.IsEqualTo(line, Rectangle(0, 0, 5, 0.001)));
            // Changing one side by 0.1 is already enough to make the curves differ.
            Assert.False(ComputationalCurve.IsEqualTo(Rectangle(0, 0, 10, 10), Rectangle(0, 0, 10, 10.1)));
        }

        [Fact]
        public void FootprintCutsBoxIntoFloors()
        {
            // The 20 x 20 footprint from (-5, -5) covers the whole 10 x 10 box.
            var footprint = new Footprint(Guid.NewGuid(), Rectangle(-5, -5, 20, 20), "footprint");
            var mass = new Mass(Box("brep"), Guid.Empty) { Layer = "Office" };
            var programme = new ProgrammeByLayer(new List<string> { "Office" }, new List<double> { 3 });

            List<Floor> floors = footprint.GetFloorFromBuildingProgramme(new List<Mass> { mass }, programme, 0.5);

            // A box 9 high with an Office floor height of 3 gives three floors at z 0, 3 and 6,
            // each with the full 100 area.
            Assert.Equal(3, floors.Count);
            Assert.All(floors, f => Assert.Equal(100, f.Area, 6));
            Assert.Equal(new[] { 0.0, 3.0, 6.0 }, floors.Select(f => Math.Round(f.Centroid.Z, 6)));
        }

        [Fact]
        public void ClosedCurveOfOpenShapesIsTheirBoundaryOnWorldXY()
        {
            // The same 100 x 50 rectangle at z 7, given as a surface, a mesh and the curve itself.
            Brep surface = Brep.CreatePlanarBreps(Rectangle(0, 0, 100, 50, 7), 0.01)[0];
            Mesh sheet = Mesh.CreateFromPlanarBoundary(Rectangle(0, 0, 100, 50, 7), new MeshingParameters());

            foreach (GeometryBase shape in new GeometryBase[] { surface, sheet, Rectangle(0, 0, 100, 50, 7) })
            {
                Curve curve = ComputationalCurve.ConvertToClosedCurve(shape);
                Assert.True(curve.IsClosed);
                // Each shape's boundary comes back closed and moved down to z 0, with length 300
                // and area 5000.
                Assert.Equal(300, curve.GetLength(), 6);
                Assert.Equal(5000, AreaMassProperties.Compute(curve).Area, 6);
                Assert.Equal(0, curve.GetBoundingBox(true).Max.Z, 6);
            }
            var open = new Polyline(new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0) }).ToNurbsCurve();
            // An open curve has no boundary to close, so conversion throws.
            Assert.Throws<RuntimeException>(() => ComputationalCurve.ConvertToClosedCurve(open));
        }

        [Fact]
        public void ClosedMeshOnlyFromSolids()
        {
            Mesh mesh = ComputationalMesh.ConvertToClosedMesh(Box("extrusion"));

            Assert.True(mesh.IsSolid);
            Assert.Equal(900, mesh.Volume(), 6);
            // An open planar Brep is not a solid and throws, while ConvertToOpenMesh of a curve
            // gives a mesh that is not closed.
            Assert.Throws<RuntimeException>(() => ComputationalMesh.ConvertToClosedMesh(Brep.CreatePlanarBreps(Rectangle(0, 0, 10, 10))[0]));
            Assert.False(ComputationalMesh.ConvertToOpenMesh(Rectangle(0, 0, 10, 10)).IsClosed);
        }
    }
}
