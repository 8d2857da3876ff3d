/*
 * Turns two parallel lists, keys and values, into a single Userdata object. SolveInstance reads
 * both lists and rejects them with a warning when keys repeat or the two counts differ. Otherwise
 * it builds a Userdata from them and writes it to the one output by name.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using JalvoNix.Extensions;
using BrariLor.Assemblies;
using BrariLor.Models;
using BrariLor.Models.Areas;
using BrariLor.Models.Elements;
using BrariLor.Models.Utilities;
using BrariLor.Params.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariLor.Components.Utilities
{
    public class UserdataComponent : EntityComponent
    {
        /// <summary>
        /// Values accepts any object type, while Keys is limited to strings. Both are lists, and
        /// their counts must be equal for SolveInstance to produce output.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
           new ParamDefinition(

                new Param_String()
                {
                    Name = "Keys",
                    NickName = "Keys",
                    Description = "Only accepts STRING text. \nThe Key is like a column header of a table.",
                    Access = GH_ParamAccess.list,
                    Optional = true,
                }), new ParamDefinition(

                new Param_GenericObject()
                {
                    Name = "Values",
                    NickName = "Values",
                    Description = "Accepts most values: STRING, FLOAT, INT. \nThe value is like the row of a table.",
                    Access = GH_ParamAccess.list,
                    Optional = true,
                }),
        };
        /// <summary>
        /// The output nickname is the first letter of _Output, which gives "U". SolveInstance sets
        /// this output by that name rather than by index.
        /// </summary>
        private static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition(
                new UserdataParam()
                {
                    Name = _Output,
                    NickName = _Output.Substring(0,1),
                    Description = "Output Userdata", }),
        };

        public override Guid ComponentGuid => new Guid("74B1652C-2892-40DC-AB60-5EE7E5A1AD47");
        public override GH_Exposure Exposure => GH_Exposure.primary;
        private const string _Output = "Userdata";

        public UserdataComponent()
          : base("Userdata", "Userdata", "You can apply custom User Data to the UIM entity. \nThere are two ways: \n(A) 1 Key: 1 Value, or \n(B) N * Keys : N * Values. \nThe list lengths should match. \nExample: 10 Keys and 10 Values.", AssemblyGlobals.Name, "Utilities")
        {

        }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Retrieve and validate the inputs. Return if obligatory data is missing.
            if (!Params.GetDataList(DA, "Keys", out IList<string> _keys) ||
                !Params.GetDataList(DA, "Values", out IList<object> _values))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Inputs Keys and Values failed to collect data");
                return;
            }

            //We do not want duplicated keys. 
            if (_keys.Count != _keys.ToHashSet().Count)
            {
                // Duplicates are found by comparing the list count with the count of its set. Keys
                // a, b, a give 3 against 2, so the solve stops here before the length check runs.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Error: All the keys need to be unique.");
                return;
            }

            //Keys & Values Lists need to be matching.
            if (_keys.Count != (_values.Count))
            {
                // This check runs after the uniqueness check. 10 keys and 10 values pass, while 10
                // keys and 9 values stop here with no output. Two empty lists pass both checks.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Error: Please provide the same amount of Keys and Values for the Key and Value list inputs.");
                return;
            }

            // Collect userdata

            var userdata = new Userdata(_keys, _values);

            // Set output data

            DA.SetData(_Output, userdata);
        }
    }
}
