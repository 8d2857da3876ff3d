/*
 * Registers ProgrammeByLayer as an item-access parameter named Programme By Layer under Buildings.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Buildings;
using System;

namespace BrariLor.Params.Buildings
{
    public class ProgrammeByLayerParam : BaseParam<ProgrammeByLayer>
    {
        public override Guid ComponentGuid
        {
            // Keep this GUID unchanged; Grasshopper uses it to find the parameter again when a
            // saved file is opened.
            get { return new Guid("86CEFB92-8F21-4C99-B020-C71C70FCF9AD"); }
        }

        public ProgrammeByLayerParam()
          : base("Programme By Layer", "P", "A collection of programme entities to create buildings", AssemblyGlobals.Name, "Buildings", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
