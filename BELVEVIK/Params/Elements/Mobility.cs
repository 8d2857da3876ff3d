/*
 * Registers Mobility as an item-access parameter type in the Entities subcategory.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Elements;
using System;

namespace BrariLor.Params.Elements
{
    public class MobilityParam : BaseParam<Mobility>
    {
        public override Guid ComponentGuid
        {
            // Grasshopper restores this parameter from saved files by this fixed identifier, so it
            // must not change.
            get { return new Guid("63B72883-EAC8-46CE-BB0E-FBAC3FCE9DF9"); }
        }

        public MobilityParam()
          : base("Mobility", "M", "A collection of Mobility objects", AssemblyGlobals.Name, "Entities", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
