/*
 * Builds a legend for Grasshopper: a colour bar mesh whose vertex colours blend between the input
 * colours, text labels spaced along it, and a rectangle framing both. SolveInstance reads the
 * inputs and fills in defaults. It builds everything unrotated in the XY plane at the origin
 * point, then applies one rotation about that point's Z axis to the mesh, labels and frame. The
 * results are kept in Mesh and textEntities so the two Draw overrides can preview them. When Bake
 * is true, the mesh and labels are also written to the Rhino document through the Bake helper.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using BrariLor.Assemblies;
using BrariLor.Components;
using BrariLor.Utilities;
using JalvoNix.Extensions;

namespace JalvoNix.Components.Utilities
{
    /// <summary>
    /// Component used to create a legend color bar and labels that are placed in correlation to the bar
    /// </summary>
    /// <seealso cref="GeoEntityComponent" />
    public class LegendComponent : GeoEntityComponent
    {
        #region Inputs/Outputs

        /// <summary>
        /// Lists of input parameters
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new Param_Colour
            {
                Name = "Colors",
                NickName = "C",
                Description =
                    "List of 1 or more colors to create the bar chart. " +
                    "Two or more colors will create a color gradiant.",
                Access = GH_ParamAccess.list,
                Optional = false
            }),
            new ParamDefinition(new Param_String
            {
                Name = "Labels",
                NickName = "L",
                Description = "List of Labels that will be shown along the legend color bar chart.",
                Access = GH_ParamAccess.list,
                Optional = false
            }),
            new ParamDefinition(new Param_Number
            {
                Name = "Height",
                NickName = "H",
                Description = "The height of the legend",
                Optional = true
            }),
            new ParamDefinition(new Param_Number
            {
                Name = "Width",
                NickName = "W",
                Description = "The width of the legend",
                Optional = true
            }),
            new ParamDefinition(new Param_Point
            {
                Name = "Origin",
                NickName = "O",
                Description = "One point location for the Legend to be inserted into the 3D RhinoDoc model.",
                Optional = true
            }),
            new ParamDefinition(new Param_Number
            {
                Name = "Rotation",
                NickName = "R",
                Description =
                    "Number that represents the degrees of rotation. " +
                    "It can be a positive or negative rotation number.",
                Optional = true
            }),
            
            new ParamDefinition(new Param_String
            {
                Name = "Layer",
                NickName = "L",
                Description = "The name of a layer for baked geometry",
                Optional = true
            }),
            new ParamDefinition(new Param_Boolean
            {
                Name = "Bake",
                NickName = "B",
                Description = "Set true to bake legend",
                Optional = true
            })
        };

        /// <summary>
        /// List of output parameters
        /// </summary>
        private static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition(new Param_GenericObject
            {
                Name = "Output",
                NickName = "O",
                Description = "Legend output"
            }),
            new ParamDefinition(new Param_Rectangle
            {
                Name = "Frame",
                NickName = "F",
                Description = "Legend frame"
            })
        };

        #endregion

        #region Fields

        /// <summary>
        /// Text entities that will be previewed in the Grasshopper Canvas
        /// </summary>
        private List<TextEntity> textEntities;

        #endregion

        #region Initialization

        /// <summary>
        /// Legend component attributes
        /// </summary>
        public LegendComponent() :
            base("Legend", "Legend", "Use this component display a legend.", AssemblyGlobals.Name, "Utilities")
        {
        }
        
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("7E1821D2-6811-4451-8F47-7D916C130FF2");
        
        #endregion

        #region GH_Component Members

        /// <summary>
        /// Both definition arrays are static, so every instance of the component shares one set of
        /// parameter descriptions.
        /// </summary>
        protected override ParamDefinition[] Inputs => inputs;

        protected override ParamDefinition[] Outputs => outputs;

        public override GH_Exposure Exposure => GH_Exposure.primary;

        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the mesh that will be baked.
        /// </summary>
        private Mesh Mesh { get; set; }


        #endregion

        #region Methods

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Both preview members are cleared first, so an early return below leaves nothing
            // stale for the Draw overrides to show.
            Mesh = null;
            textEntities = null;
            // Colors and Labels are the only required inputs. If either cannot be collected, the
            // solve stops with an error and sets no outputs.
            if (!Params.GetDataList(DA, "Colors", out IList<Color> colors) ||
                !Params.GetDataList(DA, "Labels", out IList<string> labels))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Colors and Labels failed to collect data");
                return;
            }

            // Each optional input comes back as a nullable value. When TryGetData reports false,
            // the solve ends silently without setting outputs.
            if (!Params.TryGetData(DA, "Height", out double? height)) return;
            if (!Params.TryGetData(DA, "Width", out double? width)) return;
            if (!Params.TryGetData(DA, "Rotation", out double? rotation)) return;
            if (!Params.TryGetData(DA, "Origin", out Point3d? origin)) return;
            if (!Params.TryGetData(DA, "Layer", out string layer)) return;
            if (!Params.TryGetData(DA, "Bake", out bool? bake)) return;

            // Missing optional inputs fall back to a 50 by 10 bar at the world origin, with no
            // rotation, layer uimLegend and no baking.
            var h = height ?? 50;
            var w = width ?? 10;
            var rot = rotation ?? 0;
            var pt = origin ?? Point3d.Origin;
            layer = layer ?? "uimLegend";
            var bk = bake ?? false;

            // Rotation is given in degrees and converted to radians, so 90 becomes π/2. The turn
            // is about the Z axis through the origin point, and the mesh, labels and frame all
            // share it.
            var transform = Transform.Rotation(rot / 180d * Math.PI, pt);

            // CreateMesh needs at least two rows and divides by Count - 1, so a single colour is
            // duplicated to give a solid bar; for example, red alone becomes red, red.
            if (colors.Count == 1) colors.Add(colors[0]);

            Mesh = CreateMesh(colors, h, w, pt, transform);

            if (bk)
                Bake.BakeMesh(Mesh, layer);

            // Labels are placed before rotation. totalWidth returns the largest unrotated X
            // reached by any label's bounding box, or pt.X when there are fewer than two labels.
            textEntities = CreateLegendLabels(labels, h, w, pt, transform, out var totalWidth, layer, bk);
            // Frame width runs from the origin to the right edge of the widest label; for example,
            // origin X 0 and labels reaching X 25 give a 25 by 50 frame. The frame is built
            // unrotated and then given the same transform.
            var frame = new Rectangle3d(new Plane(pt, Vector3d.ZAxis), Math.Abs(totalWidth - pt.X), h);
            frame.Transform(transform);

            // Output carries the mesh first, followed by the labels in input order.
            var geometry = new List<GeometryBase>();
            geometry.Add(Mesh);
            geometry.AddRange(textEntities);

            DA.SetDataList("Output", geometry);
            DA.SetData("Frame", frame);
        }

        private static List<TextEntity> CreateLegendLabels(IList<string> labels, double height, double width,
            Point3d location, Transform transformation, out double total_width, string layer, bool bake)
        {
            var text = new List<TextEntity>();
            total_width = location.X;
            // Fewer than two labels returns an empty list, because the spacing below divides by
            // Count - 1.
            if (labels.Count < 2) return text;
            // Text height is a tenth of the bar height, shrunk when labels are crowded. Height 50
            // with 3 labels gives min(5, 8.33) = 5; with 20 labels it gives min(5, 1.25) = 1.25.
            var point_height = Math.Min(height / 10, height / labels.Count / 2);
            for (var i = 0; i < labels.Count; i++)
            {
                var plane = Plane.WorldXY;
                // Labels sit half a text height to the right of the bar and are spread from Y 0 up
                // to height minus text height. With bottom-left justification, this lines up the
                // last label's top with the top of the bar. Height 50, text 5 and 3 labels give Y
                // 0, 22.5 and 45.
                plane.Origin = new Point3d(location + new Point3d(width + point_height / 2,
                    (height - point_height) * i / (labels.Count - 1), 0));
                var textEntity = new TextEntity
                {
                    TextHeight = point_height, Plane = plane, PlainText = labels[i],
                    Justification = TextJustification.BottomLeft,
                    Font = new Rhino.DocObjects.Font("Arial", Rhino.DocObjects.Font.FontWeight.Normal,
                        Rhino.DocObjects.Font.FontStyle.Unset, false, false)
                };

                // The bounding box is taken while the plane is still unrotated, so total_width is
                // a plain X extent that SolveInstance can turn into the frame width.
                var bb = textEntity.GetBoundingBox(true);
                total_width = bb.Max.X > total_width ? bb.Max.X : total_width;

                // Plane is a value type, so the transformed copy must be assigned back to the
                // entity for the rotation to take effect.
                plane.Transform(transformation);
                textEntity.Plane = plane;

                text.Add(textEntity);
            }

            // Baking happens once for the whole list, using the shared text height and
            // justification.
            if (bake)
                Bake.BakeText(text, point_height, TextJustification.BottomLeft, layer);

            return text;
        }

        /// <summary>
        /// Method that creates the bar chart from a list of colors
        /// </summary>
        /// <param name="colors">The colors that make up the bar color graph</param>
        /// <param name="height">The height of the legend</param>
        /// <param name="width">The width of the legend</param>
        private static Mesh CreateMesh(IList<Color> colors, double height, double width, Point3d location,
            Transform transformation)
        {
            var mesh = new Mesh();

            for (var i = 0; i < colors.Count; i++)
            {
                // Each colour adds a row of two vertices, the left at X 0 and the right at X
                // width, with rows spread evenly over the height. Three colours and height 50 give
                // rows at Y 0, 25 and 50.
                mesh.Vertices.Add(new Point3d(0, height * i / (colors.Count - 1), 0) + location);
                mesh.Vertices.Add(new Point3d(width, height * i / (colors.Count - 1), 0) + location);

                // Both vertices in a row get that row's colour, which keeps VertexColors
                // index-aligned with Vertices.
                mesh.VertexColors.Add(colors[i]);
                mesh.VertexColors.Add(colors[i]);
            }

            // Each pair of neighbouring rows forms a band of two triangles. Row i contributes
            // vertices 2i and 2i+1 at the bottom, and 2i+2 and 2i+3 at the top. Three colours give
            // 6 vertices and 4 faces, and colours blend across each band.
            for (var i = 0; i < colors.Count - 1; i++)
            {
                mesh.Faces.AddFace(i * 2, i * 2 + 1, i * 2 + 2);
                mesh.Faces.AddFace(i * 2 + 1, i * 2 + 3, i * 2 + 2);
            }

            // The mesh is built at the unrotated location and rotated last, the same way the
            // labels and frame are handled.
            mesh.Transform(transformation);

            return mesh;
        }

        /// <summary>
        /// Methos that is used to draw biased color mesh
        /// </summary>
        /// <param name="args">Grasshopper preview arguments</param>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // DrawMeshFalseColors shades by the vertex colours, which is what makes the gradient
            // visible. Mesh stays null after a solve that returned early.
            if (Mesh != null) args.Display.DrawMeshFalseColors(Mesh);
        }

        /// <summary>
        /// Method that is used to draw text of legend labels
        /// </summary>
        /// <param name="args">Grasshopper preview arguments</param>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Labels are drawn in black whatever the bar colours are. The list is null after a
            // solve that returned early.
            if (textEntities == null) return;
            foreach (var textEntity in textEntities)
                args.Display.DrawText(textEntity, Color.Black);
        }

        #endregion
    }
}
