using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrariLor.Components.Utilities;
using BrariLor.Models;
using BrariLor.Models.Areas;
using BrariLor.Models.Buildings;
using BrariLor.Models.Cities;
using BrariLor.Models.Elements;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using Xunit.Abstractions;

namespace BrariLor.Tests
{
    public class DataTests
    {
        private readonly ITestOutputHelper log;
        public DataTests(ITestOutputHelper log) { this.log = log; }

        private static Curve Rect(double x, double y, double w, double h) =>
            new Polyline(new[] { new Point3d(x, y, 0), new Point3d(x + w, y, 0), new Point3d(x + w, y + h, 0), new Point3d(x, y + h, 0), new Point3d(x, y, 0) }).ToNurbsCurve();

        private void Dump(GH_Component c)
        {
            foreach (var l in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark })
                foreach (var m in c.Messages(l)) log.WriteLine(l + ": " + m);
            foreach (var p in c.Params.Output)
                foreach (var o in c.Output(p.Name)) log.WriteLine(p.Name + " = " + o);
        }

        [Fact]
        public void Scratch()
        {
            var doc = Host.Start();
            Guid id = doc.Objects.Add(Rect(0, 0, 20, 10), new ObjectAttributes());
            var plot = new Plot(id, doc.Objects.Find(id).Geometry, "a");
            plot.Properties.UserData.Set("owner", "city");
            var road = new Mobility(id = doc.Objects.Add(Rect(0, 20, 5, 5), new ObjectAttributes()), doc.Objects.Find(id).Geometry, "road", "street", 2);
            var w = new RhinoDocDataWriterComponent().Input("Entities", plot, road).Input("Write", true).Solve();
            Dump(w);
            foreach (var o in doc.Objects) log.WriteLine(o.Id + " " + JsonConvert.SerializeObject(o.Attributes.UserDictionary));

            var gh = new GH_Document();
            var insp = new RhinoDocDataInspectorComponent();
            gh.AddObject(insp, false);
            insp.Input("RhinoObj", new GH_Curve { ReferenceID = plot.Uuid }, new GH_Curve { ReferenceID = road.Uuid }).Solve();
            Dump(insp);
            foreach (var e in insp.Output<GeoEntity>("Entities")) log.WriteLine(e.Label);
            gh.NewSolution(false);
            log.WriteLine("sources " + insp.Params.Input[3].SourceCount);

            var imp = new RhinoDocCityImporterComponent();
            gh.AddObject(imp, false);
            imp.Input("RhinoObj", new GH_Curve { ReferenceID = plot.Uuid }, new GH_Curve { ReferenceID = road.Uuid }).Solve();
            Dump(imp);
            var city = imp.Output<City>("City").Single();
            log.WriteLine(string.Join(",", city.All.Select(x => x.Label)));

            string dir = Path.Combine(Path.GetTempPath(), "h10");
            Directory.CreateDirectory(dir);
            var exp = new UIMCityExporterComponent().Input("City", city, city).Input("Folder", dir).Input("Write", true).Input("Indentation", true).Solve();
            Dump(exp);
            var path = exp.Output<string>("File Path").Single();
            log.WriteLine(File.Exists(path) + " " + path);
            var im = new UIMCityImporterComponent().Input("uimJSON", path).Solve();
            Dump(im);
            var city2 = im.Output<City>("City").Single();
            foreach (var e in city2.All) log.WriteLine(e.Label + " " + JsonConvert.SerializeObject(e.Properties.Standards) + " | " + JsonConvert.SerializeObject(e.Properties.UserData));
            foreach (var e in city.All) log.WriteLine(e.Label + " " + JsonConvert.SerializeObject(e.Properties.Standards));
        }
    }
}
