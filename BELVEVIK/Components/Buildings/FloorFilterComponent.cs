/*
 * Filters floor entities by programme name and splits each kept floor into four parallel output
 * trees: geometry, centroid, area and programme. Each solve flattens the incoming tree to collect
 * the distinct programme names. It refills the inherited Keys list with "All" followed by those
 * names and, depending on Update, schedules the inherited UpdateUimValueList and AddButtonObject
 * callbacks on the document. It then walks the input branches by index, keeps floors whose name is
 * in the active filter and writes them to outputs renumbered {0}, {1} and so on. When no floors
 * arrive, nothing is output.
 */
using Grasshopper.Kernel;
using BrariLor.Assemblies;
using BrariLor.Models.Buildings;
using BrariLor.Params.Areas;
using JalvoNix.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariLor.Components.Buildings
{
    public class FloorFilterComponent : FilterComponent
    {
        /// <summary>
        /// Grasshopper identifies this component by this GUID in saved definitions, so changing it
        /// breaks files that already contain the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("120139B5-418B-46AE-9650-9503F9ED7E98");
        /// <summary>
        /// Primary exposure places the component in the first section of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;

        public FloorFilterComponent() : base("FloorFilter", "FloorFilter", "Filter UIM Floor Entities based on their programme name. " +
            $"\nThis is the same thing as space Use.", AssemblyGlobals.Name, "Buildings") { }

        /// <summary>
        /// SolveInstance reads these inputs by name, so renaming one here breaks the lookups. All
        /// three are Optional, so an empty input reaches the solve instead of being flagged by
        /// Grasshopper first.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        [
            new ParamDefinition(new FloorParam()
            {
                Name = "Floor",
                NickName = "F",
                Description = "Required input: UIM Floor Entity as a DataTree.",
                Access = GH_ParamAccess.tree,
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String()
            {
                Name = "Programme Name",
                NickName = "N",
                Description = "The value list is generated automatically.",
                Optional = true
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Boolean()
            {
                Name = "Update",
                NickName = "U",
                Description = "Click on the button to update the list.",
                Optional = true
            }),
        ];

        /// <summary>
        /// SolveInstance writes these outputs by index 0 to 3 in this order, so reordering them
        /// changes which tree lands on which output.
        /// </summary>
        private static readonly ParamDefinition[] outputs =
        [
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Geometry()
            {
                Name = "Geometry",
                NickName = "G",
                Description = "Surface Geometry of the Floor that matches the filter of programme_name."
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Point()
            {
                Name = "Centroid",
                NickName = "C",
                Description = "Centroid of the Floor surface geometry within the UIM Floor Entity."
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number()
            {
                Name = "Area",
                NickName = "A",
                Description = "Area of the Floor surface geometry within the UIM Floor Entity."
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String()
            {
                Name = "Programme",
                NickName = "P",
                Description = "Output: String text. Programme Name of the Floor use."
            }),
        ];

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Get Inputs
            if (!DA.GetDataTree("Floor", out Grasshopper.Kernel.Data.GH_Structure<Floor> floorTree)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Inputs Floor and Update failed to collect data"); return; }

            // If either helper reports failure, the solve stops quietly, with no message and no
            // outputs.
            if (!Params.TryGetData(DA, "Programme Name", out string? programmeName)) return;
            if (!Params.TryGetData(DA, "Update", out bool? update)) return;

            // Keys is rebuilt from "All" on every solve, so names from an earlier input don't
            // linger in the list.
            Keys = new List<string> { "All" };

            // AllData(true) flattens every branch and skips null items. This flat list is only
            // used to gather names; the filtering below walks the original branches.
            var existingValues = floorTree.AllData(true).ToList();
            var floorList = new List<Floor>();
            foreach (var goo in existingValues)
            {
                // Each goo is cast to Floor so that its ProgrammeName can be read for the key
                // list.
                goo.CastTo(out Floor floor);
                floorList.Add(floor);
            }

            // With no floors, everything below is skipped and all four outputs stay unset.
            if (floorList != null && floorList.Count > 0)
            {
                var geo = new Grasshopper.DataTree<Rhino.Geometry.GeometryBase>();
                var centroid = new Grasshopper.DataTree<Rhino.Geometry.Point3d>();
                var area = new Grasshopper.DataTree<double>();
                var programme = new Grasshopper.DataTree<string>();

                //UpdateList value list
                var uniqueList = floorList.Select(x => x.ProgrammeName).ToHashSet().ToList();
                // A null Update (nothing connected) adds the names to Keys and schedules both
                // callbacks 5 ms after this solution. They run outside the current solve rather
                // than inside it.
                if (update == null)
                {
                    Keys.AddRange(uniqueList);
                    OnPingDocument().ScheduleSolution(5, UpdateUimValueList);
                    OnPingDocument().ScheduleSolution(5, AddButtonObject);
                }
                else
                {
                    // True rebuilds Keys and only refreshes the value list, without adding another
                    // button. False leaves Keys as just "All" and schedules nothing.
                    if ((bool)update!)
                    {
                        Keys = ["All"];
                        Keys.AddRange(uniqueList);
                        OnPingDocument().ScheduleSolution(5, UpdateUimValueList);
                    }
                }


                // The filter starts as every distinct name, which is what the "All" choice keeps.
                var listToFilter = uniqueList;
                for (int i = 0; i < floorTree.Branches.Count; i++)
                {
                    // Output paths are renumbered by branch index, so an input branch at {2;1}
                    // that comes first is written to {0}.
                    var path = new Grasshopper.Kernel.Data.GH_Path(i);
                    // Any other value narrows the filter to that single entry, and a null name
                    // then matches only floors whose ProgrammeName is null. Example: with
                    // "Retail", branches [Office, Retail] and [Retail] both give [Retail].
                    if (programmeName != "All")
                        listToFilter = [programmeName];

                    var _geo = new List<Rhino.Geometry.GeometryBase>();
                    var _centroid = new List<Rhino.Geometry.Point3d>();
                    var _area = new List<double>();
                    var _programme = new List<string>();

                    foreach (var floor in floorTree[i])
                    {
                        // A kept floor adds all four values at once, so the four lists stay
                        // aligned index by index.
                        if (listToFilter.Contains(floor.ProgrammeName))
                        {
                            _geo.Add(floor.Geometry);
                            _centroid.Add(floor.Centroid);
                            _area.Add(floor.Area);
                            _programme.Add(floor.ProgrammeName);
                        }
                    }

                    // Each branch is appended at the same path in all four trees, keeping the
                    // outputs parallel.
                    geo.AddRange(_geo, path);
                    centroid.AddRange(_centroid, path);
                    area.AddRange(_area, path);
                    programme.AddRange(_programme, path);
                }

                // These indices follow the order of the outputs array.
                DA.SetDataTree(0, geo);
                DA.SetDataTree(1, centroid);
                DA.SetDataTree(2, area);
                DA.SetDataTree(3, programme);
            }
        }
    }
}
