/*
 * Builds Urban Block entities from Grasshopper geometry when the Run input is true. SolveInstance
 * reads the inputs through the inherited Params helpers and aligns the names list to the geometry
 * list with CheckListsLength. It then hands everything to Compute, which makes one Block per
 * usable geometry and runs the optional user-data and document-import steps. Compute then passes
 * every Block to RhinoMethods.UpdateObjectDictionary. Identity depends on the input's origin:
 * referenced Rhino objects keep their document id, while geometry made inside Grasshopper gets a
 * newly generated Guid.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using BrariLor.Assemblies;
using BrariLor.Models;
using BrariLor.Models.Areas;
using BrariLor.Models.Utilities;
using BrariLor.Params.Areas;
using BrariLor.Params.Utilities;
using BrariLor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using JalvoNix;
using JalvoNix.Extensions;

namespace BrariLor.Components.Areas
{
    /// <summary>
    /// The two static ParamDefinition tables are shared by every instance and reach the base class
    /// only through the Inputs and Outputs overrides, so the names used in SolveInstance must match
    /// the Name values declared here.
    /// </summary>
    public class BlockComponent : GeoEntityComponent
    {
        // The component inputs & outputs
        private static readonly ParamDefinition[] inputs =
        [
         new ParamDefinition(new Param_Geometry
            {
                Name = "Geometry",
                NickName = "G",
                Description = "Required Geometry input: Closed Curve, Open Surface or Open Mesh.",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
         new ParamDefinition(new Param_String
            {
                Name = "Name",
                NickName = "N",
                Description = "Optional input: STRING text. \nRenames the default UIM entity name.",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
         new ParamDefinition(new UserdataParam
            {
                Name = "User Data",
                NickName = "D",
                Description = "Optional input: UIM Userdata component. \nAdds custom KEY:VALUE data to the entities.",
                Access = GH_ParamAccess.list,
                Optional = true,
            }),
         new ParamDefinition(new Param_Boolean
             {
                Name = "Import Data",
                NickName = "I",
                Description = "Optional input: Boolean True/False. Set to \"true\" to read the internal rhino objects' user data and add them to the entities.",
                Optional = true
             }),
         new ParamDefinition(new Param_Boolean
            {
                Name = "Run",
                NickName = "R",
                Description = "Required input: Boolean True/False. Set to \"true\" to run the component.",
                Optional = true
            })
        ];

        /// <summary>
        /// The single list output takes its nickname from the first character of _Output, which
        /// gives "B". Reading the const inside this static initializer is valid because a const
        /// needs no initialization order.
        /// </summary>
        private static readonly ParamDefinition[] outputs =
        [
            new ParamDefinition(
                new BlockParam
                {
                    Name = _Output,
                    NickName = _Output.Substring(0, 1),
                    Description = "Output Block",
                    Access = GH_ParamAccess.list
                })
        ];

        // This component's GUID.
        public override Guid ComponentGuid => new Guid("06E76ED9-D169-4E5F-AAEC-334F44B6B4FD");
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        // This component's name of the field to store the resulting block.
        private const string _Output = "Block";

        /// <summary>
        /// Passes the display name, nickname, long description, the assembly's category name and
        /// the "Areas" subcategory to the base constructor. The class has no other construction
        /// logic.
        /// </summary>
        public BlockComponent() : base(
            "Block", 
            "Block", 
            "A Block entity represents an Urban Block, a common urban structure where plots sit upon. It excludes the streetscape and is a great unit for measuring density. \n" +
            "\n" +
            "The geometry input can be either: (1) Rhino rh_Geometry or (2) Grasshopper gh_geometry. \n" +
            "If Rhino geometry is selected, the entity uses the Rhino GUID. \n" +
            "If Grasshopper geometry is selected, the entity uses a new UUID. \n" +
            "\n" +
            "The geometry inputs accept closed Curve, open Surface and/or open Mesh. \n" +
            "It can also be 3-dimensional; it does not need to be coplanar.  \n" +
            "\n" +
            "UIM Urban Hierarchy: \n" +
            "(1)Plan \n(2) District \n(3) Block \n(4) Plot \n(5) Footprint.",
            AssemblyGlobals.Name, "Areas")
        { }

        // Sets the tool label to "inputs" and "outputs".

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        // This is the method that actually does the work.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get the required inputs from Grasshopper.
            if (!Params.GetDataList(DA, "Geometry", out IList<IGH_GeometricGoo> allGeometries) ||
                !Params.GetData(DA, "Run", out bool? run))
            {
                // The Geometry and Run inputs are read first. If either read fails, the component
                // reports an error and returns before any output is set.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Inputs Geometry and Run failed to collect data");
                return;
            }

            // Get the optional inputs from Grasshopper.
            if (!Params.TryGetDataList(DA, "Name", out IList<string>? names)) return;
            // Each optional read returns silently on failure, with no runtime message from this
            // method. On success the value may still be null, as copyData and allUserdata are
            // declared nullable.
            if (!Params.TryGetData(DA, "Import Data", out bool? copyData)) return;
            if (!Params.TryGetDataList(DA, "User Data", out IList<BrariLor.Models.Utilities.Userdata>? allUserdata)) return;

            //Check Data Lenghts
            names = CheckListsLength(names, allGeometries);

            // Perform the calculations.
            if (run != null && run == true)
            {
                // Only an explicit true on Run triggers Compute, so null or false leave the output
                // untouched. A null Import Data is treated as false by the HasValue && Value test.
                List<Block> blocks = Compute(allGeometries, names, allUserdata, copyData.HasValue && copyData.Value);
                // Set the outputs.
                DA.SetDataList(_Output, blocks);
            }
        }

        /// <summary>
        /// Returns the Block list in input order, except for referenced geometry that cannot be
        /// resolved. The entities are collected first, and the shared steps then run over the whole
        /// list.
        /// </summary>
        public List<Block> Compute(IList<IGH_GeometricGoo> geometries, IList<string> names, IList<Userdata> data, bool copyData)
        {
            List<Block> entities = [];
            // The loop index addresses both geometries and names, so names must hold at least
            // geometries.Count entries, or names[i] throws.
            for (int i = 0; i < geometries.Count; i++)
            {
                Guid guid;
                GeometryBase geo;
                // Geometry that points to a Rhino document object is looked up by its ReferenceID
                // rather than converted from the goo.
                if (geometries[i].IsReferencedGeometry)
                {
                    guid = geometries[i].ReferenceID;
                    geo = FindReferencedGeometry(guid);
                    // Unresolved references are skipped, but i still advances, so names stay tied
                    // to input positions. For example, with three inputs where the second is
                    // unresolved, two Blocks result, named names[0] and names[2].
                    if (geo == null) continue;
                }
                else
                {
                    // Internal geometry gets a fresh id on every solve, so the same Grasshopper
                    // geometry yields a Block with a different Guid each time the component runs.
                    guid = Guid.NewGuid();
                    geo = GH_Convert.ToGeometryBase(geometries[i]);
                }
                entities.Add(new Block(guid, geo, names[i]));
            }
            // User data is applied only when the input arrived. The list is copied with ToList
            // before being passed on.
            if (data != null)
            {
                ApplyUserData(entities, data.ToList());
            }
            if (copyData)
            {
                GetRhinoDocumentInformation(entities);
            }
            // This runs after both optional data steps, so each entity passed to
            // UpdateObjectDictionary already carries any user data and imported document
            // information.
            foreach (Block entity in entities)
            {
                RhinoMethods.UpdateObjectDictionary(entity);
            }
            return entities;
        }

    }
}
