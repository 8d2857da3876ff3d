/*
 * Models a connection element (its geometry, a type string and a buffer distance) and fills its
 * standard property dictionary. The geometry constructor converts the geometry to a generic form
 * and records its shape kind in GeoType. It then writes the identity, volume, type, buffer and
 * empty membership fields, then the per-shape area, length and location, and finally builds the
 * label. ClashDetectorPlanningArea samples points from the geometry and stores the ids of areas
 * whose curve comes closer than the buffer distance, under a key named after the areas' kind.
 */
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using BrariLor.Models.Interfaces;
using BrariLor.Utilities;
using static System.Math;


namespace BrariLor.Models
{
    public abstract class ConnectionEntity : GeoEntity
    {
        // Properties
        public string Type { get; set; }

        /// <summary>
        /// Shape kind reported by ConvertToGeneric; the branches below compare it with "point",
        /// "open curve", "closed curve", "closed extrusion" and "closed mesh".
        /// </summary>
        public string GeoType { get; set; }

        public GeometryBase ComputedGeometry { get; set; }

        /// <summary>
        /// Buffer distance for ClashDetectorPlanningArea; a sample must be strictly closer than
        /// this, so a value of 0 never yields a warning.
        /// </summary>
        public double MinDistance { get; set; }
        // Constructors

        public ConnectionEntity() : base() { }

        public ConnectionEntity(Guid uuid) : base(uuid) { }

        public ConnectionEntity(Properties prop) : base(prop)
        {
            // When rebuilding from a stored dictionary, Type and MinDistance are read back from
            // Standards, while ComputedGeometry stays null and GeoType is left unset.
            ComputedGeometry = null;
            Type = Properties.Standards.GetString("type");
            MinDistance = Properties.Standards.GetDouble("buffer_distance");
            // For example, TypeString "Mobility", Type "road" and Name "A1" give
            // "UIM.Mobility-road:A1".
            Label = "UIM." + TypeString + "-" + Type + ":" + Name;
        }

        public ConnectionEntity(Guid guid, GeometryBase geometry, string name, string type, double minDistance = 0) : base(guid, name, geometry)
        {
            InitializeProperties(type, minDistance);
        }

        // Methods

        // Redefinition
        public override string ToString() => Label;

       // Initializer Method

        private void InitializeProperties(string typeInput, double minDistance)
        {
            ComputedGeometry = BrariLor.Utilities.GenericGeometry.ConvertToGeneric(Geometry, out string geoType);
            GeoType = geoType;
            Type = typeInput;
            MinDistance = minDistance;
            // SetStandardProperties replaces the whole Properties bundle, so it must run before
            // the per-shape values are written or they would be lost.
            SetStandardProperties();
            SetStandardPropertiesByGeoType();
            Label = "UIM." + TypeString + "-" + Type + ":" + Name;
        }

        public override void SetStandardProperties()
        {
            base.SetStandardProperties();
            double volume;
            // Get volume property, if is possible
            try
            {
                // Volume is computed only for closed extrusions and closed meshes; any exception,
                // such as a failed cast leaving a null, falls back to 0.
                if (GeoType == "closed extrusion")
                {
                    Extrusion a = Geometry as Extrusion;
                    volume = VolumeMassProperties.Compute(a.ToBrep()).Volume;
                }
                else if (GeoType == "closed mesh")
                {
                    Mesh a = Geometry as Mesh;
                    volume = VolumeMassProperties.Compute(a).Volume;
                }
                else
                {
                    volume = 0;
                }
            }
            catch
            {
                volume = 0;
            }

            // Set the standard properties to all entities
            Properties.Standards.Set("volume", Math.Round(volume,2));
            Properties.Standards.Set("type", Type);
            Properties.Standards.Set("buffer_distance", MinDistance);
            // The plan, district, block and plot membership fields start empty.
            Properties.Standards.Set("in_plan", string.Empty);
            Properties.Standards.Set("in_district", string.Empty);
            Properties.Standards.Set("in_block", string.Empty);
            Properties.Standards.Set("in_plot", string.Empty);
        }

