/*
 * Builds Infrastructure entities from a list of geometries, one shared type string, and per-item
 * names and buffer distances. SolveInstance reads and checks the inputs and aligns the per-item
 * lists with the geometry list through CheckListsLength. Only when Run is true does it call
 * Compute and write the result to the single output. Compute takes the Rhino object id and
 * document geometry for referenced input, or a fresh Guid for Grasshopper-made input. It then
 * applies user data, optionally imports Rhino object data, and registers each entity through
 * RhinoMethods.UpdateObjectDictionary.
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
    /// Uses the lookup and data helpers it calls from GeoEntityComponent and supplies its own
    /// parameter tables, SolveInstance and Compute.
    /// </summary>
    public class InfrastructureComponent : GeoEntityComponent
    {
        /// <summary>
        /// SolveInstance looks inputs up by Name, so a renamed Name here must also change there.
        /// Every entry is Optional to Grasshopper, and the required Geometry, Type and Run are
        /// enforced in code instead. Type sets no Access, so it is read as one item and given to
        /// every entity.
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
        Name = "Type Infrastructure",
        NickName = "T",
        Description = "Required input String: Type of infrastructure.",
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
        /// This is the single list output, and its NickName is the first letter of _Output, so
        /// "Infrastructure" gives "I".
        /// </summary>
        private static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
             new ParamDefinition(
              new InfrastructureParam()
              {
                  Name = _Output,
                  NickName = _Output.Substring(0,1),
                  Description = "Output Infrastructure",
                  Access = GH_ParamAccess.list
              }
           ),

        };

        /// <summary>
        /// Serves as both the output's Name and the key passed to DA.SetDataList, which keeps the
        /// two in step.
        /// </summary>
        private const string _Output = "Infrastructure";

        /// <summary>
        /// Saved Grasshopper definitions find the component by this value, so it must not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("2F9C05F4-3B51-479D-A87F-72AF81625402");
        public override GH_Exposure Exposure => GH_Exposure.primary;

        public InfrastructureComponent() : base("Infrastructure", "Infrastructure", "Create an Infrastructure entity. \nThis can be any type of infrastructure that you define yourself. \n\nExamples are: Electricity, Telephone, Gas, Water, Sewage, Lighting, Internet, etc. \nFor some examples, this allows you to assign points to be light pole connections, or a curve/surface/mesh to be a water retention pond. \n\nThe geometry types can be Points, Curves, Lines, open Surfaces or open Meshes. \nThe geometry can also be 3-dimensional; it does not need to be coplanar. \nThe geometry input can be either (1) Rhino rh_Geometry or (2) Grasshopper gh_geometry. \nIf Rhino geometry is selected, the entity uses the Rhino GUID. \nIf Grasshopper geometry is selected, the entity uses a new UUID.", AssemblyGlobals.Name, "Elements")
        {

        }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If any of Geometry, Type or Run fails to collect, the component shows a warning and
            // outputs nothing.
            if (!Params.GetDataList(DA, "Geometry", out IList<IGH_GeometricGoo> geos)
                || !Params.GetData(DA, "Type Infrastructure", out string type)
                || !Params.GetData(DA, "Run", out bool? run))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Inputs Geometry, Type and Run failed to collect data");
                return;
            }

            // A failed optional input ends the solve without output or a message from this method.
            if (!Params.TryGetDataList(DA, "Name", out IList<string> names)) return;
            if (!Params.TryGetDataList(DA, "Buffer offset distance", out IList<double> distances)) return;
            if (!Params.TryGetDataList(DA, "User Data", out IList<Userdata> data)) return;
            if (!Params.TryGetData(DA, "Import Data", out bool? importProperties)) return;

            // Compute indexes names[i] and distances[i] for each geometry index, so both lists are
            // aligned with geos first.
            names = CheckListsLength(names, geos);
            distances = CheckListsLength(distances, geos);

            bool copyData = importProperties.HasValue ? importProperties.Value : false;

            // When Run is null or false, the computation is skipped.
            if (run == true)
            {
                List<Infrastructure> infrastructures = Compute(geos, names, data, type, distances, copyData);
                DA.SetDataList(_Output, infrastructures);
            }
        }

        /// <summary>
        /// Requires names and distances to hold at least geometries.Count entries. For example,
        /// with three geometries where the second is a referenced object that is no longer found,
        /// the result holds two entities built from index 0 and index 2.
        /// </summary>
        public List<Infrastructure> Compute(IList<IGH_GeometricGoo> geometries, IList<string> names, IList<Userdata> data, string type, IList<double> distances, bool copyData)
        {
            List<Infrastructure> infrastructures = new List<Infrastructure>();

            for (int i = 0; i < geometries.Count; i++)
            {
                Guid id;
                GeometryBase geo;
                // A referenced object keeps its document id and uses the geometry fetched by that
                // id. When the lookup returns null, the item is dropped silently.
                if (geometries[i].IsReferencedGeometry)
                {
                    id = geometries[i].ReferenceID;
                    geo = FindReferencedGeometry(id);
                    if (geo == null) continue;
                }
                else
                {
                    // Grasshopper-made geometry has no document id, so each run of Compute gives
                    // it a new Guid.
                    id = Guid.NewGuid();
                    geo = GH_Convert.ToGeometryBase(geometries[i]);
                }

                infrastructures.Add(new Infrastructure(id, geo, names[i], type, distances[i]));
            }

            // User data is applied once all entities exist, and a null list skips this step.
            if (data != null)
                ApplyUserData(infrastructures, data.ToList());

            if (copyData) GetRhinoDocumentInformation(infrastructures);

            // Registration runs last, after user data and any imported Rhino data are attached.
            foreach (Infrastructure infra in infrastructures)
                RhinoMethods.UpdateObjectDictionary(infra);

            return infrastructures;
        }

    }
}
