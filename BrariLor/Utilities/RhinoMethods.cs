using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Runtime;
using BrariLor.Models;

namespace BrariLor.Utilities
{
    /// <summary>
    /// Rhino miscellaneous methods.
    /// </summary>
    /// <keywords>methods, utilities, rhino, dictionary</keywords>
    public static class RhinoMethods
    {
        /// <summary>
        /// Updates an entity dictionary.
        /// </summary>
        /// <param name="entity">Entity whose Rhino Object is updated.</param>
        public static void UpdateObjectDictionary(this GeoEntity entity)
        {
            // Does nothing when the entity's Uuid has no object in the active document.
            var rhinoObj = GetEntityRhinoObject(entity);

            if (rhinoObj == null)
                return;

            var standards = entity.Properties.Standards;
            var userData = entity.Properties.UserData;

            // Both keys are overwritten on the object's own attributes, not on a duplicate passed
            // to ModifyAttributes as in ClearObjectDictionaryById.
            rhinoObj.Attributes.UserDictionary.Set("uim_standards", standards);
            rhinoObj.Attributes.UserDictionary.Set("uim_user_data", userData);

            // Runs whatever is registered under "AutoRefreshCallback"; the arguments are disposed
            // right after.
            using (NamedParametersEventArgs e = new NamedParametersEventArgs())
            {
                HostUtils.ExecuteNamedCallback("AutoRefreshCallback", e);
            }
        }

        /// <summary>
        /// Gets the Rhino Object that have an specific entity.
        /// </summary>
        /// <param name="entity">Entity to search.</param>
        /// <returns>Rhino Object.</returns>
        public static RhinoObject GetEntityRhinoObject(GeoEntity entity)
        {
            var uuid = entity.Uuid;

            // The lookup is always in the active document; it returns null when no object has this
            // Uuid.
            return RhinoDoc.ActiveDoc.Objects.Find(uuid);
        }

        /// <summary>
        /// Checks if a RhinoObject is an UIM Object based on its keys.
        /// </summary>
        /// <param name="rhinoObj">RhinoObject to check.</param>
        /// <returns>True if is and UIM or false otherwise.</returns>
        public static bool IsUimEntity(RhinoObject rhinoObj)
        {
            // Only "uim_standards" is checked; an object without "uim_user_data" still counts as a
            // UIM entity.
            return rhinoObj.Attributes.UserDictionary.TryGetDictionary("uim_standards", out var _);
        }

        /// <summary>
        /// Gets all dictionary data from a RhinoObject.
        /// </summary>
        /// <param name="uuid">Uuid of an RhinoObject.</param>
        /// <param name="standards">Out dictionary representing the UIM standards.</param>
        /// <param name="user_data">Out dictionary representing the UIM User Data.</param>
        public static Rhino.Geometry.GeometryBase GetAllData(System.Guid uuid, out ArchivableDictionary standards, out ArchivableDictionary user_data)
        {
            // For an unknown Uuid, Find returns null and the next line throws
            // NullReferenceException. The other by-id methods behave the same.
            var obj = RhinoDoc.ActiveDoc.Objects.Find(uuid);
            var attr = obj.Attributes.Duplicate();
            var hasStandards = obj.Attributes.UserDictionary.TryGetDictionary("uim_standards", out standards);
            var hasUserData = obj.Attributes.UserDictionary.TryGetDictionary("uim_user_data", out user_data);

            // Geometry is returned only when both dictionaries exist, but each out dictionary is
            // still set from its own lookup.
            if (hasStandards && hasUserData)
                return obj.Geometry;
            
            return null;
        }

        /// <summary>
        /// Clears dictionaries from a RhinoObject.
        /// </summary>
        /// <param name="uuid">Uuid of an RhinoObject.</param>
        public static void ClearObjectDictionaryById(System.Guid uuid)
        {
            var obj = RhinoDoc.ActiveDoc.Objects.Find(uuid);
            // Edits go to a duplicate that then replaces the object's attributes.
            var attr = obj.Attributes.Duplicate();

            attr.UserDictionary.Remove("uim_standards");
            attr.UserDictionary.Remove("uim_user_data");

            obj.Document.Objects.ModifyAttributes(obj, attr, false);
        }

        /// <summary>
        /// Gets Dictionary keys from a RhinoObject.
        /// </summary>
        /// <param name="uuid">Uuid of an RhinoObject.</param>
        /// <returns>Array of string.</returns>
        public static string[] GetKeysById(System.Guid uuid)
        {
            var obj = RhinoDoc.ActiveDoc.Objects.Find(uuid);
            // Covers every user-dictionary key, not only the UIM ones.
            return obj.Attributes.UserDictionary.Keys;
        }

        /// <summary>
        /// Gets Dictionary values from a RhinoObject.
        /// </summary>
        /// <param name="uuid">Uuid of an RhinoObject.</param>
        public static object[] GetValuesById(System.Guid uuid)
        {
            var obj = RhinoDoc.ActiveDoc.Objects.Find(uuid);
            return obj.Attributes.UserDictionary.Values;
        }

        /// <summary>
        /// Gets Dictionary standards from a RhinoObject.
        /// </summary>
        /// <param name="uuid">Uuid of an RhinoObject.</param>
        /// <param name="standards">Out dictionary representing the UIM standards.</param>
        public static bool GetStandardsById(System.Guid uuid, out ArchivableDictionary standards)
        {
            var obj = RhinoDoc.ActiveDoc.Objects.Find(uuid);
            return obj.Attributes.UserDictionary.TryGetDictionary("uim_standards", out standards);
        }

        /// <summary>
        /// Gets Dictionary user data from a RhinoObject.
        /// </summary>
        /// <param name="uuid">Uuid of an RhinoObject.</param>
        /// <param name="user_data">Out dictionary representing the UIM User Data.</param>
        public static bool GetUserDataById(System.Guid uuid, out ArchivableDictionary user_data)
        {
            var obj = RhinoDoc.ActiveDoc.Objects.Find(uuid);
            return obj.Attributes.UserDictionary.TryGetDictionary("uim_user_data", out user_data);
        }
    }
}
