/*
 * Combines per-programme stack data into one ProgrammeByStack object for the single output. Names,
 * floor counts and floor-to-floor heights are required; NFA and SFA ratios and residential indices
 * are optional. The three required lists are read in order, and the first failure stops the solve
 * with one warning, while a failed optional read stops it silently. Values go to the
 * ProgrammeByStack constructor as lists matched by position. This component checks neither the
 * equal lengths nor the positive counts that the descriptions ask for.
 */
using Grasshopper.Kernel;
using BrariLor.Assemblies;
using BrariLor.Models.Buildings;
using BrariLor.Params.Buildings;
using JalvoNix.Extensions;
using System;
using System.Collections.Generic;

namespace BrariLor.Components.Buildings
{
    public class ProgrammeByStackComponent : EntityComponent
    {
        /// <summary>
        /// Saved Grasshopper definitions locate this component by its GUID, so the value must stay
        /// fixed once released.
        /// </summary>
        public override Guid ComponentGuid => new Guid("3B93EF11-6FCD-4BDA-8109-9E335280D7C4");
        /// <summary>
        /// Primary exposure places the component in the first section of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;

        public ProgrammeByStackComponent()
          : base("ProgrammeByStack", "Programme By Stack",
            $"The ProgrammeStack component is an input for the BuildingByStack component. " +
            $"\nIt combines the input lists together for use in slicing/contouring massing. " +
            $"\n\nThe inputs are: " +
            $"\n(1) Programme Name or space use, " +
            $"\n(2) Number of floors, " +
            $"\n(3) Floor-to-Floor Height of the programme, " +
            $"\n(4) Ratio of Net Floor Area (NFA) to Gross Floor Area (GFA), and " +
            $"\n(5) Ratio of Sellable Floor Area (SFA) to Gross Floor Area (GFA). " +
            $"\n\nAll the list lengths (number of items) must match. " +
            $"\n\nYou can create both below-ground and above-ground programme.", AssemblyGlobals.Name, "Buildings") { }

        /// <summary>
        /// Inputs are read by name in SolveInstance, so the Name strings here must match those
        /// lookups. Number of Floors and Residential Index are integer parameters, so the solve
        /// receives whole numbers. The lists line up by position: names [Parking, Office], floors
        /// [2, 10] and heights [3.0, 4.2] describe two parking floors at 3.0 below ten office
        /// floors at 4.2.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        [
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String()
            {
                Name = "Programme Name",
                NickName = "P",
                Description = $"Required input: list of String texts. Can be 1 or many items. " +
                            $"\n\nNote: " +
                            $"\n All the input list lengths must be the same length (number of list items).",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Integer()
            {
                Name = "Number of Floors",
                NickName = "F",
                Description = $"Required input: " +
                            $"\nList of positive numberic values: Positive Integer (whole numbers).",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number()
            {
                Name = "Floor Height",
                NickName = "H",
                Description = $"Required input: List of Numbers (float or integer). " +
                            $"\n\nThis list of numbers must match the length of the layer_name list.",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number()
            {
                Name = "Ratio NFA",
                NickName = "NFA",
                Description = $"Optional input: " +
                            $"\nThe ratio between the Net Floor Area (NFA) and the Gross Floor Area (GFA). " +
                            $"\n\nThe NFA is a % of the GFA, given as a FLOAT (decimal) number. " +
                            $"\n\nExample: " +
                            $"\nNFA = 0.85 which means that the NFA is 85% of the GFA.",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number()
            {
                Name = "Ratio SFA",
                NickName = "SFA",
                Description = $"Optional input: " +
                            $"\nThe ratio between the Sellable Floor Area (SFA) and the Gross Floor Area (GFA). " +
                            $"\n\nThe SFA is a % of the GFA, given as a FLOAT (decimal) number. " +
                            $"\n\nExample: " +
                            $"\nSFA = 0.75 which means that the SFA is 75% of the SFA. " +
                            $"\nThis is not a % of the NFA, but a ratio based upon the GFA.",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Integer()
            {
                Name = "Residential Index",
                NickName = "R",
                Description = $"Optional input:" +
                $"\nA list of index that indicate which programme is residential.",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
        ];

        /// <summary>
        /// The constant names the output and is used again to set its data. Its first letter, "P",
        /// is the output nickname, the same nickname the Programme Name input uses.
        /// </summary>
        private const string _Output = "Programme By Stack";
        private static readonly ParamDefinition[] outputs =
        [
            new ParamDefinition(new ProgrammeByStackParam()
            {
                Name = _Output,
                NickName = _Output.Substring(0, 1),
                Description = $"The Programme By Stack output should connect to the UIM component BuildingByStack. " +
                $"\n\nAll massing within the BuildingByStack will be sliced (contoured) with this specific Programme Stack. " +
                $"\n\nNote: " +
                $"\nFloors which do not have enough floor-to-floor clearance will be removed."
            })
        ];

        /// <summary>
        /// Both arrays are static, so all instances share the same definitions, which reach the
        /// base class through these overrides.
        /// </summary>
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get Dependent Inputs
            if (!Params.GetDataList(DA, "Programme Name", out IList<string>? programmeName)
                || !Params.GetDataList(DA, "Number of Floors", out IList<int>? no_floors)
                || !Params.GetDataList(DA, "Floor Height", out IList<double>? floorHeight))
            { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Inputs Programme Name, Number of Floors and Floor Height failed to collect data"); return; }

            // Get Independent Inputs
            if (!Params.TryGetDataList(DA, "Ratio NFA", out IList<double>? nfa_ratios)) return;
            // Residential Index is read as ints to match its integer parameter, where
            // ProgrammeByLayerComponent reads doubles. The nullable optional lists go to the model
            // as they are.
            if (!Params.TryGetDataList(DA, "Ratio SFA", out IList<double>? sfa_ratios)) return;
            if (!Params.TryGetDataList(DA, "Residential Index", out IList<int>? resInd)) return;

            // Build Model
            var output = new ProgrammeByStack(programmeName, no_floors, floorHeight, nfa_ratios, sfa_ratios, resInd);

            // Set Data
            DA.SetData(_Output, output);
        }
    }
}
