using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrariLor.Tests
{
    // Test helper: starts the host stand-in on a fresh document and runs a component behind the licence
    // check: its inputs get data as Grasshopper gives it, then its own SolveInstance runs.
    public static class Host
    {
        /// <summary>
        /// SolveInstance is protected on GH_Component, so it is reached through reflection and runs
        /// without a document solution.
        /// </summary>
        private static readonly MethodInfo solveInstance =
            typeof(GH_Component).GetMethod("SolveInstance", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Every test calls Start, and the tests share RhinoDoc.ActiveDoc and
        /// Instances.ComponentServer, which is why the assembly turns off test parallelization.
        /// </summary>
        public static RhinoDoc Start() => HostUtils.StartHost();

        // A closed width x height rectangle in the plane z, from (x, y), as a polyline curve.
        public static Curve Rectangle(double x, double y, double width, double height, double z = 0) =>
            new Rectangle3d(new Plane(new Point3d(x, y, z), Vector3d.ZAxis), width, height).ToNurbsCurve();

        public static T Input<T>(this T component, string name, params object[] values) where T : GH_Component
        {
            // Inputs are matched by Name, not NickName, and an unknown name makes First throw.
            component.Params.Input.First(p => p.Name == name).SetPersistentData(values);
            return component;
        }

        public static T Solve<T>(this T component) where T : GH_Component
        {
            // Exceptions thrown by SolveInstance come out wrapped in TargetInvocationException, so
            // tests read InnerException.
            solveInstance.Invoke(component, new object[] { new GH_DataAccess(component) });
            return component;
        }

        public static List<object> Output(this GH_Component component, string name)
        {
            var param = component.Params.Output.First(p => p.Name == name);
            // AllData(true) skips nulls, and ScriptVariable unwraps each goo to its value, keeping
            // the goo itself when that gives null.
            return param.VolatileData.AllData(true).Select(g => g.ScriptVariable() ?? g).ToList();
        }

        /// <summary>
        /// OfType drops items of other types, so asking for the wrong type gives an empty list
        /// rather than an exception.
        /// </summary>
        public static List<T> Output<T>(this GH_Component component, string name) => component.Output(name).OfType<T>().ToList();

        public static List<string> Messages(this GH_Component component, GH_RuntimeMessageLevel level) => component.RuntimeMessages(level).ToList();
    }
}
