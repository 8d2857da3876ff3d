/*
 * Registers Metadata as an item-access parameter type in the City subcategory.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Cities;
using System;

namespace BrariLor.Params.Cities
{
    public class MetadataParam : BaseParam<Metadata>
    {
        public override Guid ComponentGuid
        {
            // Grasshopper restores this parameter from saved files by this fixed identifier, so it
            // must not change.
            get { return new Guid("731E9A4B-2F84-4CDA-BEED-5273777335D6"); }
        }

        public MetadataParam()
          : base("Metadata", "M", "A collection of Metadata objects", AssemblyGlobals.Name, "City", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
