// The start: plays the host's part for the BELVEVIK plug-in with the Rhino and Grasshopper stand-ins.
// It starts the host, loads the built plug-in through the ComponentServer, draws a few closed rectangles
// on a layer of the Rhino document, places a Block and a City component by their Guids, wires the
// rectangles (referenced geometry) and Run = true into them, solves, and prints what each component says.
// With the licence stand-in refusing, each component reports the licence message as an Error.
using System;
using System.IO;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;

internal static class Program
{
    // BlockComponent.ComponentGuid and CityComponent.ComponentGuid in the plug-in's source.
    private static readonly Guid BlockId = new Guid("06E76ED9-D169-4E5F-AAEC-334F44B6B4FD");
    private static readonly Guid CityId = new Guid("CC6813DF-61B6-4F0F-A591-64EC6FFD34E2");

    private static int Main()
    {
        RhinoDoc rhino = HostUtils.StartHost();
        GH_ComponentServer server = Instances.ComponentServer;
        server.LoadAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BELVEVIK.dll"));
        Console.WriteLine($"Loaded {server.Libraries.LastOrDefault()?.Name}: {server.ObjectProxies.Count} objects registered");

        int layer = rhino.Layers.Add(new Layer { Name = "Blocks" });
        var rectangleIds = Enumerable.Range(0, 3)
            .Select(i => new Rectangle3d(new Plane(new Point3d(i * 60.0, 0, 0), Vector3d.ZAxis), 50, 40).ToNurbsCurve())
            .Select(curve => rhino.Objects.Add(curve, new ObjectAttributes { LayerIndex = layer }))
            .Cast<object>()
            .ToArray();

        var doc = new GH_Document();
        var rectangles = new Param_Geometry { Name = "Rectangles", NickName = "Rect", Access = GH_ParamAccess.list };
        rectangles.SetPersistentData(rectangleIds);
        var run = new Param_Boolean { Name = "Run", NickName = "Run" };
        run.SetPersistentData(true);
        var block = (GH_Component)server.EmitObject(BlockId);
        var city = (GH_Component)server.EmitObject(CityId);
        foreach (IGH_DocumentObject obj in new IGH_DocumentObject[] { rectangles, run, block, city })
            doc.AddObject(obj, false);

        Input(block, "Geometry").AddSource(rectangles);
        Input(block, "Run").AddSource(run);
        Input(city, "Entities").AddSource(block.Params.Output[0]);
        Input(city, "Run").AddSource(run);
        doc.NewSolution(false);

        foreach (GH_Component component in new[] { block, city })
        {
            Console.WriteLine($"{component.Name} ({component.Message}):");
            foreach (GH_RuntimeMessageLevel level in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark })
            {
                foreach (string message in component.RuntimeMessages(level))
                    Console.WriteLine($"  {level}: {message.Replace("\n", "\n    ")}");
            }
            foreach (IGH_Param output in component.Params.Output)
                Console.WriteLine($"  output {output.Name}: {output.VolatileData.DataCount} item(s)");
        }
        return 0;
    }

    private static IGH_Param Input(GH_Component component, string name) => component.Params.Input[component.Params.IndexOfInputParam(name)];
}
