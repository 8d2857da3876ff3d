using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.Geometry;
using BrariLor.Models.Utilities;
using BrariLor.Params.Areas;
using BrariLor.Params.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using JalvoNix.Extensions;
using Grasshopper.Kernel.Parameters;
using BrariLor.Models.Areas;
using BrariLor.Utilities;
using BrariLor.Assemblies;
using Grasshopper.Kernel.Types;

namespace BrariLor.Components.Areas
{
    /// <summary>
    /// Grasshopper component that turns a geometry list into Plot entities. Inputs described as
    /// required are still marked Optional; SolveInstance checks them itself.
    /// </summary>
    public class PlotComponent : GeoEntityComponent
    {
        /// <summary>
        /// The Name strings here are the keys SolveInstance uses for lookup, so renaming one means
        /// changing the matching lookup too.
        /// </summary>
        static readonly EntityComponent.ParamDefinition[] inputs = new EntityComponent.ParamDefinition[]
        {
            new EntityComponent.ParamDefinition(new Param_Geometry
            {
                Name = "Geometry",
                NickName = "G",
                Description = "Required Geometry input: Closed Curve, Open Surface or Open Mesh.",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
            new EntityComponent.ParamDefinition(new Param_String
            {
                Name = "Name",
                NickName = "N",
                Description = "Optional input: STRING text. \nRenames the default UIM entity name.",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
            new EntityComponent.ParamDefinition(new UserdataParam
            {
                Name = "User Data",
                NickName = "D",
                Description = "Optional input: UIM Userdata component. \nAdds custom KEY:VALUE data to the entities.",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
            new EntityComponent.ParamDefinition(new Param_Boolean
            {
                Name = "Import Data",
                NickName = "I",
                Description = "Optional input: Boolean True/False. Set to \"true\" to read the internal rhino objects' user data and add them to the entities.",
                Optional = true
            }),
            new EntityComponent.ParamDefinition(new Param_Boolean
            {
                Name = "Run",
                NickName = "R",
                Description = "Required input: Boolean True/False. Set to \"true\" to run the component.",
                Optional = true
            })
        };

        /// <summary>
        /// The output nickname is the first letter of _Output, "P".
        /// </summary>
        static readonly EntityComponent.ParamDefinition[] outputs = new EntityComponent.ParamDefinition[]
        {
            new EntityComponent.ParamDefinition(new PlotParam
            {
                Name = _Output,
                NickName = _Output.Substring(0, 1),
                Description = "Output Plot",
                Access = GH_ParamAccess.list
            })
        };

        /// <summary>
        /// _Output also supplies the component name, nickname and parts of the description, so
        /// changing it renames all of them.
        /// </summary>
        const string _Output = "Plot";

        /// <summary>
        /// Grasshopper identifies the component by this GUID, so it must stay fixed for saved
        /// definitions to keep finding it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("29A82DD6-0003-4E73-98D9-0E4C903473DA");

        /// <summary>
        /// Primary exposure places the component in the first group of its panel, ahead of the
        /// secondary area components.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;

        public PlotComponent() 
            : base(_Output, _Output, $"Creates a {_Output} " +
                  $"Entity which is the innermost urban development planning area (excluding the footprint). It sits within the urban Block, District and Plan (in that order). It is the equivalent to an ownership plot, or cadastral plot -also known as a Lot or Parcel. \n\n" +
                  $"The geometry input can be either: (1) Rhino rh_Geometry or (2) Grasshopper gh_geometry. \n" +
                  $"If Rhino geometry is selected, the entity uses the Rhino GUID. \n" +
                  $"If Grasshopper geometry is selected, the entity uses a new UUID. \n\n" +
                  $"The geometry inputs accept closed Curve, open Surface and/or open Mesh. \n" +
                  $"It can also be 3-dimensional; it does not need to be coplanar. \n\n" +
                  $"UIM Urban Hierarchy: \n" +
                  $"(1)Plan \n(2) District \n(3) Block \n(4) {_Output} \n(5) Footprint.",
                  AssemblyGlobals.Name, "Areas")
        { }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Geometry and Run must both be collected. If either fails, the solve ends with an
            // error and no output.
            if (!Params.GetDataList(DA, "Geometry", out IList<IGH_GeometricGoo> geometries) ||
                !Params.GetData(DA, "Run", out bool? run))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Inputs Geometry and Run failed to collect data");
                return;
            }

            // A failed optional lookup returns without any runtime message.
            if (!Params.TryGetDataList(DA, "Name", out IList<string> names)) return;
            if (!Params.TryGetData(DA, "Import Data", out bool? importData)) return;
            if (!Params.TryGetDataList(DA, "User Data", out IList<Userdata> userData)) return;

            //Edit lists length
            names = CheckListsLength(names, geometries);

            //Abort if not ready to run
            if (!run.HasValue || !run.Value) return;

            //Compute
            List<Plot> plots = Compute(geometries, names, userData, importData ?? false);

            //Set output
            DA.SetDataList(_Output, plots);
        }

        /// <summary>
        /// Returns one Plot per resolved geometry, in input order. names[i] is read for every
        /// index, so names must cover every geometry.
        /// </summary>
        public List<Plot> Compute(IList<IGH_GeometricGoo> geometries, IList<string> names, IList<Userdata> data, bool copyData)
        {
            List<Plot> plots = new List<Plot>();

            //Geometries
            for (int i = 0; i < geometries.Count; i++)
            {
                Guid guid;
                GeometryBase geo;
                // A referenced input reuses its Rhino document object ID.
                if (geometries[i].IsReferencedGeometry)
                {
                    guid = geometries[i].ReferenceID;
                    geo = FindReferencedGeometry(guid);
                    // An unresolved reference is skipped. Later Plots shift position while their
                    // names are still taken by input index.
                    if (geo == null) continue;
                }
                else
                {
                    // Geometry made in Grasshopper gets a new ID each solve, so the ID changes on
                    // every run.
                    guid = Guid.NewGuid();
                    geo = GH_Convert.ToGeometryBase(geometries[i]);
                }

                // Registration further down runs only after user data and document information
                // have been added to these Plots.
                plots.Add(new Plot(guid, geo, names[i]));
            }

            //Data
            if (data != null)
                ApplyUserData(plots, data.ToList());

            //Document info
            if (copyData)
                GetRhinoDocumentInformation(plots);

            //Register to Rhino UIM object dictionary
            foreach (Plot plot in plots)
                plot.UpdateObjectDictionary();

            //Return
            return plots;
        }
    }
}