        public void SetStandardPropertiesByGeoType()
        {
            // Points and open and closed curves get area, length, location and a volume reset to
            // 0; closed extrusions and meshes get none of these and keep the volume written
            // earlier.
            if (GeoType == "open curve")
            {
                Curve a = ComputedGeometry as Curve;
                double cvolume = 0;
                Properties.Standards.Set("area", 0.0);
                Properties.Standards.Set("length", Math.Round(a.GetLength(), 2));
                Properties.Standards.Set("location", Centroid.ToString());
                Properties.Standards.Set("volume", Math.Round(cvolume, 2));

            }
            else if (GeoType == "point")
            {
                double pvolume = 0;
                Properties.Standards.Set("area", 0.0);
                Properties.Standards.Set("length", 0.0);
                Properties.Standards.Set("location", Centroid.ToString());
                Properties.Standards.Set("volume", Math.Round(pvolume, 2));

            }
            else if (GeoType == "closed curve")
            {
                Curve a = ComputedGeometry as Curve;
                double cvolume = 0;
                // Enclosed area from Rhino's area mass properties, rounded to two decimals, so
                // 12.3456 becomes 12.35.
                double area = AreaMassProperties.Compute(a).Area;
                Properties.Standards.Set("area", Math.Round(area, 2));
                Properties.Standards.Set("length", Math.Round(a.GetLength(), 2));
                Properties.Standards.Set("location", Centroid.ToString());
                Properties.Standards.Set("volume", Math.Round(cvolume, 2));
            }
        }

        /// <summary>
        /// Only the first entity's TypeString names the result key, so the list is taken to hold
        /// one kind of area; a null or empty list writes nothing.
        /// </summary>
        public void ClashDetectorPlanningArea(List<AreaEntity> entities)
        {
            // Check choice
            if (entities == null || entities.Count == 0) { return; }

            // Knowing type of entities (Districts, Blocks or Plots)
            string entityTypeString = entities[0].TypeString;

            // Preparing auxiliar variables
            List<string> warnings = new List<string>();
            List<Point3d> pointList = new List<Point3d>();

            // Converting geometry to points
            if (GeoType == "point")
            {
                // A point yields one sample; extrusions and meshes are first turned into a closed
                // curve, and curves are divided by length into sample points.
                Point a = ComputedGeometry as Point;
                pointList.Add(a.Location);
            }
            else if (GeoType == "closed extrusion")
            {
                Curve a = BrariLor.Utilities.ComputationalCurve.ConvertToClosedCurve(this.Geometry);
                pointList = Intersection.GetPointsByLengthDivision(a);
            }
            else if (GeoType == "closed mesh")
            {
                Curve a = BrariLor.Utilities.ComputationalCurve.ConvertToClosedCurve(this.Geometry);
                pointList = Intersection.GetPointsByLengthDivision(a);
            }
            else // Closed and open curve
            {
                Curve a = ComputedGeometry as Curve;
                pointList = Intersection.GetPointsByLengthDivision(a);
            }

            // Distance for considering if object is too close to candidate areas
            foreach(AreaEntity area in entities)
            {
                foreach(Point3d p in pointList)
                {
                    // Finds the closest parameter on the area curve and turns it into a point to
                    // measure the gap; with MinDistance 5, a sample 3 away flags the area.
                    area.ComputedCurve.ClosestPoint(p, out double t);
                    Point3d closestPoint = area.ComputedCurve.PointAt(t);
                    double distance = closestPoint.DistanceTo(p);
                    if (distance < MinDistance)
                    {
                        warnings.Add(area.Uuid.ToString());
                        // Stop at the first close sample so each area id is added at most once.
                        break;
                    }
                }
            }
            // Replaces any earlier warning list stored for this kind of area.
            Properties.Standards.Set("warning_" + entityTypeString, warnings);
        }
    }
}
