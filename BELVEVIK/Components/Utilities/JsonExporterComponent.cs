/*
 * Merges JSON records arriving as a Grasshopper data tree into one JSON document and optionally
 * writes it to disk. SolveInstance reads the inputs defined below and parses the first string of
 * each branch into a dictionary. It keys each record by its "name" value, then serializes the
 * whole collection either as an object keyed by name or as an array. Once the tree has a branch,
 * the serialized text and the composed path are set on the outputs whether or not the write switch
 * is on.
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
using Grasshopper;
using Grasshopper.Kernel.Data;
using Newtonsoft.Json;
using Rhino.Render;

namespace BrariLor.Components.Utilities
{
    /// <summary>
    ///     Register the component into Grasshopper
    /// </summary>
    public class JsonExporterComponent : EntityComponent
    {

        /// <summary>
        /// SolveInstance looks these inputs up by their Name strings, so a Name changed here must
        /// be changed there too. Every input is marked Optional, so missing values are handled in
        /// SolveInstance rather than by Grasshopper.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new Param_GenericObject
            {
                Name = "JSON Data",
                NickName = "D",
                Description = "Required input: UIM JSON data output of \"UIM Entity Inspect\" or \"UIM RhinoDoc Inspect\".",
                Access = GH_ParamAccess.tree,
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
                Name = "File Name",
                NickName = "N",
                Description = "Optional input: Name of the JSON file to write. \nDefault value is 'uim'.",
                Optional = true
            }),
            new ParamDefinition(new Param_Boolean
            {
                Name = "Indentation",
                NickName = "I",
                Description = "Optional input: Boolean True/False. \nSet it to \"True\" if you want to add indentation to JSON file.",
                Optional = true
            }),
            new ParamDefinition(new Param_Boolean
            {
                Name = "As Array",
                NickName = "A",
                Description = "Optional input: Boolean True/False. \nSet it to \"True\" if you want to write JSON file as an array.",
                Optional = true
            }),
            new ParamDefinition(new Param_Boolean
            {
                Name = "Write",
                NickName = "W",
                Description = "Optional input: Boolean True/False. \nSet it to \"True\" to write JSON file.",
                Optional = true
            }),
        };


        /// <summary>
        /// SolveInstance fills these by index: 0 gets the serialized JSON text and 1 the composed
        /// file path.
        /// </summary>
        private static readonly ParamDefinition[] outputs =
        {

            new ParamDefinition(new Param_GenericObject
            {
                Name = "JSON File",
                NickName = "F",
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
        public JsonExporterComponent() : base("JsonExporter",
                                               "JsonExporter",
                                               "Export UIM entity data to an external JSON file.",
                                               AssemblyGlobals.Name,
                                               "uimData I/O")
        { }

        // Identification
        public override Guid ComponentGuid => new Guid("72697386-A448-43B8-BC58-01FEA2EDE865");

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
            if (!Params.GetDataTree(DA, "JSON Data", out DataTree<string> jsonDataTree)
               || !Params.GetData(DA, "Folder", out string folderPath))
            {
                // Without the data tree or the folder nothing can be built, so the solve stops
                // before any output is set.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Json Data and Folder failed to collect data");
                return;
            }

            // The remaining inputs are optional. A false TryGetData ends the solve, while a null
            // value falls back to the defaults below.
            if (!Params.TryGetData(DA, "File Name", out string filename)) return;
            if (!Params.TryGetData(DA, "Indentation", out bool? indentation))return;
            if (!Params.TryGetData(DA, "As Array",out bool? isList)) return;
            if (!Params.TryGetData(DA, "Write",out bool? write)) return;

            // Example: "site" becomes "site.json", and with no name given the file is "uim.json".
            // The extension is always appended to whatever was typed.
            string fileName = filename!=null ? filename + ".json" : "uim.json";
            // A missing Indentation input counts as false, which gives compact single-line JSON.
            Formatting formatting = indentation!=null&&indentation.Value ? Formatting.Indented: Formatting.None;



            // An empty tree leaves both outputs unset for this solve.
            if (jsonDataTree.BranchCount > 0) {
                // Maps each record's key to its parsed properties. In object mode that key becomes
                // the property name in the written JSON.
                var recordsByName = new Dictionary< string, Dictionary<string, object >>();

                // One counter is shared by all duplicates rather than kept per name. Records named
                // A, A, B, B get the keys A, A-1, B, B-2.
                int duplicateNumber = 1;
                foreach (List<string> jsonData in jsonDataTree.Branches)
                {
                    // Only the first string of each branch is parsed. Empty branches and null
                    // first items are skipped without a message, and any further items in a branch
                    // are ignored.
                    if (jsonData.Count == 0 || jsonData[0] == null) continue;
                    string jsonDataString = jsonData[0];
                    var record =
                        JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonDataString);

                    // A record with no non-null "name" raises an error message, but the loop
                    // continues, so the other records are still exported. The first record with a
                    // given name is keyed by that name as text, and later ones get a numbered
                    // suffix.
                    if (record == null || !record.ContainsKey("name") || record["name"] == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "It is not a supported json.");
                    }
                    else if (!recordsByName.ContainsKey(record["name"].ToString())) recordsByName.Add(record["name"].ToString(), record);
                    else recordsByName.Add($"{record["name"]}-{duplicateNumber++}", record);
                }

                string toFile;
                // Array mode drops the keys and writes only the records. A name then survives only
                // in each record's own "name" field, and the numbered suffixes are lost.
                if (isList!=null && (bool)isList)
                {
                    toFile = JsonConvert.SerializeObject(recordsByName.Values,formatting);
                }else {
                    // Object mode writes one property per key, e.g. {"A":{...},"A-1":{...}}.
                    toFile = JsonConvert.SerializeObject(recordsByName,formatting);
                }
                // The path is composed and output even when Write is off, so downstream components
                // see where the file would go.
                string filePath = folderPath + "\\" + fileName;

                // Only an explicit True writes. Null or False leaves the disk untouched.
                if (write != null && (bool)write)
                {
                    try
                    {
                        // An existing file is removed before CreateText recreates it, so the
                        // previous contents are replaced entirely.
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }

                        // The using block disposes the writer, which flushes the text and releases
                        // the file handle even if the write throws.
                        using (StreamWriter sw = File.CreateText(filePath))
                        {
                            sw.Write(toFile);
                        }

                    }
                    catch (Exception ex)
                    {
                        // IO failures, such as a missing folder or denied access, are reported on
                        // the component instead of propagating, and the outputs below are still
                        // set.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "IO error: " + ex.Message);
                    }
                }

                DA.SetData(0,toFile);
                DA.SetData(1,filePath);
            }

            return;
        }
    }
}
