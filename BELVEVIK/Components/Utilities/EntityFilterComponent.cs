/*
 * Reads one attribute from each geo entity in a list and outputs the entity's geometry, its
 * centroid and that attribute's value as text, in three parallel lists. SolveInstance collects the
 * inputs. When the Update input has no value or is true, it rereads the first entity's keys, takes
 * the first key as the attribute, and schedules a rebuild of the value list feeding the Attribute
 * input. Each value becomes text by trying typed reads in a fixed order until one succeeds.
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
    /// UIM select attribute description
    /// </summary>
    public class EntityFilterComponent : FilterComponent
    {
        /// <summary>
        /// Collection of input parameter definitions.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new Param_GenericObject { Name = "Entities", NickName = "E", Description = "Required input: list of UIM entity.", Access = GH_ParamAccess.list, Optional = true }),
            new ParamDefinition(new Param_String { Name = "Attribute", NickName = "A", Description = "It is generated automatically.", Optional = true }),
            new ParamDefinition(new Param_Boolean { Name = "Update", NickName = "U", Description = "Click on the button to update the list.", Optional = true }),
        };

        /// <summary>
        /// Collection of output parameter definitions.
        /// </summary>
        private static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition(new Param_Geometry { Name = "Geometry", NickName = "G", Description = "RhinoDoc Geometry from the UIM Entity that was used to create the entity.", Access = GH_ParamAccess.list }),
            new ParamDefinition(new Param_Point { Name = "Centroid", NickName = "C", Description = "RhinoDoc Geometry from the UIM Entity that was used to create the entity.", Access = GH_ParamAccess.list }),
            new ParamDefinition(new Param_GenericObject { Name = "Values", NickName = "V", Description = "Values of the Attribute key that is selected in the attribute_name filter.", Access = GH_ParamAccess.list })
        };

        public override Guid ComponentGuid => new Guid("72E30EBC-886C-45B8-B9EB-D0E1F0C7DE87");
        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityFilterComponent"/> class.
        /// </summary>
        public EntityFilterComponent()
            : base("EntityFilter", "EF", "Filter UIM entities by attribute names.", AssemblyGlobals.Name, "Utilities")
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
            // Only Entities is required here; there is no search string, so every entity holding
            // the key is output.
            if (!Params.GetDataList(DA, "Entities", out IList<Entity> entities))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Entities failed to collect data");
                return;
            }
            // When reading Attribute or Update fails, the solve ends without a message and without
            // outputs.
            if (!Params.TryGetData(DA, "Attribute", out string key))
            {
                return;
            }
            if(!Params.TryGetData(DA, "Update", out bool? update))
            {
                return;
            }
            List<GeoEntity> geoEntities = new List<GeoEntity>();
            // Any item that is not a GeoEntity, a null item included, aborts the solve before any
            // output is set.
            foreach (Entity entity in entities)
            {
                if (entity as GeoEntity == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "There are not allowed BELVEVIK objects in input Entities: " + entity?.Name);
                    return;
                }
                geoEntities.Add(entity as GeoEntity);

            }
            List<string> values = new List<string>();
            List<GeometryBase> geometries = new List<GeometryBase>();
            List<Point3d> points = new List<Point3d>();
            // With an empty entity list nothing is read and all three outputs are set empty.
            if (geoEntities.Count > 0)
            {
                // The first entity's type names the list and its keys drive the choice; the
                // ContainsKey check below handles entities whose keys differ.
                InputEntityName = geoEntities[0].GetType().Name;
                if (!update.HasValue) // invoke during  component instantiating
                {
                    Keys = geoEntities[0].Properties.Standards.Keys.ToList();
                    // On instantiation the attribute defaults to the first key of the first
                    // entity, or null if it has none, replacing the Attribute input for this run.
                    key = Keys.FirstOrDefault();
                    // The value list and button are added through callbacks scheduled about 5 ms
                    // later, outside the current solve.
                    OnPingDocument().ScheduleSolution(5, UpdateUimValueList);
                    OnPingDocument().ScheduleSolution(5, AddButtonObject);
                }
                else if(update.Value == true) // inkove during button clicks
                {
                    // A true Update only rebuilds the list; a false Update keeps the key from the
                    // Attribute input.
                    Keys = geoEntities[0].Properties.Standards.Keys.ToList();
                    key = Keys.FirstOrDefault();
                    OnPingDocument().ScheduleSolution(5, UpdateUimValueList);
                }
                foreach (GeoEntity geoEntity in geoEntities)
                {
                    if (geoEntity.Properties.Standards.ContainsKey(key))
                    {
                        // Geometry, centroid and value are added together for each entity holding
                        // the key, so the three outputs stay index-aligned.
                        geometries.Add(geoEntity.Geometry);
                        points.Add(geoEntity.Centroid);
                        // Starts empty so that an entry no typed read accepts still adds an empty
                        // string, keeping values aligned with geometries.
                        string valueString = "";
                        float valueFloat;
                        // Float is tried first and the first successful read decides the text, so
                        // which reader accepts a stored number sets its format; the number texts
                        // use the current culture.
                        if (geoEntity.Properties.Standards.TryGetFloat(key, out valueFloat))
                        {
                            valueString = valueFloat.ToString();
                        }
                        else
                        {
                            bool valueBool;
                            // Bool is tried only after float fails, and prints as "True" or
                            // "False".
                            if (geoEntity.Properties.Standards.TryGetBool(key, out valueBool))
                            {
                                valueString = valueBool.ToString();
                            }
                            else
                            {
                                double valueDouble;
                                if (geoEntity.Properties.Standards.TryGetDouble(key, out valueDouble))
                                {
                                    valueString = valueDouble.ToString();
                                }
                                else
                                {
                                    Guid valueGuid;
                                    // A Guid prints in its hyphenated form, for example a uuid
                                    // attribute stored as a Guid.
                                    if (geoEntity.Properties.Standards.TryGetGuid(key, out valueGuid))
                                    {
                                        valueString = valueGuid.ToString();
                                    }
                                    else
                                    {
                                        int valueInt;
                                        if (geoEntity.Properties.Standards.TryGetInteger(key, out valueInt))
                                        {
                                            valueString = valueInt.ToString();
                                        }
                                        else
                                        {
                                            string valueStr;
                                            // A plain string is used unchanged.
                                            if (geoEntity.Properties.Standards.TryGetString(key, out valueStr))
                                            {
                                                valueString = valueStr;
                                            }
                                            else
                                            {
                                                Point3d valuepoint;
                                                if (geoEntity.Properties.Standards.TryGetPoint3d(key, out valuepoint))
                                                {
                                                    // The doubled braces print literal braces, so the
                                                    // point (1, 2.5, 0) becomes "{1, 2.5, 0}".
                                                    valueString = string.Format("{{{0}, {1}, {2}}}", valuepoint.X, valuepoint.Y, valuepoint.Z);
                                                }
                                                else
                                                {
                                                    Rhino.Collections.ArchivableDictionary valueDictionary;
                                                    if (geoEntity.Properties.Standards.TryGetDictionary(key, out valueDictionary))
                                                    {
                                                        // A nested dictionary, tried last, becomes JSON text
                                                        // through ToJson(false); if this read also fails the
                                                        // value stays empty.
                                                        valueString = valueDictionary.ToJson(false);
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                        values.Add(valueString);
                    }
                    else
                    {
                        // Entities without the key are reported and left out of all three outputs.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "This entity has no \"" + key + "\" property");
                    }
                }
            }
            // Output order is geometry, centroid, values, matching the outputs array.
            DA.SetDataList(0, geometries);
            DA.SetDataList(1, points);
            DA.SetDataList(2, values);
        }
    }
}
