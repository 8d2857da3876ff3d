/*
 * Reads one named property from each input entity and reports the merged result as key and value
 * text lists. SolveInstance first requires every entity to be a GeoEntity, then picks the
 * attribute, defaulting to the first entry of the Keys list it rebuilds on each solve. It then
 * probes each entity's Standards store for the attribute's type, wraps every hit in an
 * ArchivableDictionary, and hands the collection to Models.Properties.MergeDictionaryList. The
 * merged dictionary's keys and values become the two outputs.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using BrariLor.Assemblies;
using System;
using System.Collections.Generic;
using System.Linq;
using BrariLor.Models;
using Rhino.Collections;
using JalvoNix.Extensions;

namespace BrariLor.Components.Utilities
{
    public class DictionaryInspectorComponent : FilterComponent
    {
        /// <summary>
        /// Attribute is read as a single optional string; when it arrives null the solve falls back
        /// to a default key and schedules a follow-up callback.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new Param_GenericObject
            {
                Name = "Entities",
                NickName = "E",
                Description = "Required input: UIM Entity.",
                Access = GH_ParamAccess.list,
                Optional = true
            }),
            new ParamDefinition(new Param_String
            {
                Name = "Attribute",
                NickName = "A",
                Description = "It is generated automatically.",
                Optional = true
            }),
        };

        public override Guid ComponentGuid
        {
            get { return new Guid("7C179FCA-281C-471E-A3DE-984AD25BE6F5"); }
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public DictionaryInspectorComponent() : base("DictionaryInspector", "DI", "The component will shows area or " +
            "amount by a selected property.\nNote, it gives you the total for each selected property.", AssemblyGlobals.Name, "Utilities")
        { }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        private static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition(new Param_String
            {
                Name = "Key",
                NickName = "K",
                Description = "JSON key data.",
            }),
             new ParamDefinition(new Param_String
            {
                Name = "Value",
                NickName = "V",
                Description = "JSON key data.",
            }),

        };

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IList<Entity> aggregationEntities;
            string aggregationAttribute;

            if (!this.Params.GetDataList(DA, "Entities", out aggregationEntities))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Entities failed to collect data");
                return;
            }
            if (!this.Params.TryGetData(DA, "Attribute", out aggregationAttribute)) return;

            // Keys is rebuilt on every solve with the fixed set of attribute names offered here;
            // its first entry, programme_GFA, is the default attribute used below.
            Keys = new List<string>()
            {
                "programme_GFA",
                "programme_NFA",
                "programme_SFA",
                "GFA_total",
                "NFA_total",
                "SFA_total",
                "mobility_punctual_count",
                "mobility_linear_length",
                "mobility_planar_area",
                "mobility_volume",
                "infrastructure_punctual_count",
                "infrastructure_linear_length",
                "infrastructure_planar_area",
                "infrastructure_volume",
                "landscape_punctual_count",
                "landscape_linear_length",
                "landscape_planar_area",
                "landscape_volume",
                "streetscape_punctual_count",
                "streetscape_linear_length",
                "streetscape_planar_area",
                "streetscape_volume",
            };

            var geoEntities = new List<GeoEntity>();

            // Any item that is not a GeoEntity, including a null item, aborts the whole solve with
            // an error and leaves both outputs unset; entity?.Name keeps the message from throwing
            // on null.
            foreach (Entity entity in aggregationEntities)
            {
                if (!(entity is GeoEntity))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "There are not allowed BELVEVIK objects in input Entities: " + entity?.Name);
                    return;
                }
                geoEntities.Add(entity as GeoEntity);
            }

            List<ArchivableDictionary> belvevikProperties = new List<ArchivableDictionary>();
            var mergedKeys = new List<string>();
            var mergedValues = new List<string>();

            // With an empty entity list nothing is looked up, and both outputs receive empty
            // lists.
            if (geoEntities.Count > 0)
            {
                // This default only applies when there is at least one entity; UpdateUimValueList
                // is then handed to the document's ScheduleSolution with a 5 millisecond delay.
                if (aggregationAttribute == null)
                {
                    aggregationAttribute = Keys[0];
                    OnPingDocument().ScheduleSolution(5, UpdateUimValueList);
                }

                foreach (GeoEntity geoEntity in geoEntities)
                {
                    // An entity lacking the attribute adds an error message but does not stop the
                    // loop, so the remaining entities are still read.
                    if (geoEntity.Properties.Standards.ContainsKey(aggregationAttribute))
                    {
                        // The Try methods run in a fixed order (float, bool, double, Guid,
                        // integer, string, then dictionary), and the first that succeeds decides
                        // the stored type. Scalar values are wrapped in a one-entry dictionary
                        // under the attribute name, so every collected item is a dictionary the
                        // merge can combine. A value matching none of the probes is skipped
                        // without a message.
                        if (geoEntity.Properties.Standards.TryGetFloat(aggregationAttribute, out float floatValue))
                        {
                            ArchivableDictionary dic = new ArchivableDictionary();
                            dic.Set(aggregationAttribute, floatValue);
                            belvevikProperties.Add(dic);
                        }
                        else if (geoEntity.Properties.Standards.TryGetBool(aggregationAttribute, out bool boolValue))
                        {
                            ArchivableDictionary dic = new ArchivableDictionary();
                            dic.Set(aggregationAttribute, boolValue);
                            belvevikProperties.Add(dic);
                        }
                        else if (geoEntity.Properties.Standards.TryGetDouble(aggregationAttribute, out double doubleValue))
                        {
                            ArchivableDictionary dic = new ArchivableDictionary();
                            dic.Set(aggregationAttribute, doubleValue);
                            belvevikProperties.Add(dic);
                        }
                        else if (geoEntity.Properties.Standards.TryGetGuid(aggregationAttribute, out Guid guidValue))
                        {
                            ArchivableDictionary dic = new ArchivableDictionary();
                            dic.Set(aggregationAttribute, guidValue);
                            belvevikProperties.Add(dic);
                        }
                        else if (geoEntity.Properties.Standards.TryGetInteger(aggregationAttribute, out int intValue))
                        {
                            ArchivableDictionary dic = new ArchivableDictionary();
                            dic.Set(aggregationAttribute, intValue);
                            belvevikProperties.Add(dic);
                        }
                        else if (geoEntity.Properties.Standards.TryGetString(aggregationAttribute, out string stringValue))
                        {
                            ArchivableDictionary dic = new ArchivableDictionary();
                            dic.Set(aggregationAttribute, stringValue);
                            belvevikProperties.Add(dic);
                        }
                        else if (geoEntity.Properties.Standards.TryGetDictionary(aggregationAttribute, out ArchivableDictionary dictValue))
                        {
                            // A nested dictionary is added as it is, so its own keys, not the
                            // attribute name, reach the merge and the Key output.
                            belvevikProperties.Add(dictValue);
                        }
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"This entity has no \"{aggregationAttribute}\" property");
                    }
                }

                // Merging only happens when at least one entity contributed a value; otherwise
                // both outputs stay as empty lists.
                if (belvevikProperties.Count > 0)
                {
                    ArchivableDictionary dictionary = Models.Properties.MergeDictionaryList(belvevikProperties);
                    mergedKeys = dictionary.Keys.ToList();

                    // Each value becomes text through ToString, so numbers take the current
                    // culture's default formatting and complex values show whatever their ToString
                    // returns.
                    mergedValues = dictionary.Values.Select(x => x.ToString()).ToList();
                }
            }


            // Outputs are written by index: 0 is Key and 1 is Value, following the order of the
            // outputs array.
            DA.SetDataList(0, mergedKeys);
            DA.SetDataList(1, mergedValues);
        }
    }
}
