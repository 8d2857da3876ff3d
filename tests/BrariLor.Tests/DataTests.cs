/*
 * Tests the components that move entities between Grasshopper, the RhinoDoc and disk. Entities
 * come either from geometry added to the document first, so their Uuids are real object ids, or
 * from free geometry with fresh Guids. The bake components turn free entities into document
 * objects carrying uim_standards and uim_user_data dictionaries, and the writer, inspector and
 * importer read and write those dictionaries through object references. The JSON and uimCity
 * exporters write text files into temporary folders that the tests delete afterwards, and the last
 * test exports a city and imports it back to check that types, Uuids and standards survive the
 * round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrariLor.Components.Areas;
using BrariLor.Components.Utilities;
using BrariLor.Models;
using BrariLor.Models.Areas;
using BrariLor.Models.Buildings;
using BrariLor.Models.Cities;
using BrariLor.Models.Elements;
using BrariLor.Utilities;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using static BrariLor.Tests.Host;

namespace BrariLor.Tests
{
    // The uimData RhinoDoc components (bake, write, inspect, import from the document) and the
    // uimData I/O components (JSON exporter, project folder, uimCity exporter and importer).
    public class DataTests
    {
        // An entity made, as the creator components do, from a geometry referenced in the document.
        private static T FromDoc<T>(RhinoDoc doc, GeometryBase geometry, Func<Guid, GeometryBase, T> make)
        {
            // The entity takes the document's object id and the geometry read back from that
            // object, so later lookups with doc.Objects.Find(entity.Uuid) reach it.
            Guid id = doc.Objects.Add(geometry, new ObjectAttributes());
            return make(id, doc.Objects.Find(id).Geometry);
        }

        // A plot "a" (20 x 10, user data owner = city) and a mobility "road" (type street) made from document objects.
        private static (Plot, Mobility) PlotAndRoad(RhinoDoc doc)
        {
            // The plot, 20 × 10, has area 200 and the road, 5 × 5, has area 25; these are the
            // areas checked after writing or baking.
            Plot plot = FromDoc(doc, Rectangle(0, 0, 20, 10), (id, g) => new Plot(id, g, "a"));
            plot.Properties.UserData.Set("owner", "city");
            return (plot, FromDoc(doc, Rectangle(0, 20, 5, 5), (id, g) => new Mobility(id, g, "road", "street", 2)));
        }

        /// <summary>
        /// A curve goo that carries only the object id and no geometry of its own, so the component
        /// must resolve the object through the document.
        /// </summary>
        private static GH_Curve Ref(Guid id) => new GH_Curve { ReferenceID = id };

        private static string Json(object value) => JsonConvert.SerializeObject(value);

        /// <summary>
        /// Gives the full layer path, written "parent::child" for sublayers.
        /// </summary>
        private static string Layer(RhinoDoc doc, RhinoObject obj) => doc.Layers[obj.Attributes.LayerIndex].FullPath;

        [Fact]
        public void SmartBakeEntitiesBakesTheEntitiesNotInTheDocumentOnOneSublayerPerType()
        {
            RhinoDoc doc = Host.Start();
            Plot inDoc = FromDoc(doc, Rectangle(50, 0, 10, 10), (id, g) => new Plot(id, g, "old"));
            var plot = new Plot(Guid.NewGuid(), Rectangle(0, 0, 20, 10), "a");
            plot.Properties.UserData.Set("owner", "city");
            var road = new Mobility(Guid.NewGuid(), Rectangle(0, 20, 5, 5), "road", "street", 2);
            // A generic parameter with two branches serves as the source so the component receives
            // a tree: path 0 holds the free plot and road, and path 1 holds the entity already in
            // the document.
            var entities = new Param_GenericObject();
            entities.AddVolatileData(new GH_Path(0), 0, plot);
            entities.AddVolatileData(new GH_Path(0), 1, road);
            entities.AddVolatileData(new GH_Path(1), 0, inDoc);
            var component = new SmartBakeEntitiesComponent().Input("Layer Name", "site").Input("By Type", true).Input("Bake", true);
            // Input 0 is fed from that parameter instead of the Input helper, so the component
            // receives the tree as built.
            component.Params.Input[0].AddSource(entities);

            component.Solve();

            // The type sublayers appear under the named parent in the order their types are first
            // met, plot then mobility.
            Assert.Equal(new[] { "Default", "site", "site::Plot", "site::Mobility" }, doc.Layers.Select(l => l.FullPath));
            // Skip(1) drops the object added for inDoc, which is not baked again; only the two new
            // objects follow it.
            List<RhinoObject> baked = doc.Objects.Skip(1).ToList();
            Assert.Equal(new[] { "site::Plot", "site::Mobility" }, baked.Select(o => Layer(doc, o)));
            Assert.Equal(new[] { 200.0, 25.0 }, baked.Select(o => AreaMassProperties.Compute((Curve)o.Geometry).Area));
            var standards = baked.Select(o => o.Attributes.UserDictionary.GetDictionary("uim_standards")).ToList();
            // The uuid written into the standards is the entity's own, although the baked object
            // is new.
            Assert.Equal(new[] { plot.Uuid.ToString(), road.Uuid.ToString() }, standards.Select(s => s.GetString("uuid")));
            Assert.Equal("street", standards[1].GetString("type"));
            // User data is stored in a separate uim_user_data dictionary beside uim_standards.
            Assert.Equal("city", baked[0].Attributes.UserDictionary.GetDictionary("uim_user_data").GetString("owner"));
        }

        [Fact]
        public void EntitiesBakedBySmartBakeAreReadBackByTheCityImporter()
        {
            RhinoDoc doc = Host.Start();
            // PlotComponent builds plots from free curves, and the bake then gives them document
            // objects.
            List<Plot> plots = new PlotComponent().Input("Geometry", new GH_Curve(Rectangle(0, 0, 20, 10)), new GH_Curve(Rectangle(30, 0, 10, 10)))
                .Input("Run", true).Solve().Output<Plot>("Plot");
            new SmartBakeEntitiesComponent().Input("Entities", plots.ToArray()).Input("Layer Name", "site").Input("By Type", true).Input("Bake", true).Solve();
            var importer = new RhinoDocCityImporterComponent();
            // The importer is placed in a GH_Document before solving, as the other document
            // readers in this file are.
            new GH_Document().AddObject(importer, false);

            // References to every object in the document are passed in, and the importer rebuilds
            // plots with areas 200 and 10 × 10 = 100 from what the bake wrote.
            City city = importer.Input("RhinoObj", doc.Objects.Select(o => Ref(o.Id)).ToArray()).Solve().Output<City>("City").Single();

            Assert.Equal(new[] { 200.0, 100 }, city.Plots.Select(p => p.Properties.Standards.GetDouble("area")));
        }

        [Fact]
        public void SmartBakeFloorsBakesTheFloorBrepsOnOneSublayerPerProgramme()
        {
            RhinoDoc doc = Host.Start();
            // Three floors of 10 × 8 = 80 at z = 0, 3 and 6, with programmes housing, office and
            // housing.
            var floors = new[] { "housing", "office", "housing" }.Select((programme, i) =>
            {
                Curve outline = Rectangle(0, 0, 10, 8);
                outline.Transform(Transform.Translation(0, 0, 3 * i));
                return new Floor(Guid.NewGuid(), Brep.CreatePlanarBreps(outline, 0.01)[0], programme, 3);
            }).ToArray();

            new SmartBakeFloorsComponent().Input("Floor", floors).Input("Layer Name", "tower").Input("By Layer", true).Input("Bake", true).Solve();

            Assert.Equal(new[] { "Default", "tower", "tower::housing", "tower::office" }, doc.Layers.Select(l => l.FullPath));
            List<RhinoObject> baked = doc.Objects.ToList();
            // Objects follow the programme grouping, not the input order: both housing floors (z =
            // 0 and 6) come before the office floor (z = 3), as the Min.Z check shows.
            Assert.Equal(new[] { "tower::housing", "tower::housing", "tower::office" }, baked.Select(o => Layer(doc, o)));
            Assert.Equal(new[] { 0.0, 6.0, 3.0 }, baked.Select(o => o.Geometry.GetBoundingBox(true).Min.Z));
            Assert.All(baked, o => Assert.Equal(80, AreaMassProperties.Compute((Brep)o.Geometry).Area, 6));
        }

        [Fact]
        public void RhinoDocDataWriterWritesTheStandardsAndUserDataOntoTheRhinoObjects()
        {
            RhinoDoc doc = Host.Start();
            (Plot plot, Mobility road) = PlotAndRoad(doc);

            // A string among the entities draws one warning and is skipped, while the two entities
            // are still written.
            var component = new RhinoDocDataWriterComponent().Input("Entities", plot, road, "text").Input("Write", true).Solve();

            var plotDict = doc.Objects.Find(plot.Uuid).Attributes.UserDictionary;
            // The area is compared to six decimals, as computed from the curve.
            Assert.Equal(200, plotDict.GetDictionary("uim_standards").GetDouble("area"), 6);
            Assert.Equal("city", plotDict.GetDictionary("uim_user_data").GetString("owner"));
            Assert.Equal("street", doc.Objects.Find(road.Uuid).Attributes.UserDictionary.GetDictionary("uim_standards").GetString("type"));
            Assert.Single(component.Messages(GH_RuntimeMessageLevel.Warning), m => m.EndsWith(" is not an UIM Entity."));
        }

        [Fact]
        public void RhinoDocDataInspectorReadsKeysValuesJsonAndEntitiesAndDeletesTheDictionaries()
        {
            RhinoDoc doc = Host.Start();
            (Plot plot, Mobility road) = PlotAndRoad(doc);
            // The dictionaries are written onto the objects first, and the inspector reads what is
            // stored there.
            plot.UpdateObjectDictionary();
            road.UpdateObjectDictionary();
            var gh = new GH_Document();
            var component = new RhinoDocDataInspectorComponent();
            gh.AddObject(component, false);

            component.Input("RhinoObj", Ref(plot.Uuid), Ref(road.Uuid)).Solve();

            List<object> keys = component.Output("Key"), values = component.Output("Value");
            // Standards are read by default, giving one key per standard of each entity, the
            // plot's keys before the road's.
            Assert.Equal(plot.Properties.Standards.Count + road.Properties.Standards.Count, keys.Count);
            // IndexOf finds the plot's area first, and LastIndexOf finds the type written last,
            // which is the road's.
            Assert.Equal(200.0, values[keys.IndexOf("area")]);
            Assert.Equal("street", values[keys.LastIndexOf("type")]);
            Assert.Equal("a", JObject.Parse((string)component.Output("Json")[0])["name"]);
            // A label is "UIM." plus the type name, then the element type after a dash for
            // mobility, then the name, and for the plot its area.
            Assert.Equal(new[] { "UIM.Plot:a:200", "UIM.Mobility-street:road" }, component.Output<GeoEntity>("Entities").Select(e => e.Label));
            // After a new solution, the fourth input is expected to have a single GH_ButtonObject
            // as its source.
            gh.NewSolution(false);
            Assert.IsType<GH_ButtonObject>(component.Params.Input[3].Sources.Single());

            // Inputs set earlier stay on the component; with Read User Data true, only the plot's
            // owner entry is read, because the road has no user data.
            component.Input("Read User Data", true).Solve();
            Assert.Equal(new object[] { "owner" }, component.Output("Key"));
            Assert.Equal(new object[] { "city" }, component.Output("Value"));

            // Read User Data is switched back off; the delete then leaves no keys, no entities and
            // an empty user dictionary on the plot object.
            component.Input("Read User Data", false).Input("Run Delete", true).Solve();
            Assert.Empty(component.Output("Key"));
            Assert.Empty(component.Output("Entities"));
            Assert.Empty(doc.Objects.Find(plot.Uuid).Attributes.UserDictionary.Keys);
        }

        [Fact]
        public void RhinoDocCityImporterRebuildsACityFromTheStoredStandards()
        {
            RhinoDoc doc = Host.Start();
            (Plot plot, Mobility road) = PlotAndRoad(doc);
            plot.UpdateObjectDictionary();
            road.UpdateObjectDictionary();
            // An object with no dictionaries, which the importer skips: only the plot and the road
            // come back.
            Guid bare = doc.Objects.Add(Rectangle(90, 0, 5, 5), new ObjectAttributes());
            var gh = new GH_Document();
            var component = new RhinoDocCityImporterComponent();
            gh.AddObject(component, false);
            // The metadata carries a project name, a second value and geo coordinates, and the
            // importer passes it on to the city.
            var metadata = new Metadata("Harbour", "2", new Dictionary<string, string> { { "lat", "1" }, { "lng", "2" }, { "alt", "0" } });

            component.Input("RhinoObj", Ref(plot.Uuid), Ref(road.Uuid), Ref(bare)).Input("Metadata", metadata).Solve();

            City city = component.Output<City>("City").Single();
            Assert.Equal(plot.Uuid, city.Plots.Single().Uuid);
            Assert.Equal(200, city.Plots[0].Properties.Standards.GetDouble("area"), 6);
            Mobility rebuilt = city.Mobility.Single();
            // The Mobility type is rebuilt from the stored standards, and the label with it.
            Assert.Equal("street", rebuilt.Type);
            Assert.Equal("UIM.Mobility-street:road", rebuilt.Label);
            Assert.Equal(2, city.All.Count);
            Assert.Equal("Harbour", city.Metadata.ProjectName);
            gh.NewSolution(false);
            // Here the button sits on the third input, where the inspector uses its fourth.
            Assert.IsType<GH_ButtonObject>(component.Params.Input[2].Sources.Single());
        }

        [Fact]
        public void JsonExporterMergesTheJsonsByNameAndWritesTheFile()
        {
            Host.Start();
            // A fresh folder name for each run; the test does not create the folder, so the
            // exporter is expected to write there regardless.
            string folder = Path.Combine(Path.GetTempPath(), "h10_" + Guid.NewGuid().ToString("N"));
            var data = new Param_GenericObject();
            // The third JSON has no name and is rejected with one error, while the other two are
            // keyed by their names.
            string[] jsons = { "{\"name\":\"a\",\"area\":200.0}", "{\"name\":\"b\",\"area\":25.0}", "{\"area\":1.0}" };
            for (int i = 0; i < jsons.Length; i++)
                data.AddVolatileData(new GH_Path(i), 0, jsons[i]);
            var component = new JsonExporterComponent().Input("Folder", folder).Input("File Name", "site").Input("Write", true);
            component.Params.Input[0].AddSource(data);

            component.Solve();

            string json = (string)component.Output("JSON File").Single(), path = (string)component.Output("File Path").Single();
            Assert.Equal("{\"a\":{\"name\":\"a\",\"area\":200.0},\"b\":{\"name\":\"b\",\"area\":25.0}}", json);
            Assert.EndsWith("site.json", path);
            // The returned text is exactly what was written to the file.
            Assert.Equal(json, File.ReadAllText(path));
            File.Delete(path);
            Assert.Equal(new[] { "It is not a supported json." }, component.Messages(GH_RuntimeMessageLevel.Error));

            // The other inputs persist. With As Array, the records are listed in input order, and
            // with Write false the file is not written again.
            component.Input("As Array", true).Input("Write", false).Solve();
            Assert.Equal("[{\"name\":\"a\",\"area\":200.0},{\"name\":\"b\",\"area\":25.0}]", component.Output("JSON File").Single());

            // a second record named "a" is kept under "a-1", as the city export does
            data.AddVolatileData(new GH_Path(3), 0, "{\"name\":\"a\",\"area\":5.0}");
            component.Input("As Array", false).Solve();
            Assert.Equal("{\"a\":{\"name\":\"a\",\"area\":200.0},\"b\":{\"name\":\"b\",\"area\":25.0},\"a-1\":{\"name\":\"a\",\"area\":5.0}}",
                component.Output("JSON File").Single());
        }

        [Fact]
        public void ProjectFolderGivesTheFolderOfTheSavedDocument()
        {
            Host.Start();
            var gh = new GH_Document();
            var component = new ProjectFolderComponent();
            gh.AddObject(component, false);

            component.Solve();
            // With no file path, the component reports this error and gives no path.
            Assert.Equal(new[] { "This file has not been saved. The path cannot be retrieved." }, component.Messages(GH_RuntimeMessageLevel.Error));
            Assert.Empty(component.Output("Path"));

            string folder = Path.Combine(Path.GetTempPath(), "harbour");
            // Only the folder of the path is returned, and the file need not exist.
            gh.FilePath = Path.Combine(folder, "site.gh");
            component.Solve();
            Assert.Equal(new object[] { folder }, component.Output("Path"));
        }

        [Fact]
        public void UimCityExporterJoinsTheCitiesAndWritesTheUim200Json()
        {
            RhinoDoc doc = Host.Start();
            (Plot plot, Mobility road) = PlotAndRoad(doc);
            var other = new Plot(Guid.NewGuid(), Rectangle(40, 0, 10, 10), "b");
            // A city holding one plot and the given mobility, with no name and no metadata of its
            // own.
            City One(Plot p, List<Mobility> m) => new City(Guid.NewGuid(), null, new List<Footprint>(), m, new List<Plot> { p }, new List<Block>(), new List<District>(),
                new List<Plan>(), new List<Infrastructure>(), new List<Landscape>(), new List<Streetscape>(), null, false, false);
            var metadata = new Metadata("Harbour", "2", new Dictionary<string, string> { { "lat", "59.9" }, { "lng", "10.7" }, { "alt", "0" } });
            string folder = Path.Combine(Path.GetTempPath(), "h10_" + Guid.NewGuid().ToString("N"));

            // Two cities are joined into one export, and the Metadata input supplies the project
            // section.
            var component = new UIMCityExporterComponent().Input("City", One(plot, new List<Mobility> { road }), One(other, new List<Mobility>()))
                .Input("Metadata", metadata).Input("Folder", folder).Input("Filename", "harbour").Input("Write", true).Solve();

            string json = (string)component.Output("uimJSON").Single(), path = (string)component.Output("File Path").Single();
            JObject uim = JObject.Parse(json);
            // The written format version is 2.0.0, and the geo coordinates keep their string form.
            Assert.Equal("2.0.0", (string)uim["meta"]["version"]);
            Assert.Equal("Harbour", (string)uim["project"]["name"]);
            Assert.Equal("59.9", (string)uim["project"]["geo_coordinates"]["lat"]);
            // Plots are keyed by name in the order of the cities, each with its standards and user
            // data nested under it.
            Assert.Equal(new[] { "a", "b" }, ((JObject)uim["plots"]).Properties().Select(p => p.Name));
            Assert.Equal(200.0, (double)uim["plots"]["a"]["uim_standards"]["area"]);
            Assert.Equal("city", (string)uim["plots"]["a"]["uim_user_data"]["owner"]);
            Assert.Equal("street", (string)uim["mobility"]["road"]["uim_standards"]["type"]);
            // The file is named from the Filename input plus .json.
            Assert.EndsWith("harbour.json", path);
            Assert.Equal(json, File.ReadAllText(path));
            File.Delete(path);

            // one city with a Metadata input exports that metadata
            string single = (string)new UIMCityExporterComponent().Input("City", One(other, new List<Mobility>())).Input("Metadata", metadata)
                .Input("Folder", folder).Input("Write", false).Solve().Output("uimJSON").Single();
            Assert.Equal("Harbour", (string)JObject.Parse(single)["project"]["name"]);
        }

        // The export-import round trip: City.ToJson (through uimCityExporter) then City.FromJson (uimCityImporter).
        [Fact]
        public void UimCityImporterGivesBackTheExportedCityWithTheSameStandards()
        {
            RhinoDoc doc = Host.Start();
            Block block = FromDoc(doc, Rectangle(0, 0, 100, 100), (id, g) => new Block(id, g, "blk"));
            Plot plot = FromDoc(doc, Rectangle(10, 10, 40, 40), (id, g) => new Plot(id, g, "a"));
            Footprint footprint = FromDoc(doc, Rectangle(20, 20, 10, 10), (id, g) => new Footprint(id, g, "f"));
            // Two floors of 10 × 10 = 100 on footprint f, housing then office.
            footprint.UpdateBuildingInformation(new Building(new[] { "housing", "office" }.Select((p, i) =>
            {
                Curve outline = Rectangle(20, 20, 10, 10);
                outline.Transform(Transform.Translation(0, 0, 3 * i));
                return new Floor(footprint.Uuid, Brep.CreatePlanarBreps(outline, 0.01)[0], p, 3, 0.8, 0.9, p == "housing");
            }).ToList()));
            Curve line = new Polyline(new[] { new Point3d(0, 5, 0), new Point3d(100, 5, 0) }).ToNurbsCurve();
            Mobility road = FromDoc(doc, line, (id, g) => new Mobility(id, g, "road", "street", 2));
            // The stop at (15, 15) lies in plot a and in the block, so the block's bus count is 1
            // after import.
            Mobility stop = FromDoc(doc, new Point(new Point3d(15, 15, 0)), (id, g) => new Mobility(id, g, "stop", "bus", 0));
            Infrastructure pump = FromDoc(doc, Rectangle(60, 60, 4, 4), (id, g) => new Infrastructure(id, g, "pump", "water", 3));
            pump.Properties.UserData.Set("operator", "utility");
            // The block figures checked after import (one inner plot, one bus stop) show that the
            // exported standards already held the relations.
            var city = new City(Guid.NewGuid(), null, new List<Footprint> { footprint }, new List<Mobility> { road, stop }, new List<Plot> { plot }, new List<Block> { block },
                new List<District>(), new List<Plan>(), new List<Infrastructure> { pump }, new List<Landscape>(), new List<Streetscape>(),
                new Metadata("Harbour", "2", new Dictionary<string, string> { { "lat", "1" }, { "lng", "2" }, { "alt", "0" } }), false, true);
            string folder = Path.Combine(Path.GetTempPath(), "h10_" + Guid.NewGuid().ToString("N"));
            // No Filename is given, so the path is taken from the component's output.
            string path = (string)new UIMCityExporterComponent().Input("City", city).Input("Folder", folder).Input("Write", true).Solve().Output("File Path").Single();

            // Imported while the document still holds the city's objects.
            var component = new UIMCityImporterComponent().Input("uimJSON", path).Solve();
            Host.Start();
            // Host.Start() is called again before this second import, and the assertions expect it
            // to find no geometry for any entity.
            City elsewhere = new UIMCityImporterComponent().Input("uimJSON", path).Solve().Output<City>("City").Single();
            File.Delete(path);

            City imported = component.Output<City>("City").Single();
            // The imported city has the same entity types and Uuids in the same order, and
            // standards that serialize to the same JSON.
            Assert.Equal(city.All.Select(e => e.GetType().Name + e.Uuid), imported.All.Select(e => e.GetType().Name + e.Uuid));
            Assert.Equal(city.All.Select(e => Json(e.Properties.Standards)), imported.All.Select(e => Json(e.Properties.Standards)));
            Assert.Equal(1, imported.Blocks[0].Properties.Standards.GetInteger("inner_plot_quantity"));
            Assert.Equal("utility", imported.Infrastructures[0].Properties.UserData.GetString("operator"));
            Assert.Equal("UIM.Mobility-street:road", imported.Mobility[0].Label);
            Assert.Equal("Harbour", imported.Metadata.ProjectName);
            Assert.Equal(1, imported.Blocks[0].Properties.Standards.GetDictionary("mobility_punctual_count").GetInteger("bus"));
            // in a document without the city's objects the data is read all the same, with no geometry
            Assert.Equal(imported.All.Select(e => Json(e.Properties.Standards)), elsewhere.All.Select(e => Json(e.Properties.Standards)));
            Assert.All(elsewhere.All, e => Assert.Null(e.Geometry));

            // Once the file is deleted, a solve on the same path gives only this error.
            component.Input("uimJSON", path).Solve();
            Assert.Equal(new[] { "The file was not found." }, component.Messages(GH_RuntimeMessageLevel.Error));
        }
    }
}
