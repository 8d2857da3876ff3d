/*
 * Bakes Floor entities under a chosen or default parent layer name whenever the Bake toggle is
 * true. SolveInstance reads the floors, layer name and bake flag together, then reads the optional
 * By Layer flag. The baking itself is delegated to Bake.BakeFloorByProgram with the resolved layer
 * name and flag.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using BrariLor.Assemblies;
using BrariLor.Models;
using BrariLor.Utilities;
using JalvoNix.Extensions;
using BrariLor.Models.Buildings;
using BrariLor.Params.Areas;
using System.Linq;

namespace BrariLor.Components.Utilities
{
    public class SmartBakeFloorsComponent : EntityComponent
    {
        /// <summary>
        /// Floor is read as a list and the other three as single items; all are optional, so
        /// missing values are handled in SolveInstance rather than by Grasshopper.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new FloorParam()
             {
                Name = "Floor",
                NickName = "F",
                Description = "UIM Entity that should be baked into the RhinoDoc. \n" +
                              "The bake includes the UIM data from the UIM object.",
                Access = GH_ParamAccess.list,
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
                Name = "By Layer",
                NickName = "L",
                Description = "Optional input: Boolean True/False. \n" +
                              "Set to \"true\" to create new layers.",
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

        public override Guid ComponentGuid => new Guid("917BFC50-6701-4089-983E-01E09E107CAE");

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public SmartBakeFloorsComponent() : base("SmartBakeFloors", "SmartBakeFloors", "Bake UIM Floor " +
            "Geometry with UIM Data into the RhinoDoc.", AssemblyGlobals.Name, "uimData RhinoDoc")
        { }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        private static readonly ParamDefinition[] outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IList<Floor> floors;
            string layerName;
            bool? bake;

            // The reads are joined with short-circuit ||, so the first one returning false skips
            // the rest and a single combined error is reported.
            if (!this.Params.GetDataList(DA, "Floor", out floors) ||
                   !this.Params.GetData(DA, "Layer Name", out layerName) ||
                   !this.Params.GetData(DA, "Bake", out bake))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Floor, Layer Name and Bake failed to collect data");
                return;
            }

            bool? byLayer;
            // A false result from reading By Layer ends the solve silently; a null value is later
            // treated as false.
            if (!this.Params.TryGetData(DA, "By Layer", out byLayer)) return;

            // A null layer name falls back to Bake.Parent, so the bake call receives a parent
            // layer name even when the input is unwired.
            string predefHierarchyLayerName = layerName != null ? layerName : Bake.Parent;

            // Baking runs on every solve while Bake is true, so any upstream change that re-solves
            // the component bakes the floors again; a null or false Bake does nothing.
            if (bake != null && bake.Value)
            {
                // ToList copies the floors into a new List for the call, and a null By Layer is
                // passed as false.
                Bake.BakeFloorByProgram(floors.ToList(), predefHierarchyLayerName, byLayer ?? false);
            }
        }
    }
}
