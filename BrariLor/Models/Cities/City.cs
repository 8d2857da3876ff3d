/*
 * Holds one urban model as nine typed lists of entities and converts it between live objects and a
 * JSON document made of a "meta" block, a "project" block and one object per collection. The full
 * constructor first takes the programme type list from the footprints. Unless told not to, it then
 * runs UpdateRelationships, which has each plot, block, district and plan gather information from
 * finer levels and has each connection-type entity test clashes against every area level,
 * collecting a text log. ToJson writes entities through PrepareEntities, whose programme rewriting
 * depends on ProgrammeTypes. FromJson and Join both build a fresh City with both update flags off,
 * so neither runs the relationship pass or the document update.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino.Collections;
using BrariLor.Models.Areas;
using BrariLor.Models.Elements;
using BrariLor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BrariLor.Models.Cities
{
    /// <summary>
    /// Every collection must be non-null before All, ToJson or UpdateRelationships is used, because
    /// each one iterates or copies the lists directly. The parameterless constructor leaves all
    /// nine lists, Metadata and ProgrammeTypes null.
    /// </summary>
    public class City : Entity
    {
        public List<Footprint> Footprints { get; set; }
        public List<Mobility> Mobility { get; set; }
        public List<Plot> Plots { get; set; }
        public List<Block> Blocks { get; set; }
        public List<District> Districts { get; set; }
        public List<Plan> Plans { get; set; }
        public List<Infrastructure> Infrastructures { get; set; }
        public List<Landscape> Landscapes { get; set; }
        public List<Streetscape> Streetscapes { get; set; }

        /// <summary>
        /// Builds a new flattened list on every read, in the fixed order plans, districts, blocks,
        /// plots, mobility, footprints, infrastructures, landscapes, streetscapes. The entities are
        /// the same objects held in the typed lists. A null collection makes ToList throw here.
        /// </summary>
        public List<GeoEntity> All
        {
            get
            {
                List<GeoEntity> all = new List<GeoEntity>();

                all.AddRange(Plans.ToList<GeoEntity>());
                all.AddRange(Districts.ToList<GeoEntity>());
                all.AddRange(Blocks.ToList<GeoEntity>());
                all.AddRange(Plots.ToList<GeoEntity>());
                all.AddRange(Mobility.ToList<GeoEntity>());
                all.AddRange(Footprints.ToList<GeoEntity>());
                all.AddRange(Infrastructures.ToList<GeoEntity>());
                all.AddRange(Landscapes.ToList<GeoEntity>());
                all.AddRange(Streetscapes.ToList<GeoEntity>());

                return all;
            }
        }

        public Metadata Metadata { get; set; }
        /// <summary>
        /// Holds the text returned by UpdateRelationships. It stays null whenever the constructor
        /// runs with updateRelationships false, as it does for Join and FromJson.
        /// </summary>
        public string Log { get; set; }
        /// <summary>
        /// Distinct programme keys taken from the footprints' ProgrammeGFA when the constructor
        /// runs. It is not refreshed if Footprints changes later, yet UniformProgramme zero-fills
        /// every key listed here.
        /// </summary>
        public List<string> ProgrammeTypes { get; set; }
        /// <summary>
        /// Standards keys whose values are treated as programme dictionaries during export. Each
        /// key is matched as a whole string, including the ones that contain a pipe, and a key an
        /// entity lacks is skipped for that entity.
        /// </summary>
        public List<string> KeysToUniformProgramme { get; set; } = new List<string>()
        {
            "programme_GFA", "programme_NFA", "programme_SFA", "programme_GFA|total_GFA", "programme_NFA|total_NFA", "programme_SFA|total_SFA"
        };

        public City()
        {

        }

        /// <summary>
        /// The lists are stored by reference, so a caller that keeps one sees later changes made
        /// through this City, and the reverse. updateDoc has an effect only when
        /// updateRelationships is true.
        /// </summary>
        public City(
            Guid uuid,
            string name,
            List<Footprint> footprints,
            List<Mobility> mobilities,
            List<Plot> plots,
            List<Block> blocks,
            List<District> districts,
            List<Plan> plans,
            List<Infrastructure> infrastructures,
            List<Landscape> landscapes,
            List<Streetscape> streetscapes,
            Metadata metadata,
            bool updateDoc = true,
            bool updateRelationships = true
        ) : base(uuid, name)
        {
            Footprints = footprints;
            Mobility = mobilities;
            Plots = plots;
            Blocks = blocks;
            Districts = districts;
            Plans = plans;
            Infrastructures = infrastructures;
            Landscapes = landscapes;
            Streetscapes = streetscapes;
            // Must come after Footprints is assigned, because LoadProgrammes reads that property.
            ProgrammeTypes = LoadProgrammes();

            Label = $"UIM.{TypeString}:{Name}";

            // A null metadata is replaced by a default instance, so ToJson can read its fields
            // without checking for null.
            if (metadata != null)
                Metadata = metadata;
            else
                Metadata = new Metadata();

            // Runs last, so every collection and Metadata are already set when entities are
            // compared with each other.
            if (updateRelationships)
                Log = UpdateRelationships(updateDoc);

        }

        /// <summary>
        /// Keeps keys in first-seen order across footprints. For example, footprint A with keys res
        /// and office, then footprint B with office and retail, gives [res, office, retail].
        /// Contains is a linear scan that drops repeats. Null Footprints yields an empty list, but
        /// each footprint's ProgrammeGFA must be non-null.
        /// </summary>
        private List<string> LoadProgrammes()
        {
            var programmes = new List<string>();

            if (Footprints != null)
            {
                foreach (var footprint in Footprints)
                {
                    foreach (var key in footprint.ProgrammeGFA.Keys)
                        if (!programmes.Contains(key)) programmes.Add(key);
                }
            }

            return programmes;
        }

        /// <summary>
        /// Area levels are processed in the order plots, blocks, districts, plans, and then the
        /// connection-type collections run clash detection. The log collects only the string lists
        /// returned by UpdatePlanInformation and UpdateBuildingInformation; nothing from the
        /// connection and clash calls is appended.
        /// </summary>
        private string UpdateRelationships(bool updateDoc)
        {
            StringBuilder logBuilder = new StringBuilder();
            // The header line uses local time from DateTime.Now, so two runs never give identical
            // log text.
            logBuilder.Append($"BELVEVIK REPORT: {DateTime.Now}\n");

            // plots
            foreach (var plot in Plots)
            {
                // Each plot reads plan information from all plots and all footprints, then
                // building information from footprints. It then reads connection information from
                // the four connection-type lists, each call tagged with its category string.
                plot.UpdatePlanInformation(Plots.ToList<AreaEntity>()).ForEach(x => logBuilder.AppendLine(x));
                plot.UpdatePlanInformation(Footprints.ToList<AreaEntity>()).ForEach(x => logBuilder.AppendLine(x));
                plot.UpdateBuildingInformation(Footprints).ForEach(x => logBuilder.AppendLine(x));
                plot.UpdateConnectionInformation(Mobility.ToList<ConnectionEntity>(), "mobility");
                plot.UpdateConnectionInformation(Infrastructures.ToList<ConnectionEntity>(), "infrastructure");
                plot.UpdateConnectionInformation(Landscapes.ToList<ConnectionEntity>(), "landscape");
                plot.UpdateConnectionInformation(Streetscapes.ToList<ConnectionEntity>(), "streetscape");
            };

            // blocks
            foreach (var block in Blocks)
            {
                // Blocks use plots and footprints as sources, in the same sequence as plots.
                block.UpdatePlanInformation(Plots.ToList<AreaEntity>()).ForEach(x => logBuilder.AppendLine(x));
                block.UpdatePlanInformation(Footprints.ToList<AreaEntity>()).ForEach(x => logBuilder.AppendLine(x));
                block.UpdateBuildingInformation(Footprints).ForEach(x => logBuilder.AppendLine(x));
                block.UpdateConnectionInformation(Mobility.ToList<ConnectionEntity>(), "mobility");
                block.UpdateConnectionInformation(Infrastructures.ToList<ConnectionEntity>(), "infrastructure");
                block.UpdateConnectionInformation(Landscapes.ToList<ConnectionEntity>(), "landscape");
                block.UpdateConnectionInformation(Streetscapes.ToList<ConnectionEntity>(), "streetscape");
            };

            // districts
            foreach (var district in Districts)
            {
                // Districts add blocks as a source ahead of plots and footprints.
                district.UpdatePlanInformation(Blocks.ToList<AreaEntity>()).ForEach(x => logBuilder.AppendLine(x));
                district.UpdatePlanInformation(Plots.ToList<AreaEntity>()).ForEach(x => logBuilder.AppendLine(x));
                district.UpdatePlanInformation(Footprints.ToList<AreaEntity>()).ForEach(x => logBuilder.AppendLine(x));
                district.UpdateBuildingInformation(Footprints).ForEach(x => logBuilder.AppendLine(x));
                district.UpdateConnectionInformation(Mobility.ToList<ConnectionEntity>(), "mobility");
                district.UpdateConnectionInformation(Infrastructures.ToList<ConnectionEntity>(), "infrastructure");
                district.UpdateConnectionInformation(Landscapes.ToList<ConnectionEntity>(), "landscape");
                district.UpdateConnectionInformation(Streetscapes.ToList<ConnectionEntity>(), "streetscape");
            };

            // plans
            foreach (var plan in Plans)
            {
                // Plans add districts, so each area level draws from every level finer than
                // itself, with footprints always last.
                plan.UpdatePlanInformation(Districts.ToList<AreaEntity>()).ForEach(x => logBuilder.AppendLine(x));
                plan.UpdatePlanInformation(Blocks.ToList<AreaEntity>()).ForEach(x => logBuilder.AppendLine(x));
                plan.UpdatePlanInformation(Plots.ToList<AreaEntity>()).ForEach(x => logBuilder.AppendLine(x));
                plan.UpdatePlanInformation(Footprints.ToList<AreaEntity>()).ForEach(x => logBuilder.AppendLine(x));
                plan.UpdateBuildingInformation(Footprints).ForEach(x => logBuilder.AppendLine(x));
                plan.UpdateConnectionInformation(Mobility.ToList<ConnectionEntity>(), "mobility");
                plan.UpdateConnectionInformation(Infrastructures.ToList<ConnectionEntity>(), "infrastructure");
                plan.UpdateConnectionInformation(Landscapes.ToList<ConnectionEntity>(), "landscape");
                plan.UpdateConnectionInformation(Streetscapes.ToList<ConnectionEntity>(), "streetscape");
            };

            // infrastructures
            foreach (var infrastructure in Infrastructures)
            {
                // Each infrastructure element is tested against all five area levels, footprints
                // first and plans last. Landscapes and streetscapes below repeat exactly this
                // sequence.
                infrastructure.ClashDetectorPlanningArea(Footprints.ToList<AreaEntity>());
                infrastructure.ClashDetectorPlanningArea(Plots.ToList<AreaEntity>());
                infrastructure.ClashDetectorPlanningArea(Blocks.ToList<AreaEntity>());
                infrastructure.ClashDetectorPlanningArea(Districts.ToList<AreaEntity>());
                infrastructure.ClashDetectorPlanningArea(Plans.ToList<AreaEntity>());
            }

            // lansdcape
            foreach (var landscape in Landscapes)
            {
                landscape.ClashDetectorPlanningArea(Footprints.ToList<AreaEntity>());
                landscape.ClashDetectorPlanningArea(Plots.ToList<AreaEntity>());
                landscape.ClashDetectorPlanningArea(Blocks.ToList<AreaEntity>());
                landscape.ClashDetectorPlanningArea(Districts.ToList<AreaEntity>());
                landscape.ClashDetectorPlanningArea(Plans.ToList<AreaEntity>());
            }

            // streetscapes
            foreach (var streetscape in Streetscapes)
            {
                streetscape.ClashDetectorPlanningArea(Footprints.ToList<AreaEntity>());
                streetscape.ClashDetectorPlanningArea(Plots.ToList<AreaEntity>());
                streetscape.ClashDetectorPlanningArea(Blocks.ToList<AreaEntity>());
                streetscape.ClashDetectorPlanningArea(Districts.ToList<AreaEntity>());
                streetscape.ClashDetectorPlanningArea(Plans.ToList<AreaEntity>());
            }

            // The document update runs only after every relationship and clash pass has finished.
            // It walks All, so each entity is written once, in All's order.
            if (updateDoc)
            {
                foreach (var item in All)
                    RhinoMethods.UpdateObjectDictionary(item);
            }

            return logBuilder.ToString();
        }

        #region static methods
        /// <summary>
        /// Collects each collection across the input cities, and the as casts turn the GeoEntity
        /// lists back into typed lists. The result gets a new Guid, a null name and both flags
        /// false, so no relationship pass runs and Log stays null. ProgrammeTypes is rebuilt from
        /// the combined footprints, and a null metadata becomes a default Metadata.
        /// </summary>
        public static City Join(List<City> cities, Metadata metadata = null)
        {
            var allFootprints = cities.Select(x => x.Footprints.ToList<GeoEntity>()).ToList().JoinLists().Select(x => x as Footprint).ToList();
            var allMobilities = cities.Select(x => x.Mobility.ToList<GeoEntity>()).ToList().JoinLists().Select(x => x as Mobility).ToList();
            var allPlots = cities.Select(x => x.Plots.ToList<GeoEntity>()).ToList().JoinLists().Select(x => x as Plot).ToList();
            var allBlocks = cities.Select(x => x.Blocks.ToList<GeoEntity>()).ToList().JoinLists().Select(x => x as Block).ToList();
            var allDistricts = cities.Select(x => x.Districts.ToList<GeoEntity>()).ToList().JoinLists().Select(x => x as District).ToList();
            var allPlans = cities.Select(x => x.Plans.ToList<GeoEntity>()).ToList().JoinLists().Select(x => x as Plan).ToList();
            var allInfrastructures = cities.Select(x => x.Infrastructures.ToList<GeoEntity>()).ToList().JoinLists().Select(x => x as Infrastructure).ToList();
            var allLandscapes = cities.Select(x => x.Landscapes.ToList<GeoEntity>()).ToList().JoinLists().Select(x => x as Landscape).ToList();
            var allStreetscapes = cities.Select(x => x.Streetscapes.ToList<GeoEntity>()).ToList().JoinLists().Select(x => x as Streetscape).ToList();

            return new City(Guid.NewGuid(), null, allFootprints, allMobilities, allPlots, allBlocks, allDistricts, allPlans, allInfrastructures, allLandscapes, allStreetscapes, metadata, false, false);
        }
        #endregion


        #region geojson conversion methods

        /// <summary>
        /// Writes a fixed meta block, then the project fields from Metadata, then the nine
        /// collections. uniform chooses between UniformProgramme and NonUniformProgramme inside
        /// PrepareEntities. indent defaults to compact output with no whitespace.
        /// </summary>
        public string ToJson(bool uniform, Formatting indent = Formatting.None)
        {
            var cityDict = new Dictionary<string, object>();

            // meta
            var metaDict = new Dictionary<string, object>();
            metaDict.Add("schema", "uim");
            metaDict.Add("version", "2.0.0");
            cityDict.Add("meta", metaDict);

            //project
            var projectDict = new Dictionary<string, object>();
            // Metadata must be non-null here. The full constructor guarantees this, but an
            // instance from the parameterless constructor does not.
            projectDict.Add("name", Metadata.ProjectName);
            projectDict.Add("version", Metadata.ProjectVersion);
            projectDict.Add("date", Metadata.ProjectDate);
            projectDict.Add("team", Metadata.ProjectTeam);
            projectDict.Add("creator", Metadata.CreatorName);
            projectDict.Add("company", Metadata.CompanyName);
            projectDict.Add("copyright", Metadata.CopyrightOwner);
            projectDict.Add("geo_coordinates", Metadata.GeoCoordinates);
            cityDict.Add("project", projectDict);

            // An empty collection still gets its key, holding an empty object. FromJson indexes
            // every collection key directly, so a missing key would make reading this output back
            // throw.
            if (Plans.Count > 0)
                cityDict.Add("plans", PrepareEntities(Plans.ToList<GeoEntity>(), uniform));
            else
                cityDict.Add("plans", new Dictionary<string, object>());
            if (Districts.Count > 0)
                cityDict.Add("districts", PrepareEntities(Districts.ToList<GeoEntity>(), uniform));
            else
                cityDict.Add("districts", new Dictionary<string, object>());
            if (Blocks.Count > 0)
                cityDict.Add("blocks", PrepareEntities(Blocks.ToList<GeoEntity>(), uniform));
            else
                cityDict.Add("blocks", new Dictionary<string, object>());
            if (Plots.Count > 0)
                cityDict.Add("plots", PrepareEntities(Plots.ToList<GeoEntity>(), uniform));
            else
                cityDict.Add("plots", new Dictionary<string, object>());
            if (Footprints.Count > 0)
                cityDict.Add("footprints", PrepareEntities(Footprints.ToList<GeoEntity>(), uniform));
            else
                cityDict.Add("footprints", new Dictionary<string, object>());
            if (Landscapes.Count > 0)
                cityDict.Add("landscapes", PrepareEntities(Landscapes.ToList<GeoEntity>(), uniform));
            else
                cityDict.Add("landscapes", new Dictionary<string, object>());
            if (Mobility.Count > 0)
                cityDict.Add("mobility", PrepareEntities(Mobility.ToList<GeoEntity>(), uniform));
            else
                cityDict.Add("mobility", new Dictionary<string, object>());
            if (Infrastructures.Count > 0)
                cityDict.Add("infrastructures", PrepareEntities(Infrastructures.ToList<GeoEntity>(), uniform));
            else
                cityDict.Add("infrastructures", new Dictionary<string, object>());
            if (Streetscapes.Count > 0)
                cityDict.Add("streetscapes", PrepareEntities(Streetscapes.ToList<GeoEntity>(), uniform));
            else
                cityDict.Add("streetscapes", new Dictionary<string, object>());

            // Newtonsoft serializes the nested dictionaries as JSON objects and the lists as
            // arrays.
            return JsonConvert.SerializeObject(cityDict, indent);
        }

        /// <summary>
        /// Requires the "project" key and all nine collection keys; the "meta" block is never read.
        /// Each entity is rebuilt only from its uim_standards and uim_user_data. The entry key and
        /// its "name" field are ignored, so a suffixed key such as "A-1" written by PrepareEntities
        /// does not reach the object.
        /// </summary>
        public static City FromJson(string text)
        {
            //  deserializing into a dictionary
            JObject token = JsonConvert.DeserializeObject<JObject>(text);
            // ToDictionary is a project extension, and the casts below assume nested objects come
            // back as Dictionary<string, object>. When a cast fails, as yields null and the next
            // indexer throws NullReferenceException.
            var dictionary = token.ToDictionary();

            //project
            var projectDict = dictionary["project"] as Dictionary<string, object>;
            // geo_coordinates must be a JSON object, because its dictionary is passed through
            // FromDictToAnother before it reaches Metadata.
            var geoCoordinates = projectDict["geo_coordinates"] as Dictionary<string, object>;
            var metadata = new Metadata(
                projectDict["name"] as string,
                projectDict["version"] as string,
                geoCoordinates.FromDictToAnother(),
                projectDict["date"] as string,
                projectDict["team"] as string,
                projectDict["creator"] as string,
                projectDict["company"] as string,
                projectDict["copyright"] as string,
                null);

            // Plans
            var plans = new List<Plan>();
            var plansDict = dictionary["plans"] as Dictionary<string, object>;
            // Each collection below repeats this pattern. It takes the entry value and its two
            // sub-dictionaries, converts each with FromDictionary, and wraps the pair in
            // Properties. List order follows the order of entries in the JSON object.
            for (int i = 0; i < plansDict.Count; i++)
            {
                var element = plansDict.ElementAt(i);
                var plan = element.Value as Dictionary<string, object>;
                // An entity entry missing either uim_standards or uim_user_data makes this indexer
                // throw and aborts the whole load.
                var planStandards = plan["uim_standards"] as Dictionary<string, object>;
                var planUserData = plan["uim_user_data"] as Dictionary<string, object>;

                var standards = planStandards.FromDictionary();
                var userData = planUserData.FromDictionary();

                var newPlan = new Plan(
                    new Properties(
                        standards,
                        userData
                        )
                    );

                plans.Add(newPlan);
            }

            // Plots
            var plots = new List<Plot>();
            var plotsDict = dictionary["plots"] as Dictionary<string, object>;
            for (int i = 0; i < plotsDict.Count; i++)
            {
                var element = plotsDict.ElementAt(i);
                var plot = element.Value as Dictionary<string, object>;
                var plotStandards = plot["uim_standards"] as Dictionary<string, object>;
                var plotUserData = plot["uim_user_data"] as Dictionary<string, object>;

                var standards = plotStandards.FromDictionary();
                var userData = plotUserData.FromDictionary();

                var newPlot = new Plot(
                    new Properties(
                        standards,
                        userData
                        )
                    );

                plots.Add(newPlot);
            }

            // districts
            var districts = new List<District>();
            var districtsDict = dictionary["districts"] as Dictionary<string, object>;
            for (int i = 0; i < districtsDict.Count; i++)
            {
                var element = districtsDict.ElementAt(i);
                var district = element.Value as Dictionary<string, object>;
                var districtStandards = district["uim_standards"] as Dictionary<string, object>;
                var districtUserData = district["uim_user_data"] as Dictionary<string, object>;

                var standards = districtStandards.FromDictionary();
                var userData = districtUserData.FromDictionary();

                var newDistrict = new District(
                    new Properties(
                        standards,
                        userData
                        )
                    );

                districts.Add(newDistrict);
            }

            // blocks
            var blocks = new List<Block>();
            var blocksDict = dictionary["blocks"] as Dictionary<string, object>;
            for (int i = 0; i < blocksDict.Count; i++)
            {
                var element = blocksDict.ElementAt(i);
                var block = element.Value as Dictionary<string, object>;
                var blockStandards = block["uim_standards"] as Dictionary<string, object>;
                var blockUserData = block["uim_user_data"] as Dictionary<string, object>;

                var standards = blockStandards.FromDictionary();
                var userData = blockUserData.FromDictionary();

                var newBlock = new Block(
                    new Properties(
                        standards,
                        userData
                        )
                    );

                blocks.Add(newBlock);
            }

            // footprints
            var footprints = new List<Footprint>();
            var footprintsDict = dictionary["footprints"] as Dictionary<string, object>;
            for (int i = 0; i < footprintsDict.Count; i++)
            {
                var element = footprintsDict.ElementAt(i);
                var footprint = element.Value as Dictionary<string, object>;
                var footprintStandards = footprint["uim_standards"] as Dictionary<string, object>;
                var footprintUserData = footprint["uim_user_data"] as Dictionary<string, object>;

                var standards = footprintStandards.FromDictionary();
                var userData = footprintUserData.FromDictionary();

                var newFootprint = new Footprint(
                    new Properties(
                        standards,
                        userData
                        )
                    );

                footprints.Add(newFootprint);
            }

            // mobility
            var mobility = new List<Mobility>();
            var mobilityDict = dictionary["mobility"] as Dictionary<string, object>;
            for (int i = 0; i < mobilityDict.Count; i++)
            {
                var element = mobilityDict.ElementAt(i);
                var mobilityElement = element.Value as Dictionary<string, object>;
                var mobilityStandards = mobilityElement["uim_standards"] as Dictionary<string, object>;
                var mobilityUserData = mobilityElement["uim_user_data"] as Dictionary<string, object>;

                var standards = mobilityStandards.FromDictionary();
                var userData = mobilityUserData.FromDictionary();

                var newMobility = new Mobility(
                    new Properties(
                        standards,
                        userData
                        )
                    );

                mobility.Add(newMobility);
            }

            // infrastructure
            var infrastructure = new List<Infrastructure>();
            // The JSON key is the plural "infrastructures", matching what ToJson writes, while the
            // mobility key above stays singular.
            var infrastructureDict = dictionary["infrastructures"] as Dictionary<string, object>;
            for (int i = 0; i < infrastructureDict.Count; i++)
            {
                var element = infrastructureDict.ElementAt(i);
                var infrastructureElement = element.Value as Dictionary<string, object>;
                var infrastructureStandards = infrastructureElement["uim_standards"] as Dictionary<string, object>;
                var infrastructureUserData = infrastructureElement["uim_user_data"] as Dictionary<string, object>;

                var standards = infrastructureStandards.FromDictionary();
                var userData = infrastructureUserData.FromDictionary();

                var newInfrastructure = new Infrastructure(
                    new Properties(
                        standards,
                        userData
                        )
                    );

                infrastructure.Add(newInfrastructure);
            }

            // landscapes
            var landscapes = new List<Landscape>();
            var landscapesDict = dictionary["landscapes"] as Dictionary<string, object>;
            for (int i = 0; i < landscapesDict.Count; i++)
            {
                var element = landscapesDict.ElementAt(i);
                var landscape = element.Value as Dictionary<string, object>;
                var landscapeStandards = landscape["uim_standards"] as Dictionary<string, object>;
                var landscapeUserData = landscape["uim_user_data"] as Dictionary<string, object>;

                var standards = landscapeStandards.FromDictionary();
                var userData = landscapeUserData.FromDictionary();

                var newLandscape = new Landscape(
                    new Properties(
                        standards,
                        userData
                        )
                    );

                landscapes.Add(newLandscape);
            }

            //Streetscapes
            var streetscapes = new List<Streetscape>();
            var streetscapesDict = dictionary["streetscapes"] as Dictionary<string, object>;
            for (int i = 0; i < streetscapesDict.Count; i++)
            {
                var element = streetscapesDict.ElementAt(i);
                var streetscape = element.Value as Dictionary<string, object>;
                var streetscapeStandards = streetscape["uim_standards"] as Dictionary<string, object>;
                var streetscapeUserData = streetscape["uim_user_data"] as Dictionary<string, object>;

                var standards = streetscapeStandards.FromDictionary();
                var userData = streetscapeUserData.FromDictionary();

                var newStreetscape = new Streetscape(
                    new Properties(
                        standards,
                        userData
                        )
                    );

                streetscapes.Add(newStreetscape);
            }

            // Uses the same flags as Join, so loading neither recomputes relationships nor updates
            // the document. ProgrammeTypes is rebuilt from the loaded footprints.
            return new City(Guid.NewGuid(), null, footprints, mobility, plots, blocks, districts, plans, infrastructure, landscapes, streetscapes, metadata, false, false);
        }

        // private methods
        private Dictionary<string, object> PrepareEntities(List<GeoEntity> entities, bool uniform = false)
        {
            // Maps each entity's name to an object holding name, uim_user_data and uim_standards.
            Dictionary<string, object> entitiesDict = new Dictionary<string, object>();

            // One counter is shared by every duplicate in this call. For example, names A, A, B, B
            // give the keys A, A-1, B, B-2.
            int duplicateSuffix = 1;
            foreach (var entity in entities)
            {
                var geoDict = new Dictionary<string, object>();
                // The name comes from the standards' "name" entry, which is also used as the
                // output key below.
                geoDict.Add("name", entity.Properties.Standards.GetString("name"));
                geoDict.Add("uim_user_data", entity.Properties.UserData);

                // uniform programme?
                var standards = entity.Properties.Standards.Clone();
                if (uniform)
                {
                    foreach (var key in KeysToUniformProgramme)
                        UniformProgramme(ref standards, key);
                }
                else
                {
                    foreach (var key in KeysToUniformProgramme)
                        NonUniformProgramme(ref standards, key);
                }

                geoDict.Add("uim_standards", standards);

                // The first occurrence keeps the bare name, and every later repeat takes the next
                // value of the shared suffix counter.
                if (!entitiesDict.ContainsKey(entity.Properties.Standards.GetString("name")))
                    entitiesDict.Add(entity.Properties.Standards.GetString("name"), geoDict);

                else
                {
                    entitiesDict.Add($"{entity.Properties.Standards.GetString("name")}-{duplicateSuffix}", geoDict);
                    duplicateSuffix++;
                }
            }

            return entitiesDict;
        }

        /// <summary>
        /// Seeds every ProgrammeTypes entry with 0.0, then overwrites those entries with the
        /// entity's own values and keeps any keys outside ProgrammeTypes. For example, types [res,
        /// office, retail] and programme {res: 1200, hotel: 300} give {res: 1200, office: 0,
        /// retail: 0, hotel: 300}. If key is absent, nothing changes.
        /// </summary>
        internal void UniformProgramme(ref ArchivableDictionary standards, string key)
        {
            if (standards.ContainsKey(key))
            {
                var programmeDict = new ArchivableDictionary();
                ArchivableDictionary programme;

                foreach (var type in ProgrammeTypes)
                    programmeDict.Set(type, 0.0);

                // GetDictionary expects the stored value to be a dictionary, and every value
                // inside it is read as a double.
                programme = standards.GetDictionary(key);
                foreach (string pkey in programme.Keys)
                    programmeDict.Set(pkey, programme.GetDouble(pkey));

                standards.Set(key, programmeDict);
            }
        }

        /// <summary>
        /// Drops every entry equal to zero or NaN and keeps the rest. For example, {res: 1200,
        /// office: 0, retail: NaN} becomes {res: 1200}. If key exists but its value is not a
        /// dictionary, TryGetDictionary fails and the value is replaced by an empty dictionary.
        /// </summary>
        internal void NonUniformProgramme(ref ArchivableDictionary standards, string key)
        {
            if (standards.ContainsKey(key))
            {
                var programmeDict = new ArchivableDictionary();
                ArchivableDictionary programme;
                if (standards.TryGetDictionary(key, out programme))
                {
                    foreach (string pkey in programme.Keys)
                        if (programme.GetDouble(pkey) != 0.0 && !double.IsNaN(programme.GetDouble(pkey)))
                        {
                            programmeDict.Set(pkey, programme.GetDouble(pkey));
                        }
                }

                // Set always replaces the value under key, even when every entry was filtered out,
                // leaving an empty dictionary there.
                standards.Set(key, programmeDict);
            }
        }

    }
    #endregion
}
