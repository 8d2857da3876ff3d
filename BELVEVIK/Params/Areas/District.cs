/*
 * Registers District as an item-access parameter type in the Areas subcategory.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Areas;
using System;

namespace BrariLor.Params.Areas
{
    public class DistrictParam : BaseParam<District>
    {
        public override Guid ComponentGuid
        {
            // Keep this GUID unchanged; Grasshopper uses it to find the parameter in saved files.
            get { return new Guid("70C53BD5-1336-449E-9EB9-EEF3E43A766F"); }
        }

        public DistrictParam()
          : base("District", "D", "A collection of District objects", AssemblyGlobals.Name, "Areas", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
