/*
 * Registers Plot as an item-access parameter type in the Areas subcategory.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Areas;
using System;

namespace BrariLor.Params.Areas
{
    public class PlotParam : BaseParam<Plot>
    {
        public override Guid ComponentGuid
        {
            // Grasshopper restores this parameter from saved files by this fixed identifier, so it
            // must not change.
            get { return new Guid("0CA2ED3A-D1B3-4EB3-B51F-0668A2C6341A"); }
        }

        public PlotParam()
          : base("Plot", "P", "A collection of Plot objects", AssemblyGlobals.Name, "Areas", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
