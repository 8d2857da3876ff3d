using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Rhino;
using Rhino.Geometry;
using BrariLor.Models.Areas;
using BrariLor.Models.Elements;
using BrariLor.Utilities;

namespace BrariLor.Models.Cities
{
    /// <summary>
    /// Class Phase to describe the generic class of an Phase.
    /// </summary>
    public class Phase : GeoEntity
    {
        /// <summary>
        /// Standard Properties
        /// </summary>
        #region [Standard Properties]

        public Curve ComputedCurve { get; private set; }

        /// <summary>
        /// Setting CityInfo immediately rewrites the city-related standard properties.
        /// </summary>
        private City _cityInfo;
        public City CityInfo
        {
            get { return _cityInfo; }
            set
            {
                // Only an exact City instance or null is stored; a derived type leaves the
                // previous value in place, yet the properties are still rewritten from it.
                if (value == null || value.GetType() == typeof(City)) _cityInfo = value;
                // Properties must already be set, so the entity has to be built through the
                // geometry constructor before CityInfo is assigned.
                SetCityRelatedProperties();
            }
        }
        #endregion [Standard Properties]

        /// <summary>
        /// Constructors
        /// </summary>
        #region [Properties and Constructors]

        /// <summary>
        /// Initializes a new instance of the <see cref="Phase"/> class.
        /// </summary>
        public Phase() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Phase"/> class.
        /// </summary>
        ///
        /// <param name="guid">Identifier of the Phase</param>
        /// <param name="geometry">Curve geoemtry</param>
        /// <param name="name">A string for the corresponding Phase Name.</param>
        public Phase(Guid guid, GeometryBase geometry, string name) : base(guid, name, geometry)
        {
            // Properties is created inside InitializeProperties, so it stays null after the
            // parameterless constructor.
            InitializeProperties();
        }

        /// <summary>
        /// ToString override.
        /// </summary>
        ///
        /// <returns>Override formatted to display the Label.</returns>

        public override string ToString() => Label;

        #endregion [Properties and Constructors]

        /// <summary>
        /// Init local variables
        /// </summary>
        private void InitializeProperties()
        {
            // ComputedCurve must be set before SetStandardProperties, because the override
            // computes the area from it.
            ComputedCurve = ComputationalCurve.ConvertToClosedCurve(Geometry);
            SetStandardProperties();
            Label = "UIM." + TypeString + ":" + Name;
        }

        /// <summary>
        /// overides variables to array
        /// </summary>

        public override void SetStandardProperties()
        {
            // The base call replaces Properties wholesale, so the area entry has to be added after
            // it.
            base.SetStandardProperties();
            AreaMassProperties xAmp = AreaMassProperties.Compute(ComputedCurve);
            // The area is rounded to two decimals, for example 1234.5678 is stored as 1234.57.
            Properties.Standards.Set("area", Math.Round(xAmp.Area, 2));
        }

        /// <summary>
        /// Set standard properties related to CityInfo parameter
        /// </summary>
        private void SetCityRelatedProperties()
        {
            if (CityInfo != null)
            {
                // Each collection is stored as a JSON array string of Uuids, for example two plans
                // give ["uuid1","uuid2"].
                Properties.Standards.Set("plans", JsonConvert.SerializeObject(CityInfo.Plans.Select(x => x.Uuid.ToString())));
                Properties.Standards.Set("districts", JsonConvert.SerializeObject(CityInfo.Districts.Select(x => x.Uuid.ToString())));
                Properties.Standards.Set("blocks", JsonConvert.SerializeObject(CityInfo.Blocks.Select(x => x.Uuid.ToString())));
                Properties.Standards.Set("plots", JsonConvert.SerializeObject(CityInfo.Plots.Select(x => x.Uuid.ToString())));
                Properties.Standards.Set("footprints", JsonConvert.SerializeObject(CityInfo.Footprints.Select(x => x.Uuid.ToString())));
                Properties.Standards.Set("mobility", JsonConvert.SerializeObject(CityInfo.Mobility.Select(x => x.Uuid.ToString()).ToList()));
                Properties.Standards.Set("infrastructures", JsonConvert.SerializeObject(CityInfo.Infrastructures.Select(x => x.Uuid.ToString())));
                Properties.Standards.Set("landscapes", JsonConvert.SerializeObject(CityInfo.Landscapes.Select(x => x.Uuid.ToString())));
                Properties.Standards.Set("streetscapes", JsonConvert.SerializeObject(CityInfo.Streetscapes.Select(x => x.Uuid.ToString())));
            }
            else
            {
                // Without a city the same keys are still written as empty strings, so the key set
                // does not depend on CityInfo.
                Properties.Standards.Set("plans", string.Empty);
                Properties.Standards.Set("districts", string.Empty);
                Properties.Standards.Set("blocks", string.Empty);
                Properties.Standards.Set("plots", string.Empty);
                Properties.Standards.Set("footprints", string.Empty);
                Properties.Standards.Set("mobility", string.Empty);
                Properties.Standards.Set("infrastructures", string.Empty);
                Properties.Standards.Set("landscapes", string.Empty);
                Properties.Standards.Set("streetscapes", string.Empty);
            }
        }

