/*
 * Registers Landscape as an item-access parameter type in the Entities subcategory.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Elements;
using System;

namespace BrariLor.Params.Elements
{
    public class LandscapeParam : BaseParam<Landscape>
    {
        public override Guid ComponentGuid
        {
            // Keep this GUID unchanged; Grasshopper uses it to find the parameter in saved files.
            get { return new Guid("241E3AE2-B8B7-4302-8171-0AEA7816434B"); }
        }

        public LandscapeParam()
          : base("Landscape", "L", "A collection of Landscape objects", AssemblyGlobals.Name, "Entities", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
