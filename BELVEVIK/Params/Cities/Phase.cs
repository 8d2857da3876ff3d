/*
 * Registers Phase as an item-access parameter type in the City subcategory.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Cities;
using System;

namespace BrariLor.Params.Cities
{
    public class PhaseParam : BaseParam<Phase>
    {
        public override Guid ComponentGuid
        {
            // Keep this GUID unchanged; Grasshopper uses it to find the parameter in saved files.
            get { return new Guid("E24061D5-262D-42F8-B06E-B736AE8CE7F1"); }
        }

        public PhaseParam()
          : base("Phase", "P", "A collection of Phase objects", AssemblyGlobals.Name, "City", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
