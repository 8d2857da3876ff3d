/*
 * Builds Mass area entities from Rhino geometry, either from every object on a building
 * programme's layers in the active document or from a supplied geometry list. Each Mass converts
 * its geometry to a closed or open mesh, then takes its volume and area centroid from that mesh.
 * Programme lookup first makes the parent layer chain and the programme layers visible, then
 * collects supported objects. Errors while building one object are logged rather than thrown.
 */
using System;
using Rhino.Geometry;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using BrariLor.Utilities;
using Rhino;
using Rhino.DocObjects;
using System.Linq.Expressions;
using BrariLor.Validations;
using System.Data.Common;
using BrariLor.Models.Buildings;

namespace BrariLor.Models.Areas
{
  public class Mass : AreaEntity
  {
    public bool IsSolid { get; set; }
    public string Layer { get; set; }
    public Mesh ComputedMesh { get; set; }
    public double Volume { get; private set; }

    public Mass() : base(){ }

    public Mass(GeometryBase geometry, Guid refId, bool isSolid = true) : base (geometry, refId)
    {
      IsSolid = isSolid;
      // A solid mass gets a closed mesh and a non-solid one an open mesh, so the volume computed
      // later depends on this flag.
      if (IsSolid) ComputedMesh = ComputationalMesh.ConvertToClosedMesh(geometry);
      else ComputedMesh = ComputationalMesh.ConvertToOpenMesh(geometry);
      Layer = null;
      SetAreaMassAttributes();
    }

    private void SetAreaMassAttributes()
    {
      AreaMassProperties amp = AreaMassProperties.Compute(ComputedMesh);
      Volume = ComputedMesh.Volume();
      Centroid = amp.Centroid;

      // Check if point is inside
      bool testPointInside = ComputedMesh.IsPointInside(Centroid, 0.01, false);
      // A centroid outside the mesh, as with a U-shaped mass, is replaced by the closest mesh
      // point found within a distance of 10000.
      if (!testPointInside) Centroid = ComputedMesh.ClosestMeshPoint(Centroid, 10000).Point;
    }

    /// <summary>
    /// Expands a full layer path into each ancestor path plus itself: "A::B::C" gives "A", "A::B",
    /// "A::B::C", and a path without "::" gives a one-item list.
    /// </summary>
    private static List<string> AccumulateLayers(string layerPath)
    {
      List<string> hierarchicalLayers = new List<string>();
      if (layerPath.Contains("::"))
      {
        string[] splitNames = layerPath.Split(new string[] { "::" }, StringSplitOptions.None);
        for (int i = 0; i < splitNames.Length; i++)
        {
          if (i > 0) hierarchicalLayers.Add(hierarchicalLayers[hierarchicalLayers.Count - 1] + "::" + splitNames[i]);
          else hierarchicalLayers.Add(splitNames[0]);
        }
      }
      else
      {
        hierarchicalLayers.Add(layerPath);
      }

      return hierarchicalLayers;
    }

    public static List<Mass> GetMassByBuildingProgramme(ProgrammeByLayer programme, out List<string> logs, bool asSolid = true)
    {
      List<Mass> result = new List<Mass>();
      logs = new List<string>();
      List<string> programmeLayers = new List<string>();
      List<string> layers = RhinoDoc.ActiveDoc.Layers.Select(x => x.FullPath).ToList();

      // Check if Parent is in Hierarchy, and also split layer names in Hierarchy
      foreach (string name in programme.LayerName)
      {
        // Names are joined as "Parent::name" only when a parent is given, and the parent's
        // ancestor layers are made visible so the child layers can be shown.
        if (programme.ParentLayerName != "")
        {
          // Check for parent layer 
          if (!layers.Contains(programme.ParentLayerName)) throw new RuntimeException("Parent layer does not exist. Please, Check the Building Programme.");
          programmeLayers.Add(programme.ParentLayerName + "::" + name);
          List<string> hierarchicalLayers = AccumulateLayers(programme.ParentLayerName);
          foreach (string lyr in hierarchicalLayers)
          {
            int index = layers.IndexOf(lyr);
            RhinoDoc.ActiveDoc.Layers[index].IsVisible = true;
          }
        }
        else
        {
          programmeLayers.Add(name);
        }
      }

      // Toggle Layers visibility ON
      foreach (string l in programmeLayers)
      {
        // Programme layers not found in the document are skipped here, since IndexOf returns -1.
        int index = layers.IndexOf(l);
        if (index != -1) RhinoDoc.ActiveDoc.Layers[index].IsVisible = true;
      }

      // Iterate through Rhino objects
      foreach (RhinoObject rhinoObject in RhinoDoc.ActiveDoc.Objects)
      {
        try
        {
          // Uses the object's layer index directly as a position in the path list built from the
          // document's layer table.
          string fullPath = layers[rhinoObject.Attributes.LayerIndex];
            if (programmeLayers.Contains(fullPath))
            {
              // Only exact Brep, Mesh or Extrusion types, or any Curve subtype, become masses;
              // other objects are logged by id.
              if (rhinoObject.Geometry.GetType() == typeof(Brep) || rhinoObject.Geometry.GetType() == typeof(Mesh) || rhinoObject.Geometry.GetType() == typeof(Extrusion) || rhinoObject.Geometry is Curve)
              {
                Mass mass = new Mass(rhinoObject.Geometry, rhinoObject.Id, asSolid);
                List<string> layerSplit = fullPath.Split(new string[] { "::" }, StringSplitOptions.None).ToList();
                // Keeps only the last path segment, so "Site::Tower" becomes "Tower".
                mass.Layer = layerSplit[layerSplit.Count - 1];
                result.Add(mass);
              }
              else
              {
                logs.Add(string.Format("Rhino object not supported: {0}", rhinoObject.Id));
              }
            }
        }
        catch (Exception ex)
        {
          logs.Add("There was errors when creating masses:  " + ex.Message);
        }
      }

      return result;
    }

    public static List<Mass> GetMassByGeometry(List<GeometryBase> geometries, out List<string> logs)
    {
      List<Mass> result = new List<Mass>();
      logs = new List<string>();

      foreach (GeometryBase geometry in geometries)
      {
        try
        {
          // Masses built here have an empty reference id and are always solid.
          result.Add(new Mass(geometry, Guid.Empty, true));
        }
        catch (Exception ex)
        {
          logs.Add("There was errors when creating masses:  " + ex.Message);
        }
      }

      return result;
    }
  }
}
