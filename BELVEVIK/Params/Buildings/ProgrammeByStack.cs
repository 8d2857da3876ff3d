/*
 * Registers ProgrammeByStack as an item-access parameter named Programme By Stack under Buildings.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Buildings;
using System;

namespace BrariLor.Params.Buildings
{
    public class ProgrammeByStackParam : BaseParam<ProgrammeByStack>
    {
        public override Guid ComponentGuid
        {
            // Grasshopper restores this parameter from saved files by this fixed identifier, so it
            // must never change.
            get { return new Guid("67277256-14AF-49D1-B415-813C1F2EC981"); }
        }

        public ProgrammeByStackParam()
          : base("Programme By Stack", "P", "A collection of programme entities to create buildings", AssemblyGlobals.Name, "Buildings", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
