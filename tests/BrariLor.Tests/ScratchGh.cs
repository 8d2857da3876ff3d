using System;
using System.Linq;
using BrariLor.Components.Areas;
using BrariLor.Components.Elements;
using BrariLor.Models.Areas;
using BrariLor.Models.Cities;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using Xunit.Abstractions;

namespace BrariLor.Tests
{
    public class ScratchGh
    {
        private readonly ITestOutputHelper log;
        public ScratchGh(ITestOutputHelper log) { this.log = log; }

        [Fact]
        public void BlockThenCity()
        {
            var rhino = Host.Start();
            var ids = Enumerable.Range(0, 3).Select(i => (object)rhino.Objects.Add(new Rectangle3d(new Plane(new Point3d(i * 60.0, 0, 0), Vector3d.ZAxis), 50, 40).ToNurbsCurve(), new ObjectAttributes())).ToArray();
            var block = new BlockComponent().Input("Geometry", ids).Input("Run", true).Solve();
            foreach (var l in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning }) foreach (var m in block.Messages(l)) log.WriteLine(l + " " + m);
            var blocks = block.Params.Output[0].VolatileData.AllData(true).ToList();
            log.WriteLine("blocks " + blocks.Count + " " + string.Join(",", blocks.Select(b => b.GetType().Name)));
            var geo = (IGH_GeometricGoo)block.Params.Input[0].VolatileData[0][0];
            log.WriteLine($"ref {geo.IsReferencedGeometry} {geo.ReferenceID == (Guid)ids[0]} {GH_Convert.ToGeometryBase(geo)?.GetType().Name} bb {geo.Boundingbox.Max.X}");
            var city = new CityComponent();
            city.Params.Input[0].AddSource(block.Params.Output[0]);
            city.Input("Run", true).Solve();
            foreach (var l in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning }) foreach (var m in city.Messages(l)) log.WriteLine(l + " " + m);
            var c = city.Output("City");
            log.WriteLine("city " + c.Count + " " + (c.FirstOrDefault() as City)?.Blocks?.Count + " log " + string.Join("|", city.Output("Log")));

            var doc = new GH_Document();
            var vl = new GH_ValueList();
            vl.ListItems.Add(new GH_ValueListItem("a", "\"a\""));
            vl.ListItems.Add(new GH_ValueListItem("n", "2.5"));
            var txt = new Param_String();
            var num = new Param_Number();
            txt.AddSource(vl); num.AddSource(vl);
            var btn = new GH_ButtonObject();
            var b2 = new Param_Boolean(); b2.AddSource(btn);
            foreach (var o in new IGH_DocumentObject[] { b2, txt, num, vl, btn }) doc.AddObject(o, false);
            doc.NewSolution(false);
            log.WriteLine($"vl {txt.VolatileData.AllData(true).First()} {num.VolatileData.DataCount} {b2.VolatileData.AllData(true).First()}");
            vl.SelectItem(1);
            bool pressed = false;
            doc.ScheduleSolution(5, d => pressed = true);
            doc.NewSolution(false);
            log.WriteLine($"vl {txt.VolatileData.AllData(true).First()} {num.VolatileData.AllData(true).First()} scheduled {pressed} count {doc.SolutionCount}");
            var filter = new BrariLor.Components.Utilities.EntityFilterComponent();
            doc.AddObject(filter, false);
            filter.Params.Input[0].AddSource(block.Params.Output[0]);
            filter.Solve();
            log.WriteLine("filter msgs " + string.Join("|", filter.Messages(GH_RuntimeMessageLevel.Error)) + " out " + filter.Params.Output[0].VolatileData.DataCount + " keys " + string.Join(",", filter.Keys));
            doc.NewSolution(false);
            log.WriteLine("after: objects " + doc.ObjectCount + " in1 " + filter.Params.Input[1].SourceCount + " in2 " + filter.Params.Input[2].SourceCount + " " + filter.Params.Input[1].VolatileData.AllData(true).FirstOrDefault() + " " + filter.Params.Input[2].VolatileData.AllData(true).FirstOrDefault());
            var list = doc.Objects.OfType<GH_ValueList>().Last();
            log.WriteLine($"vl nick {list.NickName} items {list.ListItems.Count} pivot {list.Attributes.Pivot} filterbounds {filter.Attributes.Bounds}");
            filter.Solve();
            doc.NewSolution(false);
            log.WriteLine("again: objects " + doc.ObjectCount + " in1 " + filter.Params.Input[1].SourceCount + " in2 " + filter.Params.Input[2].SourceCount);
            doc.AddObject(block, false);
            doc.NewSolution(false);
            log.WriteLine("doc block: " + string.Join("|", block.RuntimeMessages(GH_RuntimeMessageLevel.Error)).Substring(0, 30) + " out " + block.Params.Output[0].VolatileData.DataCount);
        }
    }
}
