/*
 * Builds a City entity from a flat list of geo entities plus optional metadata, and only does so
 * when a Run flag is set. SolveInstance collects the Entities, Run and Metadata inputs and stops
 * with a warning when Entities or Run can't be read. Only when Run is true does it hand the
 * entities to Compute. Compute gives the city a fresh identifier, sorts the entities into per-type
 * lists with EntityUtil.DivideByType and passes those lists into the City constructor. The
 * resulting city and its Log go to the two outputs by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using JalvoNix.Extensions;
using BrariLor.Assemblies;
using BrariLor.Models;
using BrariLor.Models.Areas;
using BrariLor.Models.Cities;
using BrariLor.Models.Elements;
using BrariLor.Params.Cities;
using BrariLor.Utilities;

namespace BrariLor.Components.Elements
{
    public class CityComponent : EntityComponent
    {
        /// <summary>
        /// Entities is flattened, so entities from every branch of a data tree reach SolveInstance
        /// as a single list.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(
                new Param_GenericObject()
                {
                    Name = "Entities",
                    NickName = "E",
                    Description = "Connect the UIM Entities that you want to have data updated upon.",
                    Access = GH_ParamAccess.list,
                    Optional = true,
                    DataMapping = GH_DataMapping.Flatten,
                }),
            new ParamDefinition(
                new MetadataParam()
                {
                    Name = "Metadata",
                    NickName = "M",
                    Description = "Attatch metadata.",
                    Optional = true,
                }),
            new ParamDefinition(
                new Param_Boolean()
                {
                    Name = "Run",
                    NickName = "R",
                    Description = "Required input: Boolean True/False. \nSet to \"true\" to run the component.",
                    Optional = true,
                }),
        };
        /// <summary>
        /// SolveInstance writes to these outputs by index, so the City output must stay at 0 and
        /// Log at 1. The city nickname is the first letter of _Output, which gives "C".
        /// </summary>
        private static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition(
                new CityParam()
                {
                    Name = _Output,
                    NickName = _Output.Substring(0,1),
                    Description = "Output City",
                    Access = GH_ParamAccess.list
                }),
            new ParamDefinition(
                new Param_String()
                {
                    Name = "Log",
                    NickName = "L",
                    Description = "Output: UIM City Errors.",
                }),
        };

        public override Guid ComponentGuid => new Guid("CC6813DF-61B6-4F0F-A591-64EC6FFD34E2");
        public override GH_Exposure Exposure => GH_Exposure.primary;
        private const string _Output = "City";

        public CityComponent()
            : base("City", "City", "The main component of BELVEVIK. \nIt allows you to create a UIM City entity. \nThe city output can be sent to the BELVEVIK component DecomposeCity.", AssemblyGlobals.Name, "City")
        {

        }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Retrieve and validate the inputs. Return if obligatory data is missing.
            if (!Params.GetDataList(DA, "Entities", out IList<GeoEntity> entities) ||
                !Params.GetData(DA, "Run", out bool? shouldRun))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Inputs Entities and Run failed to collect data");
                return;
            }

            // Metadata is optional. When TryGetData fails, the solve stops with no output. When it
            // yields null, an empty Metadata is used instead, so Compute never receives null.
            if (!Params.TryGetData(DA, "Metadata", out Metadata metadata)) return;
            if (metadata == null) metadata = new Metadata();

            // A null Run counts as false, and in that case nothing is written to either output.
            if (shouldRun != null && (bool)shouldRun)
            {
                var city = Compute(entities: entities.ToList(), metadata);

                DA.SetData(0, city);
                DA.SetData(1, city.Log);
            }
        }

        /// <summary>
        /// Computes the city
        /// </summary>
        /// <param name="entities">A list of module entities</param>
        /// <param name="metadata">Metadata for this UIM</param>
        public City Compute(List<GeoEntity> entities, Metadata metadata)
        {
            // A new identifier is drawn on every call, so recomputing with identical entities
            // still yields a city with a different id.
            var cityGuid = EntityUtil.GetIdentifier();

            // Divide new elements by type
            EntityUtil.DivideByType(entities, out List<Plan> plans, out List<District> districts,
                out List<Block> blocks, out List<Plot> plots, out List<Footprint> footprints,
                out List<Mobility> mobilities, out List<Infrastructure> infrastructures,
                out List<Landscape> landscapes, out List<Streetscape> streetscapes);

            // The city is created with an empty name. Each list from DivideByType goes to the
            // matching named argument, so reordering the out parameters above without renaming
            // them would put entities into the wrong collections.
            return new City(
                cityGuid,
                name: string.Empty,
                footprints: footprints,
                mobilities: mobilities,
                plots: plots,
                blocks: blocks, districts: districts, plans: plans, infrastructures: infrastructures, landscapes: landscapes, streetscapes: streetscapes,
                metadata: metadata, true, true);
        }
    }
}
