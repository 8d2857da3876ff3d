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

        [Fact]
        public void Programmes()
        {
            Host.Start();
            var p = Programme();
            output.WriteLine(string.Join(",", p.ResidentialNames) + " " + string.Join(",", p.RatioNFA));
            var bad = new ProgrammeByLayerComponent().Input("Layer Name", "A", "B").Input("Floor Height", 3.0).Solve();
            Dump(bad);
            var s = new ProgrammeByStackComponent().Input("Programme Name", "Parking", "Retail", "Residential")
                .Input("Number of Floors", 2, 1, 3).Input("Floor Height", -3.0, 4.5, 3.0).Input("Residential Index", 2).Solve();
            Dump(s);
            var st = s.Output<ProgrammeByStack>("Programme By Stack").Single();
            output.WriteLine(string.Join(",", st.NameStack) + " / " + string.Join(",", st.HeightStack) + " / " + string.Join(",", st.HeightSeries) + " / " + string.Join(",", st.ResidentialNames));
            var neg = new ProgrammeByStackComponent().Input("Programme Name", "A").Input("Number of Floors", -1).Input("Floor Height", 3.0).Solve();
            Dump(neg);
        }

        [Fact]
        public void StackAndDecompose()
        {
            RhinoDoc doc = Host.Start();
            var st = new ProgrammeByStackComponent().Input("Programme Name", "Parking", "Retail", "Residential")
                .Input("Number of Floors", 2, 1, 3).Input("Floor Height", -3.0, 4.5, 3.0).Input("Residential Index", 2).Solve()
                .Output<ProgrammeByStack>("Programme By Stack").Single();
            var mass = Extrusion.Create(Rectangle(0, 0, 10, 10, -6), 6 + 4.5 + 9, true).ToBrep();
            var mass2 = Extrusion.Create(Rectangle(20, 0, 10, 10), 7, true);
            var c = new BuildingByStackComponent()
                .Input("Footprint Geometry", new GH_Curve(Rectangle(0, 0, 10, 10)), new GH_Curve(Rectangle(20, 0, 10, 10)), new GH_Curve(Rectangle(50, 0, 10, 10)))
                .Input("Building Mass", new GH_Brep(mass), new GH_Extrusion(mass2), new GH_Curve(Rectangle(0, 0, 1, 1)))
                .Input("Programme By Stack", st).Input("Run", true).Solve();
            Dump(c);
            foreach (var b in c.Output<Building>("Buildings"))
                output.WriteLine($"GFA {b.GFA} NFA {b.NFA} SFA {b.SFA} res {b.ResidentialGFA} floors {string.Join(",", b.Floors.Select(f => f.ProgrammeName + "@" + f.Centroid.Z + ":" + f.Area))}");
            foreach (var f in c.Output<Footprint>("Footprints"))
                output.WriteLine(string.Join(", ", f.Properties.Standards.Select(kv => kv.Key + "=" + kv.Value)));
            var d = new DecomposeBuildingComponent().Input("Building", c.Output("Buildings").ToArray()).Solve();
            Dump(d);
            output.WriteLine(string.Join(";", d.Params.Output[0].VolatileData.Paths.Select(p => p.ToString() + ":" + d.Params.Output[0].VolatileData[d.Params.Output[0].VolatileData.Paths.IndexOf(p)].Count)));
        }

        [Fact]
        public void ByFloor()
        {
            RhinoDoc doc = Host.Start();
            doc.Layers.Add(new Layer { Name = "Default" });
            int par = doc.Layers.Add(new Layer { Name = "Option A" });
            int res = doc.Layers.Add(new Layer { Name = "Residential", ParentLayerId = doc.Layers[par].Id });
            int off = doc.Layers.Add(new Layer { Name = "Office", ParentLayerId = doc.Layers[par].Id });
            doc.Objects.Add(Rectangle(0, 0, 10, 10, 3), new ObjectAttributes { LayerIndex = res });
            doc.Objects.Add(Brep.CreatePlanarBreps(Rectangle(0, 0, 10, 5, 0))[0], new ObjectAttributes { LayerIndex = off });
            doc.Objects.Add(Extrusion.Create(Rectangle(0, 0, 10, 10), 9, true).ToBrep(), new ObjectAttributes { LayerIndex = off });
            var c = new BuildingByFloorComponent()
                .Input("Footprint Geometry", new GH_Curve(Rectangle(0, 0, 10, 10)))
                .Input("Programme By Layer", Programme("Option A")).Input("Run", true).Solve();
            Dump(c);
            foreach (var b in c.Output<Building>("Buildings"))
                output.WriteLine($"GFA {b.GFA} NFA {b.NFA} SFA {b.SFA} res {b.ResidentialGFA} floors {string.Join(",", b.Floors.Select(f => f.ProgrammeName + "@" + f.Centroid.Z + ":" + f.Area))}");
            var c2 = new BuildingByLayerComponent()
                .Input("Footprint Geometry", new GH_Curve(Rectangle(0, 0, 10, 10)))
                .Input("Programme By Layer", Programme("Option B")).Input("Run", true).Solve();
            Dump(c2);
        }

        [Fact]
        public void Filter()
        {
            RhinoDoc doc = Host.Start();
            var floors = new[] { new Floor(Guid.NewGuid(), Brep.CreatePlanarBreps(Rectangle(0, 0, 10, 10))[0], "Retail", 4.5),
                new Floor(Guid.NewGuid(), Brep.CreatePlanarBreps(Rectangle(0, 0, 10, 10, 4.5))[0], "Residential", 3),
                new Floor(Guid.NewGuid(), Brep.CreatePlanarBreps(Rectangle(0, 0, 10, 5, 7.5))[0], "Residential", 3) };
            var gh = new GH_Document();
            var f = new FloorFilterComponent();
            f.Params.Input[0].SetPersistentData(floors);
            gh.AddObject(f, false);
            f.Solve();
            Dump(f);
            gh.NewSolution(false);
            Dump(f);
            output.WriteLine(string.Join(", ", gh.Objects.Select(o => o.GetType().Name)));
            f.Solve();
            Dump(f);
            var vl = gh.Objects.OfType<Grasshopper.Kernel.Special.GH_ValueList>().Single();
            output.WriteLine(string.Join(", ", vl.ListItems.Select(x => x.Name + "=" + x.Expression)));
            vl.SelectItem(2);
            gh.NewSolution(false);
            f.Solve();
            Dump(f);
            vl.SelectItem(0);
            gh.NewSolution(false);
            f.Solve();
            Dump(f);
        }

        [Fact]
        public void Stress()
        {
            for (int rep = 0; rep < 5; rep++)
            {
                RhinoDoc doc = Host.Start();
                doc.Layers.Add(new Layer { Name = "Default" });
                int res = doc.Layers.Add(new Layer { Name = "Residential" });
                doc.Layers.Add(new Layer { Name = "Other" });
                var goo = new List<object>();
                for (int k = 0; k < 60; k++)
                {
                    doc.Objects.Add(Extrusion.Create(Rectangle(20 * k, 0, 10, 10), 9, true).ToBrep(), new ObjectAttributes { LayerIndex = res });
                    goo.Add(new GH_Curve { ReferenceID = doc.Objects.Add(Rectangle(20 * k, 0, 10, 10), new ObjectAttributes { LayerIndex = 2 }) });
                }
                var c = new BuildingByLayerComponent().Input("Footprint Geometry", goo.ToArray())
                    .Input("Programme By Layer", Programme()).Input("Run", true).Solve();
                var gfas = c.Output<Building>("Buildings").Select(b => b.GFA).ToList();
                output.WriteLine($"{gfas.Count} {gfas.Count(g => g == 300)} {c.Output("Log").Count}");
                var fps = c.Output<Footprint>("Footprints"); var bs = c.Output<Building>("Buildings");
                output.WriteLine("order ok: " + fps.Select((f, i) => bs[i].Floors[0].Footprint == f.Uuid).Count(x => x));
                output.WriteLine(string.Join(",", c.Output<Footprint>("Footprints").Select(f => doc.Objects.Find(f.Uuid).Attributes.UserDictionary.GetDictionary("uim_standards")?.GetDouble("GFA_total"))));
            }
        }

        [Fact]
        public void MeshDrift()
        {
            RhinoDoc doc = Host.Start();
            var st = new ProgrammeByStackComponent().Input("Programme Name", "Parking", "Residential")
                .Input("Number of Floors", 2, 10).Input("Floor Height", -3.0, 3.0).Solve()
                .Output<ProgrammeByStack>("Programme By Stack").Single();
            var mesh = Mesh.CreateFromBrep(Extrusion.Create(Rectangle(0, 0, 10, 10), 9, true).ToBrep(), new MeshingParameters())[0];
            var c = new BuildingByStackComponent()
                .Input("Footprint Geometry", new GH_Curve(Rectangle(0, 0, 10, 10)))
                .Input("Building Mass", new GH_Mesh(mesh))
                .Input("Programme By Stack", st).Input("Run", true);
            for (int i = 0; i < 5; i++)
            {
                c.Solve();
                var b = c.Output<Building>("Buildings").Single();
                output.WriteLine($"GFA {b.GFA} floors {string.Join(",", b.Floors.Select(f => f.ProgrammeName + "@" + f.Centroid.Z + ":" + f.Area))} meshZ {mesh.GetBoundingBox(true).Min.Z}");
            }
        }
    }
}
