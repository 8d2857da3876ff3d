/*
 * These tests run each Utilities component on blocks, footprints or plain values, reading outputs
 * and runtime messages through the Host helpers. Components with picker inputs are put on a
 * GH_Document: the first solve schedules a value list, and for the filter a button too. Pick lets
 * the document run that schedule and selects an item, and the test then solves again to read the
 * outputs for that choice. Legend and Visualizer are checked through a recording DisplayPipeline
 * and through the objects they bake onto a named layer. The last test checks the JSON form of an
 * ArchivableDictionary.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using BrariLor.Components.Utilities;
using BrariLor.Models;
using BrariLor.Models.Areas;
using BrariLor.Models.Buildings;
using BrariLor.Models.Elements;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using JalvoNix.Components.Utilities;
using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace BrariLor.Tests
{
    // The Utilities components, run behind the licence check on entities made by the project's classes.
    public class UtilitiesTests
    {
        /// <summary>
        /// Every shape starts at y 0, so a centroid's y is half the given height.
        /// </summary>
        private static Curve Rectangle(double x, double width, double height) => Host.Rectangle(x, 0, width, height);

        // Three blocks as the Block component makes them: areas 2000, 1200 and 3200, perimeters 180, 140, 240.
        private static Block[] Blocks()
        {
            Host.Start();
            // All three are 40 high, so their centroids are (25, 20), (75, 20) and (140, 20). Only
            // the first two names contain "B-".
            return new[]
            {
                new Block(Guid.NewGuid(), Rectangle(0, 50, 40), "B-North"),
                new Block(Guid.NewGuid(), Rectangle(60, 30, 40), "B-South"),
                new Block(Guid.NewGuid(), Rectangle(100, 80, 40), "C-East")
            };
        }

        // Puts the component on a Grasshopper document and solves it once: it schedules its value list and button.
        private static GH_Document SolveOnDocument(GH_Component component)
        {
            var doc = new GH_Document();
            doc.AddObject(component, false);
            component.Solve();
            return doc;
        }

        // Lets the document run the scheduled callbacks, then picks an item of the value list put on the input.
        private static GH_ValueList Pick(GH_Component component, GH_Document doc, int input, string item)
        {
            // The first solution runs the scheduled callbacks, which wire the value list as the
            // input's only source; Single throws if that did not happen. The second solution
            // passes the selected item on.
            doc.NewSolution(false);
            var valueList = (GH_ValueList)component.Params.Input[input].Sources.Single();
            // FindIndex gives -1 if no item has that name.
            valueList.SelectItem(valueList.ListItems.FindIndex(i => i.Name == item));
            doc.NewSolution(false);
            return valueList;
        }

        private static List<RhinoObject> ObjectsOnLayer(string layer)
        {
            RhinoDoc rhino = RhinoDoc.ActiveDoc;
            // Matched on FullPath, so "legend" and "viz" mean top-level layers.
            return rhino.Objects.Where(o => rhino.Layers[o.Attributes.LayerIndex].FullPath == layer).ToList();
        }

        [Fact]
        public void CustomNamesGivesOneZeroPaddedNamePerItem()
        {
            Host.Start();
            // Three items give three names, and Counter Zeros 3 pads the counter: 1 becomes B001.
            var names = new CustomNamesComponent().Input("List to Match", 7, 8, 9).Input("Name", "B").Input("Counter Zeros", 3).Solve();
            Assert.Equal(new[] { "B001", "B002", "B003" }, names.Output<string>("Names List"));

            var tooMany = new CustomNamesComponent().Input("List to Match", 7).Input("Name", "B").Input("Counter Zeros", 7);
            // Solve calls SolveInstance through reflection, so the component's ArgumentException
            // arrives wrapped in TargetInvocationException. A value of 7 is outside 0 to 6.
            var error = Assert.Throws<TargetInvocationException>(() => tooMany.Solve()).InnerException;
            Assert.IsType<ArgumentException>(error);
            Assert.Contains("between 0 and 6", error.Message);
        }

        [Fact]
        public void DictionaryInspectorSumsThePickedDictionaryOverTheEntities()
        {
            Block[] blocks = Blocks();
            // "road" runs along y 20 from x -10 to 200; "bike" runs along y 30 from x -10 to 70.
            var mobility = new List<ConnectionEntity>
            {
                new Mobility(Guid.NewGuid(), new Polyline(new[] { new Point3d(-10, 20, 0), new Point3d(200, 20, 0) }).ToNurbsCurve(), "main", "road"),
                new Mobility(Guid.NewGuid(), new Polyline(new[] { new Point3d(-10, 30, 0), new Point3d(70, 30, 0) }).ToNurbsCurve(), "lane", "bike")
            };
            foreach (Block block in blocks)
                block.UpdateConnectionInformation(mobility);
            var inspector = new DictionaryInspectorComponent().Input("Entities", blocks.Cast<object>().ToArray());

            GH_Document doc = SolveOnDocument(inspector);
            // Input 1 is the dictionary picker; this selects the mobility_linear_length
            // dictionary.
            GH_ValueList list = Pick(inspector, doc, 1, "mobility_linear_length");
            inspector.Solve();

            Assert.Equal("Dict", list.NickName);
            Assert.Equal(22, list.ListItems.Count);
            Assert.Equal(new[] { "road", "bike" }, inspector.Output<string>("Key"));
            // The road crosses all three blocks: 50 + 30 + 80 = 160. The bike crosses the first
            // block (50) and x 60 to 70 of the second (10), giving 60.
            Assert.Equal(new[] { "160", "60" }, inspector.Output<string>("Value"));
        }

        [Fact]
        public void EntityFilterGivesThePickedStandardOfEachEntityAsText()
        {
            Block[] blocks = Blocks();
            var filter = new EntityFilterComponent().Input("Entities", blocks.Cast<object>().ToArray());

            GH_Document doc = SolveOnDocument(filter);
            // Before any pick, Values holds each entity's type name.
            Assert.Equal(new[] { "Block", "Block", "Block" }, filter.Output<string>("Values"));
            GH_ValueList list = Pick(filter, doc, 1, "area");
            // Input 2 has been given a button as its only source.
            Assert.IsType<GH_ButtonObject>(filter.Params.Input[2].Sources.Single());
            filter.Solve();

            Assert.Equal("Block", list.NickName);
            // The list is named after the entity type and offers the first block's standards keys
            // in order.
            Assert.Equal(blocks[0].Properties.Standards.Keys, list.ListItems.Select(i => i.Name));
            // Areas 50 x 40, 30 x 40 and 80 x 40, output as text.
            Assert.Equal(new[] { "2000", "1200", "3200" }, filter.Output<string>("Values"));
            Assert.Equal(new[] { new Point3d(25, 20, 0), new Point3d(75, 20, 0), new Point3d(140, 20, 0) }, filter.Output<Point3d>("Centroid"));
            Assert.Equal(blocks.Select(b => b.Geometry), filter.Output<GeometryBase>("Geometry"));
        }

        [Fact]
        public void EntityContainsGivesTheEntitiesWhoseAttributeContainsTheValue()
        {
            Block[] blocks = Blocks();
            var contains = new EntityContainsComponent().Input("Entities", blocks.Cast<object>().ToArray()).Input("Value", "B-");

            GH_Document doc = SolveOnDocument(contains);
            // With no pick yet, the attribute is name, and the query text is built from type,
            // attribute and value.
            Assert.Equal("Block name contains B-", contains.Output<string>("Query").Single());
            Assert.Equal(new[] { "B-North", "B-South" }, contains.Output<string>("Values"));
            Assert.Equal(blocks.Take(2), contains.Output<Block>("Filtered Entities"));

            GH_ValueList list = Pick(contains, doc, 1, "uuid");
            // In the Guid's default text form, characters 9 to 12 are the four hex digits after
            // the first hyphen.
            string part = blocks[2].Uuid.ToString().Substring(9, 4);
            contains.Input("Value", part).Solve();

            // For contains queries the picker offers only uuid and name.
            Assert.Equal(new[] { "uuid", "name" }, list.ListItems.Select(i => i.Name));
            Assert.Equal(blocks[2], contains.Output<Block>("Filtered Entities").Single());
            Assert.Equal(blocks[2].Uuid.ToString(), contains.Output<string>("Values").Single());
            Assert.Equal(new Point3d(140, 20, 0), contains.Output<Point3d>("Centroid").Single());
        }

        [Fact]
        public void EntityQueryGivesTheEntitiesForWhichTheComparisonHolds()
        {
            Block[] blocks = Blocks();
            var query = new EntityQueryComponent().Input("Entities", blocks.Cast<object>().ToArray()).Input("Operator", ">").Input("Value", 1500.0);

            GH_Document doc = SolveOnDocument(query);
            // With no pick, the attribute is area: 2000 and 3200 exceed 1500.
            Assert.Equal("area > 1500", query.Output<string>("Query").Single());
            Assert.Equal(new[] { 2000.0, 3200.0 }, query.Output<double>("Values"));

            GH_ValueList list = Pick(query, doc, 1, "perimeter");
            // <= includes equality, so 180 and 140 pass and 240 does not.
            query.Input("Operator", "<=").Input("Value", 180.0).Solve();

            Assert.Equal(new[] { "area", "perimeter", "volume" }, list.ListItems.Select(i => i.Name));
            Assert.Equal("perimeter <= 180", query.Output<string>("Query").Single());
            Assert.Equal(new[] { 180.0, 140.0 }, query.Output<double>("Values"));
            Assert.Equal(blocks.Take(2), query.Output<Block>("Filtered Entities"));
            Assert.Equal(new[] { new Point3d(25, 20, 0), new Point3d(75, 20, 0) }, query.Output<Point3d>("Centroid"));
        }

        [Theory]
        [InlineData("==", 2000.0, "B-North")]
        [InlineData("!=", 2000.0, "B-South C-East")]
        [InlineData(">=", 2000.0, "B-North C-East")]
        [InlineData("<", 2000.0, "B-South")]
        [InlineData(">", 3200.0, "")]
        [InlineData("=>", 2000.0, "")]
        public void QueryOperatorsCompareTheAttributeWithTheValue(string op, double value, string expected)
        {
            Block[] blocks = Blocks();
            var query = new EntityQueryComponent().Input("Entities", blocks.Cast<object>().ToArray())
                .Input("Attribute", "area").Input("Operator", op).Input("Value", value).Input("Update", false).Solve();

            Assert.Equal(expected, string.Join(" ", query.Output<Block>("Filtered Entities").Select(b => b.Name)));
            // "=>" is not an operator: it matches nothing and gives one "Query error" warning per
            // entity, three in all. Valid operators give none.
            Assert.Equal(op == "=>" ? 3 : 0, query.Messages(GH_RuntimeMessageLevel.Warning).Count(m => m.StartsWith("Query error")));
        }

        [Fact]
        public void EntityInspectorGivesKeysValuesAndJsonWithUniformProgrammes()
        {
            Block[] blocks = Blocks();
            blocks[0].Properties.UserData.Set("owner", "city");
            // housing is 10 x 10 at x 0 (area 100, centroid (5, 5)); offices is 10 x 5 at x 20
            // (area 50, centroid (25, 2.5)).
            var housing = new Footprint(Guid.NewGuid(), Rectangle(0, 10, 10), "housing");
            var offices = new Footprint(Guid.NewGuid(), Rectangle(20, 10, 5), "offices");
            Brep slab = Brep.CreatePlanarBreps(Rectangle(0, 10, 10))[0];
            // Two Residential floors on the 100 slab give housing a GFA of 200; offices has one
            // Office floor of 50.
            housing.UpdateBuildingInformation(new Building(new List<Floor> { new Floor(housing.Uuid, slab, "Residential", 3), new Floor(housing.Uuid, slab, "Residential", 6) }));
            offices.UpdateBuildingInformation(new Building(new List<Floor> { new Floor(offices.Uuid, Brep.CreatePlanarBreps(Rectangle(20, 10, 5))[0], "Office", 3) }));

            var inspector = new EntityInspectorComponent().Input("Entities", housing, offices, blocks[0]).Input("Spreadsheet", true).Solve();

            List<string> keys = inspector.Output<string>("Key");
            List<string> values = inspector.Output<string>("Value");
            // Each entity contributes one key and value per standard.
            Assert.Equal(housing.Properties.Standards.Count + offices.Properties.Standards.Count + blocks[0].Properties.Standards.Count, keys.Count);
            var gfa = keys.Select((k, i) => (k, i)).Where(p => p.k == "programme_GFA").Select(p => values[p.i]);
            // Every footprint lists every programme found across the inputs, with 0.0 where it has
            // none.
            Assert.Equal(new[] { "{\"Residential\":200.0,\"Office\":0.0}", "{\"Residential\":0.0,\"Office\":50.0}" }, gfa);
            // The block comes last, so the last "area" key is its own: 50 x 40 = 2000.
            Assert.Equal("2000", values[keys.LastIndexOf("area")]);
            Assert.Equal(new[] { new Point3d(5, 5, 0), new Point3d(25, 2.5, 0), new Point3d(25, 20, 0) }, inspector.Output<Point3d>("Centroid"));
            Assert.Equal(3, inspector.Output<GeometryBase>("Geometry").Count);
            string housingJson = inspector.Output<string>("Json")[0];
            Assert.Contains("\"name\": \"housing\"", housingJson);
            // The Json output is indented, with a space after each colon, unlike the compact GFA
            // values above.
            Assert.Contains("\"Residential\": 200.0", housingJson);
            Assert.Contains("\"Office\": 0.0", housingJson);

            // Read UserData switches the columns to user data, which only the block has.
            inspector.Input("Read UserData", true).Solve();
            Assert.Equal(new[] { "owner" }, inspector.Output<string>("Key"));
            Assert.Equal(new[] { "city" }, inspector.Output<string>("Value"));
        }

        [Fact]
        public void LegendGivesTheBandMeshLabelsAndFrameDrawsAndBakesThem()
        {
            Host.Start();
            var legend = new LegendComponent().Input("Colors", Color.Red, Color.Blue).Input("Labels", "low", "mid", "high")
                .Input("Origin", new Point3d(100, 0, 0)).Input("Rotation", 90.0).Input("Layer", "legend").Input("Bake", true).Solve();

            List<object> output = legend.Output("Output");
            var mesh = (Mesh)output[0];
            List<TextEntity> texts = output.OfType<TextEntity>().ToList();
            // The band is one quad of two triangles. Its vertices are coloured red, red, blue,
            // blue, so the colour shades from the first colour to the second.
            Assert.Equal(4, mesh.Vertices.Count);
            Assert.Equal(2, mesh.Faces.Count);
            Assert.Equal(new[] { Color.Red, Color.Red, Color.Blue, Color.Blue }, mesh.VertexColors);
            BoundingBox band = mesh.GetBoundingBox(true);
            // With origin (100, 0, 0) and rotation 90, the band spans x 50 to 100 and y 0 to 10.
            Assert.True(band.Min.DistanceTo(new Point3d(50, 0, 0)) < 1e-9 && band.Max.DistanceTo(new Point3d(100, 10, 0)) < 1e-9);
            Assert.Equal(new[] { "low", "mid", "high" }, texts.Select(t => t.PlainText));
            // The three labels sit at y 12.5, 22.5 apart along x from the origin: 100, 77.5 and
            // 55.
            Assert.Equal(new[] { 0.0, 0.0, 0.0 }, texts.Zip(new[] { new Point3d(100, 12.5, 0), new Point3d(77.5, 12.5, 0), new Point3d(55, 12.5, 0) },
                (t, p) => Math.Round(t.Plane.Origin.DistanceTo(p), 9)));
            Assert.All(texts, t => Assert.Equal(5, t.TextHeight));
            var frame = legend.Output<Rectangle3d>("Frame").Single();
            Assert.Equal(50, frame.Height, 9);
            // The frame is 50 high, and its width reaches the top of the tallest label's box.
            Assert.Equal(texts.Max(t => t.GetBoundingBox(true).Max.Y), frame.Width, 9);
            Assert.Equal(new Point3d(100, 0, 0), frame.Corner(0));

            var display = new DisplayPipeline();
            var args = new GH_PreviewArgs(display);
            legend.DrawViewportMeshes(args);
            legend.DrawViewportWires(args);
            // The mesh pass draws the false-colour band; the wire pass draws the three labels, all
            // in black.
            Assert.Equal(new[] { "MeshFalseColors", "Text", "Text", "Text" }, display.Calls.Select(c => c.Kind));
            Assert.Same(mesh, display.Calls[0].Geometry);
            Assert.All(display.Calls.Skip(1), c => Assert.Equal(Color.Black, c.Color));

            List<RhinoObject> baked = ObjectsOnLayer("legend");
            Assert.Single(baked, o => o.Geometry is Mesh);
            // Baking puts one mesh and the three label texts onto "legend".
            Assert.Equal(new[] { "low", "mid", "high" }, baked.Select(o => o.Geometry).OfType<TextEntity>().Select(t => t.PlainText));
        }

        [Fact]
        public void VisualizerDrawsAndBakesEachGeometryInItsColour()
        {
            Host.Start();
            Color red = Color.FromArgb(128, 255, 0, 0);
            Curve curve = Rectangle(0, 5, 5);
            Brep brep = Brep.CreatePlanarBreps(Rectangle(10, 5, 5))[0];
            // A single colour is given for all three geometries.
            var visualizer = new VisualizerComponent().Input("Geometry", curve, new Rhino.Geometry.Point(new Point3d(1, 2, 3)), brep)
                .Input("Size", 3.0).Input("Colors", red).Input("Layer", "viz").Input("Bake", true).Solve();

            var display = new DisplayPipeline();
            visualizer.DrawViewportMeshes(new GH_PreviewArgs(display));
            // Each geometry type gets its own draw kind, and Size applies to the curve and the
            // point.
            Assert.Equal(new[] { "Curve", "Point RoundActivePoint", "BrepShaded" }, display.Calls.Select(c => c.Kind));
            Assert.All(display.Calls, c => Assert.Equal(red, c.Color));
            Assert.Equal(new[] { 3.0, 3.0 }, display.Calls.Take(2).Select(c => c.Size));
            Assert.Equal(new Point3d(1, 2, 3), display.Calls[1].Geometry);
            // Alpha 128 becomes material transparency 1 - 128/255, about 0.498.
            Assert.Equal(1 - 128 / 255d, display.Calls[2].Material.Transparency, 9);

            List<RhinoObject> baked = ObjectsOnLayer("viz");
            Assert.Equal(3, baked.Count);
            Assert.All(baked, o => Assert.Equal(red, o.Attributes.ObjectColor));
            // Baked objects carry the colour themselves instead of taking it from the layer.
            Assert.All(baked, o => Assert.Equal(ObjectColorSource.ColorFromObject, o.Attributes.ColorSource));

            // Two colours for three geometries is rejected with a warning.
            var wrongCount = new VisualizerComponent().Input("Geometry", curve, curve, brep).Input("Colors", Color.Red, Color.Blue).Solve();
            Assert.Contains("Provide one color per geometry", wrongCount.Messages(GH_RuntimeMessageLevel.Warning).Single());
        }

        [Fact]
        public void ToJsonRoundsPositiveNumbersDropsNaNAndLeavesTheSourceAlone()
        {
            var programme = new ArchivableDictionary();
            programme.Set("Residential", 1234.5678);
            programme.Set("Void", double.NaN);
            programme.Set("Loss", -2.345);
            programme.Set("Units", 3);
            programme.Set("Office", 0.0);
            programme.Set("Use", "mixed");
            programme.Set("Listed", true);

            // 1234.5678 is rounded to 1234.57, the NaN entry is dropped, -2.345 keeps its digits,
            // the int stays 3, zero is written as 0.0 and the bool as true, all in insertion
            // order.
            Assert.Equal("{\"Residential\":1234.57,\"Loss\":-2.345,\"Units\":3,\"Office\":0.0,\"Use\":\"mixed\",\"Listed\":true}", programme.ToJson());
            // ToJson leaves the stored values unrounded and keeps the NaN key.
            Assert.Equal(1234.5678, programme.GetDouble("Residential"));
            Assert.True(programme.ContainsKey("Void"));
            // An empty dictionary gives "{}" even with the argument set to true.
            Assert.Equal("{}", new ArchivableDictionary().ToJson(true));
        }
    }
}
