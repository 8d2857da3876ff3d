/*
 * Writes the data held by UIM entities onto their Rhino document geometry through
 * RhinoMethods.UpdateObjectDictionary, so that it is saved with the Rhino file. Nothing happens
 * unless Write is true. Each input item is handled on its own, and an item that throws only
 * produces a warning, so the remaining items are still processed. The component has no outputs.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using BrariLor.Assemblies;
using Newtonsoft.Json;
using BrariLor.Utilities;
using JalvoNix.Extensions;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using BrariLor.Models;

using UIM;

namespace BrariLor.Components.Utilities
{
    public class RhinoDocDataWriterComponent : EntityComponent
    {
        public RhinoDocDataWriterComponent() : base("RhinoDocDataWriter", "RhinoDocDataWriter", "This component will write the UIM Entity Data into the RhinoDoc file. \nThis means that all the UIM Properties Data and User Data will be added to the RhinoDoc Geometry. \nThe RhinoDoc is the Rhino file itself and the Rhino Geometry (not Grasshopper geometry). \nBy writing this data to the RhinoDoc, you can use Rhino as a database. \nWhen you save the Rhino file, the UIM Data will be saved and \nyou can later read the data using the UIM component RhinoDocDataInspector.", AssemblyGlobals.Name, "uimData RhinoDoc")
        { }

        /// <summary>
        /// Entities is typed as generic objects, so items of any type reach SolveInstance and are
        /// sorted out there.
        /// </summary>
        private static readonly ParamDefinition[] inputs = {
            new ParamDefinition(new Param_GenericObject()
            {
                Name = "Entities",
                NickName = "E",
                Description = "Required input: UIM Entity.",
                Access = GH_ParamAccess.list,
                Optional = true

            }),
            new ParamDefinition(new Param_Boolean()
            {
                Name = "Write",
                NickName = "W",
                Description = "Required input: Set it to \"True\" to write data to Rhino geometry.",
                Optional = true,

            }),
        };

        public override Guid ComponentGuid => new Guid("35C115CD-4A95-466C-BA7D-49AB0A3FFB94");
        protected override ParamDefinition[] Inputs => inputs;
        /// <summary>
        /// A null output definition leaves the component without outputs.
        /// </summary>
        protected override ParamDefinition[] Outputs => null;
        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Fetch Inputs
            if (!Params.GetDataList(DA, "Entities", out IList<object> entities))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input Entities failed to collect data");
                return;
            }
            if (!Params.TryGetData(DA, "Write", out bool? write)) return;
            // Both an unset and a false Write skip all writing, so the document is only changed
            // while Write is true.
            if (!(write.HasValue && write.Value)) return;

            foreach (object item in entities)
            {
                // Each item gets its own try block, so a failure on one entity still lets the
                // later entities be written.
                try
                {
                    // A non-entity item becomes null through the as cast and is still passed to
                    // UpdateObjectDictionary.
                    GeoEntity entity = item as GeoEntity;
                    RhinoMethods.UpdateObjectDictionary(entity);
                }
                catch (Exception ex)
                {
                    // A GeoEntity that throws reports the exception message. Any other item
                    // reports its runtime type instead, or an empty type name when the item is
                    // null.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, item is GeoEntity ? ex.Message : $"{item?.GetType()} is not an UIM Entity.");
                    continue;
                }
            }
        }
    }
}
