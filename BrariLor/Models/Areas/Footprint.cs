/*
 * Turns building masses standing on this footprint into Floor objects and writes building totals
 * and ratios into the footprint's Properties.Standards dictionary. Each floor method first keeps
 * only the masses whose centroid lies inside ComputedCurve. GetFloorFromProgrammeStack cuts all
 * those masses with planes at stacked heights measured from the footprint centroid.
 * GetFloorFromBuildingProgramme cuts each mass whose layer matches the programme, at floor-height
 * steps from the base of that mass. GetFloorMass2d makes one floor from each mass's own geometry
 * without cutting. UpdateBuildingInformation writes a building's totals over the zero defaults
 * that SetStandardProperties stores, and it reads the stored "area".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Collections;
using BrariLor.Models.Areas;
using BrariLor.Models.Buildings;
using BrariLor.Utilities;


namespace BrariLor.Models.Areas
{
    public class Footprint : AreaEntity
    {
        /// <summary>
        /// Set to false by both parameterised constructors and set to true only by
        /// UpdateBuildingInformation.
        /// </summary>
        public bool HasBuilding { get; set; }
        /// <summary>
        /// Vertical offset used when cutting masses, so a cut lands just above a floor level rather
        /// than on it; set to 0.05 by the parameterised constructors.
        /// </summary>
        public double Tolerance { get; set; }
        /// <summary>
        /// Programme dictionaries: empty when built from geometry, read from the given properties
        /// otherwise, and replaced by the building's dictionaries in UpdateBuildingInformation.
        /// </summary>
        public ArchivableDictionary ProgrammeGFA { get; set; }
        public ArchivableDictionary ProgrammeNFA { get; set; }
        public ArchivableDictionary ProgrammeSFA { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Footprint"/> class.<br/>
        /// Default constructor without parameters formed by a random generated UUID.<br/>
        /// Default value properties:<br/>
        ///<code>
        /// Uim_type: Footprint
        /// </code>
        /// </summary>
        public Footprint() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Footprint"/> class.
        /// </summary>
        /// <param name="uuid">UUID used as identifier.</param>
        public Footprint(Guid uuid) : base(uuid) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Footprint"/> class
        /// from a <see cref="Properties"/> object.
        /// </summary>
        /// <param name="prop">Footprint properties object.</param>
        public Footprint(Properties prop) : base(prop) {
            Tolerance = 0.05;
            HasBuilding = false;
            // Reads the programme dictionaries stored under the same keys that
            // SetStandardProperties and UpdateBuildingInformation write.
            ProgrammeGFA = prop.Standards.GetDictionary("programme_GFA");
            ProgrammeNFA = prop.Standards.GetDictionary("programme_NFA");
            ProgrammeSFA = prop.Standards.GetDictionary("programme_SFA");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Footprint"/> class
        /// from a <see cref="GeometryBase"/> object.
        /// </summary>
        /// <param name="uuid">Input UUID.</param>
        /// <param name="geometry">Geometry input object.</param>
        /// <param name="name">Name used to identify the footprint.</param>
        public Footprint(Guid uuid, GeometryBase geometry, string name)
            : base(uuid, geometry, name)
        {
            Tolerance = 0.05;
            HasBuilding = false;
            ProgrammeGFA = new ArchivableDictionary();
            ProgrammeNFA = new ArchivableDictionary();
            ProgrammeSFA = new ArchivableDictionary();
            // Runs last, because it reads Centroid, Name and ComputedCurve, which the base
            // constructor sets up.
            SetStandardProperties();
        }

        /// <summary>
        /// Standard properties of the footprint object..
        /// </summary>
        public void SetStandardProperties()
        {
            // Replaces the whole Properties object, so any values stored there earlier are lost.
            this.Properties = new Properties();

            // The stored area comes from the closed outline and is rounded to two decimals below;
            // the FSI values are later divided by it.
            AreaMassProperties amp = AreaMassProperties.Compute(this.ComputedCurve);

            this.Properties.Standards.Set("uim_type", this.TypeString);
            this.Properties.Standards.Set("uuid", this.Uuid.ToString());
            this.Properties.Standards.Set("name", this.Name);
            this.Properties.Standards.Set("area", Math.Round(amp.Area, 2));
            // The centroid height is also the zero level for the section planes built in
            // GetSectionPlaneFromProgrammeStack.
            this.Properties.Standards.Set("elevation", Centroid.Z);
            this.Properties.Standards.Set("centroid", Centroid);
            // The containment keys start empty and are filled by other code.
            this.Properties.Standards.Set("in_plot", string.Empty);
            this.Properties.Standards.Set("in_plan", string.Empty);
            this.Properties.Standards.Set("in_district", string.Empty);
            this.Properties.Standards.Set("in_block", string.Empty);
            this.Properties.Standards.Set("errors", 0.0);
            this.Properties.Standards.Set("is_valid", true);

            // Bui properties
            this.Properties.Standards.Set("GFA_total", 0.0);
            // The building totals start at zero until UpdateBuildingInformation overwrites them.
            this.Properties.Standards.Set("NFA_total", 0.0);
            this.Properties.Standards.Set("SFA_total", 0.0);
            this.Properties.Standards.Set("Residential_GFA_total", 0.0);
            this.Properties.Standards.Set("MXI", 0.0);

            // FSI
            this.Properties.Standards.Set("FSI_GFA", 0.0);
            // Each FSI value is a building area divided by the footprint area, for example 1000 /
            // 400 = 2.5.
            this.Properties.Standards.Set("FSI_NFA", 0.0);
            this.Properties.Standards.Set("FSI_SFA", 0.0);

            // Programme diction
            this.Properties.Standards.Set("programme_GFA", new ArchivableDictionary());
            this.Properties.Standards.Set("programme_NFA", new ArchivableDictionary());
            this.Properties.Standards.Set("programme_SFA", new ArchivableDictionary());

            // Programme diction Percentage
            this.Properties.Standards.Set("programme_GFA|total_GFA", new ArchivableDictionary());
            // The keys joined with "|" hold each programme's share of the matching total.
            this.Properties.Standards.Set("programme_NFA|total_NFA", new ArchivableDictionary());
            this.Properties.Standards.Set("programme_SFA|total_SFA", new ArchivableDictionary());
        }
        /// <summary>
        /// Get a list of floors from a mass list and a programme by stack.
        /// </summary>
        /// <param name="masses">List of masses</param>
        /// <param name="programme">Programme by stack object</param>
        /// <param name="floorTol">Distance tolerance to remove closest floors to the building roof.</param>
        /// <returns>List of floors, or null when no mass lies inside the footprint.</returns>
        public List<Floor> GetFloorFromProgrammeStack(List<Mass> masses, ProgrammeByStack programme, double floorTol)
        {
            // Get list of planes to section
            List<Plane> sectionList = GetSectionPlaneFromProgrammeStack(programme);

            // Filter masses that stay inside the footprint
            List<Mass> filterMasses = masses.Where(x => BrariLor.Utilities.Intersection.IsPointInside(this.ComputedCurve, x.Centroid))
                .Select(x => x).ToList();
            // These boxes are combined into one box whose top, Max.Z, counts as the roof height
            // when the top floors are dropped.
            List<BoundingBox> testBoxes = filterMasses.Where(x => x != null)
                .Select(x => x.ComputedMesh.GetBoundingBox(true)).ToList();

            // Define base bound box
            if (testBoxes.Count == 0) return null;
            // BoundingBox is a struct, so Union grows this local copy in place; for example, tops
            // at 12 and 18 give a roof at 18.
            BoundingBox baseBox = testBoxes[0];
            for (int i = 1; i < testBoxes.Count; i++)
                baseBox.Union(testBoxes[i]);

            Transform moveUp = Transform.Translation(0, 0, Tolerance);
            Transform moveDown = Transform.Translation(0, 0, -Tolerance);

            // For each plane perform section
            List<Floor> floors = new();
            // Plane i is paired with NameStack[i], HeightStack[i] and the ratio stacks at index i,
            // so these lists must line up with the planes built from HeightSeries.
            for (int i = 0; i < sectionList.Count; i++)
            {
                foreach (Mass mass in filterMasses)
                {
                    // The mesh is moved down, cut and moved back up, so it ends where it started.
                    Mesh testMesh = mass.ComputedMesh;
                    testMesh.Transform(moveDown);
                    // Because the mesh is lowered by Tolerance, a plane at 3.0 cuts what was the
                    // mesh at 3.05, while the section still lies at 3.0.
                    Rhino.Geometry.Polyline[] testPoly = Rhino.Geometry.Intersect.Intersection.MeshPlane(testMesh, sectionList[i]);
                    testMesh.Transform(moveUp);
                    if (testPoly == null || testPoly.Length == 0)
                    {
                        continue;
                    }

                    // Convert polylines to breps
                    IEnumerable<NurbsCurve> testCurves = testPoly.Select(x => x.ToNurbsCurve());
                    // Each closed loop can become a planar brep; the call may return null, and
                    // then that mass gives no floor at this level.
                    Brep[] breps = Brep.CreatePlanarBreps(testCurves);
                    if (breps == null) continue;

                    // Create floor object
                    bool isResidential = programme.ResidentialNames.Contains(programme.NameStack[i]);

                    // Every brep becomes its own floor, so a cut with several separate loops gives
                    // several floors.
                    foreach (Brep brep in breps)
                    {
                        // When a ratio stack is empty, a ratio of 1.0 is used instead of indexing
                        // it.
                        Floor floor = new Floor(this.Uuid, brep, programme.NameStack[i],
                            programme.HeightStack[i],
                            programme.RatioNFAStack.Count > 0 ? programme.RatioNFAStack[i] : 1.0,
                            programme.RatioSFAStack.Count > 0 ? programme.RatioSFAStack[i] : 1.0,
                            isResidential);

                        // Remove top floor;
                        if (RemoveClosestFloor(floor, baseBox, floorTol)) 
                        {
                            
                            // A floor is kept only when it is not within floorTol of the roof; for
                            // example, with the roof at 18 and floorTol 0.5, a floor at 18 is
                            // dropped and a floor at 15 is kept.
                            floors.Add(floor); 
                        }
                                
                    }

                }

            }
            // Floors come back in plane order and then mass order, without the height sort that
            // the other two methods apply.
            return floors;
        }

        /// <summary>
        /// Cuts each mass whose layer matches a programme layer into floors of that layer's height,
        /// and returns them sorted by centroid height.
        /// </summary>
        public List<Floor> GetFloorFromBuildingProgramme(List<Mass> masses, ProgrammeByLayer programme, double floorTol)
        {
            List<Floor> floors = new List<Floor>();

            List<Mass> filterMasses = masses.Where(x => BrariLor.Utilities.Intersection.IsPointInside(this.ComputedCurve, x.Centroid))
                .Select(x => x).ToList();

            // When no mass lies inside the outline, this returns an empty list, whereas the stack
            // method returns null.
            if (filterMasses.Count == 0) return new List<Floor>();
            for (int i=0;i<programme.LayerName.Count;i++)
            {
                foreach (Mass mass in filterMasses)
                {
                    // The layer names must match exactly; a mass on a layer not listed in the
                    // programme gives no floors.
                    if (programme.LayerName[i] != mass.Layer) continue;

                    // Each mass uses its own bounding box, both for its base level and for its
                    // roof when the top floor is dropped.
                    BoundingBox baseBox = mass.Geometry.GetBoundingBox(true);
                    
                    // Define base and get floor amount
                    Point3d basePlane = new(baseBox.Min.X, baseBox.Min.Y, baseBox.Min.Z);
                    // The number of floors is rounded up; for example, a 10 high mass with 3 high
                    // floors gives ceil(3.33) = 4 floors, based at 0, 3, 6 and 9 above the box
                    // minimum.
                    int floorCount = (int)Math.Ceiling((baseBox.Max.Z - baseBox.Min.Z) / programme.FloorHeight[i]);

                    for (int j = 0; j < floorCount; j++)
                    {
                        // Create base plane
                        Point3d floorBasePoint = basePlane;
                        floorBasePoint.Z += programme.FloorHeight[i] * j;
                        Plane floorBase = new Plane(floorBasePoint, Vector3d.ZAxis);

                        Transform moveUp = Rhino.Geometry.Transform.Translation(0, 0, Tolerance);
                        Transform moveDown = Rhino.Geometry.Transform.Translation(0, 0, -Tolerance);

                        // Section floor
                        floorBase.Transform(moveUp);
                        // The plane was raised by Tolerance, so the cut is taken just above the
                        // floor base and not on a horizontal face.
                        Rhino.Geometry.Polyline[] meshCross = Rhino.Geometry.Intersect.Intersection.MeshPlane(mass.ComputedMesh, floorBase);
                        if (meshCross == null || meshCross.Length == 0) continue;

                        List<NurbsCurve> curvesCross = meshCross
                        .Select(x => x.ToNurbsCurve()).ToList();
                        if (curvesCross == null || curvesCross.Count == 0) continue;

                        Brep[] breps = Brep.CreatePlanarBreps(curvesCross);
                        if (breps == null || breps.Length == 0) continue;

                        bool isResidential = programme.ResidentialNames.Contains(programme.LayerName[i]);
                        foreach (Brep brep in breps)
                        {
                            // Lowering the brep by Tolerance puts the floor back at its base
                            // height.
                            brep.Transform(moveDown);

                            Floor floor = new(this.Uuid, brep, programme.LayerName[i],
                                programme.FloorHeight[i], programme.RatioNFA[i], programme.RatioSFA[i], isResidential);
                            // The roof test uses this mass's box, so a floor at 9 under a roof at
                            // 10 is kept unless floorTol is above 1.
                            if (RemoveClosestFloor(floor, baseBox, floorTol)) floors.Add(floor);
                        }
                    }
                }
            }
            // Sort by the z elevation
            return floors
                .OrderBy(x => x.Centroid.Z).ToList();
        }

        /// <summary>
        /// Makes one floor from each matching mass's own geometry, with no cutting and no roof
        /// removal, and returns them sorted by height.
        /// </summary>
        public List<Floor> GetFloorMass2d(List<Mass> masses, ProgrammeByLayer programme)
        {
            List<Floor> floors = new List<Floor>();
            List<Mass> filterMasses = masses.Where(x => BrariLor.Utilities.Intersection.IsPointInside(this.ComputedCurve, x.Centroid))
                .Select(x => x).ToList();

            if (filterMasses.Count == 0) return new List<Floor>();
            for (int i = 0; i < programme.LayerName.Count; i++)
            {
                foreach (Mass mass in filterMasses)
                {
                    if (programme.LayerName[i] != mass.Layer) continue;
                    bool isResidential = programme.ResidentialNames.Contains(programme.LayerName[i]);
                    Floor floor;
                    // A curve mass becomes a planar brep, and only the first brep is used; a mesh,
                    // extrusion or brep mass is turned into a brep by its type.
                    if(mass.Geometry is Curve)
                    {
                        Brep[] breps = Brep.CreatePlanarBreps(mass.Geometry as Curve);
                        if (breps == null || breps.Length == 0) continue;
                        floor = new(this.Uuid, breps[0], programme.LayerName[i],
                            programme.FloorHeight[i], programme.RatioNFA[i], programme.RatioSFA[i], isResidential);
                    }
                    else
                        floor = new Floor(this.Uuid, mass.Geometry is Mesh mesh ? Brep.CreateFromMesh(mesh, true) : mass.Geometry is Extrusion extrusion ? extrusion.ToBrep() : mass.Geometry as Brep, programme.LayerName[i],
                            programme.FloorHeight[i], programme.RatioNFA[i], programme.RatioSFA[i], isResidential);

                    // Each matching mass adds exactly one floor, so listing a layer twice in the
                    // programme adds its masses twice.
                    floors.Add(floor);
                }
            }
            // Sort by the z elevation
            return floors
                .OrderBy(x => x.Centroid.Z).ToList();
        }
        /// <summary>
        /// Returns true when the floor should be kept and false when its centroid lies within
        /// floorTol of the box top; the test uses the absolute distance, so floors just above the
        /// top are dropped as well.
        /// </summary>
        private bool RemoveClosestFloor(Floor floor, BoundingBox baseBox, double floorTol)
        {
            double baseHeight = baseBox.Max.Z;

            double distance = baseHeight - floor.Centroid.Z; // distance to the roof
            if (Math.Abs(distance) < floorTol) return false;
            return true;
        }

        /// <summary>
        /// Builds horizontal planes through the footprint centroid's XY, at each HeightSeries value
        /// added to the centroid height.
        /// </summary>
        private List<Plane> GetSectionPlaneFromProgrammeStack(ProgrammeByStack programme)
        {
            // For example, a HeightSeries of [-3, 0, 3, 6] with the centroid at height 10 gives
            // planes at 7, 10, 13 and 16.
            List<double> elevations = programme.HeightSeries
                .Select(x => x + Centroid.Z).ToList(); // translate to the footprint location

            List<Plane> planes = new List<Plane>();
            foreach (double elevation in elevations)
            {
                Point3d point = new Point3d(Centroid.X, Centroid.Y, elevation);
                planes.Add(new Plane(point, Vector3d.ZAxis));
            }

            return planes;
        }

        /// <summary>
        /// Copies a building's area totals onto this footprint and works out the ratios; it reads
        /// "area" from Properties, so that key must already be stored.
        /// </summary>
        public void UpdateBuildingInformation(Building building)
        {
            HasBuilding = true;
            this.Properties.Standards.Set("GFA_total", Math.Round(building.GFA, 2));
            this.Properties.Standards.Set("NFA_total", Math.Round(building.NFA, 2));
            this.Properties.Standards.Set("SFA_total", Math.Round(building.SFA, 2));
            this.Properties.Standards.Set("Residential_GFA_total", Math.Round(building.ResidentialGFA, 2));
            // MXI is residential GFA over total GFA, for example 600 / 1000 = 0.6; a zero GFA, or
            // a NaN result, stores 0.
            double mxi = building.GFA != 0.0 ? building.ResidentialGFA / building.GFA : 0.0;
            this.Properties.Standards.Set("MXI", !double.IsNaN(mxi) ? Math.Round(mxi, 2) : 0.0);

            // If the stored area is zero, these divisions give no finite value.
            this.Properties.Standards.Set("FSI_GFA", Math.Round(building.GFA / this.Properties.Standards.GetDouble("area"), 2));
            this.Properties.Standards.Set("FSI_NFA", Math.Round(building.NFA / this.Properties.Standards.GetDouble("area"), 2));
            this.Properties.Standards.Set("FSI_SFA", Math.Round(building.SFA / this.Properties.Standards.GetDouble("area"), 2));
            // Programme diction
            ProgrammeGFA = building.ProgrammeGFA;
            ProgrammeNFA = building.ProgrammeNFA;
            ProgrammeSFA = building.ProgrammeSFA;
            // The footprint's programme fields and the stored values both take the building's
            // dictionaries.
            this.Properties.Standards.Set("programme_GFA", building.ProgrammeGFA);
            this.Properties.Standards.Set("programme_NFA", building.ProgrammeNFA);
            this.Properties.Standards.Set("programme_SFA", building.ProgrammeSFA);
            // Programme diction Percentage
            ArchivableDictionary GFApercentage = new();
            // Each programme's share is its area over the total, for example 300 / 1000 = 0.3; a
            // zero total stores 0 for every key. The values must be boxed doubles, or the cast
            // throws an InvalidCastException.
            foreach (KeyValuePair<string, object> pair in building.ProgrammeGFA)
            {
                if (building.GFA != 0.0)
                    GFApercentage.Set(pair.Key, (double)pair.Value / building.GFA);
                else
                    GFApercentage.Set(pair.Key, 0.0);
            }
            this.Properties.Standards.Set("programme_GFA|total_GFA", GFApercentage);

            ArchivableDictionary NFApercentage = new();
            // Does the same share calculation for net floor area, using the same zero-total rule.
            foreach (KeyValuePair<string, object> pair in building.ProgrammeNFA)
            {
                if (building.NFA != 0.0)
                    NFApercentage.Set(pair.Key, (double)pair.Value / building.NFA);
                else
                    NFApercentage.Set(pair.Key, 0.0);
            }
            this.Properties.Standards.Set("programme_NFA|total_NFA", NFApercentage);

            ArchivableDictionary SFApercentage = new();
            // Does the same share calculation for the sellable area, using the same zero-total
            // rule.
            foreach (KeyValuePair<string, object> pair in building.ProgrammeSFA)
            {
                if (building.SFA != 0.0)
                    SFApercentage.Set(pair.Key, (double)pair.Value / building.SFA);
                else
                    SFApercentage.Set(pair.Key, 0.0);
            }
            this.Properties.Standards.Set("programme_SFA|total_SFA", SFApercentage);

        }
    }
}
