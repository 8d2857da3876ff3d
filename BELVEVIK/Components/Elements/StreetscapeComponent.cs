/*
 * Builds Streetscape entities from a list of Grasshopper geometry, one shared type string,
 * optional per-item names, per-item buffer distances and optional user data. SolveInstance gathers
 * the inputs and matches both the names and distances lists against the geometry list. It calls
 * Compute only when Run is true. Compute assigns IDs in two ways: referenced Rhino objects keep
 * their document GUID, and canvas geometry gets a new one. After that it applies user data, can
 * import document data, and refreshes each entity's dictionary. The helpers come from the
 * GeoEntityComponent base.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using BrariLor.Assemblies;
using BrariLor.Models;
using BrariLor.Models.Elements;
using BrariLor.Models.Utilities;
using BrariLor.Params;
using BrariLor.Params.Elements;
using BrariLor.Params.Utilities;
using BrariLor.Utilities;
using JalvoNix.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariLor.Components.Elements
{
    /// <summary>
    /// Hands its parameter tables to the GeoEntityComponent base through the Inputs and Outputs
    /// overrides, and calls that base's geometry and user-data helpers in Compute.
    /// </summary>
    public class StreetscapeComponent : GeoEntityComponent
    {
        /// <summary>
        /// All inputs are Optional at the Grasshopper level; SolveInstance enforces Geometry, Type
        /// Streetscape and Run with a warning instead. Name and Buffer offset distance are lists
        /// read per geometry, while the type, Import Data and Run use item access and apply to
        /// every entity.
        /// </summary>
        private static readonly ParamDefinition[] inputs = new[]
        {
            new ParamDefinition(new Param_Geometry
            {
                Name = "Geometry",
                NickName = "G",
                Description = "Required Geometry Input: Point, Curve (open/closed), Open Surface or Open Mesh.",
                Access = GH_ParamAccess.list,
                Optional = true,
            }),
            new ParamDefinition(new Param_String
            {
                Name = "Type Streetscape",
                NickName = "T",
                Description = "Required input String: Type of streetscape.",
                Optional = true,
            }),
            new ParamDefinition(new Param_String
            {
                Name = "Name",
                NickName = "N",
                Description = "Optional input: String text. \nRenames the UIM entity name.",
                Access = GH_ParamAccess.list,
                Optional = true,
            }),
            new ParamDefinition(new Param_Number
            {
                Name = "Buffer offset distance",
                NickName = "B",
                Description = "Optional input: Number. \nMinimum buffer distance to respect as a no-build zone.",
                Access = GH_ParamAccess.list,
                Optional = true,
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
        };

        /// <summary>
        /// A single list output whose Name and NickName come from _Output, which gives
        /// "Streetscape" and "S".
        /// </summary>
        private static readonly ParamDefinition[] outputs = new[]
        {
            new ParamDefinition(new StreetscapeParam
            {
                Name = _Output,
                NickName = _Output.Substring(0, 1),
                Description = "Output Streetscape",
                Access = GH_ParamAccess.list
            }),
        };
        /// <summary>
        /// Because this is a const, its value is fixed at compile time, so the static initializer
        /// above can use it regardless of declaration order. It must stay non-empty for
        /// Substring(0, 1).
        /// </summary>
        private const string _Output = "Streetscape";

        /// <summary>
        /// Grasshopper stores this GUID in saved definitions to identify the component, so it must
        /// not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("DABAF824-D774-4646-9B02-3B18A73C4826");
        public override GH_Exposure Exposure => GH_Exposure.primary;

        public StreetscapeComponent() : base(
            _Output, _Output, "Create an Streetscape entity. " +
            "\nThis can be any type of Streetscape that you define yourself. " +
            "\nThis entity group is great for studying the public open space between UIM Blocks. " +
            "\nTypically the Streetscape is the space in-between the city. " +
            "\n\nExamples are: Sidewlk, Bike Lane, Roadway, Parking, Edging, Burm, Furniture, Trees, Shrubs, etc. " +
            "\nIt is possible that there is overlap with UIM Landscape, Mobility or Infrastructure elements, " +
            "\nyou can use the Streetscape to group specific detailed elements that relate to public open space in the city for easier reporting. " +
            "\n\nThe geometry types can be Points, Curves, Lines, open Surfaces or open Meshes. " +
            "\nThe geometry can also be 3-dimensional; it does not need to be coplanar. " +
            "\nThe geometry input can be either (1) Rhino rh_Geometry or (2) Grasshopper gh_geometry. " +
            "\nIf Rhino geometry is selected, the entity uses the Rhino GUID. " +
            "\nIf Grasshopper geometry is selected, the entity uses a new UUID.", AssemblyGlobals.Name, "Elements")
        { }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If any of the three required lookups fails, a warning is raised and the solve ends
            // with no output set.
            if (!(Params.GetDataList(DA, "Geometry", out IList<IGH_GeometricGoo> geometries)
                && Params.GetData(DA, "Type Streetscape", out string type)
                && Params.GetData(DA, "Run", out bool? run)))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Inputs Geometry, Type and Run failed to collect data");
                return;
            }

            // Each failed optional lookup ends the solve silently, without a warning and without
            // output.
            if (!Params.TryGetDataList(DA, "Name", out IList<string> names)) return;
            if (!Params.TryGetDataList(DA, "Buffer offset distance", out IList<double> distances)) return;
            if (!Params.TryGetDataList(DA, "User Data", out IList<Userdata> data)) return;
            if (!Params.TryGetData(DA, "Import Data", out bool? importData)) return;

            // Compute reads names[i] and distances[i] for every geometry index, so both lists
            // returned here must be at least as long as geometries.
            names = CheckListsLength(names, geometries);
            distances = CheckListsLength(distances, geometries);

            // A missing Import Data value means document data is not imported.
            bool copyData = importData ?? false;

            // A missing Run value counts as false, so no output is set.
            if (run ?? false)
            {
                var streetscapes = Compute(geometries, names, data, type, distances, copyData);
                DA.SetDataList(_Output, streetscapes);
            }
        }

        /// <summary>
        /// Returns one entity per usable geometry, with each name and distance taken at the
        /// geometry's input index. For example, with geometries A, B, C where B is referenced but
        /// unresolved, the result holds A with names[0] and distances[0], then C with names[2] and
        /// distances[2].
        /// </summary>
        public List<Streetscape> Compute(IList<IGH_GeometricGoo> geometries, IList<string> names, IList<Userdata> data, string type, IList<double> distances, bool copyData)
        {
            var streetscapes = new List<Streetscape>();

            for (int i = 0; i < geometries.Count; i++)
            {
                Guid id;
                GeometryBase geo;

                // Referenced Rhino objects use the document object's GUID as the entity ID, and
                // their geometry comes from the document lookup rather than from the goo.
                if (geometries[i].IsReferencedGeometry)
                {
                    id = geometries[i].ReferenceID;
                    geo = FindReferencedGeometry(id);
                    // An unresolved reference is skipped, so the output list can be shorter than
                    // the input.
                    if (geo == null) continue;
                }
                else
                {
                    // Canvas geometry has no document ID, so it gets a new GUID on every solve.
                    id = Guid.NewGuid();
                    geo = GH_Convert.ToGeometryBase(geometries[i]);
                }
                // The buffer distance is passed in the last constructor argument, one value per
                // geometry.
                streetscapes.Add(new Streetscape(id, geo, names[i], type, distances[i]));
            }

            // User data and imported document data are applied only to entities that were actually
            // created.
            if (data != null) ApplyUserData(streetscapes, data.ToList());
            if (copyData) GetRhinoDocumentInformation(streetscapes);
            // Runs last, after both optional steps have changed the entities.
            foreach (var item in streetscapes) item.UpdateObjectDictionary();

            return streetscapes;
        }
    }
}
