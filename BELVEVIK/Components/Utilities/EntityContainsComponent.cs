/*
 * Filters a list of geo entities down to those whose chosen attribute text contains a search
 * string. It returns the matches as parallel lists of geometry, centroid, attribute value and
 * entity, plus a readable query text. SolveInstance collects the inputs. When the Update input has
 * no value or is true, it rereads the first entity's keys, takes the first search key as the
 * attribute, and schedules UpdateUimValueList to rebuild a value list wired into the Attribute
 * input. Keys and InputEntityName are shared with that callback, so SolveInstance sets them before
 * scheduling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;
using BrariLor.Assemblies;
using BrariLor.Models;
using JalvoNix.Extensions;

namespace BrariLor.Components.Utilities
{
    /// <summary>
    /// This entity filter component uses search key words to match UimEntities with the query. 
    /// </summary>
    public class EntityContainsComponent : FilterComponent
    {
        /// <summary>
        /// Collection of input parameter definitions.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new Param_GenericObject { Name = "Entities", NickName = "E", Description = "Required input: UIM Entity.", Access = GH_ParamAccess.list, Optional = true }),
            new ParamDefinition(new Param_String { Name = "Attribute", NickName = "A", Description = "It is generated automatically.", Optional = true }),
            new ParamDefinition(new Param_String { Name = "Value", NickName = "A", Description = "Required input: String (text) or Integer (whole number) or Float (decimal place). \nThis Value will work in combination with the operator to filter the Entities by Attribute.", Optional = true }),
            new ParamDefinition(new Param_Boolean { Name = "Update", NickName = "U", Description = "Click on the button to update the list.", Optional = true })
        };

        /// <summary>
        /// Collection of output parameter definitions.
        /// </summary>
        private static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition(new Param_GenericObject { Name = "Query", NickName = "Q", Description = "Shows what Query was created."}),
            new ParamDefinition(new Param_Geometry { Name = "Geometry", NickName = "G", Description = "Geometry that is included in the Query. \nThis geometry can then be used for visualization or other operations.", Access = GH_ParamAccess.list }),
            new ParamDefinition(new Param_Point { Name = "Centroid", NickName = "C", Description = "Centroid of the Geometry that is included in the Query. \nThis can be used for placing texts or other items.", Access = GH_ParamAccess.list }),
            new ParamDefinition(new Param_GenericObject { Name = "Values", NickName = "V", Description = "Values included in the Query.", Access = GH_ParamAccess.list }),
            new ParamDefinition(new Param_GenericObject { Name = "Filtered Entities", NickName = "FE", Description = "Filtered list of UIM Entities that match the Query. \nThese are the equivalent to a True value from the query.", Access = GH_ParamAccess.list })
        };
        public override Guid ComponentGuid => new Guid("64F3F06D-90F1-4225-8580-DA6B6564B8F2");
        public override GH_Exposure Exposure => GH_Exposure.primary;
        /// <summary>
        /// Only keys in this list appear in the generated value list, and its first entry becomes
        /// the attribute whenever keys are reread, so replacing the list changes both.
        /// </summary>
        public List<string> SearchKeys { get; set; } = new List<string>() { "name", "uuid", "in_plan", "in_district", "in_block", "in_plot" };
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityContainsComponent"/> class.
        /// </summary>
        public EntityContainsComponent()
            : base("EntityContains", "EC", "This component allows you to search a value within the UIM Entity attributes.\nConnect a list of entities of the same type and click on update button to refresh the list with available query criteria.\nE.g. Extract mobility entities with uuid that contains 3699c843.\nNote, it is possible to add also a portion of the keyword.", AssemblyGlobals.Name, "Utilities")
        {
        }

        /// <inheritdoc/>
        protected override ParamDefinition[] Inputs
        {
            get
            {
                return inputs;
            }
        }

        /// <inheritdoc/>
        protected override ParamDefinition[] Outputs
        {
            get
            {
                return outputs;
            }
        }

        /// <inheritdoc/>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Both Entities and Value must deliver data; without a search string the solve stops
            // with an error and no outputs are set.
            if (!Params.GetDataList(DA, "Entities", out IList<Entity> entities) || !Params.GetData(DA, "Value", out string value))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Entities and Value failed to collect data");
                return;
            }
            // When reading Attribute or Update fails, the solve ends here without a message and
            // without outputs.
            if (!Params.TryGetData(DA, "Attribute", out string key))
            {
                return;
            }
            if (!Params.TryGetData(DA, "Update", out bool? update))
            {
                return;
            }
            List<GeoEntity> geoEntities = new List<GeoEntity>();
            // Any item that is not a GeoEntity, a null item included, aborts the whole solve, so
            // one foreign object in the list yields no outputs at all; the null-conditional lets
            // the message be built for a null item.
            foreach (Entity entity in entities)
            {
                if (entity as GeoEntity == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "There are not allowed BELVEVIK objects in input Entities: " + entity?.Name);
                    return;
                }
                geoEntities.Add(entity as GeoEntity);
            }
            // These four lists are filled together for each match, so the same index in each
            // refers to the same entity.
            List<string> values = new List<string>();
            List<GeometryBase> geometries = new List<GeometryBase>();
            List<GeoEntity> geoFiltEntities = new List<GeoEntity>();
            List<Point3d> points = new List<Point3d>();
            if (geoEntities.Count > 0)
            {
                // The first entity's type names the query and the value list; with an empty entity
                // list neither this name nor the keys are updated.
                InputEntityName = geoEntities[0].GetType().Name;
                if (!update.HasValue) // invoke during component instantiating
                {
                    Keys = geoEntities[0].Properties.Standards.Keys.ToList();
                    // With SearchKeys starting at "name" and keys [uuid, name, height], index is 1
                    // and key becomes "name"; if "name" is absent, IndexOf gives -1 and
                    // ElementAtOrDefault yields null.
                    int index = Keys.IndexOf(SearchKeys[0]);
                    key = Keys.ElementAtOrDefault(index);
                    // ScheduleSolution runs these callbacks before a later solution about 5 ms on,
                    // so the value list and button are added outside the current solve, while the
                    // key chosen above replaces the Attribute input for this run.
                    OnPingDocument().ScheduleSolution(5, UpdateUimValueList);
                    OnPingDocument().ScheduleSolution(5, AddButtonObject);
                }
                else if(update.Value ==true) // invoke during button clicks
                {
                    // A true Update rebuilds only the value list, since the button was added on
                    // instantiation; a false Update keeps the key coming from the Attribute input.
                    Keys = geoEntities[0].Properties.Standards.Keys.ToList();
                    int index = Keys.IndexOf(SearchKeys[0]);
                    key = Keys.ElementAtOrDefault(index);
                    OnPingDocument().ScheduleSolution(5, UpdateUimValueList);
                }
                foreach (GeoEntity geoEntity in geoEntities)
                {
                    if (geoEntity.Properties.Standards.ContainsKey(key))
                    {
                        try
                        {
                            string attributeValue= geoEntity.Properties.Standards.GetString(key) ?? string.Empty;
                            // The match is ordinal and case-sensitive: Value "3699c843" matches
                            // uuid "a3699c843f" but not "A3699C843F", and an empty Value matches
                            // every entity that has the key.
                            if (attributeValue.Contains(value))
                            {
                                geoFiltEntities.Add(geoEntity);
                                geometries.Add(geoEntity.Geometry);
                                values.Add(attributeValue);
                                points.Add(geoEntity.Centroid);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while reading or comparing one entity is reported and the
                            // loop continues, so the other matches still reach the outputs.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "SyntaxError detected: " + ex.Message);
                        }
                    }
                    else
                    {
                        // Entities lacking the key are reported and left out of all four output
                        // lists.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "This entity has no \"" + key + "\" property");
                    }
                }
            }
            // For a list of Building entities filtered on name with Value "abc", this gives
            // "Building name contains abc".
            DA.SetData(0, InputEntityName + " " + key + " contains " + value);
            DA.SetDataList(1, geometries);
            DA.SetDataList(2, points);
            DA.SetDataList(3, values);
            DA.SetDataList(4, geoFiltEntities);
        }

        /// <summary>
        /// The updateUimValueList method clears the GUI and creates a new list of UIM values.
        /// </summary>
        /// <param name="doc">It represents the document where the list will be added.</param>
        /// keys available for filtering
        public void UpdateUimValueList(GH_Document doc)
        {
            // Runs as a scheduled callback, so Keys and InputEntityName hold the values
            // SolveInstance set before scheduling it.
            ClearFromGui(1);
            GH_ValueList vl = new GH_ValueList();
            vl.CreateAttributes();
            SetLocation(vl, 1);
            vl.ListItems.Clear();
            vl.NickName = InputEntityName;
            // Keys keep the entity's order but are filtered to SearchKeys: keys [height, uuid,
            // name] give the items uuid then name.
            for (int i = 0; i < Keys.Count; i++)
            {
                if (SearchKeys.Contains(Keys[i]))
                {
                    // The item expression is the key wrapped in quotes, so selecting the item
                    // feeds the key as a string.
                    GH_ValueListItem valueListItem = new GH_ValueListItem(Keys[i], "\"" + Keys[i] + "\"");
                    vl.ListItems.Add(valueListItem);
                }
            }
            OnPingDocument().AddObject(vl, false, int.MaxValue);
            // Connecting the list to input 1 makes its selected key the Attribute read on the next
            // solve.
            Params.Input[1].AddSource(vl);
        }
    }
}
