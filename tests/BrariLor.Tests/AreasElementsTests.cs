/*
 * Tests the area components (plan, district, block, plot), the connection components (mobility,
 * infrastructure, landscape, streetscape) and the userdata and metadata components by feeding
 * inputs through the Host helpers, solving, and reading outputs, runtime messages and the user
 * dictionaries written back onto referenced Rhino objects. The private helpers build closed
 * polylines, add objects carrying user strings, pair keys with values, and check the area,
 * perimeter, length, volume and label that each entity reports. Most tests start by calling
 * Host.Start, and those that reference objects use the document it returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BrariLor.Components.Areas;
using BrariLor.Components.Elements;
using BrariLor.Components.Utilities;
using BrariLor.Models;
using BrariLor.Models.Areas;
using BrariLor.Models.Cities;
using BrariLor.Models.Elements;
using BrariLor.Models.Utilities;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace BrariLor.Tests
{
    // The Areas (Plan, District, Block, Plot), Elements (Mobility, Infrastructure, Landscape, Streetscape),
    // Userdata and Metadata components, run behind the licence check on input made here.
    public class AreasElementsTests
    {
        /// <summary>
        /// Reads the flat list as x,y pairs on the z = 0 plane; the caller repeats the first point
        /// at the end to close the curve.
        /// </summary>
        private static Curve Polygon(params double[] xy) =>
            new Polyline(Enumerable.Range(0, xy.Length / 2).Select(i => new Point3d(xy[2 * i], xy[2 * i + 1], 0))).ToNurbsCurve();

        /// <summary>
        /// An axis-aligned w by h rectangle with one corner at the origin, closed by repeating
        /// (0,0); area w*h and perimeter 2(w+h), e.g. 20 by 10 gives 200 and 60.
        /// </summary>
        private static Curve Rectangle(double w, double h) => Polygon(0, 0, w, 0, w, h, 0, h, 0, 0);

        /// <summary>
        /// userStrings alternates key, value; the pairs are written to the object's attributes
        /// before it is added, so importing components can read them.
        /// </summary>
        private static Guid AddToDocument(RhinoDoc doc, GeometryBase geometry, params string[] userStrings)
        {
            var attributes = new ObjectAttributes();
            for (int i = 0; i < userStrings.Length; i += 2)
                attributes.SetUserString(userStrings[i], userStrings[i + 1]);
            return doc.Objects.Add(geometry, attributes);
        }

        /// <summary>
        /// Even positions become the keys (they must be strings) and odd positions the values, so
        /// Data("zone", "R1", "floors", 4) has keys zone and floors.
        /// </summary>
        private static Userdata Data(params object[] pairs) =>
            new Userdata(pairs.Where((_, i) => i % 2 == 0).Cast<string>().ToList(), pairs.Where((_, i) => i % 2 == 1).ToList());

        /// <summary>
        /// Builds the name the components expect for unnamed referenced objects: the type, a dash
        /// and five characters of the Guid string starting at index 3.
        /// </summary>
        private static string DefaultName(string type, Guid id) => type + "-" + id.ToString().Substring(3, 5);

        /// <summary>
        /// Returns one nested dictionary, such as uim_standards or uim_user_data, from the
        /// referenced object's user dictionary as it is now in the document.
        /// </summary>
        private static ArchivableDictionary Stored(RhinoDoc doc, Guid id, string key) =>
            doc.Objects.Find(id).Attributes.UserDictionary.GetDictionary(key);

        private static void AssertArea(AreaEntity area, string name, double squareMeters, double perimeter)
        {
            Assert.Equal(name, area.Name);
            Assert.Equal(squareMeters, area.Properties.Standards.GetDouble("area"));
            Assert.Equal(perimeter, area.Properties.Standards.GetDouble("perimeter"));
            // The label joins the entity type, the name and the area as it formats in the current
            // culture, e.g. UIM.Plan:centre:200.
            Assert.Equal($"UIM.{area.TypeString}:{name}:{squareMeters}", area.Label);
        }

        private static void AssertConnection(ConnectionEntity entity, string geoType, double length, double area, double volume, double buffer)
        {
            Assert.Equal(geoType, entity.GeoType);
            var standards = entity.Properties.Standards;
            // A negative length skips the length and area checks, for solids whose standards only
            // carry a volume to compare.
            if (length >= 0)
            {
                Assert.Equal(length, standards.GetDouble("length"));
                Assert.Equal(area, standards.GetDouble("area"));
            }
            Assert.Equal(volume, standards.GetDouble("volume"));
            Assert.Equal(buffer, standards.GetDouble("buffer_distance"));
            Assert.Equal(entity.Type, standards.GetString("type"));
            // The connection label adds the subtype after a dash, e.g. UIM.Mobility-bus:stop.
            Assert.Equal($"UIM.{entity.TypeString}-{entity.Type}:{entity.Name}", entity.Label);
        }

        [Fact]
        public void PlanFromGrasshopperAndReferencedCurvesAppliesOneUserdataToAllAndImportsUserStrings()
        {
            RhinoDoc doc = Host.Start();
            doc.Strings.SetString("phase", "P2");
            // The phase user string is a Rhino text field that refers to the document string set
            // on the line above, so importing it should yield P2.
            Guid id = AddToDocument(doc, Rectangle(30, 10), "owner", "city", "phase", "%<DocumentText(\"phase\")>%");

            // One geometry comes from Grasshopper and one refers to the rectangle in the document;
            // one userdata is given for both, and Name has an empty second entry so the referenced
            // plan falls back to its default name.
            var plans = new PlanComponent().Input("Geometry", new GH_Curve(Rectangle(20, 10)), new GH_Curve { ReferenceID = id })
                .Input("Name", "centre", "").Input("User Data", Data("zone", "R1", "floors", 4))
                .Input("Import Data", true).Input("Run", true).Solve().Output<Plan>("Plans");

            Assert.Equal(2, plans.Count);
            // A plan from Grasshopper geometry gets a fresh Uuid; only the referenced one keeps
            // the document object's id.
            Assert.NotEqual(id, plans[0].Uuid);
            AssertArea(plans[0], "centre", 200, 60);
            Assert.Equal(id, plans[1].Uuid);
            AssertArea(plans[1], DefaultName("Plan", id), 300, 80);
            Assert.Equal(new[] { "zone", "floors" }, plans[0].Properties.UserData.Keys);
            // Imported user strings are appended after the supplied userdata keys and reach only
            // the referenced plan.
            Assert.Equal(new[] { "zone", "floors", "owner", "phase" }, plans[1].Properties.UserData.Keys);
            // The integer 4 given as a value comes back as the string "4".
            Assert.Equal("4", plans[1].Properties.UserData.GetString("floors"));
            Assert.Equal("P2", plans[1].Properties.UserData.GetString("phase"));
            // Solving writes the standards and user data back onto the referenced document object.
            Assert.Equal(300, Stored(doc, id, "uim_standards").GetDouble("area"));
            Assert.Equal(id.ToString(), Stored(doc, id, "uim_standards").GetString("uuid"));
            Assert.Equal("city", Stored(doc, id, "uim_user_data").GetString("owner"));
        }

        [Fact]
        public void DistrictFromAnOpenSurfaceAndAnOpenMeshAppliesOneUserdataPerGeometry()
        {
            Host.Start();
            Brep surface = Brep.CreatePlanarBreps(Rectangle(4, 5))[0];
            Mesh mesh = Mesh.CreateFromPlanarBoundary(Rectangle(6, 5), null);

            // Two geometries, two names and two userdata, so each userdata goes to the geometry at
            // the same index.
            var districts = new DistrictComponent().Input("Geometry", new GH_Brep(surface), new GH_Mesh(mesh))
                .Input("Name", "north", "south").Input("User Data", Data("zone", "A"), Data("zone", "B", "lots", 7))
                .Input("Run", true).Solve().Output<District>("District");

            Assert.Equal(2, districts.Count);
            // 4 by 5 surface: area 20, perimeter 18; the 6 by 5 mesh gives 30 and 22.
            AssertArea(districts[0], "north", 20, 18);
            AssertArea(districts[1], "south", 30, 22);
            Assert.Equal("A", districts[0].Properties.UserData.GetString("zone"));
            Assert.False(districts[0].Properties.UserData.ContainsKey("lots"));
            Assert.Equal("B", districts[1].Properties.UserData.GetString("zone"));
            Assert.Equal("7", districts[1].Properties.UserData.GetString("lots"));
        }

        [Fact]
        public void BlockFromAReferencedSurfaceRunsOnlyWhenRunIsTrue()
        {
            RhinoDoc doc = Host.Start();
            Guid id = AddToDocument(doc, Brep.CreatePlanarBreps(Rectangle(8, 5))[0], "owner", "city");
            // run holds the values given to the Run input; an empty array leaves Run without data.
            Func<object[], BlockComponent> block = run =>
                new BlockComponent().Input("Geometry", new GH_Brep { ReferenceID = id }).Input("Run", run).Solve();

            Assert.Empty(block(new object[] { false }).Output("Block"));
            BlockComponent noRun = block(new object[0]);
            Assert.Empty(noRun.Output("Block"));
            // Run has no data here, yet the message names both Geometry and Run.
            Assert.Equal(new[] { "Inputs Geometry and Run failed to collect data" }, noRun.Messages(GH_RuntimeMessageLevel.Error));
            // Neither failed run has written anything to the referenced object.
            Assert.False(doc.Objects.Find(id).Attributes.UserDictionary.ContainsKey("uim_standards"));

            Block result = Assert.Single(block(new object[] { true }).Output<Block>("Block"));
            Assert.Equal(id, result.Uuid);
            AssertArea(result, DefaultName("Block", id), 40, 26);
            // No userdata and no import, so the entity's user data and the stored uim_user_data
            // stay empty even though the object carries an owner user string.
            Assert.Empty(result.Properties.UserData.Keys);
            Assert.Equal(40, Stored(doc, id, "uim_standards").GetDouble("area"));
            Assert.Empty(Stored(doc, id, "uim_user_data").Keys);
        }

        [Fact]
        public void PlotFromAClosedCurveAndTheErrorForAnOpenCurve()
        {
            Host.Start();
            // L-shaped outline: the 10 by 10 square minus a 6 by 6 corner gives area 64, and its
            // sides 10+4+6+6+4+10 give perimeter 40.
            Plot plot = Assert.Single(new PlotComponent().Input("Geometry", new GH_Curve(Polygon(0, 0, 10, 0, 10, 4, 4, 4, 4, 10, 0, 10, 0, 0)))
                .Input("Name", "lot 1").Input("Run", true).Solve().Output<Plot>("Plot"));
            AssertArea(plot, "lot 1", 64, 40);

            var open = new PlotComponent().Input("Geometry", new GH_Curve(Polygon(0, 0, 10, 0, 10, 4))).Input("Run", true);
            // Solve passes the component's exception on wrapped in a TargetInvocationException, so
            // the message is read from InnerException.
            var error = Assert.Throws<TargetInvocationException>(() => open.Solve());
            Assert.Equal("Invalid curves: all curves need to be closed.", error.InnerException.Message);
            Assert.Empty(open.Output("Plot"));
        }

        [Fact]
        public void PlotWarnsAndSkipsAReferencedObjectNoLongerInTheDocument()
        {
            RhinoDoc doc = Host.Start();
            Guid id = AddToDocument(doc, Rectangle(5, 5));
            // The object is deleted after its id is taken, so the reference points at nothing in
            // the document.
            doc.Objects.Delete(id, true);

            var component = new PlotComponent().Input("Geometry", new GH_Curve { ReferenceID = id }, new GH_Curve(Rectangle(8, 5)))
                .Input("Name", "gone", "lot 2").Input("Run", true).Solve();

            // The missing reference is skipped with a warning while the names keep their indices:
            // the remaining plot takes "lot 2", the name of its own geometry.
            AssertArea(Assert.Single(component.Output<Plot>("Plot")), "lot 2", 40, 26);
            Assert.Equal(new[] { $"Referenced object {id} is not in the active Rhino document" }, component.Messages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void MobilityFromAPointAndAnOpenCurveHasNoBuffer()
        {
            Host.Start();
            // One Type Mobility value serves both geometries; the open curve runs 5 (0,0 to 3,4)
            // plus 6 (up to 3,10), a length of 11.
            var mobility = new MobilityComponent().Input("Geometry", new GH_Point(new Point3d(1, 2, 3)), new GH_Curve(Polygon(0, 0, 3, 4, 3, 10)))
                .Input("Type Mobility", "bus").Input("Name", "stop", "line").Input("Run", true).Solve().Output<Mobility>("Mobility");

            Assert.Equal(2, mobility.Count);
            Assert.Equal("UIM.Mobility-bus:stop", mobility[0].Label);
            AssertConnection(mobility[0], "point", 0, 0, 0, 0);
            // The point's location is stored as comma-joined coordinates.
            Assert.Equal("1,2,3", mobility[0].Properties.Standards.GetString("location"));
            Assert.Equal("line", mobility[1].Name);
            AssertConnection(mobility[1], "open curve", 11, 0, 0, 0);
        }

        [Fact]
        public void InfrastructureFromAReferencedClosedCurveWithOneBufferImportsUserStrings()
        {
            RhinoDoc doc = Host.Start();
            Guid id = AddToDocument(doc, Rectangle(2, 3), "material", "pvc");

            // A 2 by 3 closed rectangle, so length 10 and area 6, with one buffer of 1.5 and its
            // user strings imported.
            Infrastructure pipe = Assert.Single(new InfrastructureComponent().Input("Geometry", new GH_Curve { ReferenceID = id })
                .Input("Type Infrastructure", "water").Input("Buffer offset distance", 1.5).Input("Import Data", true)
                .Input("Run", true).Solve().Output<Infrastructure>("Infrastructure"));

            Assert.Equal(id, pipe.Uuid);
            Assert.Equal(DefaultName("Infrastructure", id), pipe.Name);
            AssertConnection(pipe, "closed curve", 10, 6, 0, 1.5);
            Assert.Equal("pvc", pipe.Properties.UserData.GetString("material"));
            Assert.Equal(1.5, Stored(doc, id, "uim_standards").GetDouble("buffer_distance"));
            Assert.Equal("water", Stored(doc, id, "uim_standards").GetString("type"));
            Assert.Equal("pvc", Stored(doc, id, "uim_user_data").GetString("material"));
        }

        [Fact]
        public void LandscapeFromAClosedExtrusionAndAClosedMeshTakesOneBufferEach()
        {
            Host.Start();
            // A capped 2 by 3 extrusion 4 high, volume 24; the pond mesh comes from a capped 1 by
            // 2 by 5 extrusion, volume 10.
            Extrusion bed = Extrusion.Create(Rectangle(2, 3), 4, true);
            Mesh pond = Mesh.CreateFromBrep(Extrusion.Create(Rectangle(1, 2), 5, true).ToBrep(), null)[0];

            // Two buffer values for two geometries, taken index by index.
            var landscapes = new LandscapeComponent().Input("Geometry", new GH_Extrusion(bed), new GH_Mesh(pond))
                .Input("Type Landscape", "park").Input("Buffer offset distance", 1.0, 2.0).Input("Run", true).Solve().Output<Landscape>("Landscape");

            Assert.Equal(2, landscapes.Count);
            // Closed solids carry a volume; length -1 skips the length and area checks.
            AssertConnection(landscapes[0], "closed extrusion", -1, 0, 24, 1);
            AssertConnection(landscapes[1], "closed mesh", -1, 0, 10, 2);
        }

        [Fact]
        public void LandscapeMeasuresAnOpenMeshAsItsOutline()
        {
            Host.Start();
            Landscape park = Assert.Single(new LandscapeComponent().Input("Geometry", new GH_Mesh(Mesh.CreateFromPlanarBoundary(Rectangle(20, 20), null)))
                .Input("Type Landscape", "Park").Input("Run", true).Solve().Output<Landscape>("Landscape"));

            // The open 20 by 20 mesh is reported as a closed curve: outline length 80 and enclosed
            // area 400.
            AssertConnection(park, "closed curve", 80, 400, 0, 0);
        }

        [Fact]
        public void StreetscapeWarnsWhenTheBufferListIsLongerThanTheGeometry()
        {
            Host.Start();
            // Three buffers for two geometries: the test expects the warning and still two items,
            // with buffers taken from the first two values.
            var streetscape = new StreetscapeComponent().Input("Geometry", new GH_Point(new Point3d(1, 1, 0)), new GH_Curve(Rectangle(4, 1)))
                .Input("Type Streetscape", "bench").Input("Buffer offset distance", 0.5, 2.0, 3.0).Input("Run", true).Solve();

            Assert.Equal(new[] { "Buffer_offset_distance must have same length of input_geometries" }, streetscape.Messages(GH_RuntimeMessageLevel.Warning));
            var items = streetscape.Output<Streetscape>("Streetscape");
            Assert.Equal(2, items.Count);
            AssertConnection(items[0], "point", 0, 0, 0, 0.5);
            // The 4 by 1 rectangle gives length 10 and area 4.
            AssertConnection(items[1], "closed curve", 10, 4, 0, 2);
        }

        [Fact]
        public void UserdataHoldsEachPairAndListsTheKeysInItsLabel()
        {
            Host.Start();
            Userdata data = Assert.Single(new UserdataComponent().Input("Keys", "zone", "floors").Input("Values", "R1", 4).Solve().Output<Userdata>("Userdata"));

            // Values are stored as strings, so the integer 4 becomes "4".
            Assert.Equal(new Dictionary<string, string> { { "zone", "R1" }, { "floors", "4" } }, data.Data);
            // The label lists the keys in input order after UIM.Userdata.
            Assert.Equal("UIM.Userdata:zone:floors", data.Label);
        }

        [Fact]
        public void UserdataWarnsAndGivesNothingForRepeatedKeysOrListsOfDifferentLengths()
        {
            Host.Start();
            var repeated = new UserdataComponent().Input("Keys", "zone", "zone").Input("Values", "R1", "R2").Solve();
            var unequal = new UserdataComponent().Input("Keys", "zone", "floors").Input("Values", "R1").Solve();

            // These problems come as warnings, not errors, and in both cases no Userdata is put
            // out.
            Assert.Equal(new[] { "Error: All the keys need to be unique." }, repeated.Messages(GH_RuntimeMessageLevel.Warning));
            Assert.Equal(new[] { "Error: Please provide the same amount of Keys and Values for the Key and Value list inputs." },
                unequal.Messages(GH_RuntimeMessageLevel.Warning));
            Assert.Empty(repeated.Output("Userdata"));
            Assert.Empty(unequal.Output("Userdata"));
        }

        [Fact]
        public void MetadataHoldsTheProjectCreatorAndGeolocation()
        {
            Host.Start();
            Metadata metadata = Assert.Single(new MetadataComponent().Input("Project Name", "Harbour").Input("Project Version", "2.1")
                .Input("Project Date", "2024-05-17").Input("Project Team", "Urban").Input("Creator Name", "Ada").Input("Company Name", "Studio")
                .Input("Copyright Owner", "City").Input("Geo Coordinates", new Vector3d(52.37, 4.89, 2)).Input("Geo Crs", "EPSG:4326")
                .Solve().Output<Metadata>("Metadata"));

            // All text inputs are stored as strings under the standards keys matched pair by pair
            // below.
            var standards = metadata.Properties.Standards;
            Assert.Equal("UIM.Metadata:Harbour:2.1", metadata.Label);
            Assert.Equal(new[] { "Harbour", "2.1", "2024-05-17", "Urban", "Ada", "Studio", "City", "EPSG:4326" },
                new[] { "name", "version", "date", "team", "creator", "company", "copyright", "geo_crs" }.Select(standards.GetString));
            var geo = standards.GetDictionary("geo_coordinates");
            // The geo coordinates vector is read as x = lat, y = lng, z = alt, each stored as
            // invariant-format text.
            Assert.Equal(new[] { "52.37", "4.89", "2" }, new[] { "lat", "lng", "alt" }.Select(geo.GetString));

            // the coordinates are written with a decimal point on a system whose culture uses a decimal comma
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Only the required name and version plus the coordinates are given for the run
                // under the comma-decimal culture.
                geo = new MetadataComponent().Input("Project Name", "Harbour").Input("Project Version", "2.1").Input("Geo Coordinates", new Vector3d(52.37, 4.89, 2))
                    .Solve().Output<Metadata>("Metadata").Single().Properties.Standards.GetDictionary("geo_coordinates");
                Assert.Equal(new[] { "52.37", "4.89", "2" }, new[] { "lat", "lng", "alt" }.Select(geo.GetString));
            }
            finally
            {
                // Restores the culture even if an assertion fails, so later tests keep the
                // original formatting.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MetadataWarnsOnADateNotInYyyyMmDdAndNeedsNameAndVersion()
        {
            Host.Start();
            // The date is not in year-month-day form.
            var badDate = new MetadataComponent().Input("Project Name", "Harbour").Input("Project Version", "2.1").Input("Project Date", "17/05/2024").Solve();
            var noVersion = new MetadataComponent().Input("Project Name", "Harbour").Solve();

            Assert.Equal(new[] { "Error: Please provide the correct date in format YYYY-MM-DD" }, badDate.Messages(GH_RuntimeMessageLevel.Warning));
            // The bad date still yields metadata, with the date kept as given.
            Assert.Equal("17/05/2024", Assert.Single(badDate.Output<Metadata>("Metadata")).ProjectDate);
            // Without a version nothing is put out; the missing input is reported as a warning
            // naming both required inputs.
            Assert.Equal(new[] { "Inputs Project Name and Project Version failed to collect data" }, noVersion.Messages(GH_RuntimeMessageLevel.Warning));
            Assert.Empty(noVersion.Output("Metadata"));
        }

        [Fact]
        public void ApplyUserDataNeedsOneUserdataOrOnePerEntity()
        {
            Host.Start();
            var component = new PlotComponent();
            // Three plots of widths 1, 2 and 3 made directly, so ApplyUserData can be called
            // without solving.
            var plots = Enumerable.Range(1, 3).Select(i => new Plot(Guid.NewGuid(), Rectangle(i, 1), "p" + i)).ToList();

            // Two userdata for three entities is neither one nor one per entity.
            component.ApplyUserData(plots, new List<Userdata> { Data("zone", "A"), Data("zone", "B") });

            Assert.Equal(new[] { "Cannot apply user data. User data length error. It should have the same length as the geometry input or be just one." },
                component.Messages(GH_RuntimeMessageLevel.Warning));
            // On the length error no userdata reaches any plot, not even the first two.
            Assert.All(plots, p => Assert.Empty(p.Properties.UserData.Keys));
        }

        [Fact]
        public void CheckListsLengthFillsNamesAndBuffersToTheGeometryCount()
        {
            Host.Start();
            var component = new InfrastructureComponent();
            IList<IGH_GeometricGoo> geometries = new IGH_GeometricGoo[] { new GH_Point(), new GH_Point(), new GH_Point() };

            // A null name list becomes one empty name per geometry.
            Assert.Equal(new[] { "", "", "" }, component.CheckListsLength((IList<string>)null, geometries));
            // A name list whose length differs from the geometry count is replaced by empty names
            // without a warning.
            Assert.Equal(new[] { "", "", "" }, component.CheckListsLength(new[] { "a", "b" }, geometries));
            Assert.Equal(new[] { "a", "b", "c" }, component.CheckListsLength(new[] { "a", "b", "c" }, geometries));
            Assert.Equal(new[] { 0.0, 0.0, 0.0 }, component.CheckListsLength((IList<double>)null, geometries));
            // A single buffer is repeated for every geometry.
            Assert.Equal(new[] { 2.5, 2.5, 2.5 }, component.CheckListsLength(new[] { 2.5 }, geometries));
            Assert.Empty(component.Messages(GH_RuntimeMessageLevel.Warning));
            // A buffer list of the wrong length (2 for 3 geometries) comes back unchanged and
            // raises the only warning.
            Assert.Equal(new[] { 1.0, 2.0 }, component.CheckListsLength(new[] { 1.0, 2.0 }, geometries));
            Assert.Single(component.Messages(GH_RuntimeMessageLevel.Warning));
        }
    }
}
