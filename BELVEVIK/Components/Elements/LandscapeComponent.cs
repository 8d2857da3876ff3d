/*
 * Produces Landscape entities from input geometry, giving each one the shared landscape type plus
 * its own name and buffer distance. SolveInstance gathers the inputs, stops on missing required
 * data, and runs the per-item lists through CheckListsLength against the geometries. It then calls
 * Compute only when Run is true. Compute reuses the Rhino id and document geometry of referenced
 * objects, or assigns a new Guid to Grasshopper geometry. It then applies user data, optionally
 * copies Rhino object data, and passes every entity to RhinoMethods.UpdateObjectDictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using BrariLor.Assemblies;
using BrariLor.Models.Elements;
using BrariLor.Models.Utilities;
using BrariLor.Params.Elements;
using BrariLor.Params.Utilities;
using BrariLor.Utilities;
using JalvoNix.Extensions;

namespace BrariLor.Components.Elements
{
    /// <summary>
    /// Relies on GeoEntityComponent for geometry lookup, user data and list alignment, and defines
    /// the Landscape-specific parameters and construction.
    /// </summary>
    public class LandscapeComponent : GeoEntityComponent
    {
        /// <summary>
        /// Each Name here is the key SolveInstance uses to read the input, so the two must match.
        /// All inputs are Optional in Grasshopper, and the code itself rejects a solve without
        /// Geometry, Type Landscape or Run. Type Landscape has item access by default, so one
        /// string applies to all entities.
        /// </summary>
        private static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
        new ParamDefinition(
        new Param_Geometry()
        {
        Name = "Geometry",
        NickName = "G",
        Description = "Required Geometry Input: Point, Curve (open/closed), Open Surface or Open Mesh.",
        Access = GH_ParamAccess.list,
        Optional = true
        }
        ),
        new ParamDefinition(
        new Param_String()
        {
        Name = "Type Landscape",
        NickName = "T",
        Description = "Required input String: Type of landscape. \nExample: Grass, Paving, Water, etc.",
        Optional = true

        }
        ),
        new ParamDefinition(
        new Param_String()
        {
        Name = "Name",
        NickName = "N",
        Description = "Optional input: String text. \nRenames the UIM entity name.",
        Access = GH_ParamAccess.list,
        Optional = true
        }
        ),
        new ParamDefinition(
        new Param_Number()
        {
        Name = "Buffer offset distance",
        NickName = "B",
        Description = "Optional input: Number. \nMinimum buffer distance to respect as a no-build zone.",
        Access = GH_ParamAccess.list,
        Optional = true
        }
        ),
        new ParamDefinition(
        new UserdataParam()
        {
        Name = "User Data",
        NickName = "D",
        Description = "Optional input: UIM Userdata component. \nAdds custom KEY:VALUE data to the entities.",
        Access = GH_ParamAccess.list,
        Optional = true
        }
        ),
        new ParamDefinition(
        new Param_Boolean()
        {
        Name = "Import Data",
        NickName = "I",
        Description = "Optional input: Boolean True/False. Set to \"true\" to read the internal rhino objects' user data and add them to the entities.",
        Optional = true
        }
        ),
        new ParamDefinition(
        new Param_Boolean()
        {
        Name = "Run",
        NickName = "R",
        Description = "Required input: Boolean True/False. Set to \"true\" to run the component.",
        Optional = true
        }
        ),
        };

        /// <summary>
        /// This is the only output, and it is a list; its NickName is _Output.Substring(0,1), so
        /// "Landscape" yields "L".
        /// </summary>
        private static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
             new ParamDefinition(
              new LandscapeParam()
              {
                  Name = _Output,
                  NickName = _Output.Substring(0,1),
                  Description = "Output Landscape",
                  Access = GH_ParamAccess.list
              }
           ),

        };

        /// <summary>
        /// The output is written by this name in SolveInstance, so it must stay equal to the
        /// declared output Name.
        /// </summary>
        private const string _Output = "Landscape";

        /// <summary>
        /// This value identifies the component inside saved definitions and has to stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("8E69139E-E82C-43DB-9F9F-4C48EAF7F45D");
        public override GH_Exposure Exposure => GH_Exposure.primary;

        public LandscapeComponent() : base("Landscape", "Landscape", "Create a Landscape entity. \nThis can be any type of landscape that you define yourself. \n\nExamples are: Park, Garden, Water or Tree, Plant or Hard Surface, Soft Surface, etc. \nFor some examples, this allows you to assign points to be planting elements, or a curve/surface/mesh to be pond or a sidewalk. \n\nThe geometry types can be Points, Curves, Lines, open Surfaces or open Meshes. \nThe geometry can also be 3-dimensional; it does not need to be coplanar. \nThe geometry input can be either (1) Rhino rh_Geometry or (2) Grasshopper gh_geometry. \nIf Rhino geometry is selected, the entity uses the Rhino GUID. \nIf Grasshopper geometry is selected, the entity uses a new UUID.", AssemblyGlobals.Name, "Elements")
        {

        }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // All three required reads must succeed; otherwise the component shows one warning and
            // returns before any output is set.
            if (!Params.GetDataList(DA, "Geometry", out IList<IGH_GeometricGoo> geos)
                || !Params.GetData(DA, "Type Landscape", out string type)
                || !Params.GetData(DA, "Run", out bool? run))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Inputs Geometry, Type and Run failed to collect data");
                return;
            }

            // When an optional read fails, the method returns quietly with no output.
            if (!Params.TryGetDataList(DA, "Name", out IList<string> names)) return;
            if (!Params.TryGetDataList(DA, "Buffer offset distance", out IList<double> distances)) return;
            if (!Params.TryGetDataList(DA, "User Data", out IList<Userdata> data)) return;
            if (!Params.TryGetData(DA, "Import Data", out bool? importProperties)) return;

            // Aligning names and distances to the geometry count keeps names[i] and distances[i]
            // in range inside Compute.
            names = CheckListsLength(names, geos);
            distances = CheckListsLength(distances, geos);

            // A missing Import Data value is treated as false.
            bool copyData = importProperties.HasValue ? importProperties.Value : false;

            // Any Run value other than true leaves the output unset.
            if (run == true)
            {
                List<Landscape> landscapes = Compute(geos, names, data, type, distances, copyData);
                DA.SetDataList(_Output, landscapes);
            }
        }

        /// <summary>
        /// Each geometry index i pairs with names[i] and distances[i], and skipped items do not
        /// shift later indices. For example, with geometries A, B and C where B's referenced object
        /// is missing, the output has the landscapes for A and C only.
        /// </summary>
        public List<Landscape> Compute(IList<IGH_GeometricGoo> geometries, IList<string> names, IList<Userdata> data, string type, IList<double> distances, bool copyData)
        {
            List<Landscape> landscapes = new List<Landscape>();

            for (int i = 0; i < geometries.Count; i++)
            {
                Guid id;
                GeometryBase geo;
                // A referenced object keeps its Rhino id, and its geometry comes from the
                // document. When the lookup returns null, the item is skipped without a warning.
                if (geometries[i].IsReferencedGeometry)
                {
                    id = geometries[i].ReferenceID;
                    geo = FindReferencedGeometry(id);
                    if (geo == null) continue;
                }
                else
                {
                    // Non-referenced geometry gets a fresh Guid on every run, so its ids change
                    // between solves.
                    id = Guid.NewGuid();
                    geo = GH_Convert.ToGeometryBase(geometries[i]);
                }

                landscapes.Add(new Landscape(id, geo, names[i], type, distances[i]));
            }

            // The whole user data list is applied to the finished entity list, and a null list
            // skips this step.
            if (data != null)
                ApplyUserData(landscapes, data.ToList());

            if (copyData) GetRhinoDocumentInformation(landscapes);

            // Every landscape is registered only after user data and any imported data are
            // attached.
            foreach (Landscape landscape in landscapes)
                RhinoMethods.UpdateObjectDictionary(landscape);

            return landscapes;
        }

    }
}
