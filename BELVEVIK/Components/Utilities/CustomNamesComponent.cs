/*
 * Produces one name per item of an incoming list by appending a running counter, optionally
 * zero-padded, to a single text. Only the number of items in the matched list matters; their
 * values are never read. SolveInstance reads the three optional inputs by their Name strings,
 * checks the padding width, then builds and emits the names in input order.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using BrariLor.Assemblies;
using JalvoNix.Extensions;


namespace BrariLor.Components.Utilities
{
    public class CustomNamesComponent : EntityComponent
    {
        /// <summary>
        /// SolveInstance fetches each input by passing these Name strings, so a renamed input needs
        /// the matching string there changed too; all are optional, so the component can solve with
        /// any of them unwired.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new Param_GenericObject
            {
                Name = "List to Match",
                NickName = "L",
                Description = "List of items that you want to match a new list of \"Names\" to.",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
            
            new ParamDefinition(new Param_String
            {
                Name = "Name",
                NickName = "N",
                Description = "Text for the custom name. \n" +
                              "This does not accept Lists or DataTrees. \n" +
                              "Please provide one string text.",
                Optional = true
            }),
            new ParamDefinition(new Param_Integer
            {
                Name = "Counter Zeros",
                NickName = "C",
                Description = "This component automatically creates a number list \n(the counter)" +
                              "to match the number of items in your list. \n" +
                              "\n" +
                              "INSTRUCTIONS: \n" +
                              "Set how many leading zeros your name counter should have. \nThis should " +
                              "be a number between 0 and 6. \n" +
                              "\n" +
                              "Examples: \nCustomName-1 has no leading zeros, " +
                              "\nCustomName-001 has 3 leading zeros. \nCustomName-000001 has 6 leading zeros.",
                Optional = true
            }),
        };

        public override Guid ComponentGuid => new Guid("F4B2BCB4-5D43-4F5F-AA6F-E5505DE2FEDE");

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public CustomNamesComponent() : base("CustomNames", "C", "Generate a list of Custom Names that match another " +
            "list lengh. \nExample: Input a set of Footprint Geometry " +
                                                                        "\nand give them a custom name to replace the default UIM entity names. \n" +
                                                                        "Instructions: connect the \"names\" output" +
                                                                        " to a UIM entity \"names\" input.", AssemblyGlobals.Name, "Utilities")
        { }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        /// <summary>
        /// Shared by the output definition and the SetDataList call, so the output is written under
        /// the name it was declared with; its first letter, N, becomes the nickname.
        /// </summary>
        private const string _Output = "Names List";

        private static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition(new Param_String
            {
                Name = _Output,
                NickName = _Output.Substring(0, 1),
                Description = "List of String values that combine your name and counter inputs. " +
                              "\nConnect this to a \"names\" input on a UIM component to apply your custom name.",
                Access = GH_ParamAccess.list
            }),         
        };

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IList<object> ToMatchList;
            string customName;
            int? maxZeros;
            int numZeros;

            // Only a failed list read reports an error; a false result from the Name or Counter
            // Zeros reads ends the solve without a message and with no output set.
            if (!this.Params.GetDataList(DA, "List to Match", out ToMatchList))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input List To Match failed to collect data");
                return;
            }

            if (!this.Params.GetData(DA, "Name", out customName)) return;
            if (!this.Params.TryGetData(DA, "Counter Zeros", out maxZeros)) return;

            //Define default/null values
            if (customName == null) customName = "";

            // A null maxZeros means no padding; values 0 to 6 are accepted, and anything else,
            // such as 7 or -1, stops the solve by throwing.
            if (maxZeros == null) { numZeros = 0; }
            else
            {
                if (0 <= maxZeros.Value && maxZeros.Value <= 6)
                {
                    numZeros = maxZeros.Value;
                }
                else
                {
                    numZeros = 0;
                    throw new ArgumentException("\nSorry: Leading Zeros must be an integer number between 0 and 6");
                }
            }

            int counter = 0;
            List<string> namesOutput = new List<string>();

            foreach (var item in ToMatchList)
            {
                // Incrementing before formatting makes the counter start at 1, so n items give 1
                // to n; an empty list yields an empty output list.
                counter++;
                // The inner Format builds a numeric format string from maxZeros, e.g. 3 gives
                // "{0:D3}", so counter 1 becomes "001" and the name "Block-" yields "Block-001"; D
                // sets a minimum digit count, so counter 1000 still prints "1000". A null maxZeros
                // formats as empty text, giving "{0:D}" and a plain "1".
                string customNameItem = customName + String.Format(String.Format("{{0:D{0}}}", maxZeros), counter);
                namesOutput.Add(customNameItem);
            }

            // The list holds exactly one name per matched item, in the same order as the input
            // list.
            DA.SetDataList(_Output, namesOutput);
        }
    }
}
