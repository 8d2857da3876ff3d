/*
 * Exercises the city model end to end through its Grasshopper components and the helpers beneath
 * them. SmallCity builds a nested plan, district, block and plots with one footprint and one
 * element of each connection kind, some of them added to the test's RhinoDoc. RunCity pushes that
 * list through CityComponent, and the first test checks the relations, coverage and building
 * figures and the per-type counts that the run writes into each entity's standards. The same city
 * then feeds PhaseComponent and DecomposeCityComponent. The remaining tests call UrbanMetrics,
 * ContainOperation, UpdateConnectionInformation, MergeDictionaryList and City.Join directly with
 * hand-built geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariLor.Components.Elements;
using BrariLor.Models;
using BrariLor.Models.Areas;
using BrariLor.Models.Buildings;
using BrariLor.Models.Cities;
using BrariLor.Models.Elements;
using BrariLor.Utilities;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using static BrariLor.Tests.Host;

namespace BrariLor.Tests
{
    // The City, Phase and DecomposeCity components, and the rules the city rests on.
    public class CityTests
    {
        /// <summary>
        /// Builds a two-point polyline at z = 0 and converts it to a NURBS curve, the form taken by
        /// the street and the linear elements below.
        /// </summary>
        private static Curve Line(double x0, double y0, double x1, double y1) =>
            new Polyline(new[] { new Point3d(x0, y0, 0), new Point3d(x1, y1, 0) }).ToNurbsCurve();

        // An area made, as the area components do, from a curve referenced in the document: it keeps the object's id.
        private static T Referenced<T>(RhinoDoc doc, Curve curve, string name) where T : AreaEntity
        {
            // The entity is created with the id the document assigned and with the geometry read
            // back from the document object, so its Uuid is a real RhinoObject id. The write-back
            // check relies on this when it finds the block with doc.Objects.Find. T needs a public
            // (Guid, GeometryBase, string) constructor, or CreateInstance throws.
            Guid id = doc.Objects.Add(curve, new ObjectAttributes());
            return (T)Activator.CreateInstance(typeof(T), id, doc.Objects.Find(id).Geometry, name);
        }

        /// <summary>
        /// Single throws when no entity of type T, or more than one, carries the name, so each
        /// lookup also asserts the name is unique among that type.
        /// </summary>
        private static T Named<T>(IEnumerable<GeoEntity> entities, string name) where T : GeoEntity =>
            entities.OfType<T>().Single(e => e.Name == name);

        /// <summary>
        /// Returns null when the key is absent, which keeps "never set" apart from an empty string:
        /// the pump's in_plot is asserted to be "" while the crossing plot's in_block is asserted
        /// to be null.
        /// </summary>
        private static string In(GeoEntity e, string key) => e.Properties.Standards.ContainsKey(key) ? e.Properties.Standards.GetString(key) : null;

        /// <summary>
        /// Casts the stored object directly, so it throws if is_valid has not been written to the
        /// entity.
        /// </summary>
        private static bool Valid(GeoEntity e) => (bool)e.Properties.Standards["is_valid"];

        private static double D(GeoEntity e, string key) => e.Properties.Standards.GetDouble(key);

        // Plan > district > block > plots a and c; plot x crosses the block; footprint f in a holds 3 floors of
        // 400 (2 residential, 1 office; NFA 0.8, SFA 0.9). A street line, a bus stop, a water pump 2 from a with a
        // buffer of 3, a park crossing x = 100 and a tree. Plan, district, block, a and f reference document objects.
        private static List<GeoEntity> SmallCity(RhinoDoc doc)
        {
            // The plan covers 0..200 by 0..100 (area 20000) and the district 10..190 by 10..90
            // (area 14400); the asserted areas show that Rectangle takes a corner, then width and
            // height.
            var plan = Referenced<Plan>(doc, Rectangle(0, 0, 200, 100), "plan");
            var district = Referenced<District>(doc, Rectangle(10, 10, 180, 80), "district");
            // The block spans 20..120 by 20..80 (area 6000), plot a spans 30..70 (1600) and
            // footprint f spans 40..60 (400), so f lies in a and a lies in the block.
            var block = Referenced<Block>(doc, Rectangle(20, 20, 100, 60), "block");
            var a = Referenced<Plot>(doc, Rectangle(30, 30, 40, 40), "a");
            var f = Referenced<Footprint>(doc, Rectangle(40, 40, 20, 20), "f");
            // One floor per programme entry, each a planar brep of f's outline lifted 3 units per
            // index (z = 0, 3, 6). That gives a gross area of 3 × 400 = 1200, of which the two
            // residential floors make 800.
            var floors = new[] { "Residential", "Residential", "Office" }.Select((p, i) =>
            {
                var outline = Rectangle(40, 40, 20, 20);
                outline.Transform(Transform.Translation(0, 0, 3 * i));
                return new Floor(f.Uuid, Brep.CreatePlanarBreps(outline, 0.01)[0], p, 3, 0.8, 0.9, p == "Residential");
            }).ToList();
            f.UpdateBuildingInformation(new Building(floors));
            // Plot c spans 80..110 by 30..70 (1200) inside the block, while x spans 110..130 and
            // crosses the block edge at x = 120. The street along y = 50 passes through the plan,
            // the district, the block and all three plots.
            return new List<GeoEntity>
            {
                new Mobility(Guid.NewGuid(), new Point(new Point3d(50, 35, 0)), "stop", "bus"),
                new Infrastructure(Guid.NewGuid(), Rectangle(72, 32, 4, 4), "pump", "water", 3),
                new Landscape(Guid.NewGuid(), Rectangle(90, 82, 20, 6), "park", "green", 0),
                new Streetscape(Guid.NewGuid(), new Point(new Point3d(95, 45, 0)), "tree", "tree", 0),
                f, new Plot(Guid.NewGuid(), Rectangle(110, 30, 20, 20), "x"), new Plot(Guid.NewGuid(), Rectangle(80, 30, 30, 40), "c"),
                a, block, district, plan,
                new Mobility(Guid.NewGuid(), Line(0, 50, 200, 50), "road", "street"),
            };
        }

        private static City RunCity(List<GeoEntity> entities, out CityComponent component)
        {
            // Feeds the entity list and Run = true, solves, and takes the single City output; the
            // solved component is handed back so tests can read its Log output and messages.
            component = new CityComponent().Input("Entities", entities.ToArray()).Input("Run", true).Solve();
            return component.Output<City>("City").Single();
        }

        [Fact]
        public void CityRelatesTheSmallCityComputesItsFiguresAndWritesThemBack()
        {
            RhinoDoc doc = Host.Start();
            var entities = SmallCity(doc);
            City city = RunCity(entities, out var component);
            Plan plan = Named<Plan>(entities, "plan");
            District district = Named<District>(entities, "district");
            Block block = Named<Block>(entities, "block");
            Plot a = Named<Plot>(entities, "a"), c = Named<Plot>(entities, "c"), x = Named<Plot>(entities, "x");
            Footprint f = Named<Footprint>(entities, "f");

            // The three plots include the invalid x, and the two mobility entries are the bus stop
            // and the street line.
            Assert.Equal(new[] { 1, 1, 1, 3, 1, 2, 1, 1, 1 }, new[] { city.Plans.Count, city.Districts.Count, city.Blocks.Count,
                city.Plots.Count, city.Footprints.Count, city.Mobility.Count, city.Infrastructures.Count, city.Landscapes.Count, city.Streetscapes.Count });
            Assert.NotNull(city.Metadata);
            // Only the distinct programmes appear, in the order of their first floor, although
            // three floors were given.
            Assert.Equal(new[] { "Residential", "Office" }, city.ProgrammeTypes);

            // relationships, and the crossing plot
            Assert.Equal(plan.Uuid.ToString(), In(district, "in_plan"));
            Assert.Equal(district.Uuid.ToString(), In(block, "in_district"));
            Assert.Equal(block.Uuid.ToString(), In(a, "in_block"));
            Assert.Equal(block.Uuid.ToString(), In(c, "in_block"));
            Assert.Equal(a.Uuid.ToString(), In(f, "in_plot"));
            // x crosses the block, so it gets no in_block and is marked invalid, yet it still
            // links to the district that contains it whole.
            Assert.Equal(district.Uuid.ToString(), In(x, "in_district"));
            Assert.Null(In(x, "in_block"));
            Assert.False(Valid(x));
            Assert.True(Valid(a));
            Assert.Contains("x is not inside block", component.Output<string>("Log").Single());

            // coverage, tare and inner figures per parent and child type
            Assert.Equal(0.72, D(plan, "coverage_district|Plan"));
            Assert.Equal(0.28, D(plan, "tare_district|Plan"));
            // All three plots count for the plan, crossing plot x included, while the block below
            // counts only a and c.
            Assert.Equal(3, plan.Properties.Standards.GetInteger("inner_plot_quantity"));
            // (1600 + 1200) / 6000 = 0.4667 rounds to 0.47, and the plain sum 2800 is stored as
            // inner_plot_area_total.
            Assert.Equal(0.47, D(block, "coverage_plot|Block"));
            Assert.Equal(0.53, D(block, "tare_plot|Block"));
            Assert.Equal(2800, D(block, "inner_plot_area_total"));
            Assert.Equal(2, block.Properties.Standards.GetInteger("inner_plot_quantity"));
            Assert.Equal(0.25, D(a, "coverage_footprint|Plot"));

            // building figures from the footprint
            Assert.Equal(new[] { 0.25, 1200, 0.75, 1.0, 960, 0.6, 0.67 },
                new[] { "GSI", "GFA_total", "FSI_GFA", "OSR_GFA", "NFA_total", "FSI_NFA", "MXI" }.Select(k => D(a, k)));
            // On the block, GSI = 400 / 6000 rounds to 0.07 and FSI = 1200 / 6000 = 0.2. OSR 4.65
            // = (1 − 0.07) / 0.2 uses the rounded GSI, since the unrounded 0.9333 / 0.2 would give
            // 4.67.
            Assert.Equal(new[] { 0.07, 0.2, 4.65, 0.67 }, new[] { "GSI", "FSI_GFA", "OSR_GFA", "MXI" }.Select(k => D(block, k)));
            Assert.Equal(800, block.Properties.Standards.GetDictionary("programme_GFA").GetDouble("Residential"));
            // The office share of GFA is 400 / 1200 = 0.33.
            Assert.Equal(0.33, block.Properties.Standards.GetDictionary("programme_GFA|total_GFA").GetDouble("Office"));
            // c holds no footprint, so its GSI is zero rather than missing.
            Assert.Equal(0.0, D(c, "GSI"));

            // connections: counts, lengths and areas per type
            Assert.Equal(new[] { 200.0, 180, 100, 40, 30, 20 }, new GeoEntity[] { plan, district, block, a, c, x }
                .Select(e => e.Properties.Standards.GetDictionary("mobility_linear_length").GetDouble("street")));
            // The stop at (50, 35) lies in a, and the tree at (95, 45) lies in c.
            Assert.Equal(1, a.Properties.Standards.GetDictionary("mobility_punctual_count").GetInteger("bus"));
            Assert.Equal(1, c.Properties.Standards.GetDictionary("streetscape_punctual_count").GetInteger("tree"));
            // The pump square 72..76 has area 16 and sits in the block between a (which ends at
            // 70) and c (which starts at 80), so its in_plot is "" rather than absent.
            Assert.Equal(16, block.Properties.Standards.GetDictionary("infrastructure_planar_area").GetDouble("water"));
            // The park, 90..110 by 82..88 (area 120), lies inside the district but above the
            // block's top edge at y = 80, so the block's landscape dictionary exists but is empty.
            Assert.Equal(120, district.Properties.Standards.GetDictionary("landscape_planar_area").GetDouble("green"));
            Assert.Empty(block.Properties.Standards.GetDictionary("landscape_planar_area"));
            var pump = Named<Infrastructure>(entities, "pump");
            // With a buffer of 3, the pump is 2 from a but 4 from c, so only a is warned; the
            // warning lists hold Uuid strings.
            Assert.Equal(new[] { a.Uuid.ToString() }, pump.Properties.Standards["warning_Plot"] as IEnumerable<string>);
            Assert.Empty(pump.Properties.Standards["warning_Block"] as IEnumerable<string>);
            Assert.Equal(block.Uuid.ToString(), In(pump, "in_block"));
            Assert.Equal("", In(pump, "in_plot"));

            // referenced entities carry their updated standards on the Rhino objects
            var written = doc.Objects.Find(block.Uuid).Attributes.UserDictionary.GetDictionary("uim_standards");
            Assert.Equal(2, written.GetInteger("inner_plot_quantity"));
            Assert.Equal(a.Uuid.ToString(), doc.Objects.Find(f.Uuid).Attributes.UserDictionary.GetDictionary("uim_standards").GetString("in_plot"));

            // a floor is no city entity: it is reported and left out; an element shorter than 2 is checked for clashes too
            var valve = new Infrastructure(Guid.NewGuid(), Line(71, 50, 72.5, 50), "valve", "water", 3);
            var floor = new Floor(f.Uuid, Brep.CreatePlanarBreps(Rectangle(40, 40, 20, 20), 0.01)[0], "Office", 3);
            var second = new CityComponent().Input("Entities", a, valve, floor).Input("Run", true).Solve();
            // The Floor fails conversion to GeoEntity at the input, raising this one error, and
            // the solve still continues with the other two items.
            Assert.Equal(new[] { "Data conversion failed from Floor to GeoEntity" }, second.Messages(GH_RuntimeMessageLevel.Error));
            // The valve is an infrastructure, so only a reaches Plots.
            Assert.Equal(new Plot[] { a }, second.Output<City>("City").Single().Plots);
            Assert.Equal(new[] { a.Uuid.ToString() }, valve.Properties.Standards["warning_Plot"] as IEnumerable<string>);
        }

        [Fact]
        public void PhaseClipsTheCityToItsBoundary()
        {
            RhinoDoc doc = Host.Start();
            var entities = SmallCity(doc);
            // User data is set on c before the phase, to check that it survives the clipping.
            Named<Plot>(entities, "c").Properties.UserData.Set("owner", "town");
            City city = RunCity(entities, out _);

            // The phase boundary, 0..100 by 0..100, cuts the plan, the district, the block, plot
            // c, the street and the park at x = 100, and leaves plot x wholly outside.
            var component = new PhaseComponent().Input("Geometry", new GH_Curve(Rectangle(0, 0, 100, 100)))
                .Input("City", city).Input("Phase Name", "first").Input("Run", true).Solve();
            City phased = component.Output<City>("City").Single();
            Phase phase = component.Output<Phase>("Phase").Single();
            var all = phased.All;

            // x is dropped. Every kept area, even a, which lies wholly inside, is renamed with the
            // "(sub)" prefix, and c comes before a as in the input list.
            Assert.Equal(new[] { "(sub)c", "(sub)a" }, phased.Plots.Select(p => p.Name));
            Plot c = Named<Plot>(all, "(sub)c");
            // The clipped copy keeps the source Uuid, so ids stay comparable between the city and
            // its phase.
            Assert.Equal(Named<Plot>(entities, "c").Uuid, c.Uuid);
            // c, 80..110, is clipped to 80..100, giving 20 × 40 = 800; the block, 20..120, becomes
            // 20..100, giving 80 × 60 = 4800; the plan becomes 100 × 100 = 10000.
            Assert.Equal(800, D(c, "area"));
            Assert.Equal("town", c.Properties.UserData.GetString("owner"));
            Assert.Equal(4800, D(Named<Block>(all, "(sub)block"), "area"));
            Assert.Equal(10000, D(Named<Plan>(all, "(sub)plan"), "area"));
            // The footprint and elements lying wholly inside pass through as the same instances
            // with their names unchanged, while crossing elements become "(sub)" copies.
            Assert.Same(Named<Footprint>(entities, "f"), phased.Footprints.Single());
            // The road clipped to 0..100 has length 100, and the park clipped to 90..100 by 82..88
            // has area 60.
            Assert.Equal(100, D(Named<Mobility>(all, "(sub)road"), "length"));
            Assert.Same(Named<Mobility>(entities, "stop"), Named<Mobility>(all, "stop"));
            Assert.Same(Named<Infrastructure>(entities, "pump"), phased.Infrastructures.Single());
            Assert.Equal(60, D(Named<Landscape>(all, "(sub)park"), "area"));
            Assert.Same(Named<Streetscape>(entities, "tree"), phased.Streetscapes.Single());
            // relationships are made again inside the phase
            Assert.Equal(0.5, D(Named<Block>(all, "(sub)block"), "coverage_plot|Block"));

            Assert.Equal("first", phase.Name);
            Assert.Equal(10000, D(phase, "area"));
            // The phase stores its member lists in its standards as JSON arrays of Uuid strings,
            // in the same order as the phased city's plots.
            Assert.Equal(phased.Plots.Select(p => p.Uuid.ToString()), JsonConvert.DeserializeObject<string[]>(phase.Properties.Standards.GetString("plots")));
            Assert.Equal(new[] { Named<Footprint>(entities, "f").Uuid.ToString() }, JsonConvert.DeserializeObject<string[]>(phase.Properties.Standards.GetString("footprints")));
            Assert.Equal(2, JsonConvert.DeserializeObject<string[]>(phase.Properties.Standards.GetString("mobility")).Length);
            // Clearing CityInfo empties these list standards to "".
            phase.CityInfo = null;
            Assert.Equal("", phase.Properties.Standards.GetString("plots"));

            // in a phase of two parts, what crosses both parts is in the phased city once
            City twoParts = component.Input("Geometry", new GH_Curve(Rectangle(0, 0, 100, 100)), new GH_Curve(Rectangle(100, 0, 100, 100)))
                .Solve().Output<City>("City").Single();
            // No Uuid appears twice, so the road and the park, which cross x = 100 and are clipped
            // by both parts, are each kept only once.
            Assert.Equal(twoParts.All.Count, twoParts.All.Select(e => e.Uuid).Distinct().Count());
            Assert.Equal(new[] { "(sub)road", "stop" }, twoParts.Mobility.Select(m => m.Name).OrderBy(n => n));
            Assert.Equal(new[] { "(sub)park" }, twoParts.Landscapes.Select(l => l.Name));
        }

        [Fact]
        public void DecomposeCityGivesTheCityLists()
        {
            RhinoDoc doc = Host.Start();
            City city = RunCity(SmallCity(doc), out _);

            var component = new DecomposeCityComponent().Input("City", city).Input("Run", true).Solve();

            Assert.Equal(city.Plans, component.Output<Plan>("Plans"));
            Assert.Equal(city.Districts, component.Output<District>("District"));
            Assert.Equal(city.Blocks, component.Output<Block>("Blocks"));
            Assert.Equal(city.Plots, component.Output<Plot>("Plots"));
            Assert.Equal(city.Footprints, component.Output<Footprint>("Footprints"));
            Assert.Equal(city.Mobility, component.Output<Mobility>("Mobilities"));
            Assert.Equal(city.Infrastructures, component.Output<Infrastructure>("Infrastructures"));
            Assert.Equal(city.Landscapes, component.Output<Landscape>("Landscapes"));
            Assert.Equal(city.Streetscapes, component.Output<Streetscape>("Streetscapes"));
            Assert.Same(city.Metadata, component.Output<Metadata>("Metadata").Single());
        }

        [Fact]
        public void UrbanMetricsRoundToTwoPlaces()
        {
            // (100 + 33.3) / 400 = 0.33325 rounds to 0.33, and the tare 1 − 0.33325 = 0.66675
            // rounds to 0.67.
            Assert.Equal(0.33, UrbanMetrics.CoverageGSI(new List<double> { 100, 33.3 }, 400));
            Assert.Equal(0.67, UrbanMetrics.Tare(new List<double> { 100, 33.3 }, 400));
            // (1 − 0.33) / 0.5 = 1.34: OSR works from the GSI and FSI it is given, which is why
            // the block's figure above comes from already rounded values.
            Assert.Equal(1.34, UrbanMetrics.OSR(0.33, 0.5));
        }

        [Fact]
        public void ContainOperationKeepsInsideFlagsCrossingAndIgnoresOutside()
        {
            Host.Start();
            var block = new Block(Guid.NewGuid(), Rectangle(0, 0, 100, 100), "block");
            var inside = new Plot(Guid.NewGuid(), Rectangle(10, 10, 20, 20), "inside");
            // onEdge shares two sides with the block and is still kept.
            var onEdge = new Plot(Guid.NewGuid(), Rectangle(0, 0, 10, 10), "onEdge");
            // a single vertex outside is within the tolerance of two points
            var oneOut = new Plot(Guid.NewGuid(), new Polyline(new[] { new Point3d(50, 50, 0), new Point3d(60, 50, 0), new Point3d(105, 55, 0), new Point3d(50, 50, 0) }).ToNurbsCurve(), "oneOut");
            // crossing spans 90..110, across the block edge at 100.
            var crossing = new Plot(Guid.NewGuid(), Rectangle(90, 40, 20, 20), "crossing");
            var outside = new Plot(Guid.NewGuid(), Rectangle(200, 0, 10, 10), "outside");

            // Only the returned list counts as children, and errors collects one message per
            // crossing child.
            var kept = block.ContainOperation(new List<AreaEntity> { inside, onEdge, oneOut, crossing, outside }, out var errors);

            // outside is neither returned nor flagged; it stays valid, since it is simply no child
            // of this block.
            Assert.Equal(new AreaEntity[] { inside, onEdge, oneOut }, kept);
            Assert.Equal(new[] { "crossing is not inside block" }, errors);
            Assert.False(Valid(crossing));
            Assert.True(Valid(outside));
        }

        [Fact]
        public void UpdateConnectionInformationMeasuresEachGeometryKind()
        {
            Host.Start();
            var plot = new Plot(Guid.NewGuid(), Rectangle(0, 0, 10, 10), "plot");
            // A 2 × 2 box, 3 high, starting at x, with volume 12; it is meshed below for the
            // ponds.
            Brep box(double x) => Extrusion.Create(Rectangle(x, 4, 2, 2), 3, true).ToBrep();
            // For each geometry kind, one element lies inside the 0..10 plot and one crosses it or
            // lies outside.
            var elements = new List<ConnectionEntity>
            {
                new Landscape(Guid.NewGuid(), new Point(new Point3d(5, 5, 0)), "p1", "tree", 0),
                new Landscape(Guid.NewGuid(), new Point(new Point3d(2, 2, 0)), "p2", "tree", 0),
                new Landscape(Guid.NewGuid(), new Point(new Point3d(20, 20, 0)), "p3", "tree", 0),
                new Landscape(Guid.NewGuid(), Line(-5, 5, 5, 5), "l1", "path", 0),
                new Landscape(Guid.NewGuid(), Line(2, 2, 2, 8), "l2", "path", 0),
                new Landscape(Guid.NewGuid(), Line(20, 0, 30, 0), "l3", "path", 0),
                new Landscape(Guid.NewGuid(), Rectangle(1, 1, 2, 2), "c1", "lawn", 0),
                new Landscape(Guid.NewGuid(), Rectangle(8, 8, 4, 4), "c2", "lawn", 0),
                new Landscape(Guid.NewGuid(), Extrusion.Create(Rectangle(4, 4, 2, 2), 3, true), "e1", "tank", 0),
                new Landscape(Guid.NewGuid(), Extrusion.Create(Rectangle(40, 4, 2, 2), 3, true), "e2", "tank", 0),
                new Landscape(Guid.NewGuid(), Mesh.CreateFromBrep(box(6), new MeshingParameters())[0], "m1", "pond", 0),
                new Landscape(Guid.NewGuid(), Mesh.CreateFromBrep(box(60), new MeshingParameters())[0], "m2", "pond", 0),
            };

            // The second argument selects the key prefix, here landscape_.
            plot.UpdateConnectionInformation(elements, "landscape");

            var s = plot.Properties.Standards;
            // p3 at (20, 20) is outside the plot.
            Assert.Equal(2, s.GetDictionary("landscape_punctual_count").GetInteger("tree"));
            // Lines are measured by their part inside: l1, from −5 to 5, contributes 5 and l2
            // contributes 6, for a total of 11, and l1 still counts as in the plot; l3 lies
            // outside.
            Assert.Equal(11, s.GetDictionary("landscape_linear_length").GetDouble("path"), 6);
            // c1, 2 × 2 = 4, is counted; c2, spanning 8..12, crosses the edge and adds nothing,
            // not even its overlap.
            Assert.Equal(4, s.GetDictionary("landscape_planar_area").GetDouble("lawn"));
            // e1 and m1 each give 2 × 2 × 3 = 12, while e2 and m2 lie outside.
            Assert.Equal(12, s.GetDictionary("landscape_volume").GetDouble("tank"));
            Assert.Equal(12, s.GetDictionary("landscape_volume").GetDouble("pond"));
            // Dictionaries for other prefixes exist even when nothing was measured for them.
            Assert.Empty(s.GetDictionary("mobility_linear_length"));
            Assert.Equal(new[] { "p1", "p2", "l1", "l2", "c1", "e1", "m1" },
                elements.Where(e => In(e, "in_plot") == plot.Uuid.ToString()).Select(e => e.Name));
        }

        [Fact]
        public void MergeDictionaryListSumsKeysDropsZerosAndNaN()
        {
            var first = new ArchivableDictionary();
            first.Set("a", 1);
            first.Set("b", 2.345);
            first.Set("z", 1.5);
            var second = new ArchivableDictionary();
            second.Set("a", 2.5);
            second.Set("n", double.NaN);
            second.Set("z", -1.5);

            var merged = BrariLor.Models.Properties.MergeDictionaryList(new[] { first, second });

            // z sums to 1.5 − 1.5 = 0 and n is NaN, so both are dropped; a is 1 + 2.5 = 3.5, and
            // b's 2.345 rounds to 2.35.
            Assert.Equal(new[] { "a", "b" }, merged.Keys.OrderBy(k => k));
            Assert.Equal(3.5, merged.GetDouble("a"));
            Assert.Equal(2.35, merged.GetDouble("b"));
        }

        [Fact]
        public void JoinKeepsTheFirstEntityOfEachUuid()
        {
            Host.Start();
            var shared = Guid.NewGuid();
            var p = new Plot(shared, Rectangle(0, 0, 10, 10), "p");
            var q = new Plot(Guid.NewGuid(), Rectangle(20, 0, 10, 10), "q");
            // sub shares p's Uuid, as a phase's "(sub)" copy does.
            var sub = new Plot(shared, Rectangle(0, 0, 5, 10), "(sub)p");
            var r = new Plot(Guid.NewGuid(), Rectangle(40, 0, 10, 10), "r");
            var road = new Mobility(Guid.NewGuid(), Line(0, 20, 50, 20), "road", "street");
            // Both cities hold the same road instance.
            City Make(List<Plot> plots) => new City(Guid.NewGuid(), "c", new List<Footprint>(), new List<Mobility> { road }, plots,
                new List<Block>(), new List<District>(), new List<Plan>(), new List<Infrastructure>(), new List<Landscape>(), new List<Streetscape>(), null, false, false);
            var metadata = new Metadata();

            City joined = City.Join(new List<City> { Make(new List<Plot> { p, q }), Make(new List<Plot> { sub, r }) }, metadata);

            // p wins over sub because its city comes first, r follows q in order, and the shared
            // road appears once.
            Assert.Equal(new[] { p, q, r }, joined.Plots);
            Assert.Same(road, joined.Mobility.Single());
            Assert.Same(metadata, joined.Metadata);
            // No log is passed to the joined city, so Log is null.
            Assert.Null(joined.Log);
        }
    }
}
