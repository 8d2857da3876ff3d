/*
 * Copies metadata from Rhino into the user data of GeoEntity objects and checks per-geometry input
 * lists. User strings of a referenced Rhino object, document strings and general document details
 * all pass through AddOrUpdateInfo, with values starting with "%<" first evaluated by
 * CheckIfIsFormula. The CheckListsLength overloads bring an optional list to one value per
 * geometry, filling in defaults and warning when lengths still differ.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using BrariLor.Models;
using BrariLor.Models.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariLor.Components
{
    public abstract class GeoEntityComponent : EntityComponent
    {
        private protected GeoEntityComponent(string name, string nickname, string description, string category, string subCategory) : base(name, nickname, description, category, subCategory)
        {
        }

        public void ApplyUserData(IEnumerable<GeoEntity> geoEntities, List<Userdata> userData)
        {
            // Accepts one user data entry for all entities or one per entity; any other count
            // warns and changes nothing. Example: three entities with two entries warns, while
            // three with one entry give each entity the same pairs.
            if (geoEntities.ToList().Count != userData.Count && userData.Count != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Cannot apply user data. User data length error." +
                    $" It should have the same length as the geometry input or be just one.");
                return;
            }

            if (userData.Count == 1)
            {
                foreach (var geoEntity in geoEntities)
                    foreach (var pair in userData[0].Data)
                        geoEntity.Properties.UserData.Set(pair.Key, pair.Value);
            }
            else
            {
                // Entity i receives the pairs of entry i, matched by position.
                for (int i = 0; i < geoEntities.ToList().Count; i++)
                    foreach (var pair in userData[i].Data)
                        geoEntities.ToList()[i].Properties.UserData.Set(pair.Key, pair.Value);
            }
        }

        // The geometry of a referenced Rhino object, or null with a warning when the object is not in the active document.
        public Rhino.Geometry.GeometryBase FindReferencedGeometry(Guid id)
        {
            var geometry = RhinoDoc.ActiveDoc.Objects.Find(id)?.Geometry;
            if (geometry == null)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Referenced object {id} is not in the active Rhino document");
            return geometry;
        }

        public void GetRhinoDocumentInformation(IEnumerable<GeoEntity> geoEntities)
        {
            foreach (GeoEntity geoentity in geoEntities)
            {
                // Entities whose Uuid has no object in the active Rhino document are skipped
                // without a message.
                var ro = RhinoDoc.ActiveDoc.Objects.FindId(geoentity.Uuid);

                if (ro != null)
                {
                    GetUserStringDictionary(geoentity, ro);
                }
            }
        }

        public void GetGeneralInformation(GeoEntity ge, RhinoDoc doc)
        {
            if (doc == null) return;

            string docName = doc.Name;
            string docUnits = doc.ModelUnitSystem.ToString();
            string objectName = ge.Name;

            // Writes under the fixed keys DocName, DocUnits and ObjectName, with units as the name
            // of the model unit system value.
            AddOrUpdateInfo(ge, "DocName", docName);
            AddOrUpdateInfo(ge, "DocUnits", docUnits);
            AddOrUpdateInfo(ge, "ObjectName", objectName);
        }

        public void GetDocumentStrings(GeoEntity ge, RhinoDoc doc)
        {
            if (doc == null) return;

            for (var i = 0; i < doc.Strings.Count; i++)
            {
                var key = doc.Strings.GetKey(i);
                var rawValue = doc.Strings.GetValue(i);

                // Entries with an empty key or a null value are skipped and never reach the
                // entity's user data.
                if (key == string.Empty || rawValue == null)
                    continue;

                var value = CheckIfIsFormula(rawValue);
                AddOrUpdateInfo(ge, key, value);
            }

        }

        private void GetUserStringDictionary(GeoEntity ge, Rhino.DocObjects.RhinoObject ro)
        {
            if (ro == null) return;

            var numberOfStrings = ro.Attributes.GetUserStrings().Count;

            for (int k = 0; k < numberOfStrings; k++)
            {
                string key = ro.Attributes.GetUserStrings().GetKey(k);
                // Only the first value stored under each key is used.
                var rawValue = ro.Attributes.GetUserStrings().GetValues(k)[0];

                if (key == string.Empty || rawValue == null)
                    continue;

                string value = CheckIfIsFormula(rawValue);

                AddOrUpdateInfo(ge, key, value);
            }
        }

        private void AddOrUpdateInfo(GeoEntity ge, string key, string value)
        {
            // Writes only when the key is missing or its stored string differs from the new value.
            if (ge.Properties.UserData.ContainsKey(key))
            {
                ge.Properties.UserData.TryGetString(key, out var old);

                if (old != value)
                    ge.Properties.UserData.Set(key, value);
            }
            else
            {
                ge.Properties.UserData.Set(key, value);
            }
        }

        private string CheckIfIsFormula(string rawValue)
        {
            string value;

            // Parsed with no object or parent context; anything else is returned unchanged.
            if (rawValue.StartsWith("%<"))
                value = RhinoApp.ParseTextField(rawValue, null, null);
            else
                value = rawValue;
            return value;
        }

        public List<string> CheckListsLength(IList<string> list, IList<IGH_GeometricGoo> geometries)
        {
            // A null list or one of the wrong length becomes one empty string per geometry, with
            // no warning; two strings for three geometries give three empty strings.
            if (list == null || list.Count != geometries.Count)
                list = geometries.Select(x => string.Empty).ToList();

            return list.ToList();
        }

        public List<double> CheckListsLength(IList<double> list, IList<IGH_GeometricGoo> geometries)
        {
            // Null gives 0.0 per geometry and a single value is repeated, so [2.5] for four
            // geometries becomes four 2.5 values.
            if (list == null)
                list = geometries.Select(x => 0.0).ToList();
            else if (list.Count == 1)
                list = geometries.Select(x => list[0]).ToList();

            // A still mismatched list only warns and is returned as given, so callers cannot
            // assume it matches the geometry count.
            if (list.Count != geometries.Count)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Buffer_offset_distance must have same length of input_geometries");

            return list.ToList();
        }

        public List<System.Drawing.Color> CheckListsLength(IList<System.Drawing.Color> list, IList<IGH_GeometricGoo> geometries)
        {
            // Null gives a fixed default colour per geometry; a single colour is repeated for
            // every geometry.
            if (list == null)
                list = geometries.Select(x => System.Drawing.Color.FromArgb(123, 39, 91, 138)).ToList();
            else if (list.Count == 1)
                list = geometries.Select(x => list[0]).ToList();

            if (list.Count != geometries.Count)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Error: Provide one color per geometry object or one color for all geometry");

            return list.ToList();
        }
    }
}