        /// <summary>
        /// Get subEntites based on a list of areaEntites (from City)
        /// </summary>
        /// <param name="childs">Areaentites Childre to check and Convert to sub-Entity</param>
        /// <returns>A list of much general child type AreaEntities</returns>

        public List<AreaEntity> GetSubEntities<T>(List<AreaEntity> childs) where T : AreaEntity, new()
        {
            // A null list returns an empty list instead of throwing.
            if (childs == null) return new List<AreaEntity>();
            // The boolean intersection uses a tenth of the document tolerance, for example 0.01
            // becomes 0.001; an active document is required.
            var xTol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance / 10;
            var xChild = new List<AreaEntity>();
            foreach (var child in childs)
            {
                var xCurve = Curve.CreateBooleanIntersection(ComputedCurve, child.ComputedCurve, xTol);
                // Children that do not overlap are skipped, and where the overlap has several
                // regions only the first is kept.
                if (xCurve == null || xCurve.Length == 0) continue;
                var xName = "(sub)" + child.Name;
                //Create new Generic Type
                var subEntity = Activator.CreateInstance(typeof(T), args: new object[] { child.Uuid, xCurve[0], xName }) as T;
                // UserData is assigned by reference, so the sub-entity and the child share one
                // dictionary.
                subEntity.Properties.UserData = child.Properties.UserData;
                //Add Generic Type new AreaEntity to the list!
                xChild.Add(subEntity);
            }
            return xChild;
        }

        /// <summary>
        /// Get subEntites based on a list of child Footprints (from City)
        /// </summary>
        /// <param name="childs">Footrint Childre to check inclusion/subentities.</param>
        /// <returns>A list of Footprints.</returns>

        public List<Footprint> GetInnerEntities(List<Footprint> childs)
        {
            if (childs == null || childs.Count == 0) return new List<Footprint>();
            // Footprints are kept unchanged, never clipped, and only where the inclusion check
            // with tolerance 2.0 returns 1.
            return childs.Where(x => Intersection.IsCurveInside(ComputedCurve, x.ComputedCurve, 2.0) == 1).Select(x => x).ToList();
        }

        /// <summary>
        /// Get the connection elements lying inside the Phase, clipped to it where they cross its boundary
        /// </summary>
        /// <param name="connections">Connection elements to check.</param>
        /// <returns>A list of ConnectionEntities.</returns>
        public List<ConnectionEntity> GetConnectionElements<T>(List<ConnectionEntity> connections) where T : ConnectionEntity, new()
        {
            List<ConnectionEntity> xDesignElements = new List<ConnectionEntity>();

            // Handling depends on GeoType; a connection whose GeoType matches none of the
            // branches, such as "closed mesh", is not added.
            foreach (var connection in connections)
            {
                if (connection.GeoType == "point")
                {
                    // Points are kept as the original entity, not as a sub copy.
                    if (Intersection.IsPointInside(ComputedCurve, connection.Centroid))
                        xDesignElements.Add(connection);
                }
                else if (connection.GeoType == "open curve")
                {
                    // The Phase boundary is converted to a Brep for each open curve, and the
                    // connection is skipped if the conversion yields null.
                    Brep xPhaseBrep = GenericGeometry.ConvertToBrep(ComputedCurve);
                    if (xPhaseBrep == null) continue;
                    List<Curve> xGeo = Intersection.IntersectionGeometryCurve(xPhaseBrep, connection.ComputedGeometry as Curve);
                    // Only the first clipped piece is kept when the curve crosses the boundary
                    // several times.
                    if (xGeo != null && xGeo.Count > 0)
                    {
                        var xName = "(sub)" + connection.Name;
                        //Create new Generic Type
                        var subEntity = Activator.CreateInstance(typeof(T), args: new object[] { connection.Uuid, xGeo[0], xName, connection.Type, connection.MinDistance }) as T;
                        subEntity.Properties.UserData = connection.Properties.UserData;
                        //Add Generic Type new ConnectionEntity to the list!
                        xDesignElements.Add(subEntity);
                    }
                }
                else if (connection.GeoType == "closed curve")
                {
                    Curve xIntersectionCurve;
                    if (Intersection.IntersectionCurveCurve(ComputedCurve, connection.ComputedGeometry as Curve, out xIntersectionCurve))
                    {
                        // When the intersection equals the whole curve, the original entity is
                        // kept instead of a copy.
                        if (GeometryBase.GeometryEquals(connection.ComputedGeometry as Curve, xIntersectionCurve))
                        {
                            xDesignElements.Add(connection);
                        }
                        else
                        {
                            var xName = "(sub)" + connection.Name;
                            //Create new Generic Type
                            var subEntity = Activator.CreateInstance(typeof(T), args: new object[] { connection.Uuid, xIntersectionCurve, xName, connection.Type, connection.MinDistance }) as T;
                            subEntity.Properties.UserData = connection.Properties.UserData;
                            //Add Generic Type new ConnectionEntity to the list!
                            xDesignElements.Add(subEntity);
                        }
                    }
                }
                else if (connection.GeoType == "closed extrusion")
                {
                    // Extrusions are kept whole or dropped; they are never clipped.
                    if (Intersection.IsVolumeInsideCurve(connection.Geometry, ComputedCurve))
                    {
                        xDesignElements.Add(connection);
                    }
                }
            }
            return xDesignElements;
        }
    }
}
