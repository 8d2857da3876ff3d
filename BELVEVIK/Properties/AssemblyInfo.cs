using System;
using Grasshopper.Kernel;
using BrariLor.Assemblies;

namespace BrariLor.Properties
{
    public class AssemblyInfo : GH_AssemblyInfo
    {
        public override string Name => "BELVEVIK-Grasshopper";
        public override System.Drawing.Bitmap Icon => Resources.TabIcon;
        public override string Description => "BELVEVIK Urban Information Modelling by Nortenex";

        public override Guid Id => new Guid("2D138C1B-FB7A-4A46-A7C3-29E70964FDDE");

        public override string AuthorName => "Nortenex";
        public override string AuthorContact => "support@nortenex.example";
    }



    public class AssemblyPriority : GH_AssemblyPriority
    {
        public override GH_LoadingInstruction PriorityLoad()
        {
            var server = Grasshopper.Instances.ComponentServer;
            server.AddCategoryShortName(AssemblyGlobals.Name, "S");
            server.AddCategorySymbolName(AssemblyGlobals.Name, 'S');
            server.AddCategoryIcon(AssemblyGlobals.Name, Resources.TabIcon);
            return GH_LoadingInstruction.Proceed;
        }
    }
}
