/*
 * Turns a list of footprint geometry into Footprint entities, and builds one Building for each
 * from the masses a ProgrammeByLayer supplies. SolveInstance gathers and checks the inputs, and
 * only when Run is true does it hand them to Compute. Compute wraps each geometry as a Footprint,
 * adds user data and optional Rhino document data, then maps the footprints to buildings in
 * parallel through ParallelBuilding. The parameter arrays are built once in the static constructor
 * and shared by every instance of the component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using BrariLor.Assemblies;
using BrariLor.Models.Areas;
using BrariLor.Models.Buildings;
using BrariLor.Models.Utilities;
using BrariLor.Utilities;
using JalvoNix.Extensions;

namespace BrariLor.Components.Buildings
{
    /// <summary>
    /// Grasshopper component that builds buildings from footprint geometry treated as floors, using
    /// the base class's geometry lookup, user data and document helpers.
    /// </summary>
    public class BuildingByFloorComponent : GeoEntityComponent
    {
        /// <summary>
        /// Shared by all instances and filled once by the static constructor. SolveInstance reads
        /// inputs by name, so their order here only sets how they appear on the component.
        /// </summary>
        private static readonly ParamDefinition[] inputs;
        private static readonly ParamDefinition[] outputs;

        //Id
        public override Guid ComponentGuid => new("9245ABDC-3721-434F-B356-682A46310E91");
        public override GH_Exposure Exposure => GH_Exposure.primary;

        //Methods
        public BuildingByFloorComponent() : base
            (
                //Naming
                "BuildingByFloor",
                "BuildingByFloor",
                @"Create UIM Building Entity from geometry that serve as Floors. 

The Rhino Geometry that the user creates will be used to generate 
the Building Entity but does not automatically create the massing itself. 

A UIM Building is a composite of different Rhino Geometry and UIM Entities. 
It is a powerful reporting entity.",
                
                //Default Grasshopper tab
                AssemblyGlobals.Name,
                "Buildings"
            )
        { }

        //I/O
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // All three of these inputs are marked Optional in their definitions, so this check is
            // what makes them required. If any one fails, the solve stops with a warning.
            if (!Params.GetDataList(DA, "Footprint Geometry", out IList<IGH_GeometricGoo> geometries) || !Params.GetData(DA, "Run", out bool? runCommand) ||
                !Params.GetData(DA, "Programme By Layer", out ProgrammeByLayer programme))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Inputs Geometry and Run failed to collect data");
                return;
            }

            // The optional inputs use the TryGet helpers. A false result ends the solve without
            // adding a message of its own.
            if (!Params.TryGetDataList(DA, "Name", out IList<string> name)) return;
            if (!Params.TryGetDataList(DA, "User Data", out IList<Userdata> userdata)) return;
            if (!Params.TryGetData(DA, "Import Data", out bool? importData)) return;

            // Compute reads names[i] for every geometry index, so the name list is passed through
            // CheckListsLength against the geometries before any indexing.
            name = CheckListsLength(name, geometries);

            // Run is a nullable bool. Null or false skips all work and sets no outputs, so nothing
            // is built until the user sets it to true.
            if (runCommand != null && runCommand == true)
            {
                // A missing Import Data value counts as false.
                var importInformation = importData != null && (bool)importData;
                var footprints = Compute(geometries, name, userdata, programme, importInformation, out List<Building> buildings, out List<string> logs);
                // Entries in the log come from the mass lookup in Compute. Any number of entries
                // gives one warning, and the entries themselves go to the Log output.
                if (logs.Count > 0) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "There are invalid masses for this component. See log.");

                DA.SetDataList(0, footprints);
                DA.SetDataList(1, buildings);
                DA.SetDataList(2, logs);
            }
        }

        /// <summary>
        /// Returns the footprints and fills the buildings list so that building i belongs to
        /// footprint i. The logs list comes straight from the mass lookup.
        /// </summary>
        private List<Footprint> Compute(IList<IGH_GeometricGoo> geometries, IList<string> names, IList<Userdata> data,
            ProgrammeByLayer programme, bool copyData, out List<Building> buildings, out List<string> logs)
        {
            var footprints = new List<Footprint>();
            for (var i = 0; i < geometries.Count; i++)
            {
                Guid id;
                GeometryBase geo;
                if (geometries[i].IsReferencedGeometry)
                {
                    id = geometries[i].ReferenceID;
                    geo = FindReferencedGeometry(id);
                    // A referenced item whose Rhino object can't be found is skipped. For example,
                    // with three geometries where the second is missing, you get two footprints
                    // named names[0] and names[2], because the index still follows the input list.
                    if (geo == null) continue;
                }
                else
                {
                    // Geometry made inside Grasshopper has no document object, so it gets a new id
                    // on every solve.
                    id = Guid.NewGuid();
                    geo = GH_Convert.ToGeometryBase(geometries[i]);
                }
                footprints.Add(new Footprint(id, geo, names[i]));
            }
            // User data, and document data when requested, are put on the footprints before any
            // building is made from them.
            if (data != null) ApplyUserData(footprints, data.ToList());
            if (copyData) GetRhinoDocumentInformation(footprints);

            // Masses depend only on the programme, not on any footprint, so they are computed once
            // and shared by all the parallel calls below.
            var masses = Mass.GetMassByBuildingProgramme(programme, out logs, false);
            // AsOrdered keeps the output in footprint order despite the parallel run. A footprint
            // that yields no floors gives a null entry rather than being dropped, so the two lists
            // stay the same length.
            buildings = footprints.AsParallel().AsOrdered().Select(x => ParallelBuilding(x, masses, programme)).ToList();

            return footprints;
        }

        /// <summary>
        /// Gets this footprint's floors from the shared mass list and returns null if
        /// GetFloorMass2d returns null. On success the footprint first takes the building's
        /// information, and only then is it passed to RhinoMethods.UpdateObjectDictionary, so that
        /// update sees the new information.
        /// </summary>
        public Building ParallelBuilding(Footprint footprint, List<Mass> masses, ProgrammeByLayer programme)
        {
            var floors = footprint.GetFloorMass2d(masses, programme);
            var building = floors != null ? new Building(floors) : null;
            if (building == null) return null;
            footprint.UpdateBuildingInformation(building);
            RhinoMethods.UpdateObjectDictionary(footprint);
            return building;
        }

        /// <summary>
        /// Runs once, before the type is first used. Import Data, Programme By Layer and Run keep
        /// Grasshopper's default item access, so each gives one value per solve, while the other
        /// inputs are lists.
        /// </summary>
        static BuildingByFloorComponent()
        {
            inputs = new ParamDefinition[]
            {
                new 
                (
                    new Grasshopper.Kernel.Parameters.Param_Geometry
                    {
                        Name = "Footprint Geometry",
                        NickName = "G", 
                        Description = "Required Geometry Input: Closed Curve, Open Surface or Open Mesh.",
                        Access = GH_ParamAccess.list,
                        Optional = true
                    }
                ),
                new
                (
                    new Grasshopper.Kernel.Parameters.Param_String
                    {
                        Name = "Name",
                        NickName = "N",
                        Description = 
@"Optional input: STRING text. 
Renames the default UIM entity name.",
                        Access = GH_ParamAccess.list,
                        Optional = true
                    }
                ),
                new
                (
                    new Params.Utilities.UserdataParam
                    {
                        Name = "User Data",
                        NickName = "D",
                        Description = 
@"Optional input: UIM Userdata component. 
Adds custom KEY:VALUE data to the entities.",
                        Access = GH_ParamAccess.list,
                        Optional = true
                    }
                ),
                new
                (
                    new Grasshopper.Kernel.Parameters.Param_Boolean
                    {
                        Name = "Import Data",
                        NickName = "I",
                        Description = 
@"Optional input: Boolean True/False. Set to ""true"" to read the internal rhino objects' user data and add them to the entities.",
                        Optional = true
                    }
                ),
                new
                (
                    new Params.Buildings.ProgrammeByLayerParam
                    {
                        Name = "Programme By Layer",
                        NickName = "P",
                        Description = @"Required input: It takes the Output from UIM Component Programme by Layer.",
                        Optional = true
                    }
                ),
                new
                (
                    new Grasshopper.Kernel.Parameters.Param_Boolean
                    {
                        Name = "Run",
                        NickName = "R",
                        Description = @"Required input: Boolean True/False. Set to ""true"" to run the component.",
                        Optional = true
                    }
                )
            };

            // The order here fixes the output indexes SolveInstance writes to: Footprints at 0,
            // Buildings at 1 and Log at 2.
            outputs = new ParamDefinition[]
            {
                new
                (
                    new Params.Areas.FootprintParam
                    {
                        Name = "Footprints",
                        NickName = "F",
                        Description = "New UIM Footprint Entity that is created.",
                        Access = GH_ParamAccess.list
                    }
                ),
                new
                (
                    new Params.Areas.BuildingParam
                    {
                        Name = "Buildings",
                        NickName = "B",
                        Description =
@"New UIM Building that is created. 
With this output, you can connect to the DecomposeBuilding component to extract Floors.",
                        Access = GH_ParamAccess.list
                    }
                ),
                new
                (
                    new Grasshopper.Kernel.Parameters.Param_String
                    {
                        Name = "Log",
                        NickName = "L",
                        Description = 
@"Shows the ID of wrong geometry.
Geometry must be OPEN breps or meshes",
                        Access = GH_ParamAccess.list
                    }
                )
            };
        }
    }
}
