using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using BrariLor.Assemblies;
using BrariLor.Models;
using BrariLor.Utilities;
using JalvoNix.Extensions;

namespace BrariLor.Components.Utilities
{
    /// <summary>
    /// Bakes entities into the active Rhino document, skipping ones already present.
    /// </summary>
    public class SmartBakeEntitiesComponent : EntityComponent
    {
        private static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new Param_GenericObject
            {
                Name = "Entities",
                NickName = "E",
                Description = "UIM Entity that should be baked into the RhinoDoc. \n" +
                              "The bake includes the UIM data from the UIM object.",
                Access = GH_ParamAccess.tree,
                Optional = true
            }),
            new ParamDefinition(new Param_String
            {
                Name = "Layer Name",
                NickName = "L",
                Description = "Required input: String text. \n" +
                              "This is the Rhino Layer name to bake the objects to.",
                Optional = true
            }),
            new ParamDefinition(new Param_Boolean
            {
                Name = "By Type",
                NickName = "L",
                Description = "Optional input: Boolean True/False. \n" +
                              "Set to \"true\" to create new layers by uim type.",
                Optional = true
            }),           
            new ParamDefinition(new Param_Boolean
            {
                Name = "Bake",
                NickName = "B",
                Description = "Required input: Boolean True/False. \n" +
                              "Set to \"true\" to run the component.",
                Optional = true
            })
        };

        public override Guid ComponentGuid => new Guid("B7C34A5C-BE6F-4A64-8AB0-257E4F185920");

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public SmartBakeEntitiesComponent() : base("SmartBakeEntities", "SmartBakeEntities", "Bake UIM Entity " +
            "Geometry with UIM Data into the RhinoDoc.", AssemblyGlobals.Name, "uimData RhinoDoc")
        { }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        /// <summary>
        /// Never assigned, so Outputs is null and the component has no outputs.
        /// </summary>
        private static readonly ParamDefinition[] outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DataTree<GeoEntity> entityTree;
            string layerName;
            bool? bake;

            // Failure on any of these three stops the solve with one shared error.
            if (!this.Params.GetDataTree(DA, "Entities", out entityTree) ||
                   !this.Params.TryGetData(DA, "Layer Name", out layerName) ||
                   !this.Params.TryGetData(DA, "Bake", out bake))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Floor, Layer Name and Bake failed to collect data");
                return;
            }

            bool? byType;
            if (!this.Params.TryGetData(DA, "By Type", out byType)) return;

            // With no layer name the bake goes under Bake.Parent.
            string predefHierarchyLayerName = layerName == null ? Bake.Parent : layerName;

            List<GeoEntity> geoEntities = new List<GeoEntity>();
            // The tree is flattened, so branch structure has no effect on the bake.
            foreach (List<GeoEntity> branch in entityTree.Branches)
            {
                geoEntities.AddRange(branch);
            }

            if (bake != null && bake.Value)
            {
                // The lookup uses the active Rhino document, whichever document the component
                // belongs to.
                var rhTable = Rhino.RhinoDoc.ActiveDoc.Objects;
                // Entities whose Uuid already exists in the document are skipped, so pressing Bake
                // again does not duplicate them.
                var unbakedEntities = geoEntities.Where(x => rhTable.FindId(x.Uuid) == null).Select(x => x).ToList();
                // An unset By Type counts as false.
                Bake.BakeGhObjects(unbakedEntities, predefHierarchyLayerName, byType ?? false);
            }
        }
    }
}
