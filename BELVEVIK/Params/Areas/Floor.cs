/*
 * Registers the Floor model as an item-access parameter listed under Buildings.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Buildings;
using System;

namespace BrariLor.Params.Areas
{
    public class FloorParam : BaseParam<Floor>
    {
        public override Guid ComponentGuid
        {
            // Grasshopper restores this parameter from saved files by this fixed identifier, so it
            // must not change.
            get { return new Guid("377C91EB-809A-4B37-9238-E89C75EEC825"); }
        }

        public FloorParam()
          : base("Floor", "F", "A collection of Floor objects", AssemblyGlobals.Name, "Buildings", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
