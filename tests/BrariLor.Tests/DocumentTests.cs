/*
 * These tests check how model entities are written to and read back from the Rhino document. Each
 * test starts a host document and puts curves or entities into it. It then calls a project method
 * that writes or reads object attributes, and asserts on the stored user dictionaries, layers and
 * values. One test covers each path: writing with UpdateObjectDictionary and reading by id, baking
 * by type onto sublayers, finding masses under a parent layer, rebuilding a plot from its guid,
 * and resolving text-field user strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariLor.Components.Areas;
using BrariLor.Models;
using BrariLor.Models.Areas;
using BrariLor.Models.Buildings;
using BrariLor.Utilities;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;
using static BrariLor.Tests.Host;

namespace BrariLor.Tests
{
    // The project reads and writes the Rhino document through the RhinoCommon stand-in.
    public class DocumentTests
    {
        /// <summary>
        /// The footprint is 10 x 10 at x, extruded 9 and capped, so each box has volume 900. A
        /// different x keeps boxes apart when a test adds several.
        /// </summary>
        private static Brep Box(double x) => Extrusion.Create(Rectangle(x, 0, 10, 10), 9, true).ToBrep();

        // A plot made, as the Plot component does, from a curve referenced in the document.
        private static Plot PlotFromDocument(RhinoDoc doc, Curve curve, string name, ObjectAttributes attributes = null)
        {
            // The plot is given the geometry the document returns for the new id, not the caller's
            // curve. That is why a later rebuild by Uuid can be checked with Assert.Same.
            Guid id = doc.Objects.Add(curve, attributes ?? new ObjectAttributes());
            return new Plot(id, doc.Objects.Find(id).Geometry, name);
        }

        [Fact]
        public void UpdateObjectDictionaryThenGetStandardsByIdGivesBackTheStandards()
        {
            RhinoDoc doc = HostUtils.StartHost();
            Plot plot = PlotFromDocument(doc, Rectangle(0, 0, 20, 10), "north");
            // User data is set before UpdateObjectDictionary so that it is written in the same
            // call as the standards. The checks on the user-data dictionary below read it back.
            plot.Properties.UserData.Set("owner", "city");
            int refreshes = 0;
            // Counts the calls to the callback registered under this name. The final assert
            // expects exactly one call from the single UpdateObjectDictionary.
            HostUtils.RegisterNamedCallback("AutoRefreshCallback", (s, e) => refreshes++);

            plot.UpdateObjectDictionary();

            Assert.True(RhinoMethods.GetStandardsById(plot.Uuid, out var standards));
            Assert.Equal(plot.Uuid.ToString(), standards.GetString("uuid"));
            Assert.Equal("north", standards.GetString("name"));
            // A 20 x 10 rectangle gives area 200, compared to 6 decimal places.
            Assert.Equal(200, standards.GetDouble("area"), 6);
            Assert.True(RhinoMethods.GetUserDataById(plot.Uuid, out var userData));
            Assert.Equal("city", userData.GetString("owner"));
            Assert.Equal(1, refreshes);
        }

        [Fact]
        public void BakeGhObjectsByTypePutsEachTypeOnItsSublayerWithItsDictionaries()
        {
            RhinoDoc doc = HostUtils.StartHost();
            var entities = new List<GeoEntity>
            {
                new Plot(Guid.NewGuid(), Rectangle(0, 0, 10, 10), "p1"),
                new Block(Guid.NewGuid(), Rectangle(0, 0, 50, 50), "b1"),
                new Plot(Guid.NewGuid(), Rectangle(20, 0, 10, 10), "p2")
            };

            // The expected layer list shows one parent layer "uim" with one sublayer per entity
            // type, created in the order each type first appears: Plot before Block.
            Bake.BakeGhObjects(entities, "uim", true);

            Assert.Equal(new[] { "Default", "uim", "uim::Plot", "uim::Block" }, doc.Layers.Select(l => l.FullPath));
            List<RhinoObject> baked = doc.Objects.ToList();
            Assert.Equal(3, baked.Count);
            // OrderBy on a bool key is stable and puts false first, giving p1, p2, b1. Zipping
            // that with the objects in document order checks that baking writes all plots before
            // the block.
            foreach (var (entity, obj) in entities.OrderBy(e => e.TypeString == "Block").Zip(baked, (e, o) => (e, o)))
            {
                Assert.Equal("uim::" + entity.TypeString, doc.Layers[obj.Attributes.LayerIndex].FullPath);
                var standards = obj.Attributes.UserDictionary.GetDictionary("uim_standards");
                Assert.Equal(entity.Uuid.ToString(), standards.GetString("uuid"));
                // Compared exactly, because the baked standards are copies of the entity's own
                // values.
                Assert.Equal(entity.Properties.Standards.GetDouble("area"), standards.GetDouble("area"));
                Assert.True(obj.Attributes.UserDictionary.ContainsKey("uim_user_data"));
            }
        }

        [Fact]
        public void GetMassByBuildingProgrammeFindsClosedSolidsOnTheProgrammeLayers()
        {
            RhinoDoc doc = HostUtils.StartHost();
            int site = doc.Layers.Add(new Layer { Name = "site" });
            Guid siteId = doc.Layers[site].Id;
            // housing starts hidden; the last assert shows that reading the programme turns it
            // visible.
            int housing = doc.Layers.Add(new Layer { Name = "housing", ParentLayerId = siteId, IsVisible = false });
            int office = doc.Layers.Add(new Layer { Name = "office", ParentLayerId = siteId });
            int other = doc.Layers.Add(new Layer { Name = "other" });
            doc.Objects.Add(Box(0), new ObjectAttributes { LayerIndex = housing });
            doc.Objects.Add(Box(20), new ObjectAttributes { LayerIndex = office });
            doc.Objects.Add(Box(40), new ObjectAttributes { LayerIndex = other });
            Guid point = doc.Objects.Add(new Point(new Point3d(1, 1, 1)), new ObjectAttributes { LayerIndex = housing });
            // The layer names are matched under the parent "site", with one height of 3.0 per
            // layer.
            var programme = new ProgrammeByLayer(new[] { "housing", "office" }, new[] { 3.0, 3.0 }, "site");

            List<Mass> masses = Mass.GetMassByBuildingProgramme(programme, out List<string> logs);

            // The box on "other" is left out because that layer is not under "site". The two boxes
            // found are each 10 x 10 x 9 = 900.
            Assert.Equal(new[] { "housing", "office" }, masses.Select(m => m.Layer));
            Assert.All(masses, m => Assert.Equal(900, m.Volume, 6));
            // A point on a programme layer is not a mass; it yields exactly one log line carrying
            // its guid.
            Assert.Equal(new[] { "Rhino object not supported: " + point }, logs);
            Assert.True(doc.Layers[housing].IsVisible);
        }

        [Fact]
        public void AnObjectWithDefaultAttributesIsNotAMassOfTheFirstLayerAdded()
        {
            RhinoDoc doc = HostUtils.StartHost();
            doc.Layers.Add(new Layer { Name = "Residential" });
            // The box keeps default attributes while "Residential" is the first layer the test
            // adds. The empty result shows that a default layer index is not taken to mean that
            // layer.
            doc.Objects.Add(Box(0), new ObjectAttributes());

            Assert.Empty(Mass.GetMassByBuildingProgramme(new ProgrammeByLayer(new[] { "Residential" }, new[] { 3.0 }), out _));
        }

        [Fact]
        public void GeoEntityFromGuidRebuildsTheEntityFromTheDocumentObject()
        {
            RhinoDoc doc = HostUtils.StartHost();
            Plot original = PlotFromDocument(doc, Rectangle(0, 0, 30, 10), "south");
            original.Properties.UserData.Set("zone", "R2");
            // The dictionary must be written first, because the guid-only constructor below reads
            // the name, standards and user data from the document object.
            original.UpdateObjectDictionary();

            var rebuilt = new Plot(original.Uuid);

            Assert.Equal(original.Uuid, rebuilt.Uuid);
            Assert.Equal("south", rebuilt.Name);
            Assert.Same(doc.Objects.Find(original.Uuid).Geometry, rebuilt.Geometry);
            // A 30 x 10 rectangle gives area 300.
            Assert.Equal(300, rebuilt.Properties.Standards.GetDouble("area"), 6);
            Assert.Equal("R2", rebuilt.Properties.UserData.GetString("zone"));
        }

        [Fact]
        public void GetRhinoDocumentInformationCopiesUserStringsThroughTheTextField()
        {
            RhinoDoc doc = HostUtils.StartHost();
            doc.Strings.SetString("project", "Harbour");
            var attributes = new ObjectAttributes();
            // This value is a text-field formula that refers to the document string "project". It
            // is expected to resolve to "Harbour", while the plain "R2" is copied unchanged.
            attributes.SetUserString("district", "%<DocumentText(\"project\")>%");
            attributes.SetUserString("zone", "R2");
            Plot plot = PlotFromDocument(doc, Rectangle(0, 0, 10, 10), "east", attributes);

            // Called on a new component that is never solved; only the plot passed in is changed.
            new PlotComponent().GetRhinoDocumentInformation(new[] { plot });

            Assert.Equal("Harbour", plot.Properties.UserData.GetString("district"));
            Assert.Equal("R2", plot.Properties.UserData.GetString("zone"));
        }
    }
}
