/*
 * Stores project descriptors and a geographic position, and mirrors them into the Standards
 * dictionary of a Properties object under fixed keys. The full constructor assigns the fields,
 * rebuilds Properties through SetStandardProperties, then adds the geo_coordinates entry and
 * builds the label from the project name and version. The parameterless constructor only creates
 * Properties and writes geo_coordinates with null values; it sets no label and no other standard
 * keys.
 */
using System.Collections.Generic;
using Rhino.Collections;

namespace BrariLor.Models.Cities
{
    public class Metadata : Entity
    {
        /// <summary>
        /// Standard Properties
        /// </summary>
        #region [Standard Properties]

        //Project
        public string ProjectName { get; set; }

        public string ProjectVersion { get; set; }

        public string ProjectDate { get; set; }

        public string ProjectTeam { get; set; }

        public string CreatorName { get; set; }

        public string CompanyName { get; set; }

        public string CopyrightOwner { get; set; }

        //Geo-location.
        //Reference https://developers.google.com/maps/documentation/javascript/examples/map-coordinates
        //Reference https://developers.google.com/maps/documentation/javascript/reference/coordinates#LatLngAltitudeLiteral
        public Dictionary<string, string> GeoCoordinates { get; set; }
        public string GeoCrs { get; set; }

        public Properties Properties { get; set; }

        #endregion [Standard Properties]

        //Constructors
        #region[Properties and Constructors]

        /// <summary>
        /// Initializes a new instance of the  <see cref="Metadata"/> class.
        /// </summary>
        public Metadata()
        {
            Properties = new Properties();

            ProjectName = null;

            ProjectVersion = null;
            ProjectDate = null;
            ProjectTeam = null;
            CreatorName = null;
            CompanyName = null;
            CopyrightOwner = null;

            GeoCrs = null;
            // The lat, lng and alt keys are present with null values so SetGeoCoordinates can
            // index them without a KeyNotFoundException.
            GeoCoordinates = new Dictionary<string, string>
            {
                { "lat", null },
                { "lng", null },
                { "alt", null }
            };
            SetGeoCoordinates(GeoCoordinates);
        }

        /// <summary>
        /// Initializes a new instance of the<see cref="Metadata"/> class.
        /// </summary>
        public Metadata(string projectName, string projectVersion, Dictionary<string, string> geoCoordinates, string projectDate = null, string projectTeam = null, string creatorName = null, string companyName = null, string copyrightOwner = null, string geoCrs = null)
        {
            ProjectName = projectName;
            ProjectVersion = projectVersion;
            ProjectDate = projectDate;
            ProjectTeam = projectTeam;
            CreatorName = creatorName;
            CompanyName = companyName;
            CopyrightOwner = copyrightOwner;
            GeoCoordinates = geoCoordinates;
            GeoCrs = geoCrs;
            // Order matters: SetStandardProperties replaces Properties with a new instance, so
            // calling SetGeoCoordinates first would lose the geo_coordinates entry.
            SetStandardProperties();
            SetGeoCoordinates(GeoCoordinates);
            Label = "UIM." + TypeString + ":" + ProjectName + ":" + ProjectVersion;
        }

        #endregion[Properties and Constructors]

        /// <summary>
        /// Set the Standard Properties based on Properties based on the Model
        /// </summary>

        public virtual void SetStandardProperties()
        {
            // Any earlier entries, including geo_coordinates, are discarded; callers that rerun
            // this must call SetGeoCoordinates afterwards. Being virtual, an override in a
            // subclass also runs from the full constructor.
            Properties = new Properties();
            Properties.Standards.Set("name", ProjectName);
            Properties.Standards.Set("version", ProjectVersion);
            Properties.Standards.Set("date", ProjectDate);
            Properties.Standards.Set("team", ProjectTeam);
            Properties.Standards.Set("creator", CreatorName);
            Properties.Standards.Set("company", CompanyName);
            Properties.Standards.Set("copyright", CopyrightOwner);
            Properties.Standards.Set("geo_crs", GeoCrs);
        }

        /// <summary>
        /// Set the geo-coordinates standard property
        /// </summary>
        public void SetGeoCoordinates(Dictionary<string, string> geoCoordinates)
        {
            // The coordinates go into a nested ArchivableDictionary stored under one key; a
            // non-null dictionary must contain lat, lng and alt or the indexers throw.
            var xRoot = new ArchivableDictionary();
            if (geoCoordinates != null)
            {
                xRoot.Set("lat", geoCoordinates["lat"]);
                xRoot.Set("lng", geoCoordinates["lng"]);
                xRoot.Set("alt", geoCoordinates["alt"]);
            }
            else
            {
                // A null argument stores the literal string "null" for each key, whereas the
                // parameterless constructor passes real null values.
                xRoot.Set("lat", "null");
                xRoot.Set("lng", "null");
                xRoot.Set("alt", "null");
            }

            Properties.Standards.Set("geo_coordinates", xRoot);
        }
    }
}
