/*
 * Registers the Building model as an item-access parameter listed under Buildings.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Buildings;
using System;

namespace BrariLor.Params.Areas
{
    public class BuildingParam : BaseParam<Building>
    {
        public override Guid ComponentGuid
        {
            // Grasshopper restores this parameter from saved files by this fixed identifier, so it
            // must not change.
            get { return new Guid("6874D54A-F4CB-4BA0-9327-5265DA62EC39"); }
        }

        public BuildingParam()
          : base("Building", "B", "A collection of Building objects", AssemblyGlobals.Name, "Buildings", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
