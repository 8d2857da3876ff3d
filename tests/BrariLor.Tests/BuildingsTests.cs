using System;
using System.Collections.Generic;
using System.Linq;
using BrariLor.Components.Buildings;
using BrariLor.Models.Areas;
using BrariLor.Models.Buildings;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using Xunit.Abstractions;

namespace BrariLor.Tests
{
    public class BuildingsTests
    {
        private readonly ITestOutputHelper output;
        public BuildingsTests(ITestOutputHelper output) { this.output = output; }

        private static Curve Rectangle(double x, double y, double width, double height, double z = 0)
        {
            return new Polyline(new[]
            {
                new Point3d(x, y, z), new Point3d(x + width, y, z), new Point3d(x + width, y + height, z),
                new Point3d(x, y + height, z), new Point3d(x, y, z)
            }).ToNurbsCurve();
        }

        private static ProgrammeByLayer Programme(string parent = null)
        {
            var c = new ProgrammeByLayerComponent()
                .Input("Layer Name", "Residential", "Office").Input("Floor Height", 3.0, 4.0)
                .Input("Ratio NFA", 0.8, 0.9).Input("Ratio SFA", 0.7, 0.6).Input("Residential Index", 0.0);
            if (parent != null) c.Input("Parent Layer Name", parent);
            return c.Solve().Output<ProgrammeByLayer>("Programme By Layer").Single();
        }

        private void Dump(GH_Component c)
        {
            foreach (var lvl in new[] { GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Error })
                foreach (var m in c.Messages(lvl)) output.WriteLine($"{lvl}: {m}");
            foreach (var p in c.Params.Output)
                output.WriteLine($"{p.Name}: {string.Join(" | ", c.Output(p.Name))}");
        }

        [Fact]
        public void BuildingByLayer()
        {
            RhinoDoc doc = Host.Start();
            int res = doc.Layers.Add(new Layer { Name = "Residential" });
            int off = doc.Layers.Add(new Layer { Name = "Office" });
            doc.Objects.Add(Extrusion.Create(Rectangle(0, 0, 10, 10), 9, true).ToBrep(), new ObjectAttributes { LayerIndex = res });
            doc.Objects.Add(Extrusion.Create(Rectangle(20, 0, 10, 10), 8, true), new ObjectAttributes { LayerIndex = off });
            doc.Objects.Add(Rectangle(0, 0, 1, 1), new ObjectAttributes { LayerIndex = off });
            Guid refId = doc.Objects.Add(Rectangle(20, 0, 10, 10), new ObjectAttributes());

            var c = new BuildingByLayerComponent()
                .Input("Footprint Geometry", new GH_Curve(Rectangle(0, 0, 10, 10)), new GH_Curve { ReferenceID = refId })
                .Input("Programme By Layer", Programme()).Input("Run", true).Solve();
            Dump(c);
            foreach (var b in c.Output<Building>("Buildings"))
                output.WriteLine($"GFA {b.GFA} NFA {b.NFA} SFA {b.SFA} floors {string.Join(",", b.Floors.Select(f => f.ProgrammeName + "@" + f.Centroid.Z + ":" + f.Area))}");
            foreach (var f in c.Output<Footprint>("Footprints"))
                output.WriteLine(f.Properties.Standards.ToJson());
        }
    }
}
