using System;
using System.Collections.Generic;
using System.Linq;
using BrariLor.Components.Elements;
using BrariLor.Models;
using BrariLor.Models.Areas;
using BrariLor.Models.Buildings;
using BrariLor.Models.Cities;
using BrariLor.Models.Elements;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using Xunit.Abstractions;

namespace BrariLor.Tests
{
    // Issue 7: the City, Phase and DecomposeCity components, and the rules the city rests on.
    public class CityTests
    {
        private readonly ITestOutputHelper log;
        public CityTests(ITestOutputHelper log) { this.log = log; }

        private static Curve Rect(double x, double y, double w, double h) =>
            new Rectangle3d(new Plane(new Point3d(x, y, 0), Vector3d.ZAxis), w, h).ToNurbsCurve();

        private static Guid Add(RhinoDoc doc, GeometryBase g) => doc.Objects.Add(g, new ObjectAttributes());

        // plan > district > block > plots a, c; plot x crosses the block; footprint f in a with 3 floors.
        private static List<GeoEntity> SmallCity(RhinoDoc doc)
        {
            Guid id;
            var plan = new Plan(id = Add(doc, Rect(0, 0, 200, 100)), doc.Objects.Find(id).Geometry, "plan");
            var district = new District(id = Add(doc, Rect(10, 10, 180, 80)), doc.Objects.Find(id).Geometry, "district");
            var block = new Block(id = Add(doc, Rect(20, 20, 100, 60)), doc.Objects.Find(id).Geometry, "block");
            var a = new Plot(id = Add(doc, Rect(30, 30, 40, 40)), doc.Objects.Find(id).Geometry, "a");
            var c = new Plot(Guid.NewGuid(), Rect(80, 30, 30, 40), "c");
            var x = new Plot(Guid.NewGuid(), Rect(110, 30, 20, 20), "x");
            var f = new Footprint(id = Add(doc, Rect(40, 40, 20, 20)), doc.Objects.Find(id).Geometry, "f");
            var floors = new[] { "Residential", "Residential", "Office" }.Select((p, i) =>
            {
                var r = Rect(40, 40, 20, 20);
                r.Transform(Transform.Translation(0, 0, 3 * i));
                return new Floor(f.Uuid, Brep.CreatePlanarBreps(r, 0.01)[0], p, 3, 0.8, 0.9, p == "Residential");
            }).ToList();
            f.UpdateBuildingInformation(new Building(floors));
            var line = new Mobility(Guid.NewGuid(), new Polyline(new[] { new Point3d(0, 50, 0), new Point3d(200, 50, 0) }).ToNurbsCurve(), "road", "street");
            var point = new Mobility(Guid.NewGuid(), new Point(new Point3d(50, 35, 0)), "stop", "bus");
            var pipe = new Infrastructure(Guid.NewGuid(), Rect(72, 32, 4, 4), "pump", "water", 3);
            return new List<GeoEntity> { point, pipe, f, x, c, a, block, district, plan, line };
        }

        [Fact]
        public void Scratch()
        {
            var doc = Host.Start();
            var ents = SmallCity(doc);
            var comp = new CityComponent().Input("Entities", ents.ToArray()).Input("Run", true).Solve();
            foreach (var l in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning }) foreach (var m in comp.Messages(l)) log.WriteLine(l + " " + m);
            var city = comp.Output<City>("City").Single();
            log.WriteLine(comp.Output<string>("Log").Single());
            foreach (var e in city.All)
                log.WriteLine(e.Name + " " + Newtonsoft.Json.JsonConvert.SerializeObject(e.Properties.Standards));
        }
    }
}
