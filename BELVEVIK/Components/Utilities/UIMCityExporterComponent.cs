/*
 * Combines one or more City entities, optionally with overriding metadata, into a single City,
 * serializes it to JSON and optionally writes it to a file. SolveInstance first reads the required
 * City list, Folder and Write inputs, then the optional metadata, file name, indentation and
 * spreadsheet switches. The chosen City's own ToJson produces the text. That text and the composed
 * path are output whether or not the file is written.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using BrariLor.Assemblies;
using BrariLor.Params.Cities;
using JalvoNix.Extensions;
using System.IO;
using System;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Newtonsoft.Json;
using Rhino.Render;
using BrariLor.Models.Cities;

namespace BrariLor.Components.Utilities
{
    /// <summary>
    ///     Register the component into Grasshopper
    /// </summary>
    public class UIMCityExporterComponent : EntityComponent
    {

        /// <summary>
        /// SolveInstance looks inputs up by these Name strings, so a Name changed here must be
        /// changed there too. Folder and Filename share the nickname F.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new CityParam
            {
                Name = "City",
                NickName = "C",
                Description = "Required input: UIM \"City\" entity or (2) UIM \"Phase City\" entity.",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
            new ParamDefinition(new MetadataParam
            {
                Name = "Metadata",
                NickName = "M",
                Description = "Overwrite metadata.",
                Optional = true
            }),
            new ParamDefinition(new Param_String
            {
                Name = "Folder",
                NickName = "F",
                Description = "Require input: Folder where to save the JSON file.",
                Optional = true
            }),
            new ParamDefinition(new Param_String
            {
                Name = "Filename",
                NickName = "F",
                Description = "Optional input: Name of the JSON file to write. \nThe default value is 'uim'.",
                Optional = true
            }),
            new ParamDefinition(new Param_Boolean
            {
                Name = "Indentation",
                NickName = "I",
                Description = "Optional input: Set it to \"True\" if you want to add indentation to JSON file.",
                Optional = true
            }),
            new ParamDefinition(new Param_Boolean
            {
                Name = "Spreadsheet",
                NickName = "S",
                Description = "Optional input: Set it to \"True\" if you want to uniform the data with same structures.",
                Optional = true
            }),
            new ParamDefinition(new Param_Boolean
            {
                Name = "Write",
                NickName = "W",
                Description = "Optional input: Set it to \"True\" to write JSON file.",
                Optional = true
            }),
        };


        /// <summary>
        /// Filled by index: 0 receives the JSON text and 1 the file path.
        /// </summary>
        private static readonly ParamDefinition[] outputs =
        {

            new ParamDefinition(new Param_GenericObject
            {
                Name = "uimJSON",
                NickName = "J",
                Description = "JSON file data."
            }),
            new ParamDefinition(new Param_GenericObject
            {
                Name = "File Path",
                NickName = "P",
                Description = "Absolute path where the file is."
            })
        };

        /// <summary>
        ///     Define the component structure
        /// </summary>
        public UIMCityExporterComponent() : base("uimCityExporter",
                                               "uimCityExporter",
                                               "Use this component to export UIM data to an external JSON file. " +
                                                            "\n\nNote: If you have a big file (500+ UIM entities) showing the JSON in Grasshopper \"Panel\" component can freeze Grasshopper. " +
                                                            "\nBe careful!",
                               AssemblyGlobals.Name,
                               "uimData I/O")
        { }

        // Identification
        public override Guid ComponentGuid => new Guid("AABA5DDC-8623-4A4E-9FAC-07BD858055A6");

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
                    Params.GetDataList(DA, "City", out IList<City> cityList)
                    && Params.GetData(DA, "Folder", out string folderPath)
                    && Params.GetData(DA, "Write", out bool? write)
                    ))
            {
                // City, Folder and Write are all needed before anything is built. The && chain
                // stops at the first lookup that fails, and the solve ends with no outputs set.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Inputs City, Folder and Write failed to collect data");
                return;
            }

            // These inputs are optional. A false TryGetData ends the solve, and null values fall
            // back to the defaults below.
            if (!Params.TryGetData(DA, "Metadata", out Metadata metadata)) return;
            if (!Params.TryGetData(DA, "Filename", out string filename)) return;
            if (!Params.TryGetData(DA, "Indentation", out bool? indentation)) return;
            if (!Params.TryGetData(DA, "Spreadsheet", out bool? spreadsheet)) return;

            // A single City with no metadata is exported as it is. Two or more Cities, an empty
            // list, or any supplied metadata go through City.Join, which receives the list
            // together with the metadata.
            City city = cityList.Count == 1 && metadata == null ? cityList[0] : City.Join(cityList.ToList(),metadata);
            // Example: "plan" becomes "plan.json", and with no name given the file is "uim.json".
            string fileName = filename!=null ? filename + ".json" : "uim.json";
            // A missing Indentation input means compact, unindented output.
            Formatting formatting = indentation!=null&&indentation.Value ? Formatting.Indented: Formatting.None;
            // A missing Spreadsheet input counts as false. The flag is passed to ToJson together
            // with the formatting choice.
            bool sheet = spreadsheet != null? spreadsheet.Value : false;



            // If Join yields null, both outputs stay empty for this solve.
            if (city != null) {


                string toFile = city.ToJson(sheet, formatting);
                // Composed and output even when Write is off, so downstream components see the
                // target location.
                string file_path = folderPath + "\\" + fileName;

                // Only an explicit True writes the file. Null or False just previews the JSON on
                // the output.
                if (write != null && (bool)write)
                {
                    try
                    {
                        // Any existing file is deleted first, so CreateText starts from an empty
                        // file and no old contents remain.
                        if (File.Exists(file_path))
                        {
                            File.Delete(file_path);
                        }

                        // Disposing the writer flushes the text and closes the file, even if
                        // writing throws.
                        using (StreamWriter sw = File.CreateText(file_path))
                        {
                            sw.Write(toFile);
                        }

                    }
                    catch (Exception ex)
                    {
                        // IO errors appear as a component error and do not stop the outputs below
                        // from being set.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "IO error: " + ex.Message);
                    }
                }

                DA.SetData(0,toFile);
                DA.SetData(1,file_path);
            }

            return;
        }
    }
}
