/*
 * Splits a City entity from the first input into its sub-entity collections and sends each to its
 * own output, but only while the Run input holds true. The static input and output definitions fix
 * the parameter order. SolveInstance writes results by position, so the outputs array and the
 * indices used in SolveInstance must stay in step. Nothing is computed here: each collection is
 * read straight off the City object and passed on.
 */
using System;
using Grasshopper.Kernel;
using BrariLor.Models.Cities;
using JalvoNix.Extensions;
using BrariLor.Params.Areas;
using BrariLor.Params.Cities;
using BrariLor.Params.Elements;
using BrariLor.Assemblies;

namespace BrariLor.Components.Elements
{
    /// <summary>
    /// Grasshopper component whose parameter layout comes from the Inputs and Outputs overrides
    /// below.
    /// </summary>
    public class DecomposeCityComponent : EntityComponent
    {
        #region variables
        /// <summary>
        /// Fixed identifier Grasshopper uses to recognise this component in saved definitions, so
        /// changing it breaks the link between stored definitions and this type.
        /// </summary>
        public override Guid ComponentGuid => new Guid("513A581F-21C4-45DE-8F82-6F030038DA56");
        public override GH_Exposure Exposure => GH_Exposure.primary;
        #endregion

        #region constructors
        public DecomposeCityComponent()
          : base("DecomposeCity", "DecomposeCity",
              "Decompose the City Entity into the sub-entities that were given as inputs.",
              AssemblyGlobals.Name, "City")
        { }
        #endregion

        protected override ParamDefinition[] Inputs => inputs;
        /// <summary>
        /// Both inputs are marked optional, so Grasshopper does not block the solve when they are
        /// unconnected, and SolveInstance decides what to do with what it gets.
        /// </summary>
        static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition(new CityParam()
            {
                Name = "City",
                NickName = "C",
                Description = "City Entity that you want to decompose. \nYou can then export this as a JSON file.",
                Optional = true
            }),

            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Boolean()
            {
                Name = "Run",
                NickName = "R",
                Description = "Required input: Boolean True/False. \nSet to \"true\" to run the component.",
                Optional = true
            }),
        };

        protected override ParamDefinition[] Outputs => outputs;
        /// <summary>
        /// The position of each definition here is its output index, from Plans at 0 through
        /// Metadata at 9, matching the SetDataList and SetData calls in SolveInstance. Every entry
        /// except Metadata uses list access, since a City holds several entities of each kind.
        /// </summary>
        static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(new PlanParam()
            {
                Name = "Plans",
                NickName = "P",
                Description = "Output: UIM Plan Entity. The entity name includes the last digits of the UUID.",
                Access = GH_ParamAccess.list,
            }),
            new ParamDefinition(new DistrictParam()
            {
                Name = "District",
                NickName = "D",
                Description = "Output: UIM District Entity. The entity name includes the last digits of the UUID.",
                Access = GH_ParamAccess.list,
            }),
             new ParamDefinition(new BlockParam()
             {
                 Name = "Blocks",
                 NickName = "B",
                 Description = "Output: UIM Block Entity. The entity name includes the last digits of the UUID.",
                 Access = GH_ParamAccess.list,
             }),
             new ParamDefinition(new PlotParam()
             {
                 Name = "Plots",
                 NickName = "P",
                 Description = "Output: UIM Plot Entity. The entity name includes the last digits of the UUID.",
                 Access = GH_ParamAccess.list,
             }),
            new ParamDefinition(new FootprintParam()
            {
                Name = "Footprints",
                NickName = "F",
                Description = "Output: UIM Footprint Entity. The entity name includes the last digits of the UUID.",
                Access = GH_ParamAccess.list,
            }),
             new ParamDefinition(new MobilityParam()
             {
                 Name = "Mobilities",
                 NickName = "M",
                 Description = "Output: UIM Mobility Entity. The entity name includes the last digits of the UUID.",
                 Access = GH_ParamAccess.list,
             }),
              new ParamDefinition(new InfrastructureParam()
              {
                  Name = "Infrastructures",
                  NickName = "I",
                  Description = "Output: UIM Infrastructure Entity. The entity name includes the last digits of UUID.",
                  Access = GH_ParamAccess.list,
              }),
              new ParamDefinition(new LandscapeParam()
              {
                  Name = "Landscapes",
                  NickName = "L",
                  Description = "Output: UIM Landscape Entity. The entity name includes the last digits of the UUID.",
                  Access = GH_ParamAccess.list,
              }),
            new ParamDefinition(new StreetscapeParam()
            {
                Name = "Streetscapes",
                NickName = "S",
                Description = "Output: UIM Footprint Entity. The entity name includes the last digits of the UUID.",
                Access = GH_ParamAccess.list,
            }),
            new ParamDefinition(new MetadataParam()
            {
                Name = "Metadata",
                NickName = "M",
                Description = "Output: UIM Metadata Entity",
                Access = GH_ParamAccess.item,
            }),
        };

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Both inputs are read by name. If either read reports failure, the method warns and
            // returns without touching any output. Because || short-circuits, the Run read is
            // skipped once the City read fails.
            if (!Params.GetData(DA, "City", out City city) || !Params.GetData(DA, "Run", out bool? run))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Inputs City and Run failed to collect data");
                return;
            }
            #region run
            // Outputs are written only when Run is true. A null or false Run leaves every output
            // empty for this solve, which lets the user hold back the decomposition.
            if (run != null)
            {
                if (run == true)
                {
                    #region 
                    // Each index refers to the order of the outputs array. For example, index 5 is
                    // Mobilities, filled from city.Mobility, so inserting or reordering an output
                    // definition shifts every later index.
                    DA.SetDataList(0, city.Plans);
                    DA.SetDataList(1, city.Districts);
                    DA.SetDataList(2, city.Blocks);
                    DA.SetDataList(3, city.Plots);
                    DA.SetDataList(4, city.Footprints);
                    DA.SetDataList(5, city.Mobility);
                    DA.SetDataList(6, city.Infrastructures);
                    DA.SetDataList(7, city.Landscapes);
                    DA.SetDataList(8, city.Streetscapes);
                    // Metadata is a single object rather than a collection, so it goes out with
                    // SetData instead of SetDataList.
                    DA.SetData(9, city.Metadata);
                    #endregion
                }
            }
            #endregion
        }
    }

}
