/*
 * Lists the UIM data or user data stored on referenced Rhino document objects, and can also clear
 * the UIM data. For each referenced object id, SolveInstance optionally calls the clear method and
 * then reads both dictionaries. It recreates an entity from the UIM dictionary, and it flattens
 * whichever dictionary Read User Data selects into matching Key and Value branches. The branches
 * are indexed by the object's position in the id list. The Json output holds the whole selected
 * dictionary serialized with Json.NET, and Entities holds every recreated entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Data;

using BrariLor.Assemblies;
using System.Linq;
using Newtonsoft.Json;
using BrariLor.Utilities;
using JalvoNix.Extensions;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Attributes;

using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using BrariLor.Models;
using BrariLor.Params.Cities;
using UIM;
using System.Windows.Forms.VisualStyles;
using static System.Net.Mime.MediaTypeNames;

namespace BrariLor.Components.Utilities
{
    public class RhinoDocDataInspectorComponent : FilterComponent
    {
        public RhinoDocDataInspectorComponent() : base("RhinoDocDataInspector", "RhinoDocDataInspector", "Inspect and/or Delete the UIM data attached to \nthe RhinoDoc Objects that are created by UIM Entities.", AssemblyGlobals.Name, "uimData RhinoDoc")
        { }

        /// <summary>
        /// Two inputs share the nickname R; SolveInstance looks inputs up by Name, so the names
        /// must stay unique and match the strings below.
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
            new ParamDefinition(new Param_Boolean()
            {
                Name = "Read User Data",
                NickName = "R",
                Description = "Optional input: Set it to \"True\" to read user_data.",
                Optional = true,

            }),
            new ParamDefinition(new Param_Boolean()
            {
                Name = "Run Delete",
                NickName = "D",
                Description = "Required input: Boolean True/False. \nSet to \"true\" to delete RhinoDoc UIM attributes the component.",
                Optional = true,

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
                new ParamDefinition(new Param_GenericObject()
                {
                    Name = "Key",
                    NickName = "K",
                    Description = "JSON key data."
                }),
                new ParamDefinition(new Param_GenericObject()
                {
                    Name = "Value",
                    NickName = "V",
                    Description = "JSON value data."
                }),
                new ParamDefinition(new Param_GenericObject()
                {
                    Name = "Json",
                    NickName = "J",
                    Description = "Datatree of UIM data in the RhinoDoc Objects."
                }),
                new ParamDefinition(new Param_GenericObject()
                {
                    Name = "Entities",
                    NickName = "E",
                    Description = ""
                }),
            };

        public override Guid ComponentGuid => new Guid("6CCFBB1F-838E-48BB-A711-39C2902C8522");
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
            // All three flags are nullable; a missing Read User Data or Run Delete value counts as
            // false.
            if (!Params.TryGetData(DA, "Read User Data", out bool? readUserData)) return;
            if (!Params.TryGetData(DA, "Run Delete", out bool? runDelete)) return;
            if (!Params.TryGetData(DA, "Sync", out bool? sync)) return;

            // Geometry made inside Grasshopper has no ReferenceID and is dropped, so the branch
            // index i refers to this filtered list, not to the raw input list.
            List<Guid> guids = rhinoObjs.Where(x => x.IsReferencedGeometry).Select(x => x.ReferenceID).ToList();

            DataTree<object> outputKey = new DataTree<object>();
            DataTree<object> outputVal = new DataTree<object>();
            DataTree<object> outputJSON = new DataTree<object>();
            List<GeoEntity> entities = new List<GeoEntity>();

            if (guids.Count > 0)
            {
                // While Sync has no value, a further solution is scheduled 5 ms ahead with
                // AddButtonObject as its callback.
                if (!sync.HasValue)
                {
                    OnPingDocument().ScheduleSolution(5, AddButtonObject);
                }

                for (int i = 0; i < guids.Count; i++)
                {
                    // The clear call runs before the reads in the same pass, so with Run Delete
                    // true the outputs show the object as it is after the clear call.
                    if (runDelete.HasValue && runDelete.Value)
                    {
                        RhinoMethods.ClearObjectDictionaryById(guids[i]);
                        RhinoApp.Write("UIM Dictionary deleted.");
                    }

                    // Every output tree uses branch {i} for the i-th referenced object. Objects
                    // without the selected dictionary leave their branch empty, and the branch
                    // numbers stay aligned with guids.
                    GH_Path path = new GH_Path(i);

                    ArchivableDictionary? dictUim = default;
                    ArchivableDictionary? dictUserText = default;
                    RhinoMethods.GetStandardsById(guids[i], out dictUim);
                    // Both dictionaries are read every time, because the UIM one feeds Entities
                    // even when user data is what gets listed.
                    RhinoMethods.GetUserDataById(guids[i], out dictUserText);

                    // The Entities list has no paths, so it can be shorter than guids and does not
                    // line up with the tree branches.
                    if (dictUim != null) entities.Add(EntityUtil.RecreateUimEntity(dictUim));

                    // Read User Data true switches the Key, Value and Json outputs to the
                    // user-data dictionary; Entities is unaffected.
                    ArchivableDictionary dictAccess = (readUserData.HasValue && readUserData.Value) ? dictUserText : dictUim;

                    if (dictAccess != null)
                    {
                        foreach (KeyValuePair<string, object> pair in dictAccess)
                        {
                            // The checks compare exact runtime types, so a subclass of any of
                            // these types falls through to the final else branch. Key and Value
                            // always get one item each per pair, which keeps the two trees aligned
                            // item by item.
                            if (pair.Value.GetType() == typeof(List<object>))
                            {
                                outputKey.Add(pair.Key, path);
                                outputVal.Add(pair.Value, path);
                            }
                            else if (pair.Value.GetType() == typeof(List<string>))
                            {
                                // String lists are passed through the ToJson extension before
                                // output; other lists are output as they are.
                                List<string> stringList = (List<string>)pair.Value;
                                outputKey.Add(pair.Key, path);
                                outputVal.Add(stringList.ToJson(), path);
                            }
                            else if (pair.Value.GetType() == typeof(Dictionary<string, object>))
                            {
                                outputKey.Add(pair.Key, path);
                                outputVal.Add(pair.Value, path);
                            }
                            else if (pair.Value.GetType() == typeof(ArchivableDictionary))
                            {
                                ArchivableDictionary innerDict = (ArchivableDictionary)pair.Value;
                                outputKey.Add(pair.Key, path);
                                // Nested ArchivableDictionary values are output as their
                                // ToJson(false) result rather than as the dictionary object.
                                outputVal.Add(innerDict.ToJson(false), path);
                            }
                            else
                            {
                                outputKey.Add(pair.Key, path);
                                outputVal.Add(pair.Value, path);
                            }
                            // This runs once per key. An object whose dictionary has 4 keys
                            // therefore gets 4 identical indented JSON strings in its Json branch.
                            outputJSON.Add(JsonConvert.SerializeObject(dictAccess, Formatting.Indented), path);
                        }
                    }
                }
            }

            //Set Outputs
            DA.SetDataTree(0, outputKey);
            // The outputs are set even when no referenced object was given, so the trees and the
            // list come out empty rather than unset.
            DA.SetDataTree(1, outputVal);
            DA.SetDataTree(2, outputJSON);
            DA.SetDataList(3, entities);
        }
    }
}
