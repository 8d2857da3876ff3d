/*
 * Measures closed area entities and rolls up metrics from the child entities that lie inside them.
 * Each constructor that has geometry derives ComputedCurve from Geometry. The Rhino and database
 * paths then fill Properties.Standards with area, perimeter, volume and empty per-category
 * dictionaries. The three Update methods keep only children contained in ComputedCurve, stamp each
 * one with an "in_<type>" key holding this entity's Uuid, and write totals and ratios back into
 * Standards. In the building path, order matters: GSI is set before the totals because OSR reads
 * it, and the totals exist before programme shares and MXI divide by them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Collections;
using Rhino.Geometry;
using BrariLor.Models.Areas;
using BrariLor.Utilities;

namespace BrariLor.Models
{
    public abstract class AreaEntity : GeoEntity
    {
        /// <summary>
        /// Computational Curve used to perform calculations,
        /// this curve is the true shape of the Area.
        /// </summary>
        public Curve ComputedCurve { get; set; }

        /// <summary>
        /// RhinoRefId that is the same as the reference object.
        /// </summary>
        public Guid RhinoRefId { get; set; }

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public AreaEntity() : base() { }

        /// <summary>
        /// Constructor for Areas that have their Uuid updated.
        /// </summary>
        /// <param name="uuid">Uuid of the Object.</param>
        public AreaEntity(Guid uuid) : base(uuid) { }

        /// <summary>
        /// Areas constructor from Rhino.
        /// </summary>
        /// <param name="geometry">RhinoCommon Geometry</param>
        /// <param name="refId">Id of the reference object.</param>
        public AreaEntity(GeometryBase geometry, Guid refId) : base(geometry)
        {
            // Assigned before InitializeProperties because ConvertToClosedCurve receives
            // RhinoRefId.
            RhinoRefId = refId;
            InitializeProperties();
        }

        /// <summary>
        /// Area constructor from Disk.
        /// </summary>
        /// <param name="prop">Properties of the Entity</param>
        public AreaEntity(Properties prop) : base(prop)
        {
            // Geometry may be null, and then ComputedCurve stays null. Standards are not
            // recomputed on this path, so the label reads whatever "area" the loaded Properties
            // holds.
            if (Geometry != null) ComputedCurve = ComputationalCurve.ConvertToClosedCurve(Geometry, default(Guid));
            Label = $"UIM.{TypeString}:{Name}:{this.Properties.Standards["area"]}";
        }

        /// <summary>
        /// Entity constructor from Database.
        /// </summary>
        /// <param name="guid">Unique Identifier</param>
        /// <param name="geometry">RhinoCommon Geometry</param>
        /// <param name="name">Name of the Entity</param>
        public AreaEntity(Guid guid, GeometryBase geometry, string name) : base(guid, name, geometry) 
        { 
            // RhinoRefId is never assigned on this path, so ConvertToClosedCurve receives its
            // default value.
            InitializeProperties();
        }

        public override string ToString() => Label;

        #region Override Methods.

        private void InitializeProperties()
        {
            // The curve must exist before SetStandardProperties, which measures area and perimeter
            // on it. The label comes last so that it shows the computed area.
            ComputedCurve = ComputationalCurve.ConvertToClosedCurve(Geometry, RhinoRefId);
            SetStandardProperties();
            Label = $"UIM.{TypeString}:{Name}:{this.Properties.Standards["area"]}";
        }

        /// <summary>
        /// Each call resets every category dictionary to empty and is_valid to true, which discards
        /// earlier results from UpdateConnectionInformation.
        /// </summary>
        public override void SetStandardProperties()
        {
            base.SetStandardProperties();

            // Area is measured on ComputedCurve, not on Geometry, so it reflects the closed
            // outline.
            AreaMassProperties masspropsArea = AreaMassProperties.Compute(ComputedCurve);
            double volume;

            // When Geometry is not a Brep, the cast yields null and the computation fails. That
            // failure, and any other, leaves volume at 0.
            try
            {
                volume = VolumeMassProperties.Compute(Geometry as Brep).Volume;
            }
            catch
            {
                volume = 0;
            }

            // All three measures are rounded to two decimals, for example 123.456 becomes 123.46.
            this.Properties.Standards.Set("area", Math.Round(masspropsArea.Area, 2));
            this.Properties.Standards.Set("perimeter", Math.Round(ComputedCurve.GetLength(), 2));
            this.Properties.Standards.Set("volume", Math.Round(volume, 2));
            // There are four tags times four measures, keyed "<tag>_<measure>" to match what
            // UpdateConnectionInformation writes. A tag with no matches keeps an empty dictionary.
            this.Properties.Standards.Set("mobility_punctual_count", new ArchivableDictionary());
            this.Properties.Standards.Set("mobility_linear_length", new ArchivableDictionary());
            this.Properties.Standards.Set("mobility_planar_area", new ArchivableDictionary());
            this.Properties.Standards.Set("mobility_volume", new ArchivableDictionary());
            this.Properties.Standards.Set("infrastructure_punctual_count", new ArchivableDictionary());
            this.Properties.Standards.Set("infrastructure_linear_length", new ArchivableDictionary());
            this.Properties.Standards.Set("infrastructure_planar_area", new ArchivableDictionary());
            this.Properties.Standards.Set("infrastructure_volume", new ArchivableDictionary());
            this.Properties.Standards.Set("landscape_punctual_count", new ArchivableDictionary());
            this.Properties.Standards.Set("landscape_linear_length", new ArchivableDictionary());
            this.Properties.Standards.Set("landscape_planar_area", new ArchivableDictionary());
            this.Properties.Standards.Set("landscape_volume", new ArchivableDictionary());
            this.Properties.Standards.Set("streetscape_punctual_count", new ArchivableDictionary());
            this.Properties.Standards.Set("streetscape_linear_length", new ArchivableDictionary());
            this.Properties.Standards.Set("streetscape_planar_area", new ArchivableDictionary());
            this.Properties.Standards.Set("streetscape_volume", new ArchivableDictionary());
            // ContainOperation sets this to false on a child that straddles its parent's boundary.
            this.Properties.Standards.Set("is_valid", true);
        }



        #endregion

        /// <summary>
        /// Keeps only footprints contained in this area, then writes GSI, per-source totals with
        /// FSI and OSR, programme shares and MXI. It returns the containment error messages.
        /// </summary>
        public List<string> UpdateBuildingInformation(List<Footprint> footprints)
        {
            List<string> errors = new();
            // The initial list is replaced by the out parameter. The footprints are viewed as
            // AreaEntity so the shared containment test applies.
            var contained = ContainOperation(footprints.ToList<AreaEntity>(), out errors);
            // Every item in contained comes from footprints, so the cast back to Footprint yields
            // no nulls.
            var buildings = contained.Select(x => x as Footprint).ToList();
            // GSI is the summed footprint area over this area, for example (300 + 200) / 1000 =
            // 0.5. It must be set before SetTotBuildingProperties, whose OSR reads it.
            this.Properties.Standards.Set("GSI", UrbanMetrics.CoverageGSI(buildings.Select(x => x.Properties.Standards.GetDouble("area")).ToList(), this.Properties.Standards.GetDouble("area")));

            // Each call writes {source}_total, FSI_{source} and OSR_{source} for GFA, NFA and SFA
            // in turn.
            SetTotBuildingProperties(buildings);
            SetTotBuildingProperties(buildings, "NFA");
            SetTotBuildingProperties(buildings, "SFA");

            // The per-building programme dictionaries are merged into one dictionary per source.
            var buildingGFA = BrariLor.Models.Properties.MergeDictionaryList(buildings.Select(x => x.ProgrammeGFA).ToList());
            var buildingNFA = BrariLor.Models.Properties.MergeDictionaryList(buildings.Select(x => x.ProgrammeNFA).ToList());
            var buildingSFA = BrariLor.Models.Properties.MergeDictionaryList(buildings.Select(x => x.ProgrammeSFA).ToList());

            // This runs after the totals because each share divides by {source}_total.
            SetProgrammeMetrics(buildingGFA, "GFA");
            SetProgrammeMetrics(buildingNFA, "NFA");
            SetProgrammeMetrics(buildingSFA, "SFA");

            SetMxiMetrics(buildings);

            return errors;
        }

        /// <summary>
        /// Marks contained children as lying in this entity and records coverage, tare, total area
        /// and count for them. An empty list returns no errors and leaves Standards untouched.
        /// </summary>
        public List<string> UpdatePlanInformation(List<AreaEntity> entities)
        {
            if (entities.Count == 0)
                return new();

            // The child type is taken from the first entity only, so all children are keyed under
            // that type. The parent type comes from the stored "uim_type".
            var selfType = TypeString.ToLower();
            var parentType = this.Properties.Standards.GetString("uim_type");
            var childType = entities[0].TypeString.ToLower();
            List<string> errors = new();
            var contained = ContainOperation(entities, out errors);

            // Only contained children get the relationship key. Children rejected by
            // ContainOperation keep any previous value.
            foreach (var child in contained)
                UpdateRelationship(child, $"in_{selfType}");


            //Update coverage and tare.
            var childAreas = contained.Select(x => x.Properties.Standards.GetDouble("area")).ToList();

            // For example, a parent of 1000 with contained children of 250 and 150 gives coverage
            // 0.4 and tare 0.6.
            var coverageValue = UrbanMetrics.CoverageGSI(childAreas, this.Properties.Standards.GetDouble("area"));
            var tareValue = UrbanMetrics.Tare(childAreas, this.Properties.Standards.GetDouble("area"));

            // Keys follow the pattern "coverage_<child>|<parent>", with the child type
            // lower-cased.
            this.Properties.Standards.Set($"coverage_{childType}|{parentType}", coverageValue);
            this.Properties.Standards.Set($"tare_{childType}|{parentType}", tareValue);
            this.Properties.Standards.Set($"inner_{childType}_area_total", Math.Round(childAreas.Sum(), 2));
            this.Properties.Standards.Set($"inner_{childType}_quantity", contained.Count);

            return errors;

        }

        /// <summary>
        /// Sorts connections by GeoType, tests each against ComputedCurve, and accumulates per-Type
        /// counts, lengths, areas and volumes under the given tag. A measure with no matches is not
        /// written, so its previous dictionary stays in place.
        /// </summary>
        public void UpdateConnectionInformation(List<ConnectionEntity> connections, string tag = "mobility")
        {
            var selfType = TypeString.ToLower();
            List<string> punctualCounts = new();
            var lineResults = new ArchivableDictionary();
            var areaResults = new ArchivableDictionary();
            var volumeResults = new ArchivableDictionary();


            foreach (var child in connections)
            {
                // GeoType values other than the five cases are skipped.
                switch (child.GeoType)
                {
                    case "point":
                        var pt = child.ComputedGeometry as Point;
                        // Points on the boundary count, because IsPointInside rejects only
                        // Outside.
                        if (Intersection.IsPointInside(ComputedCurve, pt.Location))
                        {
                            UpdateRelationship(child, $"in_{selfType}");
                            punctualCounts.Add(child.Type);
                        }

                        break;

                    case "open curve":
                        var cr = child.ComputedGeometry as Curve;
                        // The area's Brep is rebuilt for each open curve. If it cannot be built,
                        // that child is skipped.
                        var brep = GenericGeometry.ConvertToBrep(ComputedCurve);

                        if (brep == null)
                            continue;

                        // Only the pieces of the curve inside the area are measured. For example,
                        // pieces of 3 and 4 add 7 to that Type's length.
                        var curves = Intersection.IntersectionGeometryCurve(brep, cr);

                        if (curves != null && curves.Count > 0)
                        {
                            if (lineResults.Keys.Contains(child.Type))
                            {
                                var prevL = lineResults.GetDouble(child.Type);
                                lineResults.Set(child.Type, prevL + curves.Select(x => x.GetLength()).ToList().Sum());
                            }
                            else
                                lineResults.Set(child.Type, curves.Select(x => x.GetLength()).ToList().Sum());

                            UpdateRelationship(child, $"in_{selfType}");
                        }

                        break;

                    case "closed curve":
                        var crv = child.ComputedGeometry as Curve;

                        // Closed curves must be wholly inside (result 1). Straddling (-1) and
                        // outside (0) curves are skipped.
                        if (Intersection.IsCurveInside(ComputedCurve, crv) != 1)
                            continue;

                        if (areaResults.Keys.Contains(child.Type))
                        {
                            var prevA = areaResults.GetDouble(child.Type);
                            // The child's full stored area is added, not the part overlapping this
                            // area.
                            areaResults.Set(child.Type, prevA + child.Properties.Standards.GetDouble("area"));
                        }
                        else
                            areaResults.Set(child.Type, child.Properties.Standards.GetDouble("area"));

                        UpdateRelationship(child, $"in_{selfType}");

                        break;

                    case "closed extrusion":
                        var ex = child.ComputedGeometry as Extrusion;
                        
                        // The extrusion's bounding-box centre is projected onto the curve's plane
                        // and tested for containment. When it passes, the whole stored volume is
                        // added.
                        if (!Intersection.IsVolumeInsideCurve(ex, ComputedCurve))
                            continue;

                        if (volumeResults.Keys.Contains(child.Type))
                        {
                            var prevV = volumeResults.GetDouble(child.Type);
                            volumeResults.Set(child.Type, prevV + child.Properties.Standards.GetDouble("volume"));
                        }
                        else
                            volumeResults.Set(child.Type, child.Properties.Standards.GetDouble("volume"));

                        UpdateRelationship(child, $"in_{selfType}");

                        break;
                    case "closed mesh":
                        var mesh = child.ComputedGeometry as Mesh;

                        // This uses the same centre-point test as the extrusion case, so a mesh is
                        // counted in full or not at all.
                        if (!Intersection.IsVolumeInsideCurve(mesh, ComputedCurve))
                            continue;

                        if (volumeResults.Keys.Contains(child.Type))
                        {
                            var prevV = volumeResults.GetDouble(child.Type);
                            volumeResults.Set(child.Type, prevV + child.Properties.Standards.GetDouble("volume"));
                        }
                        else
                            volumeResults.Set(child.Type, child.Properties.Standards.GetDouble("volume"));

                        UpdateRelationship(child, $"in_{selfType}");

                        break;
                    default:
                        continue;
                }
            }

            if (punctualCounts.Count > 0)
            {
                // For example, the point Types ["bench", "bench", "lamp"] give bench 2 and lamp 1.
                var counts = punctualCounts.GroupBy(x => x);
                var dict = new ArchivableDictionary();
                foreach ( var group in counts )
                    dict.Set(group.Key.ToString(), group.Count());

                this.Properties.Standards.Set($"{tag}_punctual_count", dict);
            }

            if (lineResults.Count > 0)
                this.Properties.Standards.Set($"{tag}_linear_length", BrariLor.Models.Properties.MergeDictionaryList(new List<ArchivableDictionary>() { lineResults }));

            if (areaResults.Count > 0)
                this.Properties.Standards.Set($"{tag}_planar_area", BrariLor.Models.Properties.MergeDictionaryList(new List<ArchivableDictionary>() { areaResults }));

            if (volumeResults.Count > 0)
                this.Properties.Standards.Set($"{tag}_volume", BrariLor.Models.Properties.MergeDictionaryList(new List<ArchivableDictionary>() { volumeResults }));

        }

        /// <summary>
        /// Defines the relationship between parent and child in a HierarchyProperty way.
        /// </summary>
        /// <param name="child">Child node to update.</param>
        /// <param name="property">Property name.</param>
        private void UpdateRelationship(ConnectionEntity child, string property)
        {
            // A later parent of the same type overwrites this key on the child.
            child.Properties.Standards.Set(property, this.Uuid.ToString());
        }

        /// <summary>
        /// Defines the relationship between parent and child in a HierarchyProperty way.
        /// </summary>
        /// <param name="child">Child node to update.</param>
        /// <param name="property">Property name.</param>
        private void UpdateRelationship(AreaEntity child, string property)
        {
            child.Properties.Standards.Set(property, this.Uuid.ToString());
        }


        private void SetMxiMetrics(List<Footprint> childs)
        {
            // Each footprint's Residential_GFA_total is summed into this area's value.
            var resAreas = childs.Select(x => x.Properties.Standards.GetDouble("Residential_GFA_total"));
            this.Properties.Standards.Set("Residential_GFA_total", resAreas.Sum());

            if (this.Properties.Standards.GetDouble("GFA_total") != double.NaN)
            {
                var detValue = this.Properties.Standards.GetDouble("Residential_GFA_total") / this.Properties.Standards.GetDouble("GFA_total");
                // For example, 600 / 1500 gives 0.4. When both totals are 0 the NaN result is
                // stored as 0.
                this.Properties.Standards.Set("MXI", !double.IsNaN(detValue) ? Math.Round(detValue, 2) : 0);
            }
            else
            {
                this.Properties.Standards.Set("MXI", 0d);
            }

        }

        /// <summary>
        /// Stores the merged programme dictionary and each programme's share of {source}_total. For
        /// example, 300 out of 1200 gives 0.25. A zero total leaves the share dictionary empty.
        /// </summary>
        private void SetProgrammeMetrics(ArchivableDictionary programme_dict, string source)
        {
            this.Properties.Standards.Set($"programme_{source}", programme_dict);

            var totArea = this.Properties.Standards.GetDouble($"{source}_total");
            ArchivableDictionary tot_dict = new ArchivableDictionary();
            foreach (var entry in programme_dict)
            {
                if (totArea != 0)
                {
                    var programArea = programme_dict.GetDouble(entry.Key);
                    var programValue = programArea / totArea;
                    tot_dict.Set(entry.Key, Math.Round(programValue, 2));
                }
            }

            this.Properties.Standards.Set($"programme_{source}|total_{source}", tot_dict);
        }

        /// <summary>
        /// FSI is the summed floor area over this area, for example 1500 / 1000 = 1.5.
        /// </summary>
        private void SetTotBuildingProperties(List<Footprint> childs, string source = "GFA")
        {
            var totArea = childs.Select(x => x.Properties.Standards.GetDouble($"{source}_total"));
            this.Properties.Standards.Set($"{source}_total", Math.Round(totArea.Sum(), 2));
            this.Properties.Standards.Set($"FSI_{source}", Math.Round(this.Properties.Standards.GetDouble($"{source}_total") / this.Properties.Standards.GetDouble("area"), 2));
            SetOSR(source);
        }

        private void SetOSR(string source = "GFA")
        {
            // OSR = (1 - GSI) / FSI, for example GSI 0.5 and FSI 1.5 give 0.33. A non-positive FSI
            // stores 0 and avoids dividing by zero.
            if (this.Properties.Standards.GetDouble($"FSI_{source}") > 0)
                this.Properties.Standards.Set($"OSR_{source}", UrbanMetrics.OSR(this.Properties.Standards.GetDouble($"GSI"), this.Properties.Standards.GetDouble($"FSI_{source}")));
            else
                this.Properties.Standards.Set($"OSR_{source}", 0d);
        }

        /// <summary>
        /// Returns the children whose curves lie inside this one. A straddling child (-1) is
        /// flagged invalid and named in errors. A child wholly outside (0) is dropped without an
        /// error.
        /// </summary>
        public List<AreaEntity> ContainOperation(List<AreaEntity> entities, out List<string> errors)
        {
            List<AreaEntity> filter = new();
            errors = new();

            foreach (var child in entities)
            {
                // The child's sampled points are tested against this curve. The result is 1 unless
                // at least two of them fall outside.
                var result = Intersection.IsCurveInside(this.ComputedCurve, child.ComputedCurve);
                if (result == 1)
                    filter.Add(child);
                else if (result == -1)
                {
                    child.Properties.Standards.Set("is_valid", false);
                    errors.Add($"{child.Name} is not inside {this.Name}");
                }
            }

            return filter;
        }
    }
}
