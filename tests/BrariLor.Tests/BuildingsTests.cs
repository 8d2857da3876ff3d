/*
 * Tests the programme components, the building components that cut masses or floors into Floor
 * objects by programme, the decompose and filter components, and the ProgrammeByStack, Building
 * and Footprint models they feed. Buildings are built from layered document objects (by layer or
 * floor) or from given masses with a stack of floor heights, and their GFA, NFA, SFA and
 * residential totals are checked against the ratios into the footprint standards. Rectangle comes
 * from Host through the static using and takes x, y, width, depth and an optional elevation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrariLor.Components.Buildings;
using BrariLor.Models.Areas;
using BrariLor.Models.Buildings;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using static BrariLor.Tests.Host;

namespace BrariLor.Tests
{
    // The Buildings components, run behind the licence check, and the rules they rest on.
    public class BuildingsTests
    {
        /// <summary>
        /// A capped 10 by 10 box with its corner at (x, 0) and base at elevation z.
        /// </summary>
        private static Extrusion Box(double x, double z, double height) => Extrusion.Create(Rectangle(x, 0, 10, 10, z), height, true);

        /// <summary>
        /// A planar width by 10 surface with its corner at (x, 0) and elevation z.
        /// </summary>
        private static Brep Surface(double x, double width, double z) => Brep.CreatePlanarBreps(Rectangle(x, 0, width, 10, z))[0];

        /// <summary>
        /// Residential floors are 3 m with NFA 0.8 and SFA 0.7, Office floors 4 m with 0.9 and 0.6;
        /// the residential index 0 marks Residential.
        /// </summary>
        private static ProgrammeByLayer Programme(string parent = "") =>
            new ProgrammeByLayer(new[] { "Residential", "Office" }, new[] { 3.0, 4.0 }, parent, new[] { 0.8, 0.9 }, new[] { 0.7, 0.6 }, new[] { 0.0 });

        /// <summary>
        /// Lists each floor as programme@centroid height:area, e.g. Residential@3:100, to compare a
        /// building's floors in one string.
        /// </summary>
        private static string Floors(Building building) => string.Join(" ", building.Floors.Select(f => $"{f.ProgrammeName}@{f.Centroid.Z}:{f.Area}"));

        /// <summary>
        /// Solve passes component exceptions on wrapped in TargetInvocationException, so the inner
        /// message is returned.
        /// </summary>
        private static string ErrorOf(GH_Component component) =>
            Assert.Throws<TargetInvocationException>(() => component.Solve()).InnerException.Message;

        [Fact]
        public void ProgrammeByLayerNamesResidentialLayersByIndexAndRejectsUnequalLists()
        {
            Host.Start();
            // Residential Index values 0 and 2 pick Residential and Retail out of the three layer
            // names.
            var programme = new ProgrammeByLayerComponent().Input("Parent Layer Name", "Option A")
                .Input("Layer Name", "Residential", "Office", "Retail").Input("Floor Height", 3.0, 4.0, 4.5)
                .Input("Residential Index", 0.0, 2.0).Solve().Output<ProgrammeByLayer>("Programme By Layer").Single();

            Assert.Equal("Option A", programme.ParentLayerName);
            Assert.Equal(new[] { "Residential", "Retail" }, programme.ResidentialNames);
            // With no ratio input given, each layer's NFA ratio is 0.
            Assert.Equal(new[] { 0.0, 0.0, 0.0 }, programme.RatioNFA);
            Assert.Equal("Please, provide lists with the same length.",
                ErrorOf(new ProgrammeByLayerComponent().Input("Layer Name", "A", "B").Input("Floor Height", 3.0)));
        }

        [Fact]
        public void ProgrammeByStackStacksFloorsBelowGroundFirstAndRejectsNegativeFloorCounts()
        {
            Host.Start();
            // Negative floor height marks floors below ground; only index 2, Residential, is
            // residential.
            var stack = new ProgrammeByStackComponent().Input("Programme Name", "Parking", "Retail", "Residential")
                .Input("Number of Floors", 2, 1, 2).Input("Floor Height", -3.0, 4.5, 3.0).Input("Ratio NFA", 0.5, 0.9, 0.8)
                .Input("Ratio SFA", 0.0, 0.7, 0.6).Input("Residential Index", 2).Solve().Output<ProgrammeByStack>("Programme By Stack").Single();

            // Each programme is repeated once per floor, in input order.
            Assert.Equal(new[] { "Parking", "Parking", "Retail", "Residential", "Residential" }, stack.NameStack);
            Assert.Equal(new[] { -3, -3, 4.5, 3, 3 }, stack.HeightStack);
            // Base elevations: the two -3 m parking floors stack down from 0 to -6 and -3, then
            // Retail at 0 and Residential at 0+4.5 and 4.5+3.
            Assert.Equal(new[] { -6, -3, 0, 4.5, 7.5 }, stack.HeightSeries);
            Assert.Equal(new[] { 0.5, 0.5, 0.9, 0.8, 0.8 }, stack.RatioNFAStack);
            Assert.Equal(new[] { "Residential" }, stack.ResidentialNames);
            Assert.Equal("Please, provide positive integer numbers to n. floors input.",
                ErrorOf(new ProgrammeByStackComponent().Input("Programme Name", "A").Input("Number of Floors", -1).Input("Floor Height", 3.0)));
        }

        [Fact]
        public void BuildingByLayerCutsEachLayersSolidsAtItsFloorHeight()
        {
            RhinoDoc doc = Host.Start();
            // Programme() has no parent layer, so the layers are added at the top level and found
            // by name.
            int residential = doc.Layers.Add(new Layer { Name = "Residential" });
            int office = doc.Layers.Add(new Layer { Name = "Office" });
            // Residential box 9 m high at the first footprint; the box is stored as a Brep.
            doc.Objects.Add(Box(0, 0, 9).ToBrep(), new ObjectAttributes { LayerIndex = residential });
            doc.Objects.Add(Box(20, 0, 8), new ObjectAttributes { LayerIndex = office });
            // A residential mesh from z 8 to 18 sitting on the office box at the second footprint.
            doc.Objects.Add(Mesh.CreateFromBrep(Box(20, 8, 10).ToBrep(), new MeshingParameters())[0], new ObjectAttributes { LayerIndex = residential });
            // An open surface on a solid-only layer, which produces the log entry below.
            doc.Objects.Add(Surface(0, 10, 0), new ObjectAttributes { LayerIndex = residential });
            // A footprint curve referenced from the document, so the building results are written
            // back onto that object.
            Guid referenced = doc.Objects.Add(Rectangle(20, 0, 10, 10), new ObjectAttributes());

            var component = new BuildingByLayerComponent()
                .Input("Footprint Geometry", new GH_Curve(Rectangle(0, 0, 10, 10)), new GH_Curve { ReferenceID = referenced })
                .Input("Programme By Layer", Programme()).Input("Run", true).Solve();

            List<Building> buildings = component.Output<Building>("Buildings");
            // The 9 m box is cut at 0, 3 and 6 using the 3 m residential height.
            Assert.Equal("Residential@0:100 Residential@3:100 Residential@6:100", Floors(buildings[0]));
            Assert.Equal(300, buildings[0].GFA);
            // 18 m roof: the Residential floor at 17 lies within the 2 m floor tolerance and is dropped.
            Assert.Equal("Office@0:100 Office@4:100 Residential@8:100 Residential@11:100 Residential@14:100", Floors(buildings[1]));
            // NFA = 200 * 0.9 + 300 * 0.8 = 420 and SFA = 200 * 0.6 + 300 * 0.7 = 330.
            Assert.Equal(new[] { 500.0, 420, 330 }, new[] { buildings[1].GFA, buildings[1].NFA, buildings[1].SFA });
            ArchivableDictionary standards = doc.Objects.Find(referenced).Attributes.UserDictionary.GetDictionary("uim_standards");
            // Over the 100 m² footprint: FSI is 500/100 = 5, 420/100 and 330/100, and MXI = 300
            // residential / 500 = 0.6.
            Assert.Equal(new[] { 500, 5, 4.2, 3.3, 0.6 }, new[] { "GFA_total", "FSI_GFA", "FSI_NFA", "FSI_SFA", "MXI" }.Select(standards.GetDouble));
            Assert.Equal(200, standards.GetDictionary("programme_GFA").GetDouble("Office"));
            Assert.Equal(new[] { "There was errors when creating masses:  Invalid brep: all brep need to be solid." }, component.Output<string>("Log"));

            // The same component solved again with a programme naming a parent layer that does not
            // exist.
            Assert.StartsWith("Parent layer does not exist.", ErrorOf(component.Input("Programme By Layer", Programme("Option B"))));
        }

        [Fact]
        public void BuildingByFloorTakesOpenSurfacesAndClosedCurvesAsFloors()
        {
            RhinoDoc doc = Host.Start();
            int parent = doc.Layers.Add(new Layer { Name = "Option A" });
            // Both programme layers are children of Option A, which the programme names as parent.
            int residential = doc.Layers.Add(new Layer { Name = "Residential", ParentLayerId = doc.Layers[parent].Id });
            int office = doc.Layers.Add(new Layer { Name = "Office", ParentLayerId = doc.Layers[parent].Id });
            // A closed curve at z = 3 on the residential layer becomes one 100 m² floor.
            doc.Objects.Add(Rectangle(0, 0, 10, 10, 3), new ObjectAttributes { LayerIndex = residential });
            doc.Objects.Add(Surface(0, 5, 0), new ObjectAttributes { LayerIndex = office });
            // A solid box on a floor layer is rejected, giving the log entry checked below.
            doc.Objects.Add(Box(0, 0, 9).ToBrep(), new ObjectAttributes { LayerIndex = office });

            var component = new BuildingByFloorComponent().Input("Footprint Geometry", new GH_Curve(Rectangle(0, 0, 10, 10)))
                .Input("Programme By Layer", Programme("Option A")).Input("Run", true).Solve();

            Building building = component.Output<Building>("Buildings").Single();
            Assert.Equal("Office@0:50 Residential@3:100", Floors(building));
            // NFA = 50 * 0.9 + 100 * 0.8 = 125, SFA = 50 * 0.6 + 100 * 0.7 = 100, and only the
            // Residential floor counts as residential.
            Assert.Equal(new[] { 150.0, 125, 100, 100 }, new[] { building.GFA, building.NFA, building.SFA, building.ResidentialGFA });
            // FSI_GFA = 150 GFA / 100 m² footprint.
            Assert.Equal(1.5, component.Output<Footprint>("Footprints").Single().Properties.Standards.GetDouble("FSI_GFA"));
            Assert.Equal(new[] { "There was errors when creating masses:  Invalid brep: all brep need to be opened." }, component.Output<string>("Log"));
        }

        [Fact]
        public void BuildingByFloorTakesAnOpenMeshAsAFloor()
        {
            RhinoDoc doc = Host.Start();
            int retail = doc.Layers.Add(new Layer { Name = "Retail" });
            // An open 5 by 4 mesh at z = 20, so one 20 m² floor at height 20.
            doc.Objects.Add(Mesh.CreateFromPlanarBoundary(Rectangle(2, 3, 5, 4, 20), null), new ObjectAttributes { LayerIndex = retail });

            Building building = new BuildingByFloorComponent().Input("Footprint Geometry", new GH_Curve(Rectangle(0, 0, 10, 10)))
                .Input("Programme By Layer", new ProgrammeByLayer(new[] { "Retail" }, new[] { 3.0 }, "", new[] { 0.8 }, new[] { 0.7 }))
                .Input("Run", true).Solve().Output<Building>("Buildings").Single();

            Assert.Equal("Retail@20:20", Floors(building));
            Assert.Equal(20, building.GFA);
        }

        [Fact]
        public void BuildingByStackCutsTheMassesInEachFootprintAtTheStackHeights()
        {
            Host.Start();
            // Two 3 m parking floors below ground, one 4.5 m retail floor and three 3 m
            // residential floors; the mass and footprint lists are matched by index.
            var stack = new ProgrammeByStack(new[] { "Parking", "Retail", "Residential" }, new[] { 2, 1, 3 }, new[] { -3, 4.5, 3 },
                new[] { 0.5, 0.9, 0.8 }, new[] { 0.0, 0.7, 0.6 }, new[] { 2 });
            // Mesh box from z 0 to 7 for the second footprint.
            Mesh mesh = Mesh.CreateFromBrep(Box(20, 0, 7).ToBrep(), new MeshingParameters())[0];
            var component = new BuildingByStackComponent()
                .Input("Footprint Geometry", new GH_Curve(Rectangle(0, 0, 10, 10)), new GH_Curve(Rectangle(20, 0, 10, 10)), new GH_Curve(Rectangle(40, 0, 10, 10)))
                .Input("Building Mass", new GH_Brep(Box(0, -6, 19.5).ToBrep()), new GH_Mesh(mesh), new GH_Curve(Rectangle(0, 0, 1, 1)))
                .Input("Programme By Stack", stack).Input("Run", true);

            // Solved again and again (as a changing input would), the mesh mass stays where it is.
            for (int run = 0; run < 3; run++)
            {
                List<Building> buildings = component.Solve().Output<Building>("Buildings");
                Assert.Equal(2, buildings.Count);
                // All six stack levels fit inside the -6 to 13.5 mass.
                Assert.Equal("Parking@-6:100 Parking@-3:100 Retail@0:100 Residential@4.5:100 Residential@7.5:100 Residential@10.5:100", Floors(buildings[0]));
                // The mass tops out at 7, so only the levels at 0 and 4.5 are kept.
                Assert.Equal("Retail@0:100 Residential@4.5:100", Floors(buildings[1]));
                // Repeated solves must not leave the input mesh moved.
                Assert.Equal(0, mesh.GetBoundingBox(true).Min.Z);
            }
            List<Footprint> footprints = component.Output<Footprint>("Footprints");
            // NFA = 200 * 0.5 + 100 * 0.9 + 300 * 0.8 = 430 and MXI = 300 residential / 600 = 0.5.
            Assert.Equal(new[] { 600, 430, 0.5 }, new[] { "GFA_total", "NFA_total", "MXI" }.Select(footprints[0].Properties.Standards.GetDouble));
            // The footprint with no building keeps a zero GFA total.
            Assert.Equal(0, footprints[2].Properties.Standards.GetDouble("GFA_total"));
            // The curve mass gives a single log entry.
            Assert.Single(component.Output<string>("Log"));
        }

        [Fact]
        public void DecomposeBuildingGivesOneBranchOfFloorsPerBuilding()
        {
            Host.Start();
            Floor[] floors = { new Floor(Guid.NewGuid(), Surface(0, 10, 0), "Retail", 4), new Floor(Guid.NewGuid(), Surface(0, 10, 4), "Office", 4),
                new Floor(Guid.NewGuid(), Surface(20, 5, 0), "Office", 4) };

            var component = new DecomposeBuildingComponent()
                .Input("Building", new Building(floors.Take(2).ToList()), new Building(floors.Skip(2).ToList())).Solve();

            // The data tree on the first output shows one branch per input building.
            var tree = component.Params.Output[0].VolatileData;
            Assert.Equal(new[] { "{0}", "{1}" }, tree.Paths.Select(p => p.ToString()));
            Assert.Equal(new[] { 2, 1 }, tree.Branches.Select(b => b.Count));
            // Flattened, the floors come out in the order the buildings and their floors were
            // given.
            Assert.Equal(floors, component.Output<Floor>("Floor"));
        }

        [Fact]
        public void FloorFilterWiresAValueListAndAButtonAndFiltersByTheChosenProgramme()
        {
            Host.Start();
            // A Grasshopper document is needed so the component can add the value list and button
            // and wire them to its inputs.
            var document = new GH_Document();
            var component = new FloorFilterComponent().Input("Floor",
                new Floor(Guid.NewGuid(), Surface(0, 10, 0), "Retail", 4.5), new Floor(Guid.NewGuid(), Surface(0, 10, 4.5), "Residential", 3),
                new Floor(Guid.NewGuid(), Surface(0, 5, 7.5), "Residential", 3));
            document.AddObject(component, false);
            document.NewSolution(false);

            // The licence check stops the document's own solve; the first SolveInstance schedules the wiring.
            component.Solve();
            document.NewSolution(false);
            GH_ValueList list = document.Objects.OfType<GH_ValueList>().Single();
            // The list offers All followed by each programme once, in the order the floors first
            // use it.
            Assert.Equal(new[] { "All", "Retail", "Residential" }, list.ListItems.Select(i => i.Name));
            Assert.Same(list, component.Params.Input[1].Sources.Single());
            Assert.IsType<GH_ButtonObject>(component.Params.Input[2].Sources.Single());
            // With the default selection all three floors pass.
            Assert.Equal(3, component.Solve().Output("Area").Count);

            // Item 2 is Residential.
            list.SelectItem(2);
            document.NewSolution(false);
            component.Solve();
            // The two residential surfaces are 10 by 10 and 5 by 10.
            Assert.Equal(new[] { 100, 50.0 }, component.Output<double>("Area"));
            Assert.Equal(new[] { "5,5,4.5", "2.5,5,7.5" }, component.Output<Point3d>("Centroid").Select(p => p.ToString()));
            Assert.Equal(new[] { "Residential", "Residential" }, component.Output<string>("Programme"));
            Assert.Equal(2, component.Output<Brep>("Geometry").Count);
        }

        [Fact]
        public void StackHeightSeriesPutsTheDeepestFloorFirstAndNegativeHeightsOnlyAtTheStart()
        {
            // Each programme has one floor; the two negative heights come first, as required.
            var stack = new ProgrammeByStack(new[] { "Parking", "Storage", "Retail" }, new[] { 1, 1, 1 }, new[] { -4, -3, 4.5 });

            // The first negative programme is the deepest: Parking spans -7 to -3 and Storage -3
            // to 0, then Retail starts at 0.
            Assert.Equal(new[] { -7, -3, 0.0 }, stack.HeightSeries);
            stack.NumberOfFloors = new[] { 1, 1, 2 };
            // Changing NumberOfFloors alone does not update the series; RefreshStackAttributes
            // recomputes it, adding a second retail floor at 4.5.
            stack.RefreshStackAttributes();
            Assert.Equal(new[] { -7, -3, 0, 4.5 }, stack.HeightSeries);
            // A negative height after a positive one is rejected at construction.
            var error = Assert.Throws<ArgumentException>(() => new ProgrammeByStack(new[] { "Retail", "Parking" }, new[] { 1, 2 }, new[] { 4.5, -3 }));
            Assert.Equal("Negative numbers are allowed only at the beginning of the list.", error.Message);
            // Also rejected when negatives start the list but another follows a positive height.
            Assert.Throws<ArgumentException>(() => new ProgrammeByStack(new[] { "Parking", "Shop", "Cellar" }, new[] { 1, 1, 1 }, new[] { -3, 4, -3.0 }));
        }

        [Fact]
        public void BuildingSumsResidentialAreaAndFootprintTakesItsRatios()
        {
            Host.Start();
            var building = new Building(new List<Floor>
            {
                new Floor(Guid.Empty, Surface(0, 10, 0), "Residential", 3, 0.8, 0.7, true),
                new Floor(Guid.Empty, Surface(0, 10, 3), "Residential", 3, 0.8, 0.7, true),
                new Floor(Guid.Empty, Surface(0, 5, 6), "Office", 3, 0.8, 0.6)
            });
            // A 10 by 20 footprint, so 200 m² for the ratios.
            var footprint = new Footprint(Guid.NewGuid(), Rectangle(0, 0, 10, 20), "f");

            footprint.UpdateBuildingInformation(building);

            // GFA = 100 + 100 + 50, NFA = 80 + 80 + 40, SFA = 70 + 70 + 30; only the two floors
            // built with the residential flag count toward ResidentialGFA.
            Assert.Equal(new[] { 250.0, 200, 170, 200 }, new[] { building.GFA, building.NFA, building.SFA, building.ResidentialGFA });
            ArchivableDictionary standards = footprint.Properties.Standards;
            // MXI = 200/250, FSI_GFA = 250/200, FSI_NFA = 200/200 and FSI_SFA = 170/200.
            Assert.Equal(new[] { 200, 0.8, 1.25, 1, 0.85 }, new[] { "Residential_GFA_total", "MXI", "FSI_GFA", "FSI_NFA", "FSI_SFA" }.Select(standards.GetDouble));
            Assert.Equal(new[] { 0.8, 0.2 }, new[] { "Residential", "Office" }.Select(standards.GetDictionary("programme_GFA|total_GFA").GetDouble));
            // Office SFA share is 30/170, compared to 9 decimal places.
            Assert.Equal(30.0 / 170, standards.GetDictionary("programme_SFA|total_SFA").GetDouble("Office"), 9);

            footprint.UpdateBuildingInformation(new Building(new List<Floor>()));
            // An empty building resets the totals and ratios to 0; MXI and FSI show no division by
            // zero.
            Assert.Equal(new[] { 0.0, 0, 0 }, new[] { "GFA_total", "MXI", "FSI_GFA" }.Select(standards.GetDouble));
        }
    }
}
