/*
 * Packages layer names, floor-to-floor heights, an optional parent layer, area ratios and
 * residential indices into one ProgrammeByLayer object on a single output. SolveInstance reads the
 * two required lists first, then the four optional inputs, and stops at the first read that fails.
 * Only a failure of the required lists raises a warning. The parent layer defaults to an empty
 * string. All other values pass to the ProgrammeByLayer constructor as they arrive, with no length
 * or range checks in this component.
 */
using Grasshopper.Kernel;
using BrariLor.Assemblies;
using BrariLor.Models.Buildings;
using BrariLor.Params.Buildings;
using JalvoNix.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariLor.Components.Buildings
{
    public class ProgrammeByLayerComponent : EntityComponent
    {
        /// <summary>
        /// Grasshopper stores this GUID in saved definitions to find the component again, so
        /// changing it breaks existing files.
        /// </summary>
        public override Guid ComponentGuid => new Guid("9451C500-40CA-45A1-AA03-ACACC0E5439A");
        /// <summary>
        /// Primary exposure shows the component in the first section of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;

        public ProgrammeByLayerComponent() : base("ProgrammeByLayer", "Programme By Layer",
            $"The ProgrammeByLayer component will construct the programme_by_layer output  " +
            $"\nto be used for the programme_by_layer input of the UIM component BuildingByLayer. " +
            $"\n\nThe component takes three inputs: " +
            $"\n(1) String text of the Top-Level Layer if it exists, " +
            $"\n(2) List of Sub-Level layers to read, and " +
            $"\n(3) List of numbers that determine Floor-To-Floor heights of the programme. " +
            $"\n\nThe programme_by_layer output will combine the data together " +
            $"for use in the BuildingByLayer component.", AssemblyGlobals.Name, "Buildings") { }

        /// <summary>
        /// Every input is Optional, so Grasshopper itself doesn't warn about an empty one;
        /// SolveInstance decides what is required. Layer Name and Floor Height are lists meant to
        /// pair by position, for example layers [Retail, Office] with heights [4.5, 3.6].
        /// Residential Index is a number parameter here, so its indices arrive as doubles, unlike
        /// the integer parameter in ProgrammeByStackComponent.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        [
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String()
            {
                Name = "Parent Layer Name",
                NickName = "P",
                Description = 
                $"\nOptional input: String Text. " +
                $"\n\nThe names of the Parent Layers will be used as the names of the Programme. " +
                $"\nThis is helpful for use with many sublayers. " +
                $"\n\nExample: You might have many different design options (this top layer) and each has the same sublayers; " +
                $"\nthis top layer can change endlessly while the sublayers from the other input stays the same.\n",
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String()
            {
                Name = "Layer Name",
                NickName = "L",
                Description = $"Required input: List of String Texts. " +
                $"\n\nThe tests must match a list of Rhino Layers that you want to input. " +
                $"\nThe names of the Layers will be used as the names of the Programme. " +
                $"\nThis means that if you want a different programme name in the UIM entities, " +
                $"\nyou need to change the Rhino layer name.",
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
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number()
            {
                Name = "Residential Index",
                NickName = "R",
                Description = $"Optional input:" +
                $"\nA list of index that indicate which programme is residential.",
                Access = GH_ParamAccess.list,
                Optional = true
            })
        ];

        /// <summary>
        /// This constant names the output parameter and is also used to set its data, so the two
        /// always match. Its first letter, "P", becomes the output nickname, the same nickname the
        /// Parent Layer Name input uses.
        /// </summary>
        private const string _Output = "Programme By Layer";
        private static readonly ParamDefinition[] outputs =
        [
            new ParamDefinition(new ProgrammeByLayerParam()
            {
                Name = _Output,
                NickName = _Output.Substring(0, 1),
                Description = $"This output should be connected to the UIM component BuildingByLayer. "+
                            $"\nIt is the programme used to create the buildings."
            })
        ];

        /// <summary>
        /// The static definitions are shared by every instance of this component and are handed to
        /// the base class through these overrides.
        /// </summary>
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get Dependent Inputs
            if (!Params.GetDataList(DA, "Layer Name", out IList<string>? layerName)
                || !Params.GetDataList(DA, "Floor Height", out IList<double>? floorHeight))
            { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Inputs Layer Name and Floor Height failed to collect data"); return; }

            // Get Independent Inputs
            if (!Params.TryGetData(DA, "Parent Layer Name", out string? parentLayer)) return;
            // The optional reads end the solve silently on failure. Their nullable lists go to the
            // model unchanged, with no check that their lengths match the layer list.
            if (!Params.TryGetDataList(DA, "Ratio NFA", out IList<double>? nfa_ratios)) return;
            if (!Params.TryGetDataList(DA, "Ratio SFA", out IList<double>? sfa_ratios)) return;
            if (!Params.TryGetDataList(DA, "Residential Index", out IList<double>? resInd)) return;

            // A missing parent layer becomes an empty string, so the model always receives a
            // string for it rather than null.
            var parentLayerName = parentLayer ?? "";
            // Build Model
            var output = new ProgrammeByLayer(layerName, floorHeight, parentLayerName, nfa_ratios, sfa_ratios, resInd);

            // Set Data
            DA.SetData(_Output, output);
        }
    }
}
