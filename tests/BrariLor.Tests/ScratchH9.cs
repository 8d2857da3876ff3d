using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrariLor.Components.Utilities;
using BrariLor.Models;
using BrariLor.Models.Areas;
using BrariLor.Models.Elements;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;
using Xunit;
using Xunit.Abstractions;

namespace BrariLor.Tests
{
    public class ScratchH9
    {
        private readonly ITestOutputHelper log;
        public ScratchH9(ITestOutputHelper log) { this.log = log; }
        static Curve Rect(double x, double w, double h) => new Polyline(new[] { new Point3d(x, 0, 0), new Point3d(x + w, 0, 0), new Point3d(x + w, h, 0), new Point3d(x, h, 0), new Point3d(x, 0, 0) }).ToNurbsCurve();
        void Dump(GH_Component c)
        {
            foreach (var l in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning }) foreach (var m in c.Messages(l)) log.WriteLine(l + ": " + m);
            foreach (var p in c.Params.Output) log.WriteLine(p.Name + " = [" + string.Join(" | ", c.Output(p.Name)) + "]");
        }
        void Try(Action a) { try { a(); } catch (Exception e) { log.WriteLine("THROW " + (e.InnerException ?? e)); } }

        [Fact]
        public void Explore()
        {
            Host.Start();
            var blocks = new[] { new Block(Guid.NewGuid(), Rect(0, 50, 40), "B-North"), new Block(Guid.NewGuid(), Rect(60, 30, 40), "B-South"), new Block(Guid.NewGuid(), Rect(100, 80, 40), "C-East") };
            log.WriteLine("--- CustomNames");
            Try(() => Dump(new CustomNamesComponent().Input("List to Match", 1, 2, 3).Input("Name", "B").Input("Counter Zeros", 3).Solve()));
            Try(() => Dump(new CustomNamesComponent().Input("List to Match", 1, 2, 3).Input("Name", "B").Input("Counter Zeros", 7).Solve()));
            log.WriteLine("--- EntityFilter");
            Try(() => {
                var doc = new GH_Document(); var c = new EntityFilterComponent(); doc.AddObject(c, false);
                c.Input("Entities", blocks).Solve(); Dump(c);
                doc.NewSolution(false);
                log.WriteLine("objects " + doc.ObjectCount + " srcA " + c.Params.Input[1].SourceCount + " srcU " + c.Params.Input[2].SourceCount);
                var vl = (GH_ValueList)c.Params.Input[1].Sources[0];
                log.WriteLine("vl " + vl.NickName + ": " + string.Join(",", vl.ListItems.Select(i => i.Name)));
                vl.SelectItem(vl.ListItems.FindIndex(i => i.Name == "area")); doc.NewSolution(false);
                c.Solve(); Dump(c);
            });
            log.WriteLine("--- EntityContains");
            Try(() => {
                var doc = new GH_Document(); var c = new EntityContainsComponent(); doc.AddObject(c, false);
                c.Input("Entities", blocks).Input("Value", "B-").Solve(); Dump(c);
                doc.NewSolution(false);
                var vl = (GH_ValueList)c.Params.Input[1].Sources[0];
                log.WriteLine("vl " + vl.NickName + ": " + string.Join(",", vl.ListItems.Select(i => i.Name)) + " srcU " + c.Params.Input[3].SourceCount);
                vl.SelectItem(0); doc.NewSolution(false);
                c.Input("Value", blocks[2].Uuid.ToString().Substring(0, 8)).Solve(); Dump(c);
            });
            log.WriteLine("--- EntityQuery");
            Try(() => {
                var doc = new GH_Document(); var c = new EntityQueryComponent(); doc.AddObject(c, false);
                c.Input("Entities", blocks).Input("Operator", ">").Input("Value", 1500.0).Solve(); Dump(c);
                doc.NewSolution(false);
                var vl = (GH_ValueList)c.Params.Input[1].Sources[0];
                log.WriteLine("vl " + vl.NickName + ": " + string.Join(",", vl.ListItems.Select(i => i.Name)) + " srcU " + c.Params.Input[4].SourceCount);
                vl.SelectItem(1); doc.NewSolution(false);
                c.Input("Operator", "<=").Input("Value", 140.0).Solve(); Dump(c);
            });
            log.WriteLine("--- DictionaryInspector");
            Try(() => {
                var roads = new[] { new Mobility(Guid.NewGuid(), new Polyline(new[] { new Point3d(-10, 20, 0), new Point3d(200, 20, 0) }).ToNurbsCurve(), "r1", "road") };
                foreach (var b in blocks) b.UpdateConnectionInformation(roads.Cast<ConnectionEntity>().ToList());
                log.WriteLine("mll " + string.Join(";", blocks.Select(b => b.Properties.Standards.GetDictionary("mobility_linear_length").ToJson(false))));
                var doc = new GH_Document(); var c = new DictionaryInspectorComponent(); doc.AddObject(c, false);
                c.Input("Entities", blocks).Solve(); Dump(c);
                doc.NewSolution(false);
                var vl = (GH_ValueList)c.Params.Input[1].Sources[0];
                log.WriteLine("vl " + vl.NickName + ": " + string.Join(",", vl.ListItems.Select(i => i.Name)));
                vl.SelectItem(7); doc.NewSolution(false);
                c.Solve(); Dump(c);
            });
            log.WriteLine("--- EntityInspector");
            Try(() => {
                var fps = new[] { new Footprint(Guid.NewGuid(), Rect(0, 10, 10), "fa"), new Footprint(Guid.NewGuid(), Rect(20, 10, 5), "fb") };
                var slab = Brep.CreatePlanarBreps(Rect(0, 10, 10))[0];
                fps[0].UpdateBuildingInformation(new BrariLor.Models.Buildings.Building(new List<BrariLor.Models.Buildings.Floor> { new BrariLor.Models.Buildings.Floor(fps[0].Uuid, slab, "Residential", 3), new BrariLor.Models.Buildings.Floor(fps[0].Uuid, slab, "Residential", 6) }));
                fps[1].UpdateBuildingInformation(new BrariLor.Models.Buildings.Building(new List<BrariLor.Models.Buildings.Floor> { new BrariLor.Models.Buildings.Floor(fps[1].Uuid, Brep.CreatePlanarBreps(Rect(20, 10, 5))[0], "Office", 3) }));
                blocks[0].Properties.UserData.Set("owner", "city");
                var c = new EntityInspectorComponent().Input("Entities", fps[0], fps[1], blocks[0]).Input("Spreadsheet", true).Solve(); Dump(c);
                foreach (var p in c.Params.Output) log.WriteLine(p.Name + " paths " + string.Join(",", p.VolatileData.Paths));
                c = new EntityInspectorComponent().Input("Entities", fps[0], fps[1], blocks[0]).Input("Read UserData", true).Solve(); Dump(c);
            });
            log.WriteLine("--- Legend");
            Try(() => {
                var c = new JalvoNix.Components.Utilities.LegendComponent().Input("Colors", Color.Red, Color.Blue).Input("Labels", "low", "mid", "high").Input("Bake", true).Solve(); Dump(c);
                var dp = new Rhino.Display.DisplayPipeline(); var a = new GH_PreviewArgs(dp); c.DrawViewportMeshes(a); c.DrawViewportWires(a);
                log.WriteLine(string.Join(",", dp.Calls.Select(x => x.Kind)));
                foreach (var o in Rhino.RhinoDoc.ActiveDoc.Objects) log.WriteLine("obj " + o.Geometry.GetType().Name + " layer " + Rhino.RhinoDoc.ActiveDoc.Layers[o.Attributes.LayerIndex].FullPath + " " + (o.Geometry as TextEntity)?.PlainText + " " + (o.Geometry as TextEntity)?.Plane.Origin);
                var mesh = (Mesh)c.Output("Output")[0]; log.WriteLine("mesh v " + mesh.Vertices.Count + " f " + mesh.Faces.Count + " vc " + string.Join(",", mesh.VertexColors) + " bb " + mesh.GetBoundingBox(true).Min + " " + mesh.GetBoundingBox(true).Max);
                var fr = (Rectangle3d)c.Output("Frame")[0]; log.WriteLine("frame " + fr.Width + " x " + fr.Height + " at " + fr.Corner(0) + " " + fr.Corner(2));
                foreach (var t in c.Output("Output").OfType<TextEntity>()) log.WriteLine("text " + t.PlainText + " " + t.Plane.Origin + " h " + t.TextHeight);
                c = new JalvoNix.Components.Utilities.LegendComponent().Input("Colors", Color.Red, Color.Blue).Input("Labels", "low", "high").Input("Rotation", 90.0).Input("Origin", new Point3d(100,0,0)).Solve(); Dump(c);
                fr = (Rectangle3d)c.Output("Frame")[0]; log.WriteLine("frame " + fr.Width + " x " + fr.Height + " at " + fr.Corner(0) + " " + fr.Corner(2));
                mesh = (Mesh)c.Output("Output")[0]; log.WriteLine("mesh bb " + mesh.GetBoundingBox(true).Min + " " + mesh.GetBoundingBox(true).Max);
            });
            log.WriteLine("--- Visualizer");
            Try(() => {
                var c = new BrariLor.Components.Utilities.VisualizerComponent().Input("Geometry", Rect(0, 5, 5), new Rhino.Geometry.Point(new Point3d(1, 2, 3))).Input("Colors", Color.Red).Input("Bake", true).Input("Layer", "viz").Solve(); Dump(c);
                var dp = new Rhino.Display.DisplayPipeline(); var a = new GH_PreviewArgs(dp); c.DrawViewportMeshes(a); c.DrawViewportWires(a);
                log.WriteLine(string.Join(",", dp.Calls.Select(x => x.Kind + " " + x.Color + " " + x.Size)));
                foreach (var o in Rhino.RhinoDoc.ActiveDoc.Objects) log.WriteLine("obj " + o.Geometry.GetType().Name + " layer " + Rhino.RhinoDoc.ActiveDoc.Layers[o.Attributes.LayerIndex].FullPath + " " + o.Attributes.ObjectColor + " " + o.Attributes.ColorSource);
                c = new BrariLor.Components.Utilities.VisualizerComponent().Input("Geometry", Rect(0, 5, 5), Rect(0, 5, 5), Brep.CreatePlanarBreps(Rect(0, 5, 5))[0]).Input("Colors", Color.Red, Color.Blue).Solve(); Dump(c);
            });
        }
    }
}
