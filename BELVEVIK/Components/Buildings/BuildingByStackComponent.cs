/*
 * Turns footprint geometry and building masses into footprint entities and buildings sliced by a
 * programme stack. SolveInstance collects the required inputs and the optional ones (names, user
 * data, import flag, two tolerances), then pads names to the geometry count. It does nothing
 * further unless Run is true. Compute wraps each geometry in a Footprint, adds user data and
 * optionally Rhino document data, and converts the masses once into Mass objects plus log strings.
 * It then builds one building per footprint in parallel. ParallelBuilding changes each footprint
 * it handles: it sets the tolerance, derives floors and writes the building information back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using BrariLor.Assemblies;
using BrariLor.Utilities;
using BrariLor.Params.Buildings;
using BrariLor.Models.Buildings;
using BrariLor.Models.Areas;
using BrariLor.Params.Areas;
using BrariLor.Params.Utilities;
using BrariLor.Params;
using BrariLor.Models.Utilities;
using BrariLor.Models;
using JalvoNix.Extensions;

namespace BrariLor.Components.Buildings
{
    /// <summary>
    /// Writes footprints, buildings and log strings to outputs 0, 1 and 2, the same order as the
    /// outputs array.
    /// </summary>
    public class BuildingByStackComponent : GeoEntityComponent
    {
        /// <summary>
        /// Every input is marked Optional, including the ones described as required. SolveInstance
        /// enforces the required ones itself and refers to each input by its Name string, so a
        /// renamed input needs the same change there.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new Param_Geometry
            {
                Name = "Footprint Geometry",
                NickName = "G",
                Description = "Required Geometry Input: Closed Curve, Open Surface or Open Mesh.",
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
                Optional = true
            }),
            new ParamDefinition(new Param_Boolean
            {
                Name = "Import Data",
                NickName = "I",
                Description = "Optional input: Boolean True/False. Set to \"true\" to read the internal rhino objects' user data and add them to the entities.",
                Optional = true
            }),
            new ParamDefinition(new Param_Geometry
            {
                Name = "Building Mass",
                NickName = "B",
                Description = "Required Geometry input: Surfaces, Boxes, Extrusions, or Meshes. \n\nThere can be multiple massing objects stacked together, \nthey do not need to be joined or unioned. \n\nNote: The massing does not need to be the full height of Programme Stack, \nbut the Massing heights will need to match the Programme Stack.\n\nExample: \nif you have a programme stack of 5 floors * 4.0m floor-to-floor height, \nthe Massing should match the Programme Stack of 20m in total height \nto have the proper per floor ceiling clearance.",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
            new ParamDefinition(new ProgrammeByStackParam
            {
                Name = "Programme By Stack",
                NickName = "P",
                Description = "Required input: \nThis is the ProgrammeStack output from the UIM component ProgrammeStack.",
                Optional = true
            }),
            new ParamDefinition(new Param_Number
            {
                Name = "Tolerance",
                NickName = "T",
                Description = "Optional input: User input to move a bit the cut planes up or down to solve complex buildings.\nDefault value is 0.05.",
                Optional = true
            }),
            new ParamDefinition(new Param_Number
            {
                Name = "Floor Tolerance",
                NickName = "FT",
                Description = "Optional input: Remove floors too close to the top of a group of masses.\nBy default is about 2 meter.\nNote it uses the footprint as element to merge masses and get a unique bbox.",
                Optional = true
            }),
            new ParamDefinition(new Param_Boolean
            {
                Access = GH_ParamAccess.item,
                Name = "Run",
                NickName = "R",
                Description = "Required input: Boolean True/False. Set to \"true\" to run the component.",
                Optional = true
            })
        };
        /// <summary>
        /// SolveInstance writes these by position, so reordering this array changes which data
        /// lands on which output.
        /// </summary>
        private static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition(new FootprintParam
            {
                Name = "Footprints",
                NickName = "F",
                Description = "New UIM Footprint Entity that is created.",
                Access = GH_ParamAccess.list,
            }),
            new ParamDefinition(new BuildingParam
            {
                Name = "Buildings",
                NickName = "B",
                Description = "New UIM Building is created. \nWith this output, you can connect to the DecomposeBuilding component to extract Floors.",
                Access = GH_ParamAccess.list,
            }),
             new ParamDefinition(new Param_String
            {
                Description = "Shows the ID of wrong geometry.\nGeometry must be OPEN breps or meshes",
                Name = "Log",
                NickName = "L",
                Access = GH_ParamAccess.list
            }),
        };
        public override Guid ComponentGuid => new Guid("E56718DD-5AFA-4933-B21E-064A460CBC38");
        public override GH_Exposure Exposure => GH_Exposure.primary;
        public BuildingByStackComponent() : base("BuildingByStack", "BuildingByStack",
            "Create UIM Building Entity by combining with the ProgrammeStack component. \n" +
            "It creates a programmatic use stack based on: \n" +
            "(1) Programme Name, \n" +
            "(2) Number of Floors, and \n" +
            "(3) Floor-to-Floor Height. \n\n" +
            "This allows you to create all the urban massing together on a layer and \n" +
            "the Programme Stack will slice the Massing according to the Programme Stack. \n\n" +
            "A UIM Building  is a composite of different Rhino Geometry and UIM Entities. \n" +
            "It is a powerful reporting entity.\n" +
            "This component excludes floors that are too close to the top of a mass. \n" +
            "The constraint is the height of the floor defined by the programme.", AssemblyGlobals.Name, "Buildings") { }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Footprint geometry, programme stack, masses and Run are mandatory: if any of them
            // fails, one error message is raised and the solve stops.
            if (!Params.GetDataList(DA, "Footprint Geometry", out IList<IGH_GeometricGoo> geometries) ||
                !Params.GetData(DA, "Programme By Stack", out ProgrammeByStack programme) ||
                !Params.GetDataList(DA, "Building Mass", out IList<GeometryBase> masses) ||
                !Params.GetData<bool>(DA, "Run", out bool? run))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Inputs Geometry, Programme By Stack, Building Mass and Run failed to collect data");
                return;
            }

            // A failing optional input ends the solve silently, with no runtime message and no
            // outputs set.
            if (!Params.TryGetDataList(DA, "Name", out IList<string> names)) return;
            if (!Params.TryGetDataList(DA, "User Data", out IList<Userdata> data)) return;
            if (!Params.TryGetData<bool>(DA, "Import Data", out bool? copyData)) return;
            if (!Params.TryGetData<double>(DA, "Tolerance", out double? tolerance)) return;
            if (!Params.TryGetData<double>(DA, "Floor Tolerance", out double? floorTolerance)) return;

            // Gives names the same length as geometries so that names[i] in Compute can be indexed
            // for every geometry.
            names = CheckListsLength(names, geometries);
            // A missing Import Data value counts as false.
            bool copy = copyData == null ? false : (bool)copyData;

            // Run is nullable; null and false both skip the work and leave every output empty.
            if (run == true)
            {
                // Missing tolerances fall back to 0.05 for the cut planes and 2 for the floor
                // tolerance.
                var footprints = Compute(geometries, names, data, masses, tolerance == null ? 0.05 : (double)tolerance, floorTolerance == null ? 2 : (double)floorTolerance, programme, copy, out List<Building> buildings, out List<string> logs);

                DA.SetDataList(0, footprints);
                // Footprints whose floors could not be derived give null buildings, which are
                // dropped here. The Buildings list can then be shorter than Footprints, so equal
                // positions no longer pair up.
                DA.SetDataList(1, buildings.Where(x => x != null));
                DA.SetDataList(2, logs);
            }
        }
        /// <summary>
        /// Returns one footprint per usable geometry and passes out the buildings (possibly null)
        /// in the same order, plus the mass conversion logs.
        /// </summary>
        private List<Footprint> Compute(IList<IGH_GeometricGoo> geometries, IList<string> names, IList<Userdata> data, IList<GeometryBase> geoMasses, double tol, double floorTol, ProgrammeByStack programme, bool copyData, out List<Building> buildings, out List<string> logs)
        {
            var footprints = new List<Footprint>();
            for (int i = 0; i < geometries.Count; i++)
            {
                Guid guid;
                GeometryBase geo;
                // Referenced geometry keeps its Rhino object ID. If that object cannot be found,
                // no footprint is made and later footprints shift down, while names[i] still
                // follows the input index.
                if (geometries[i].IsReferencedGeometry)
                {
                    guid = geometries[i].ReferenceID;
                    geo = FindReferencedGeometry(guid);
                    if (geo == null) continue;
                }
                else
                {
                    // Geometry made inside Grasshopper has no Rhino object, so it gets a fresh ID
                    // on each solve.
                    guid = Guid.NewGuid();
                    geo = GH_Convert.ToGeometryBase(geometries[i]);
                }
                footprints.Add(new Footprint(guid, geo, names[i]));
            }

            // User data and document data are applied only after the loop, so they see the final
            // list of footprints.
            if (data != null) ApplyUserData(footprints, data.ToList());
            if (copyData) GetRhinoDocumentInformation(footprints);

            // Masses are converted once and the same list is shared by every footprint's floor
            // calculation.
            var masses = Mass.GetMassByGeometry(geoMasses.ToList(), out logs);

            // AsOrdered keeps buildings[i] paired with footprints[i] even though the footprints
            // are processed on several threads at once.
            buildings = footprints.AsParallel().AsOrdered().Select(x => ParallelBuilding(x, masses, tol, floorTol, programme)).ToList();

            return footprints;
        }
        /// <summary>
        /// Returns null when the programme stack yields no floors for this footprint; in that case
        /// the footprint is left without building information.
        /// </summary>
        public Building ParallelBuilding(Footprint footprint, List<Mass> masses, double tol, double floorTol, ProgrammeByStack programme)
        {
            // The tolerance has to be stored on the footprint before the floors are derived,
            // because GetFloorFromProgrammeStack is called on the same footprint.
            footprint.Tolerance = tol;
            var floors = footprint.GetFloorFromProgrammeStack(masses, programme, floorTol);
            var building = floors != null ? new Building(floors) : null;
            if (building == null) return null;

            // Runs only once a building exists, so footprints without floors never have their
            // building information or object dictionary entry updated.
            footprint.UpdateBuildingInformation(building);
            RhinoMethods.UpdateObjectDictionary(footprint);

            return building;
        }
    }
}
