/*
 * Registers the Mass model as an item-access parameter listed under Buildings.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Areas;
using System;

namespace BrariLor.Params.Areas
{
    public class MassParam : BaseParam<Mass>
    {
        public override Guid ComponentGuid
        {
            // Grasshopper restores this parameter from saved files by this fixed identifier, so it
            // must not change.
            get { return new Guid("E457E45B-4523-4A1D-A67F-366476FD090E"); }
        }

        public MassParam()
          : base("Mass", "M", "A collection of Mass objects", AssemblyGlobals.Name, "Buildings", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
