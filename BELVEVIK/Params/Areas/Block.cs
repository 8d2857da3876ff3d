/*
 * Registers Block as an item-access parameter type in the Areas subcategory.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Areas;
using System;

namespace BrariLor.Params.Areas
{
    public class BlockParam : BaseParam<Block>
    {
        public override Guid ComponentGuid
        {
            // Keep this GUID unchanged; Grasshopper uses it to find the parameter in saved files.
            get { return new Guid("095CEFA4-FB42-4B64-A8EB-208AD3FE396B"); }
        }

        public BlockParam()
          : base("Block", "B", "A collection of Block objects", AssemblyGlobals.Name, "Areas", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
