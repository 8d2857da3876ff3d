// Stand-in for RhinoCommon's document: Rhino.RhinoDoc, Rhino.RhinoApp, Rhino.UnitSystem, the document
// objects (RhinoObject, ObjectAttributes, Layer, Font) and the tables (objects, layers, strings).
// Simplifications: one in-memory document made by HostUtils.StartHost (no file, no undo, no views);
// a new document has one layer, "Default" (index 0); layers are kept as given to LayerTable.Add (full
// paths joined by "::" through ParentLayerId); an object takes its attributes' ObjectId when that id is
// set and free, else a new one; objects keep a copy of the attributes they were added with, which
// only ModifyAttributes replaces (the live Attributes of an object may be edited in place, as the
// project does with UserDictionary).
// RhinoApp.ParseTextField is plain: each %<DocumentText("key")>% field is replaced by the document
// string of that key (empty when missing); any other text, other fields included, stays as written.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
    public enum UnitSystem
    {
        None,
        Microns,
        Millimeters,
        Centimeters,
        Meters,
        Kilometers,
        Inches,
        Feet,
        Miles
    }

    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; internal set; }

        internal RhinoDoc()
        {
            Objects = new ObjectTable(this);
            Layers = new LayerTable(this);
            Strings = new StringTable();
        }

        public string Name { get; set; } = string.Empty;
        public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Meters;
        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public ObjectTable Objects { get; }
        public LayerTable Layers { get; }
        public StringTable Strings { get; }
    }

    public static class RhinoApp
    {
        private static readonly Regex DocumentTextField = new Regex("%<DocumentText\\(\"([^\"]*)\"\\)>%");

        public static string ParseTextField(string formula, RhinoObject obj, RhinoObject topParentObject)
        {
            RhinoDoc doc = obj?.Document ?? RhinoDoc.ActiveDoc;
            return DocumentTextField.Replace(formula, m => doc?.Strings.GetValue(m.Groups[1].Value) ?? string.Empty);
        }

        /// <summary>
        /// Writes to the process console, whereas Rhino writes the message to its command-line
        /// window.
        /// </summary>
        public static void Write(string message)
        {
            Console.Write(message);
        }
    }
}

namespace Rhino.DocObjects
{
    public enum ObjectColorSource
    {
        ColorFromLayer,
        ColorFromObject,
        ColorFromMaterial,
        ColorFromParent
    }

    public enum ObjectPlotColorSource
    {
        PlotColorFromLayer,
        PlotColorFromObject,
        PlotColorFromDisplay,
        PlotColorFromParent
    }

    public class RhinoObject
    {
        internal RhinoObject(RhinoDoc document, GeometryBase geometry, ObjectAttributes attributes)
        {
            Id = attributes.ObjectId;
            Document = document;
            Geometry = geometry;
            Attributes = attributes;
        }

        public Guid Id { get; }
        public GeometryBase Geometry { get; }
        public ObjectAttributes Attributes { get; internal set; }
        public RhinoDoc Document { get; }
    }

    public class ObjectAttributes
    {
        private readonly NameValueCollection userStrings = new NameValueCollection();

        public ObjectAttributes()
        {
        }

        public Guid ObjectId { get; set; }
        public int LayerIndex { get; set; }
        public Color ObjectColor { get; set; } = Color.Black;
        public ObjectColorSource ColorSource { get; set; } = ObjectColorSource.ColorFromLayer;
        public ObjectPlotColorSource PlotColorSource { get; set; } = ObjectPlotColorSource.PlotColorFromLayer;
        public ArchivableDictionary UserDictionary { get; private set; } = new ArchivableDictionary();

        public NameValueCollection GetUserStrings()
        {
            lock (userStrings) return new NameValueCollection(userStrings);
        }

        public bool SetUserString(string key, string value)
        {
            if (string.IsNullOrEmpty(key))
                return false;
            lock (userStrings)
            {
                if (value == null)
                    userStrings.Remove(key);
                else
                    userStrings[key] = value;
            }
            return true;
        }

        public ObjectAttributes Duplicate()
        {
            var copy = (ObjectAttributes)MemberwiseClone();
            copy.UserDictionary = UserDictionary.Clone();
            lock (userStrings) copy.userStrings.Add(userStrings);
            return copy;
        }
    }

    public class Layer
    {
        internal LayerTable Table;

        public string Name { get; set; }
        public int Index { get; internal set; } = -1;
        public Guid Id { get; internal set; } = Guid.Empty;
        public Color Color { get; set; } = Color.Black;
        public bool IsVisible { get; set; } = true;
        public Guid ParentLayerId { get; set; } = Guid.Empty;

        public string FullPath
        {
            get
            {
                Layer parent = ParentLayerId == Guid.Empty ? null : Table?.FindId(ParentLayerId);
                return parent == null ? Name : parent.FullPath + "::" + Name;
            }
        }
    }

    public class Font
    {
        public enum FontWeight
        {
            Unset,
            Thin,
            Ultralight,
            Light,
            Normal,
            Medium,
            Semibold,
            Bold,
            Ultrabold,
            Heavy
        }

        public enum FontStyle
        {
            Unset,
            Upright,
            Italic,
            Oblique
        }

        public Font(string familyName, FontWeight weight, FontStyle style, bool underlined, bool strikethrough)
        {
            FamilyName = familyName;
            Weight = weight;
            Style = style;
            Underlined = underlined;
            Strikethrough = strikethrough;
        }

