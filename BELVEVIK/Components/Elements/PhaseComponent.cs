/*
 * Turns one or more boundary geometries into Phase entities and gives each one a filtered copy of
 * the input City that holds only the plots, blocks, districts, plans, footprints and connection
 * elements that phase selects. SolveInstance collects the inputs, stops early unless they arrive
 * and Run is true, then hands them to Compute. Compute builds the phases, queries each one against
 * the city's collections and stores the result on the phase as CityInfo. It also merges every
 * phase's selection into one combined City, using RemoveDuplicates to drop repeats by Uuid.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

using BrariLor.Assemblies;
using BrariLor.Utilities;
using BrariLor.Models;
using BrariLor.Models.Areas;
using BrariLor.Models.Elements;
using BrariLor.Models.Cities;
using BrariLor.Params;
using BrariLor.Params.Areas;
using BrariLor.Params.Cities;
using JalvoNix.Extensions;


namespace BrariLor.Components.Elements
{

  /// <summary>
  /// BELVEVIK - <b>Phase GeoEntity</b> Grasshopper Workbench Component class (<see href="https://www.food4rhino.com/app/belvevik-uim-toolbar"/>).
  /// </summary>
  public class PhaseComponent : GeoEntityComponent
  {

    /// <summary>
    /// Initializes a new instance of the <see cref="PhaseComponent" /> class.
    /// </summary>
    public PhaseComponent() :
        base("Phase", "Phase", "Create a City entity based on phasing. " +
            "\nOnly 1 phase per component is allowed which is necessary " +
            "\nfor the complexity of dividing up an urban development project correctly. " +
            "\n\nFor example: If your project has 3 phases, you need to use 3 Phase components, " +
            "\n1 component for each of the Phase geometries. " +
            "\n\nThe component accepts closed Curve, open Surface or open Mesh. " +
            "\nThe geometry input can be either (1) Rhino rh_Geometry or (2) Grasshopper gh_geometry. " +
            "\nIf Rhino geometry is selected, the entity uses the Rhino GUID. " +
            "\nIf Grasshopper geometry is selected, the entity uses a new UUID.",
            AssemblyGlobals.Name, _Output1)
    { }


    /// <summary>
    /// Fixed identifier Grasshopper uses to match saved definitions to this component, so changing
    /// it breaks existing files that use it.
    /// </summary>
    public override Guid ComponentGuid => new Guid("67A743BA-63EC-4DCD-BD4F-54E4984B49DF");
    public override GH_Exposure Exposure => GH_Exposure.primary;


    // Component members
    private static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
        new ParamDefinition(
            new Param_Geometry
            {
                Name = "Geometry",
                NickName = "G",
                Description = "Required input Geometry: closed Curve, open Surface or open Mesh.",
                Access = GH_ParamAccess.list,
                Optional = true
            }),

        new ParamDefinition(
            new CityParam
            {
                Name = _Output1,
                NickName = _Output1[0].ToString(),
                Description = "Required input: UIM City entity. " +
                    "\nFirst create a UIM City entity with the City component. " +
                    "\nThen connect to the City component output.",
                Optional = true}),

        new ParamDefinition(
            new Param_String
            {
                Name = "Phase Name",
                NickName = "P",
                Description = "Optional input: String text. Renames the UIM entity name.",
                Optional = true
            }),

        new ParamDefinition(
            new Param_Boolean
            {
                Name = "Run",
                NickName = "R",
                Description = "Required input: Boolean True/False. " +
                    "\nSet to \"true\" to run the component.",
                Optional = true}),
    };

    /// <summary>
    /// Serves as the City input's name, the City output's name and the base constructor's argument,
    /// and its first character "C" is the nickname. Being a const, it is usable in the static
    /// arrays above even though it is declared after them.
    /// </summary>
    private const string _Output1 = "City";
    private const string _Output2 = "Phase";

    /// <summary>
    /// The City output carries one merged item, while the Phase output is a list with one entry per
    /// phase.
    /// </summary>
    private static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
        new ParamDefinition(
            new CityParam
            {
                Name = _Output1,
                NickName = _Output1[0].ToString(),
                Description = "UIM City entity that is filtered by Phase areas."
            }),

        new ParamDefinition(
            new PhaseParam
            {
                Name = _Output2,
                NickName = _Output2[0].ToString(),
                Description = "Phase UIM entities with partial info about city based on containments.",
                Access = GH_ParamAccess.list
            })
    };



    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Check and collect inputs
      if (!this.Params.GetDataList(DA, "Geometry", out IList<IGH_GeometricGoo> geometries) ||
          !this.Params.GetData(DA, _Output1, out City city) ||
          !this.Params.GetData(DA, "Run", out bool? run))
      {
        // All four inputs are marked Optional, so this check is what stops a solve when Geometry,
        // City or Run fail to collect.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Inputs Geometry, City and Run failed to collect data");
        return;
      }
      // A false result here ends the solve silently, without the warning used above.
      if (!this.Params.TryGetData(DA, "Phase Name", out string name)) return;
      // With Run missing or false, no output is set.
      if (run == null || run == false) { return; }
      var city_out = Compute(geometries, city, name, out var phases);

      // Output
      DA.SetData(_Output1, city_out);
      DA.SetDataList(_Output2, phases);
    }


    /// <summary>
    /// With an empty geometry list, no phases are built and the returned City has empty collections
    /// and a null name.
    /// </summary>
    public City Compute(IList<IGH_GeometricGoo> geometries, City city, string name,
     out List<Phase>phases_out)
    {
      List<Phase> phases = new List<Phase>();

      for (int p = 0; p < geometries.Count; p++)
      {
        Guid id;
        Rhino.Geometry.GeometryBase geometry;
        // Referenced Rhino objects keep their document id and are looked up again. Geometry built
        // inside Grasshopper gets a fresh Guid on every solve, so its phase id changes each run.
        if (geometries[p].IsReferencedGeometry)
        {
          id = geometries[p].ReferenceID;
          geometry = FindReferencedGeometry(id);
          // If the referenced object cannot be found, that entry is skipped and no phase is
          // created for it.
          if (geometry == null) continue;
        }
        else
        {
          id = Guid.NewGuid();
          geometry = GH_Convert.ToGeometryBase(geometries[p]);
        }
        // Every phase receives the same name from the single Phase Name input.
        phases.Add(new Phase(id, geometry, name));
      }

      // These accumulators collect the union of all phases' selections for the merged City
      // returned at the end.
      var areas_plan = new List<Plan>();
      var areas_districts = new List<District>();
      var areas_blocks = new List<Block>();
      var areas_plots = new List<Plot>();
      var footprints = new List<Footprint>();
      var mobilities = new List<Mobility>();
      var infrastructures = new List<Infrastructure>();
      var landscapes = new List<Landscape>();
      var streetscapes = new List<Streetscape>();
      phases_out = new List<Phase>();

      foreach (var phase in phases)
      {
        // Area collections are widened to AreaEntity for the query, and the results are cast back
        // with "as". A null collection on the city yields an empty list instead.
        var plots = city.Plots != null ? phase.GetSubEntities<Plot>(city.Plots.ToList<AreaEntity>()).Select(x => x as Plot).ToList() : new List<Plot>();
        var blocks = city.Blocks != null ? phase.GetSubEntities<Block>(city.Blocks.ToList<AreaEntity>()).Select(x => x as Block).ToList() : new List<Block>();
        var districts = city.Districts != null ? phase.GetSubEntities<District>(city.Districts.ToList<AreaEntity>()).Select(x => x as District).ToList() : new List<District>();
        var plans = city.Plans != null ? phase.GetSubEntities<Plan>(city.Plans.ToList<AreaEntity>()).Select(x => x as Plan).ToList() : new List<Plan>();
        // Footprints use GetInnerEntities directly, with no widening or cast.
        var footprints_in = city.Footprints != null ? phase.GetInnerEntities(city.Footprints) : new List<Footprint>();
        // Connection collections are widened to ConnectionEntity and filtered with
        // GetConnectionElements.
        var mobilities_in = city.Mobility != null ? phase.GetConnectionElements<Mobility>(city.Mobility.ToList<ConnectionEntity>()).Select(x => x as Mobility).ToList() : new List<Mobility>();
        var infrastructures_in = city.Infrastructures != null ? phase.GetConnectionElements<Infrastructure>(city.Infrastructures.ToList<ConnectionEntity>()).Select(x => x as Infrastructure).ToList() : new List<Infrastructure>();
        var landscapes_in = city.Landscapes != null ? phase.GetConnectionElements<Landscape>(city.Landscapes.ToList<ConnectionEntity>()).Select(x => x as Landscape).ToList() : new List<Landscape>();
        var streetscapes_in = city.Streetscapes != null ? phase.GetConnectionElements<Streetscape>(city.Streetscapes.ToList<ConnectionEntity>()).Select(x => x as Streetscape).ToList() : new List<Streetscape>();
        // The phased city keeps the parent's Uuid and Metadata but takes the phase's name.
        var city_phased = new City(city.Uuid, phase.Name, footprints_in, mobilities_in, plots,
          blocks, districts, plans, infrastructures_in, landscapes_in, streetscapes_in, city.Metadata, false, true);
        // CityInfo is set before the phase is added to the output and passed to
        // UpdateObjectDictionary, so both see the filtered city.
        phase.CityInfo = city_phased;
        phases_out.Add(phase);
        RhinoMethods.UpdateObjectDictionary(phase);
        // Concatenating and then deduplicating keeps each area once across phases. For example,
        // blocks A,B from phase 1 and B,C from phase 2 merge to A,B,C.
        areas_plan = RemoveDuplicates(areas_plan.Concat(plans).ToList());
        areas_districts = RemoveDuplicates(areas_districts.Concat(districts).ToList());
        areas_blocks = RemoveDuplicates(areas_blocks.Concat(blocks).ToList());
        // Footprints are appended without deduplication, so a footprint selected by two phases
        // appears twice in the merged city.
        footprints.AddRange(footprints_in);
        areas_plots = RemoveDuplicates(areas_plots.Concat(plots).ToList());
        // Connection lists merge only when the city's matching collection exists.
        if (city.Mobility != null) mobilities = RemoveDuplicates(mobilities.Concat(mobilities_in).ToList());
        if (city.Infrastructures != null) infrastructures = RemoveDuplicates(infrastructures.Concat(infrastructures_in).ToList());
        if (city.Landscapes != null) landscapes = RemoveDuplicates(landscapes.Concat(landscapes_in).ToList());
        if (city.Streetscapes != null) streetscapes = RemoveDuplicates(streetscapes.Concat(streetscapes_in).ToList());
      }

      // The merged city is named after the first phase, or null when no phase was built.
      return new City(city.Uuid, phases.FirstOrDefault()?.Name, footprints, mobilities,
          areas_plots, areas_blocks, areas_districts, areas_plan, 
          infrastructures, landscapes, streetscapes, city.Metadata, false, true);
    }


    /// <summary>
    /// Keeps the first entity seen for each Uuid and preserves input order. An empty list returns
    /// empty.
    /// </summary>
    private List<T> RemoveDuplicates<T>(List<T> entities) where T : GeoEntity
    {
      var unique = new List<T>();
      List<Guid> ids = new List<Guid>();
      foreach(var entity in entities)
      {
        if (!ids.Contains(entity.Uuid))
        {
          unique.Add(entity);
          ids.Add(entity.Uuid);
        }
      }
      return unique;
    }

  }
}
