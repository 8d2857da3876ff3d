// Stand-in for Grasshopper.Kernel's object hierarchy: GH_InstanceDescription, IGH_DocumentObject,
// GH_DocumentObject, GH_ActiveObject and IGH_Attributes.
// Simplifications: no canvas; attributes are a pivot and bounds computed from a fixed grid layout;
// an object's document is the one it was added to (or its owner component's).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Grasshopper.Kernel
{
    public abstract class GH_InstanceDescription
    {
        protected GH_InstanceDescription(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
        }

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
    }

    public interface IGH_Attributes
    {
        IGH_DocumentObject DocObject { get; }
        IGH_Attributes Parent { get; set; }
        PointF Pivot { get; set; }
        RectangleF Bounds { get; }
    }

    public interface IGH_DocumentObject
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        Guid ComponentGuid { get; }
        Guid InstanceGuid { get; }
        GH_Exposure Exposure { get; }
        IGH_Attributes Attributes { get; set; }

        void NewInstanceGuid();

        void CreateAttributes();

        GH_Document OnPingDocument();
    }

    public abstract class GH_DocumentObject : GH_InstanceDescription, IGH_DocumentObject
    {
        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            NewInstanceGuid();
        }

        public abstract Guid ComponentGuid { get; }
        public Guid InstanceGuid { get; private set; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        public IGH_Attributes Attributes { get; set; }
        protected virtual Bitmap Icon => null;
        internal GH_Document Document { get; set; }

        public void NewInstanceGuid()
        {
            InstanceGuid = Guid.NewGuid();
        }

        public virtual void CreateAttributes()
        {
            Attributes = new global::Grasshopper.Kernel.Attributes.GH_Attributes(this);
        }

        public GH_Document OnPingDocument()
        {
            return Document ?? Attributes?.Parent?.DocObject?.OnPingDocument();
        }
    }

    public abstract class GH_ActiveObject : GH_DocumentObject
    {
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
        }

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        }

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level)
        {
            return messages.Where(m => m.Key == level).Select(m => m.Value).ToList();
        }

        public void ClearRuntimeMessages()
        {
            messages.Clear();
        }

        public virtual void ClearData()
        {
            ClearRuntimeMessages();
        }

        public abstract void ComputeData();
    }
}
