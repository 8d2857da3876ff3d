/*
 * Loads a City entity from a JSON file on disk so it can be fed, alongside other Cities, into the
 * exporter's City input. SolveInstance takes a file path and checks that the file exists. It then
 * reads the whole text and hands it to City.FromJson, whose result goes to the single City output.
 */
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using BrariLor.Assemblies;
using BrariLor.Params.Cities;
using JalvoNix.Extensions;
using System.IO;
using System;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace BrariLor.Components.Utilities
{
    /// <summary>
    ///     Register the component into Grasshopper
    /// </summary>
    public class UIMCityImporterComponent : EntityComponent
    {

        /// <summary>
        /// The string here is treated as a file path: SolveInstance checks it with File.Exists and
        /// reads the file it names.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new Param_String
            {
                Name = "uimJSON",
                NickName = "J",
                Description = "Required input: UIM.json file",
                Optional = true
            }),
        };


        private static readonly ParamDefinition[] outputs =
        {

            new ParamDefinition(new CityParam
            {
                Name = "City",
                NickName = "C",
                Description = "A complete UIM City entity that can be connected to the City input of the uimCityExporter component"
            })
        };

        /// <summary>
        ///     Define the component structure
        /// </summary>
        public UIMCityImporterComponent() : base("uimCityImporter",
                                               "uimCityImporter",
                                               "Import a UIM.json file to merge the UIM City data with another UIM City " +
                                                "that you want to export. You can import multiple UIM.json files to include in your export.",
                               AssemblyGlobals.Name,
                               "uimData I/O")
        { }

        // Identification
        public override Guid ComponentGuid => new Guid("535E71D6-7615-4306-AF0A-7CE39599A774");

        // Dock into another category
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        // Parameters
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        /// <summary>
        ///     Collect and init data from inputs and outputs
        /// </summary>
        /// <param name="DA">The data access wrapper</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Collect data and init variables

            if (!(
                  Params.GetData(DA, "uimJSON", out string jsonPath)))
            {
                // Without a path there is nothing to load, so the solve ends with the output
                // empty.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input RhinoObj failed to collect data");
                return;
            }

            // File.Exists also returns false for paths it cannot check, such as invalid or
            // inaccessible ones, so those cases end here with the same error.
            if (!File.Exists(jsonPath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The file was not found.");
                return;
            }

            // The whole file is read into one string. File.ReadAllText detects the encoding from a
            // byte order mark and otherwise reads UTF-8.
            string jsonString = File.ReadAllText(jsonPath);

            // Parsing is left entirely to City.FromJson, and whatever it returns is put on the
            // output without further checks here.
            BrariLor.Models.Cities.City completeCity = BrariLor.Models.Cities.City.FromJson(jsonString);

            DA.SetData(0,completeCity);

            return;
        }
    }
}
