// Stand-in for Grasshopper.Kernel.IGH_Param and GH_Param<T> (params with wires, persistent and volatile data).
// Simplifications: persistent data is set from plain values or goo (SetPersistentData); collecting copies
// the sources' volatile data (else the persistent data) converted to T, then flattens if DataMapping says so.
// A value that cannot become a T but is already goo (e.g. a project entity) is kept as is.
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public interface IGH_Param : IGH_DocumentObject
    {
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        GH_DataMapping DataMapping { get; set; }
        Type Type { get; }
        IList<IGH_Param> Sources { get; }
        int SourceCount { get; }
        IList<IGH_Param> Recipients { get; }
        GH_Structure<IGH_Goo> VolatileData { get; }

        void AddSource(IGH_Param source);

        void RemoveSource(IGH_Param source);

        void SetPersistentData(params object[] values);

        bool AddVolatileData(GH_Path path, int index, object data);

        void CollectData();

        void ClearData();
    }

    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param where T : class, IGH_Goo
    {
        private static readonly bool Creatable = !typeof(T).IsAbstract && typeof(T).GetConstructor(Type.EmptyTypes) != null;
        private readonly List<IGH_Param> sources = new List<IGH_Param>();
        private readonly List<IGH_Param> recipients = new List<IGH_Param>();

        protected GH_Param(string name, string nickname, string description, string category, string subcategory, GH_ParamAccess access)
            : base(name, nickname, description, category, subcategory)
        {
            Access = access;
        }

        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public GH_DataMapping DataMapping { get; set; }
        public Type Type => typeof(T);
        public string TypeName => typeof(T).Name;
        public IList<IGH_Param> Sources => sources;
        public int SourceCount => sources.Count;
        public IList<IGH_Param> Recipients => recipients;
        public GH_Structure<T> PersistentData { get; } = new GH_Structure<T>();
        public GH_Structure<IGH_Goo> VolatileData { get; } = new GH_Structure<IGH_Goo>();

        public void AddSource(IGH_Param source)
        {
            if (source == null || sources.Contains(source))
                return;
            sources.Add(source);
            source.Recipients.Add(this);
        }

        public void RemoveSource(IGH_Param source)
        {
            if (sources.Remove(source))
                source.Recipients.Remove(this);
        }

        public void SetPersistentData(params object[] values)
        {
            PersistentData.Clear();
            var path = new GH_Path(0);
            foreach (object value in values)
            {
                if (value == null)
                    PersistentData.Append(null, path);
                else if (CastValue(value) is T goo)
                    PersistentData.Append(goo, path);
                else
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {value.GetType().Name} to {TypeName}");
            }
        }

        public bool AddVolatileData(GH_Path path, int index, object data)
        {
            List<IGH_Goo> branch = VolatileData.EnsurePath(path);
            IGH_Goo goo = null;
            if (data != null && (goo = ToGoo(data)) == null)
                return false;
            if (index < branch.Count)
                branch[index] = goo;
            else
                branch.Add(goo);
            return true;
        }

        public virtual void CollectData()
        {
            ClearData();
            if (sources.Count > 0)
            {
                foreach (IGH_Param source in sources)
                {
                    GH_Structure<IGH_Goo> data = source.VolatileData;
                    for (int i = 0; i < data.PathCount; i++)
                    {
                        List<IGH_Goo> branch = VolatileData.EnsurePath(data.Paths[i]);
                        foreach (IGH_Goo item in data[i])
                        {
                            IGH_Goo goo = item == null ? null : ToGoo(item);
                            if (item == null || goo != null)
                                branch.Add(goo);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < PersistentData.PathCount; i++)
                    VolatileData.AppendRange(PersistentData[i], PersistentData.Paths[i]);
            }
            // This GH_DataMapping has no Graft value, which Grasshopper's enumeration has, so
            // flattening is the only mapping this stub can apply to collected data.
            if (DataMapping == GH_DataMapping.Flatten)
                VolatileData.Flatten();
        }

        public override void ClearData()
        {
            base.ClearData();
            VolatileData.Clear();
        }

        public override void ComputeData()
        {
            CollectData();
        }

        protected virtual T CastValue(object value)
        {
            if (value is T same)
                return same;
            if (!Creatable)
                return null;
            var goo = (T)Activator.CreateInstance(typeof(T));
            return goo.CastFrom(value) ? goo : null;
        }

        private IGH_Goo ToGoo(object value)
        {
            IGH_Goo goo = CastValue(value) ?? value as IGH_Goo;
            if (goo == null)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {value.GetType().Name} to {TypeName}");
            return goo;
        }
    }
}
