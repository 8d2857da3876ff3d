/*
 * Registers Streetscape as an item-access parameter type in the Entities subcategory.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Elements;
using System;

namespace BrariLor.Params.Elements
{
    public class StreetscapeParam : BaseParam<Streetscape>
    {
        public override Guid ComponentGuid
        {
            // Keep this GUID unchanged; Grasshopper uses it to find the parameter in saved files.
            get { return new Guid("60FBBBE3-7A38-4933-9EAC-8CDDDC0F9FE1"); }
        }

        public StreetscapeParam()
          : base("Streetscape", "S", "A collection of Streetscape objects", AssemblyGlobals.Name, "Entities", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
