/*
 * Registers Footprint as an item-access parameter type in the Areas subcategory.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Areas;
using System;

namespace BrariLor.Params.Areas
{
    public class FootprintParam : BaseParam<Footprint>
    {
        public override Guid ComponentGuid
        {
            // Keep this GUID unchanged; Grasshopper uses it to find the parameter in saved files.
            get { return new Guid("7F65FE25-765A-4EFD-8193-79ED1533BD62"); }
        }

        public FootprintParam()
          : base("Footprint", "F", "A collection of Footprint objects", AssemblyGlobals.Name, "Areas", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
