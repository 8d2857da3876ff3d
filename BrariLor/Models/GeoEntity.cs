/*
 * Properties bundles two Rhino ArchivableDictionaries, Standards for computed values and UserData
 * for user values, and can sum numeric dictionaries key by key. GeoEntity adds geometry, a
 * property bundle and a centroid (the bounding box center) to Entity. Its constructors take
 * geometry directly, look it up by id in the active Rhino document, or load geometry and both
 * dictionaries through RhinoMethods.GetAllData. SetStandardProperties replaces Properties with a
 * fresh bundle holding the identity fields, and subclasses extend it.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Newtonsoft.Json;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Runtime.InteropWrappers;
using BrariLor.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Policy;


namespace BrariLor.Models
{
    public class Properties
    {
        public Rhino.Collections.ArchivableDictionary UserData { get; set; } // From rhino elements. It is an editable Properties

        public Rhino.Collections.ArchivableDictionary Standards { get; set; } // From rhino elements. It is an editable Properties

        public static object M { get; private set; }

        /// <summary>
        /// Null arguments are replaced by empty dictionaries, so Standards and UserData are never
        /// null after construction.
        /// </summary>
        public Properties(Rhino.Collections.ArchivableDictionary standards = null, Rhino.Collections.ArchivableDictionary userData = null)
        {
            // Initialize if in the constructor not exist properties
            if (standards == null) { Standards = new Rhino.Collections.ArchivableDictionary(); }
            else { Standards = standards; }
            if (userData == null) { UserData = new Rhino.Collections.ArchivableDictionary(); }
            else { UserData = userData; }
        }

        /// <summary>
        /// Sums numeric values key by key across all dictionaries, treats NaN as 0, rounds to two
        /// decimals and drops keys whose total is 0. For example, {a:1, b:2.5} and {a:3.257} give
        /// a:4.26 and b:2.5, while values 2 and -2 under one key leave that key out.
        /// </summary>
        public static Rhino.Collections.ArchivableDictionary MergeDictionaryList(IEnumerable<Rhino.Collections.ArchivableDictionary> dictionaries)
        {

            // Get all unique keys
            List<string> allkeys = new List<string>();
            foreach (Rhino.Collections.ArchivableDictionary a in dictionaries) allkeys.AddRange(a.Keys);
            // Removes keys shared by several dictionaries.
            List<string> uniqueKeys = allkeys.ToHashSet().ToList();

            // Create new dictionary
            Rhino.Collections.ArchivableDictionary result = new Rhino.Collections.ArchivableDictionary();
            foreach (string key in uniqueKeys)
            {
                double value = 0;
                foreach (Rhino.Collections.ArchivableDictionary ar in dictionaries)
                {
                    if (ar.Keys.Contains(key))
                    {
                        // Integers are tried first; anything else is read as a double.
                        if (ar.TryGetInteger(key, out int v))
                        {
                            if (v.ToString() == "NaN") v = 0;
                            value += v;
                        }
                        else
                        {
                            double d = ar.GetDouble(key);

                            if (double.IsNaN(d)) d = 0;
                            value += d;
                        }
                    }
                }
                if (value != 0) // Add value if it is different from 0
                {
                    result.Set(key, Math.Round(value, 2));

                }
            }

            return result;
        }

    }

    public abstract class GeoEntity : Entity, IGeoEntity
    {
        public GeometryBase Geometry { get; set; }
        public Properties Properties { get; set; }
        public Point3d Centroid { get; set; }

        // Constructors

        public GeoEntity() : base()
        {
        }

        public GeoEntity(GeometryBase geometry) : base()
        {
            this.Geometry = geometry;
            this.Centroid = Geometry.GetBoundingBox(true).Center;
        }
        /// <summary>
        /// Needs "uuid" and "name" in Standards, and Guid.Parse throws on a malformed id. Geometry
        /// comes from the active Rhino document and is null if no object has that id, which leaves
        /// the centroid at its default.
        /// </summary>
        public GeoEntity(Properties prop) : base(Guid.Parse(prop.Standards.GetString("uuid")), prop.Standards.GetString("name"))
        {
            this.Geometry = RhinoDoc.ActiveDoc.Objects.FindId(this.Uuid)?.Geometry;
            this.Properties = prop;
            if (Geometry != null) this.Centroid = Geometry.GetBoundingBox(true).Center;

        }

        public GeoEntity(Guid uuid) : base()
        {
            this.Uuid = uuid;

            this.Geometry = BrariLor.Utilities.RhinoMethods.GetAllData(uuid, out Rhino.Collections.ArchivableDictionary standards, out Rhino.Collections.ArchivableDictionary userdata);
            // An empty name falls back to the generated name, which works because Uuid is already
            // set.
            Name = standards.GetString("name");
            this.Properties = new Properties(standards, userdata);
            if (Geometry != null) this.Centroid = Geometry.GetBoundingBox(true).Center;
        }

        public GeoEntity(Guid guid, string name, GeometryBase geometry) : base(guid, name)
        {
            this.Geometry = geometry;
            // Geometry must not be null here, as the centroid is read from it at once.
            this.Centroid = Geometry.GetBoundingBox(true).Center;
        }

        public virtual void SetStandardProperties()
        {
            // Starts a fresh bundle, discarding any existing standards and user data.
            Properties = new Properties(null, null);
            Properties.Standards.Set("uim_type", TypeString);
            Properties.Standards.Set("uuid", this.Uuid.ToString());
            Properties.Standards.Set("name", this.Name);
            Properties.Standards.Set("centroid", Centroid);
        }
    }
}