        public string FamilyName { get; }
        public FontWeight Weight { get; }
        public FontStyle Style { get; }
        public bool Underlined { get; }
        public bool Strikethrough { get; }
        public bool Bold => Weight >= FontWeight.Bold;
        public bool Italic => Style == FontStyle.Italic || Style == FontStyle.Oblique;

        public override string ToString() => FamilyName;
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        private readonly object sync = new object();
        private readonly List<RhinoObject> objects = new List<RhinoObject>();
        private readonly Dictionary<Guid, RhinoObject> byId = new Dictionary<Guid, RhinoObject>();
        private readonly RhinoDoc doc;

        internal ObjectTable(RhinoDoc doc)
        {
            this.doc = doc;
        }

        public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            if (geometry == null)
                return Guid.Empty;
            ObjectAttributes copy = (attributes ?? new ObjectAttributes()).Duplicate();
            RhinoObject obj;
            lock (sync)
            {
                if (copy.ObjectId == Guid.Empty || byId.ContainsKey(copy.ObjectId))
                    copy.ObjectId = Guid.NewGuid();
                obj = new RhinoObject(doc, geometry.Duplicate(), copy);
                objects.Add(obj);
                byId.Add(obj.Id, obj);
            }
            return obj.Id;
        }

        public Guid AddText(string text, Plane plane, double height, string font, bool bold, bool italic, TextJustification justification, ObjectAttributes attributes)
        {
            if (string.IsNullOrEmpty(text))
                return Guid.Empty;
            var entity = new TextEntity
            {
                PlainText = text,
                Plane = plane,
                TextHeight = height,
                Justification = justification,
                Font = new Font(font, bold ? Font.FontWeight.Bold : Font.FontWeight.Normal, italic ? Font.FontStyle.Italic : Font.FontStyle.Upright, false, false)
            };
            return Add(entity, attributes);
        }

        public RhinoObject Find(Guid id)
        {
            lock (sync) return byId.TryGetValue(id, out RhinoObject obj) ? obj : null;
        }

        public RhinoObject FindId(Guid id) => Find(id);

        /// <summary>
        /// The quiet argument is ignored, since this stub shows no messages; in Rhino it suppresses
        /// error messages.
        /// </summary>
        public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet)
        {
            if (obj == null || newAttributes == null)
                return false;
            lock (sync)
            {
                if (!byId.TryGetValue(obj.Id, out RhinoObject stored))
                    return false;
                stored.Attributes = newAttributes.Duplicate();
            }
            return true;
        }

        /// <summary>
        /// The quiet argument is ignored here as in ModifyAttributes. The object is removed from
        /// the table outright, with nothing kept for undo.
        /// </summary>
        public bool Delete(Guid id, bool quiet)
        {
            lock (sync)
            {
                if (!byId.TryGetValue(id, out RhinoObject obj))
                    return false;
                byId.Remove(id);
                objects.Remove(obj);
            }
            return true;
        }

        public IEnumerator<RhinoObject> GetEnumerator()
        {
            lock (sync) return objects.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class LayerTable : IEnumerable<Layer>
    {
        private readonly List<Layer> layers = new List<Layer>();

        internal LayerTable(RhinoDoc doc)
        {
            Add(new Layer { Name = "Default" });
        }

        public Layer this[int index]
        {
            get { lock (layers) return layers[index]; }
        }

        public int Add(Layer layer)
        {
            if (layer == null || string.IsNullOrEmpty(layer.Name) || layer.Name.Contains("::"))
                return -1;
            lock (layers)
            {
                if (layer.ParentLayerId != Guid.Empty && FindId(layer.ParentLayerId) == null)
                    return -1;
                layer.Table = this;
                if (layers.Contains(layer) || FindByFullPath(layer.FullPath, -1) >= 0)
                    return -1;
                layer.Index = layers.Count;
                if (layer.Id == Guid.Empty)
                    layer.Id = Guid.NewGuid();
                layers.Add(layer);
                return layer.Index;
            }
        }

        public int FindByFullPath(string layerPath, int notFoundReturnValue)
        {
            lock (layers)
            {
                Layer found = layers.FirstOrDefault(l => l.FullPath == layerPath);
                return found == null ? notFoundReturnValue : found.Index;
            }
        }

        internal Layer FindId(Guid id)
        {
            lock (layers) return layers.FirstOrDefault(l => l.Id == id);
        }

        public IEnumerator<Layer> GetEnumerator()
        {
            lock (layers) return layers.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class StringTable
    {
        private readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();

        internal StringTable()
        {
        }

        public int Count
        {
            get { lock (entries) return entries.Count; }
        }

        public string GetKey(int i)
        {
            lock (entries) return entries[i].Key;
        }

        public string GetValue(int i)
        {
            lock (entries) return entries[i].Value;
        }

        public string GetValue(string key)
        {
            lock (entries) return entries.FirstOrDefault(e => e.Key == key).Value;
        }

        public string SetString(string key, string value)
        {
            lock (entries)
            {
                int i = entries.FindIndex(e => e.Key == key);
                string old = i < 0 ? null : entries[i].Value;
                if (i >= 0)
                    entries.RemoveAt(i);
                if (value != null)
                    entries.Insert(i < 0 ? entries.Count : i, new KeyValuePair<string, string>(key, value));
                return old;
            }
        }
    }
}
