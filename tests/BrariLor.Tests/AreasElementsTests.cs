using System;
using System.Collections.Generic;
using System.Linq;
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
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using Xunit.Abstractions;

namespace BrariLor.Tests
{
    public class AreasElementsTests
    {
        private readonly ITestOutputHelper output;
        public AreasElementsTests(ITestOutputHelper o) { output = o; }

        private static Curve Rectangle(double x, double y, double w, double h) => new Polyline(new[]
        {
            new Point3d(x, y, 0), new Point3d(x + w, y, 0), new Point3d(x + w, y + h, 0), new Point3d(x, y + h, 0), new Point3d(x, y, 0)
        }).ToNurbsCurve();

        private void Dump(GH_Component c, string outName)
        {
            foreach (var lvl in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning })
                foreach (var m in c.Messages(lvl)) output.WriteLine($"{lvl}: {m}");
            foreach (var o in c.Output(outName))
            {
                output.WriteLine($"{o.GetType().Name}: {o}");
                if (o is GeoEntity g)
                {
                    output.WriteLine($"  uuid {g.Uuid} name {g.Name}");
                    foreach (var k in g.Properties.Standards.Keys) output.WriteLine($"  S {k} = {g.Properties.Standards[k]}");
                    foreach (var k in g.Properties.UserData.Keys) output.WriteLine($"  U {k} = {g.Properties.UserData[k]}");
                }
                if (o is Userdata u) foreach (var kv in u.Data) output.WriteLine($"  D {kv.Key} = {kv.Value}");
                if (o is Metadata md) output.WriteLine("  " + Newtonsoft.Json.JsonConvert.SerializeObject(md));
            }
        }

        [Fact]
        public void Explore()
        {
            RhinoDoc doc = Host.Start();
            var attr = new ObjectAttributes();
            attr.SetUserString("owner", "city");
            Guid id = doc.Objects.Add(Rectangle(0, 0, 30, 10), attr);
            var ud = new UserdataComponent().Input("Keys", "zone", "k2").Input("Values", "R1", 5).Solve();
            Dump(ud, "Userdata");
            var plan = new PlanComponent().Input("Geometry", new GH_Curve(Rectangle(0, 0, 20, 10)), new GH_Curve { ReferenceID = id })
                .Input("Name", "a", "b").Input("User Data", ud.Output("Userdata").ToArray()).Input("Import Data", true).Input("Run", true).Solve();
            Dump(plan, "Plans");
            var ro = doc.Objects.Find(id);
            foreach (var k in ro.Attributes.UserDictionary.Keys) output.WriteLine("doc key " + k);
            var inf = new InfrastructureComponent().Input("Geometry", new GH_Point(new Point3d(1, 2, 3)), new GH_Curve(new Polyline(new[] { new Point3d(0, 0, 0), new Point3d(3, 4, 0) }).ToNurbsCurve()),
                new GH_Curve(Rectangle(0, 0, 2, 3)), new GH_Extrusion(Extrusion.Create(Rectangle(0, 0, 2, 3), 4, true)))
                .Input("Type Infrastructure", "water").Input("Buffer offset distance", 1.5).Input("Run", true).Solve();
            Dump(inf, "Infrastructure");
            var md = new MetadataComponent().Input("Project Name", "p").Input("Project Version", "1").Input("Project Date", "2024/1/1").Input("Geo Coordinates", new Vector3d(52.1, 4.3, 2)).Solve();
            Dump(md, "Metadata");
        }

        [Fact]
        public void Explore2()
        {
            RhinoDoc doc = Host.Start();
            Guid id = doc.Objects.Add(Rectangle(0, 0, 30, 10), new ObjectAttributes());
            output.WriteLine("ref id " + id);
            var brep = Brep.CreatePlanarBreps(Rectangle(0, 0, 4, 5))[0];
            var mesh = Mesh.CreateFromPlanarBoundary(Rectangle(0, 0, 6, 5), null);
            var closedMesh = Mesh.CreateFromBrep(Extrusion.Create(Rectangle(0, 0, 2, 3), 4, true).ToBrep(), null)[0];
            output.WriteLine($"mesh closed {mesh.IsClosed} closedMesh {closedMesh.IsClosed}");
            Dump(new DistrictComponent().Input("Geometry", new GH_Brep(brep), new GH_Mesh(mesh), new GH_Curve { ReferenceID = id }).Input("Run", true).Solve(), "District");
            Dump(new BlockComponent().Input("Geometry", new GH_Brep(brep)).Input("Run", false).Solve(), "Block");
            Dump(new BlockComponent().Input("Geometry", new GH_Brep(brep)).Solve(), "Block");
            Dump(new PlotComponent().Input("Geometry", new GH_Brep(brep)).Input("Run", true).Solve(), "Plot");
            try { Dump(new PlotComponent().Input("Geometry", new GH_Curve(new Polyline(new[] { new Point3d(0, 0, 0), new Point3d(3, 4, 0) }).ToNurbsCurve())).Input("Run", true).Solve(), "Plot"); }
            catch (Exception e) { output.WriteLine(e.GetType() + " / " + e.InnerException?.GetType() + ": " + e.InnerException?.Message); }
            Dump(new MobilityComponent().Input("Geometry", new GH_Mesh(closedMesh), new GH_Curve { ReferenceID = id }).Input("Type Mobility", "road").Input("Name", "m1").Input("Run", true).Solve(), "Mobility");
            try { Dump(new LandscapeComponent().Input("Geometry", new GH_Point(new Point3d(1, 1, 0)), new GH_Point(new Point3d(2, 1, 0)), new GH_Point(new Point3d(3, 1, 0))).Input("Type Landscape", "tree").Input("Buffer offset distance", 1.0, 2.0).Input("Run", true).Solve(), "Landscape"); } catch (Exception e) { output.WriteLine(e.InnerException?.Message); }
            try { Dump(new StreetscapeComponent().Input("Geometry", new GH_Point(new Point3d(1, 1, 0)), new GH_Point(new Point3d(2, 1, 0))).Input("Type Streetscape", "bench").Input("Buffer offset distance", 1.0, 2.0, 3.0).Input("Run", true).Solve(), "Streetscape"); }
            catch (Exception e) { output.WriteLine(e.GetType() + " / " + e.InnerException?.GetType() + ": " + e.InnerException?.Message); }
            Dump(new UserdataComponent().Input("Keys", "a", "a").Input("Values", 1, 2).Solve(), "Userdata");
            Dump(new UserdataComponent().Input("Keys", "a", "b").Input("Values", 1).Solve(), "Userdata");
            Dump(new MetadataComponent().Input("Project Name", "p").Input("Project Version", "1").Input("Project Date", "2024-01-31").Input("Project Team", "t").Input("Creator Name", "c").Input("Company Name", "co").Input("Copyright Owner", "o").Input("Geo Crs", "EPSG:4326").Solve(), "Metadata");
            Dump(new MetadataComponent().Input("Project Name", "p").Solve(), "Metadata");
        }
    }
}
