/*
 * Registers Plan as an item-access parameter type in the Areas subcategory.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Areas;
using System;

namespace BrariLor.Params.Areas
{
    public class PlanParam : BaseParam<Plan>
    {
        public override Guid ComponentGuid
        {
            // Keep this GUID unchanged; Grasshopper uses it to find the parameter in saved files.
            get { return new Guid("DB31BEBE-6925-4C77-A533-24540D24DF01"); }
        }

        public PlanParam()
          : base("Plan", "P", "A collection of Plan objects", AssemblyGlobals.Name, "Areas", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
