/*
 * These tests load the plug-in assembly into Grasshopper's shared component server and check what
 * it registers. They also add a Block component to a Grasshopper document and solve it there, so
 * that the licence check runs on a real solution.
 */
using System;
using System.Linq;
using BrariLor.Assemblies;
using BrariLor.Components.Areas;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace BrariLor.Tests
{
    // Grasshopper loads the plug-in through its ComponentServer, and a component solved by the
    // document's own solution meets the licence check.
    public class LoadTests
    {
        /// <summary>
        /// The registration id that EmitObject uses to create a BlockComponent.
        /// </summary>
        private static readonly Guid BlockId = new Guid("06E76ED9-D169-4E5F-AAEC-334F44B6B4FD");

        private static GH_ComponentServer LoadPlugIn()
        {
            // Both tests load into the shared Instances.ComponentServer and read from it.
            Instances.ComponentServer.LoadAssembly(typeof(BlockComponent).Assembly);
            return Instances.ComponentServer;
        }

        [Fact]
        public void TheComponentServerRegistersThePlugInsComponentsAndParams()
        {
            Host.Start();
            GH_ComponentServer server = LoadPlugIn();

            var registered = server.ObjectProxies.Where(p => p.Type.Assembly == typeof(BlockComponent).Assembly).ToList();
            Assert.Empty(server.LoadingExceptions);
            // Only proxies from the plug-in assembly are counted: 37 components and 18 parameters,
            // all in one category.
            Assert.Equal(37, registered.Count(p => typeof(GH_Component).IsAssignableFrom(p.Type)));
            Assert.Equal(18, registered.Count(p => typeof(IGH_Param).IsAssignableFrom(p.Type)));
            Assert.All(registered, p => Assert.Equal("BELVEVIK2", p.Category));
            Assert.Equal("S", server.GetCategoryShortName("BELVEVIK2"));
            Assert.Contains(server.Libraries, library => library.Name == "BELVEVIK-Grasshopper");
            Assert.IsType<BlockComponent>(server.EmitObject(BlockId));
        }

        [Fact]
        public void ABlockSolvedByTheDocumentShowsTheLicenceMessageAndOutputsNothing()
        {
            RhinoDoc rhino = Host.Start();
            Guid rectangle = rhino.Objects.Add(new Rectangle3d(Plane.WorldXY, 50, 40).ToNurbsCurve(), new ObjectAttributes());
            var block = (GH_Component)LoadPlugIn().EmitObject(BlockId);
            // The Geometry input receives the guid of the rectangle in the Rhino document.
            block.Input("Geometry", rectangle).Input("Run", true);
            var doc = new GH_Document();
            doc.AddObject(block, false);

            doc.NewSolution(false);

            // The input did collect its one item, so the empty output comes from the failed
            // licence check, not from missing data.
            Assert.Equal(1, block.Params.Input[0].VolatileData.DataCount);
            Assert.False(AssemblyGlobals.IsValid);
            Assert.StartsWith("SOMETHING IS WRONG WITH YOUR LICENSE.", AssemblyGlobals.Message);
            // The same message text is raised as the block's only error.
            Assert.Equal(AssemblyGlobals.Message, Assert.Single(block.Messages(GH_RuntimeMessageLevel.Error)));
            Assert.Equal(0, block.Params.Output[0].VolatileData.DataCount);
        }
    }
}
