/*
 * Registers Infrastructure as an item-access parameter type in the Entities subcategory.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Elements;
using System;

namespace BrariLor.Params.Elements
{
    public class InfrastructureParam : BaseParam<Infrastructure>
    {
        public override Guid ComponentGuid
        {
            // Grasshopper restores this parameter from saved files by this fixed identifier, so it
            // must not change.
            get { return new Guid("FF0D90CB-82BC-45C8-A9A6-09F1EAA9465A"); }
        }

        public InfrastructureParam()
          : base("Infrastructure", "I", "A collection of Infrastructure objects", AssemblyGlobals.Name, "Entities", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
