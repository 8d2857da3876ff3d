/*
 * Declares a Grasshopper parameter that holds Userdata items with item access, filed under the
 * Utilities subcategory of the category named by AssemblyGlobals.Name. It takes its icon lookup
 * and hidden exposure from BaseParam.
 */
using Grasshopper.Kernel;
using BrariLor.Assemblies;
using System;
using BrariLor.Models.Utilities;

namespace BrariLor.Params.Utilities
{
    /// <summary>
    /// A parameter for Userdata 
    /// </summary>
    /// <seealso cref="BaseParam{Userdata}" />
    public class UserdataParam : BaseParam<Userdata>
    {
        public override Guid ComponentGuid => new Guid("5D0FD4F2-4793-4E23-B2FF-C11240207D2A");

        public UserdataParam() : base("Userdata", "UD",
            "A collection of Userdata objects", AssemblyGlobals.Name, "Utilities",
            GH_ParamAccess.item)
        {
        }
    }
}
