/*
 * Splits UIM buildings into their floors and returns them as a Grasshopper data tree with one
 * branch per input building. Compute walks the input list and copies each building's Floors into a
 * branch named by that building's position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using BrariLor.Models.Areas;
using BrariLor.Models.Buildings;
using BrariLor.Params.Buildings;
using Grasshopper;
using Grasshopper.Kernel.Data;
using BrariLor.Params.Areas;
using JalvoNix.Extensions;

namespace BrariLor.Components.Buildings
{
    public class DecomposeBuildingComponent : EntityComponent
    {
        private static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new BuildingParam
            {
                Name = "Building",
                NickName = "B",
                Description = "Required input: UIM Building.",
                Access = GH_ParamAccess.list,
                Optional = true
            })
        };
        /// <summary>
        /// The nickname is the first letter of _Output, giving "F".
        /// </summary>
        private static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition(new FloorParam
            {
                Name = _Output,
                NickName = _Output.Substring(0, 1),
                Description ="Output Floor",
            })
        };
        private const string _Output = "Floor";

        public override Guid ComponentGuid { get => new Guid("C78FE693-AF68-4195-892D-398884DA9620"); }
        public override GH_Exposure Exposure => GH_Exposure.primary;
        public DecomposeBuildingComponent() : base("DecomposeBuilding", "Decompose Building",
            "Decompose UIM Buildings based on their programme name. This is the same thing as space Use.",
            BrariLor.Assemblies.AssemblyGlobals.Name, "Buildings")
        { }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (!Params.GetDataList(DA, "Building", out IList<Building> buildings))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Building failed to collect data");
                return;
            }

            DataTree<Floor> floors = Compute(buildings);

            DA.SetDataTree(0, floors);
        }

        /// <summary>
        /// The branch path is the input index, so null buildings leave gaps: for buildings [A,
        /// null, C], floors appear only on branches {0} and {2}. A building with an empty Floors
        /// list still receives its index, but adds no items to that branch.
        /// </summary>
        private DataTree<Floor> Compute(IList<Building> buildings)
        {
            var floorsTree = new DataTree<Floor>();
            for (int i = 0; i < buildings.Count; i++)
            {
                if (buildings[i] != null)
                {
                    var path = new GH_Path(i);
                    floorsTree.AddRange(buildings[i].Floors, path);
                }

            }
            return floorsTree;
        }

    }
}
