/*
 * Writes geometry, floor outlines, entities and text into the active Rhino document, each on a
 * named layer that is created when missing. Each baking method first calls CreateLayer, which may
 * call RetrieveOrCreateParentLayer to build a parent for nesting, and then calls
 * SetGeometryAttributes. SetGeometryAttributes resolves the layer by full path and throws if it is
 * absent, so the layer must be created before the attributes are built. Nested paths are joined
 * with "::", and every call works on RhinoDoc.ActiveDoc, so a document must be open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Runtime;
using BrariLor.Models;
using BrariLor.Models.Buildings;

namespace BrariLor.Utilities
{
    public static class Bake
    {
        /// <summary>
        /// Shared, settable default for the parent layer name, used by BakeFloorByProgram and
        /// BakeGhObjects when they receive a null or empty name.
        /// </summary>
        public static string Parent { get; set; } = "uim_floors";
        /// <summary>
        /// Reads the active document layers
        /// </summary>
        /// <returns>The active layers of the document</returns>
        public static LayerTable GetAllActiveLayers() => RhinoDoc.ActiveDoc.Layers;

        public static List<int> GetAllLayerIndex() => GetAllActiveLayers().Select(x => x.Index).ToList();
        public static List<string> GetAllLayerName() => GetAllActiveLayers().Select(x => x.Name).ToList();

        /// <summary>
        /// Resolves a full layer path such as "uim_floors::Office" to its index and throws
        /// ArgumentException when no layer matches. A null colour makes both display and plot
        /// colour follow the layer, while a given colour is fixed on the object.
        /// </summary>
        public static ObjectAttributes SetGeometryAttributes(string layer, Color? color)
        {
            LayerTable layers = GetAllActiveLayers();

            ObjectAttributes attributes = new();
            // The second argument is the value returned when the path is not found, which the
            // check below relies on.
            attributes.LayerIndex = layers.FindByFullPath(layer, -1);
            if (attributes.LayerIndex < 0)
                throw new ArgumentException("Layer not found!");
            if (!color.HasValue)
            {
                attributes.ColorSource = ObjectColorSource.ColorFromLayer;
                attributes.PlotColorSource = ObjectPlotColorSource.PlotColorFromLayer;
            }
            else
            {
                attributes.ObjectColor = color.Value;
                attributes.ColorSource = ObjectColorSource.ColorFromObject;
            }

            return attributes;
        }

        /// <summary>
        /// Returns the index of the layer at this path, or adds a visible Azure layer with that
        /// name at the root and returns the new index. A null name returns -1 without reading or
        /// changing the table.
        /// </summary>
        public static int RetrieveOrCreateParentLayer(string parentLayerName)
        {
            LayerTable layers = GetAllActiveLayers();
            int layerId = -1;
            if (parentLayerName != null)
            {
                layerId = layers.FindByFullPath(parentLayerName, -1);
                if (layerId < 0)
                {
                    Layer layer = new Layer();
                    layer.Name = parentLayerName;
                    layer.IsVisible = true;
                    layer.Color = Color.Azure;
                    layerId = layers.Add(layer);
                }
            }
            return layerId;
        }

        /// <summary>
        /// Bakes the mesh on a root layer named layerName, so the object takes its colour from the
        /// layer.
        /// </summary>
        public static void BakeMesh(Mesh mesh, string layerName)
        {
            // The Black argument has no effect here: with isBaseLayer false a new layer gets a
            // random colour.
            CreateLayer(layerName, null, Color.Black, false);

            var attributes = SetGeometryAttributes(layerName, null);

            RhinoDoc.ActiveDoc.Objects.Add(mesh, attributes);
        }

        /// <summary>
        /// Pairs geometries[i] with colors[i], so colors needs at least as many entries as
        /// geometries. A null or empty geometry list returns before any layer is created.
        /// </summary>
        public static void BakeColoredGeometry(IList<GeometryBase> geometries, IList<Color> colors, string layerName = "baked_uim_geometry")
        {
            if (geometries == null || geometries.Count == 0)
                return;

            CreateLayer(layerName, null, Color.Black, false);

            for (int i = 0; i < geometries.Count; i++)
            {

                // Attributes are rebuilt for each item because each item carries its own colour.
                var attributes = SetGeometryAttributes(layerName, colors[i]);
                RhinoDoc.ActiveDoc.Objects.Add(geometries[i], attributes);
            }
        }

        /// <summary>
        /// Adds a layer only if none exists at the looked-up path, which is "parent::name" for a
        /// nested layer and "name" otherwise. The colour argument is applied only when isBaseLayer
        /// is true, and other layers get a random colour. Example: ("Office", "uim_floors", …,
        /// false) looks up "uim_floors::Office". If that path is missing, it ensures "uim_floors"
        /// exists and nests "Office" under it.
        /// </summary>
        static void CreateLayer(string layerName, string parentLayerName, Color color, bool isBaseLayer = false)
        {
            Random random = new Random();
            LayerTable layers = GetAllActiveLayers();
            int layerId = (parentLayerName != null && !isBaseLayer)
                ? layers.FindByFullPath(parentLayerName + "::" + layerName, -1)
                : layers.FindByFullPath(layerName, -1);

            if (layerId >= 0)
                return;

            Layer layer = new Layer();
            layer.Name = layerName;
            layer.IsVisible = true;
            if (isBaseLayer)
                layer.Color = color;
            else
                layer.Color = Color.FromArgb(255, random.Next(256), random.Next(256), random.Next(256));
            // Nesting happens only for a non-null parent on a non-base layer. The parent is found
            // or created at the root, and its Id links the new layer.
            if (!(parentLayerName == null || isBaseLayer))
            {
                int id = RetrieveOrCreateParentLayer(parentLayerName);
                layer.ParentLayerId = layers[id].Id;
            }
            layers.Add(layer);
        }

        /// <summary>
        /// Groups floors by ProgrammeName and bakes their geometry in Azure. With byLayer, each
        /// programme gets its own sublayer under the parent. Otherwise every floor goes directly on
        /// the parent layer. Example: programmes Office, Office, Retail with byLayer create
        /// "P::Office" and "P::Retail".
        /// </summary>
        public static void BakeFloorByProgram(List<Floor> floors, string parentLayerName, bool byLayer = false)
        {
            if (parentLayerName == null || parentLayerName == string.Empty)
            {
                parentLayerName = Parent;
            }
            // The distinct programme names, one pass of the loop per name.
            List<string> allPrograms = floors.Select(x => x.ProgrammeName).ToHashSet().ToList();
            for (int i = 0; i < allPrograms.Count; i++)
            {
                var floorsByType = floors.Where(x => x.ProgrammeName == allPrograms[i]).Select(x => x.Geometry).ToList();
                ObjectAttributes attributes;
                if (byLayer)
                {
                    CreateLayer(allPrograms[i], parentLayerName, Color.Azure);
                    attributes = SetGeometryAttributes(parentLayerName + "::" + allPrograms[i], Color.Azure);

                }
                else
                {
                    // Makes sure the parent layer exists before SetGeometryAttributes looks it up.
                    int layerId = RetrieveOrCreateParentLayer(parentLayerName);
                    attributes = SetGeometryAttributes(parentLayerName, Color.Azure);
                }
                foreach (var geo in floorsByType)
                    RhinoDoc.ActiveDoc.Objects.Add(geo, attributes);
            }
        }

        /// <summary>
        /// Groups entities by their "uim_type" standard and bakes each geometry with its standards
        /// and user data attached in the object's user dictionary. The entity's Uuid is used as the
        /// object id. byType puts each type on its own sublayer under the parent.
        /// </summary>
        public static void BakeGhObjects(List<GeoEntity> bakeEntities, string parentLayerName, bool byType = false)
        {
            if (parentLayerName == null || parentLayerName == string.Empty)
            {
                parentLayerName = Parent;
            }
            // isBaseLayer true makes CreateLayer ignore the "" parent, so the parent is created at
            // the root in Azure.
            CreateLayer(parentLayerName, "", Color.Azure, true);
            List<string> allTypes = bakeEntities.Select(x => x.Properties.Standards.GetString("uim_type")).ToHashSet().ToList();
            for (int i = 0; i < allTypes.Count; i++)
            {
                var typeObjects = bakeEntities.Where(x => x.Properties.Standards.GetString("uim_type") == allTypes[i]).Select(x => x).ToList();
                ObjectAttributes attributes;
                if (byType)
                {
                    CreateLayer(allTypes[i], parentLayerName, Color.Azure);
                    attributes = SetGeometryAttributes(parentLayerName + "::" + allTypes[i], Color.Azure);

                }
                else
                {
                    attributes = SetGeometryAttributes(parentLayerName, Color.Azure);
                }
                for (int j = 0; j < typeObjects.Count; j++)
                {
                    // One attributes instance serves the whole loop, so these entries and ObjectId
                    // are overwritten before each Add to carry the current entity's values.
                    attributes.UserDictionary.Set("uim_standards", typeObjects[j].Properties.Standards);
                    attributes.UserDictionary.Set("uim_user_data", typeObjects[j].Properties.UserData);
                    attributes.ObjectId = typeObjects[j].Uuid;
                    RhinoDoc.ActiveDoc.Objects.Add(typeObjects[j].Geometry, attributes);
                }

            }
        }

        /// <summary>
        /// All texts share one layer-coloured attribute set, font height and justification. Plain
        /// text, plane, font name and bold/italic flags come from each entity.
        /// </summary>
        public static void BakeText(List<TextEntity> text_entities, double fontheight, TextJustification justification, string layerName)
        {
            CreateLayer(layerName, null, Color.Black, false);
            ObjectAttributes attributes = SetGeometryAttributes(layerName, null);
            foreach (var text_entity in text_entities)
            {
                RhinoDoc.ActiveDoc.Objects.AddText(
                    text_entity.PlainText,
                    text_entity.Plane,
                    fontheight,
                    text_entity.Font.ToString(),
                    text_entity.IsAllBold(),
                    text_entity.IsAllItalic(),
                    justification,
                    attributes);
            }
        }
    }
}
