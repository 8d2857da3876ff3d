/*
 * Builds Mobility entities from a list of Grasshopper geometry, one shared type string, optional
 * per-item names and optional user data. SolveInstance collects and checks the inputs, then
 * matches the names list against the geometry list. It calls Compute only when Run is true.
 * Compute gives each referenced Rhino object its document ID and gives each piece of canvas
 * geometry a fresh GUID. It then attaches user data, can import document data, and finally
 * refreshes each entity's dictionary. FindReferencedGeometry, ApplyUserData and the other helpers
 * it calls come from the GeoEntityComponent base.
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
    /// overrides, and uses that base's helpers inside Compute.
    /// </summary>
    public class MobilityComponent : GeoEntityComponent
    {
        /// <summary>
        /// Every input is flagged Optional, so Grasshopper does not block the solve when one is
        /// empty; SolveInstance enforces Geometry, Type Mobility and Run itself and raises a
        /// warning when they are missing. Type Mobility, Import Data and Run use the default item
        /// access, so one value applies to the whole geometry list.
        /// </summary>
        private static readonly ParamDefinition[] inputs = new[]
        {
            new ParamDefinition(new Param_Geometry
            {
                Name = "Geometry",
                NickName = "G",
                Description = "Required Geometry input: Point, Curve (open/closed), Open Surface or Open Mesh.",
                Access = GH_ParamAccess.list,
                Optional = true,
            }),
            new ParamDefinition(new Param_String
            {
                Name = "Type Mobility",
                NickName = "T",
                Description = "Required input String: Type of mobility. \nE.g. Parking or Regional road.",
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
        /// A single list output whose Name and NickName come from _Output, which gives "Mobility"
        /// and "M".
        /// </summary>
        private static readonly ParamDefinition[] outputs = new[]
        {
            new ParamDefinition(new MobilityParam
            {
                Name = _Output,
                NickName = _Output.Substring(0, 1),
                Description = "Output Mobility",
                Access = GH_ParamAccess.list
            }),
        };

        /// <summary>
        /// Because this is a const, its value is fixed at compile time, so the static initializer
        /// above can use it regardless of declaration order. It must stay non-empty for the
        /// Substring(0, 1) call.
        /// </summary>
        private const string _Output = "Mobility";

        /// <summary>
        /// Grasshopper stores this GUID in saved definitions to identify the component, so changing
        /// it breaks the link to existing instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("26A70F3F-2ED1-4A5C-B383-8AA919A26D50");
        public override GH_Exposure Exposure => GH_Exposure.primary;

        public MobilityComponent() : base(
            _Output, _Output, "Creates a Mobility entity. " +
            "\nThis can be any type of mobility that you define. " +
            "\nSome examples are: parking spot, parking lot, road, regional road, highway, tram, metro, bus, bus stop, train, etc. " +
            "\n\nThe component accepts Point, Curve, open Surface and open Mesh. This means that you can define many different geometry types, " +
            "\nfor example: Bus stop (point), bus line (curve), bus depot (surface or mesh). " +
            "\nThe geometry can also be 3-dimensional; it does not need to be coplanar.\n " +
            "The geometry input can be either (1) Rhino rh_Geometry or (2) Grasshopper gh_geometry. " +
            "\nIf Rhino geometry is selected, the entity uses the Rhino GUID. " +
            "\nIf Grasshopper geometry is selected, the entity uses a new UUID.", AssemblyGlobals.Name, "Elements")
        { }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If any of the three required lookups reports failure, the component warns and exits
            // without setting the output.
            if (!(Params.GetDataList(DA, "Geometry", out IList<IGH_GeometricGoo> geometries)
                && Params.GetData(DA, "Type Mobility", out string type)
                && Params.GetData(DA, "Run", out bool? run)))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Inputs Geometry, Type and Run failed to collect data");
                return;
            }

            // A failed optional lookup ends the solve silently, with no warning and no output.
            if (!Params.TryGetDataList(DA, "Name", out IList<string> names)) return;
            if (!Params.TryGetDataList(DA, "User Data", out IList<Userdata> data)) return;
            if (!Params.TryGetData(DA, "Import Data", out bool? importData)) return;

            // Compute reads names[i] for every geometry index, so the list returned here must be
            // at least as long as geometries.
            names = CheckListsLength(names, geometries);

            // A missing Import Data or Run value is treated as false, so nothing is imported and,
            // for Run, the output is never set.
            var copyData = importData ?? false;

            if (run ?? false)
            {
                var mobilities = Compute(geometries, names, data, type, copyData);
                DA.SetDataList(_Output, mobilities);
            }
        }

        /// <summary>
        /// Returns one entity per usable geometry, so the result can be shorter than the input. For
        /// example, three geometries where the second is referenced but not found produce two
        /// entities, named names[0] and names[2].
        /// </summary>
        public List<Mobility> Compute(IList<IGH_GeometricGoo> geometries, IList<string> names, IList<Userdata> data, string type, bool copyData)
        {
            var mobilities = new List<Mobility>();

            for (int i = 0; i < geometries.Count; i++)
            {
                Guid id;
                GeometryBase geo;

                // Referenced Rhino objects keep the document object's GUID as the entity ID and
                // take their geometry from the document lookup rather than from the goo.
                if (geometries[i].IsReferencedGeometry)
                {
                    id = geometries[i].ReferenceID;
                    geo = FindReferencedGeometry(id);
                    // A referenced object that cannot be resolved is skipped, and no entity is
                    // created for it.
                    if (geo == null) continue;
                }
                else
                {
                    // Canvas geometry has no document ID, so a new GUID is generated on every
                    // solve and the ID is not stable between runs.
                    id = Guid.NewGuid();
                    geo = GH_Convert.ToGeometryBase(geometries[i]);
                }
                mobilities.Add(new Mobility(id, geo, names[i], type, 0));
            }

            // User data and imported document data are applied after the loop, only to the
            // entities that were created.
            if (data != null) ApplyUserData(mobilities, data.ToList());
            if (copyData) GetRhinoDocumentInformation(mobilities);
            // Runs last, after both optional steps have changed the entities.
            foreach (var item in mobilities) item.UpdateObjectDictionary();

            return mobilities;
        }
    }
}
