/*
 * Builds one City model from Rhino document objects that carry UIM data. SolveInstance keeps only
 * the inputs referenced from the Rhino document and reads the UIM dictionary of each one by its
 * object id. It recreates an entity from every dictionary it finds, sorts those entities into
 * per-type lists with EntityUtil.DivideByType, and passes the lists to the City constructor.
 * Objects without a dictionary are skipped. When no referenced object is supplied, nothing is
 * written to the City output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrariLor.Assemblies;
using BrariLor.Models;
using BrariLor.Models.Areas;
using BrariLor.Models.Cities;
using BrariLor.Models.Elements;
using BrariLor.Params.Cities;
using BrariLor.Utilities;
using JalvoNix.Extensions;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using UIM;

namespace BrariLor.Components.Utilities
{
    public class RhinoDocCityImporterComponent : FilterComponent
    {
        public RhinoDocCityImporterComponent() : base("RhinoDocCityImporter", "RhinoDocCityImporter", "Use this component to create a new UIM City object \nfrom a set of Rhino Geometries that already have UIM Data on them. \nWith the new UIM City object, you can either: \n1. Decompose it, or \n2. Exporter it to a UIM.json file, which can be viewed in the BELVEVIK Dashboard.", AssemblyGlobals.Name, "uimData RhinoDoc")
        { }

        /// <summary>
        /// SolveInstance fetches each input by its Name, so renaming a parameter here also needs
        /// the matching string in SolveInstance changed.
        /// </summary>
        private static readonly ParamDefinition[] inputs = {
            new ParamDefinition(new Param_Geometry()
            {
                Name = "RhinoObj",
                NickName = "R",
                Description = "Required Input: List of RhinoDoc Objects. \nIf this geometry was created or updated by a UIM Entity, \nit should have UIM data attached to it. Right click to refresh.",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
            new ParamDefinition(new MetadataParam()
            {
                Name = "Metadata",
                NickName = "M",
                Description = "Attatch project metadata.",
                Optional = true
            }),
            new ParamDefinition(new Param_Boolean()
            {
                Name = "Sync",
                NickName = "S",
                Description = "Click on the button to refresh the view.",
                Optional = true,
            }),
        };

        private static readonly ParamDefinition[] outputs = {
            new ParamDefinition(new CityParam()
            {
                Name = "City",
                NickName = "C",
                Description = "A UIM City object that can be (1) Decomposed or (2) Exported to a UIM.json file."
            }),
        };

        public override Guid ComponentGuid => new Guid("A81E9DB8-374E-487D-A446-04408E4692CD");
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;
        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Fetch Inputs
            if (!Params.GetDataList(DA, "RhinoObj", out IList<IGH_GeometricGoo> rhinoObjs))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input RhinoObj failed to collect data");
                return;
            }
            // Metadata and Sync come back nullable; a null Metadata is replaced below, and a null
            // Sync triggers the scheduled re-solve.
            if (!Params.TryGetData(DA, "Metadata", out Metadata? metadata)) return;
            if (!Params.TryGetData(DA, "Sync", out bool? sync)) return;

            // With no Metadata wired, the City still gets an empty Metadata object rather than
            // null.
            Metadata md = metadata ?? new Metadata();

            // Only geometry referenced from the Rhino document has a ReferenceID to look up, and
            // geometry made inside Grasshopper is dropped. For example, 3 referenced breps plus 2
            // internal curves give 3 guids.
            List<Guid> guids = rhinoObjs.Where(x => x.IsReferencedGeometry).Select(x => x.ReferenceID).ToList();

            List<GeoEntity> entities = new List<GeoEntity>();

            if (guids.Count > 0)
            {
                // While Sync has no value, another solution is scheduled 5 ms ahead with
                // AddButtonObject as the callback Grasshopper runs before it. Once Sync carries a
                // value, this scheduling stops.
                if (!sync.HasValue)
                {
                    OnPingDocument().ScheduleSolution(5, AddButtonObject);
                }

                foreach (Guid id in guids)
                {
                    ArchivableDictionary? dictUim = default;
                    // dictUim stays null for an object with no UIM data, so entities can end up
                    // shorter than guids.
                    RhinoMethods.GetStandardsById(id, out dictUim);
                    if (dictUim != null) entities.Add(EntityUtil.RecreateUimEntity(dictUim));
                }

                //Recreate Entities
                EntityUtil.DivideByType(entities,
                out List<Plan> plans,
                out List<District> districts,
                out List<Block> blocks,
                out List<Plot> plots,
                out List<Footprint> footprints,
                out List<Mobility> mobilityElements,
                out List<Infrastructure> infraElements,
                out List<Landscape> landElements,
                out List<Streetscape> streetElements);

                // The lists come straight from DivideByType. The arguments without names,
                // including the two trailing false flags, depend on the constructor's parameter
                // order.
                City city = new City(EntityUtil.GetIdentifier(),
                    name: null,
                    footprints: footprints,
                    mobilityElements,
                    plots: plots,
                    blocks: blocks,
                    districts: districts,
                    plans,
                    infraElements,
                    landElements,
                    streetElements,
                    metadata: md,
                    false,
                    false);

                // Index 0 is the City parameter, the only entry in outputs.
                DA.SetData(0, city);
            }
        }
    }
}
