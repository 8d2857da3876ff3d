/*
 * Registers City as an item-access parameter type in the City subcategory.
 */
using BrariLor.Assemblies;
using BrariLor.Models.Cities;
using System;

namespace BrariLor.Params.Cities
{
    public class CityParam : BaseParam<City>
    {
        public override Guid ComponentGuid
        {
            // Keep this GUID unchanged; Grasshopper uses it to find the parameter in saved files.
            get { return new Guid("80B92CAE-046E-4494-B47C-DF1546C02AEF"); }
        }

        public CityParam()
          : base("City", "C", "A collection of City objects", AssemblyGlobals.Name, "City", Grasshopper.Kernel.GH_ParamAccess.item)
        { }
    }
}
