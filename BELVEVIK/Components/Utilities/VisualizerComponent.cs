/*
 * Previews, and optionally bakes, a list of geometries with per-item colors and a size.
 * SolveInstance converts the incoming geometry to Rhino GeometryBase objects and fills in defaults
 * for a missing size, colors and layer. It stores the geometries, colors and size in properties,
 * and bakes when Bake is true. DrawViewportMeshes later reads those same properties and draws each
 * geometry with the color at its index, so the two methods share state through Geometries, Colors
 * and Size.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using JalvoNix.Extensions;
using BrariLor.Assemblies;
using BrariLor.Models;
using BrariLor.Models.Areas;
using BrariLor.Models.Elements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Rhino.Geometry;
using Rhino.Display;
using BrariLor.Utilities;

namespace BrariLor.Components.Utilities
{
    public class VisualizerComponent : GeoEntityComponent
    {
        private static readonly ParamDefinition[] inputs =
{
            new ParamDefinition(
               new Param_Geometry()
               {
                   Name = "Geometry",
                   NickName = "G",
                   Description = "Only accepts geometry of type Point, Curve, Surface or Mesh.",
                   Access = GH_ParamAccess.list,
                   Optional = true,
                   DataMapping = GH_DataMapping.Flatten,
               }),

            new ParamDefinition(
                new Param_Number()
               {
                   Name = "Size",
                   NickName = "S",
                   Description = "Adjusts the size of the visualization in RhinoDoc units. \nThis only affects Point and Curve geometry types.",
                   Optional = true,
               }),

            new ParamDefinition(
                new Param_Colour()
                {
                    Name = "Colors",
                    NickName = "C",
                    Description = "Input one or more colors to color the geometry. \nYou can input a color gradiant for data visualization.",
                    Access = GH_ParamAccess.list,
                    Optional = true,
                }),
            new ParamDefinition(new Param_String()
            {
                Name = "Layer",
                NickName = "Layer",
                Description = "The name of a layer for baked geometry " +
                              "\nDefault: 'uimBakedGeometry'",
                 Optional = true,
            }),
            new ParamDefinition(new Param_Boolean()
            {
                Name = "Bake",
                NickName = "B",
                Description = "Set true to bake geometry.",
                Optional = true,
            })
        };

        private static readonly ParamDefinition[] outputs;

        public override Guid ComponentGuid => new Guid("A2C91739-3217-4CF9-9F7E-322FBDA1C82B");
        public override GH_Exposure Exposure => GH_Exposure.primary;

        public VisualizerComponent()
          : base("Visualizer", "Visualizer", "Use this component for data visualization of geometry. You can color and change the size of geometry inputs based upon UIM data. \nAccepted geometries are: Point, Curve, Surface and Mesh. \nExample Use: \n1. Sort a collection of UIM Plot geometries and visualize their FSI density using a color gradiant. \n2. Color the Floor Geometries that UIM creates with the Building components.", AssemblyGlobals.Name, "Utilities")
        {
            // Starting with an empty list lets DrawViewportMeshes check Geometries.Count before
            // any solve has run.
            Geometries = new List<GeometryBase>();

        }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Retrieve and validate the inputs. Return if obligatory data is missing.
            if (!Params.GetDataList(DA, "Geometry", out IList<IGH_GeometricGoo> _geometries))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Inputs Geometry failed to collect data");
                return;
            }

            // Each optional input stops the solve when TryGetData fails. A null result is replaced
            // with a default below.
            if (!Params.TryGetData(DA, "Size", out double? _size)) return;
            if (!Params.TryGetDataList(DA, "Colors", out IList<Color> _colors)) return;
            if (!Params.TryGetData(DA, "Layer", out string _layer)) return;
            if (!Params.TryGetData(DA, "Bake", out bool? _bake)) return;

            // Collect Rhino geometries
            Geometries = _geometries.ToList().Select(x => GH_Convert.ToGeometryBase(x)).ToList();

            // Set default size when stated as null
            if (_size == null) _size = 1;
            // Size defaults to 1. It is later cast to int for curve thickness and to float for
            // point size, so 2.7 draws a curve of thickness 2 but a point of size 2.7.
            Size = _size;

            // Set default color when empty. 
            if (_colors == null) _colors = new List<Color>
            {
                Color.FromArgb(123, 39, 91, 138)
            };

            // DrawViewportMeshes reads Colors[i] for every geometry index, so the list produced
            // here must have at least as many entries as Geometries. When no colors were given,
            // the single default color is the one matched against the geometries.
            Colors = this.CheckListsLength(_colors, _geometries);

            // Check if geometry should be baked
            if (_layer == null) _layer = "uimBakedGeometry";

            // Baking uses the converted Rhino geometries and the matched colors, and targets
            // "uimBakedGeometry" unless a layer name was supplied. A null or false Bake skips it.
            if (_bake != null && (bool)_bake) Bake.BakeColoredGeometry(Geometries, Colors, _layer);
        }

        /// <summary>
        /// This list is replaced wholesale on each solve, and the preview draws whatever list was
        /// stored last.
        /// </summary>
        public List<GeometryBase> Geometries { get; set; }
        public List<Color> Colors { get; private set; }
        public double? Size { get; private set; }


        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // Nothing is drawn until a solve has stored at least one geometry.
            if (Geometries.Count > 0)
            {
                for (int i = 0; i < Geometries.Count; i++)
                {
                    // Convert to double
                    double rhinoCompatibleTransparency = 1 - (double)Colors[i].A / 255;

                    // Convert to RHINO material
                    var material = new DisplayMaterial(Colors[i], rhinoCompatibleTransparency);

                    // Switch to draw various geometries
                    switch (Geometries[i])
                    {
                        // Curves and points use the plain color and Size, while Breps and meshes
                        // use the shaded material. Any other geometry type falls to the default
                        // case and is not drawn.
                        case Curve c:
                            args.Display.DrawCurve(c, Colors[i], (int)Size);
                            break;
                        case Rhino.Geometry.Point p:
                            args.Display.DrawPoint(p.Location, PointStyle.RoundActivePoint, (float)Size, Colors[i]);
                            break;
                        case Brep b:
                            args.Display.DrawBrepShaded(b, material);
                            break;
                        case Mesh m:
                            args.Display.DrawMeshShaded(m, material);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }
}
