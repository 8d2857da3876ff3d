// Stand-in for Grasshopper.Instances.ComponentServer (GH_ComponentServer), GH_AssemblyInfo and
// GH_AssemblyPriority: loading a plug-in assembly as Grasshopper does.
// LoadAssembly runs each GH_AssemblyPriority.PriorityLoad, reads the GH_AssemblyInfo, then registers
// every public non-abstract IGH_DocumentObject type with a parameterless constructor by its
// ComponentGuid (an instance is made once to read it). Simplifications: no icons are drawn, no .gha
// search folders; a type whose construction throws is skipped and its exception kept in LoadingExceptions.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace Grasshopper
{
    public static class Instances
    {
        public static Kernel.GH_ComponentServer ComponentServer { get; } = new Kernel.GH_ComponentServer();
    }
}

namespace Grasshopper.Kernel
{
    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => GetType().Assembly.GetName().Name;
        public virtual string Description => string.Empty;
        public virtual Bitmap Icon => null;
        public virtual Guid Id => GetType().Assembly.ManifestModule.ModuleVersionId;
        public virtual string AuthorName => string.Empty;
        public virtual string AuthorContact => string.Empty;
        public virtual string Version => GetType().Assembly.GetName().Version.ToString();
    }

    public abstract class GH_AssemblyPriority
    {
        public abstract GH_LoadingInstruction PriorityLoad();
    }

    public class GH_ObjectProxy
    {
        internal GH_ObjectProxy(IGH_DocumentObject sample, Guid libraryId)
        {
            Guid = sample.ComponentGuid;
            Type = sample.GetType();
            Name = sample.Name;
            NickName = sample.NickName;
            Category = sample.Category;
            SubCategory = sample.SubCategory;
            Exposure = sample.Exposure;
            LibraryGuid = libraryId;
        }

        public Guid Guid { get; }
        public Type Type { get; }
        public string Name { get; }
        public string NickName { get; }
        public string Category { get; }
        public string SubCategory { get; }
        public GH_Exposure Exposure { get; }
        public Guid LibraryGuid { get; }

        public IGH_DocumentObject CreateInstance() => (IGH_DocumentObject)Activator.CreateInstance(Type);
    }

    public class GH_ComponentServer
    {
        private readonly Dictionary<string, string> shortNames = new Dictionary<string, string>();
        private readonly Dictionary<string, char> symbolNames = new Dictionary<string, char>();
        private readonly Dictionary<string, Bitmap> icons = new Dictionary<string, Bitmap>();
        private readonly List<Assembly> loaded = new List<Assembly>();

        public List<GH_AssemblyInfo> Libraries { get; } = new List<GH_AssemblyInfo>();
        public List<GH_ObjectProxy> ObjectProxies { get; } = new List<GH_ObjectProxy>();
        public List<Exception> LoadingExceptions { get; } = new List<Exception>();

        public void AddCategoryShortName(string category, string shortName) => shortNames[category] = shortName;

        public void AddCategorySymbolName(string category, char symbol) => symbolNames[category] = symbol;

        public void AddCategoryIcon(string category, Bitmap icon) => icons[category] = icon;

        public string GetCategoryShortName(string category) => shortNames.TryGetValue(category, out string name) ? name : category;

        public char GetCategorySymbolName(string category) => symbolNames.TryGetValue(category, out char symbol) ? symbol : '\0';

        public Bitmap GetCategoryIcon(string category) => icons.TryGetValue(category, out Bitmap icon) ? icon : null;

        public bool LoadAssembly(string path) => LoadAssembly(Assembly.LoadFrom(path));

        public bool LoadAssembly(Assembly assembly)
        {
            if (loaded.Contains(assembly))
                return false;
            loaded.Add(assembly);
            Type[] types = assembly.GetExportedTypes().Where(t => !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null).ToArray();
            foreach (Type type in types.Where(t => typeof(GH_AssemblyPriority).IsAssignableFrom(t)))
            {
                if (((GH_AssemblyPriority)Activator.CreateInstance(type)).PriorityLoad() == GH_LoadingInstruction.Abort)
                    return false;
            }
            GH_AssemblyInfo info = types.Where(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t)).Select(t => (GH_AssemblyInfo)Activator.CreateInstance(t)).FirstOrDefault();
            if (info != null)
                Libraries.Add(info);
            foreach (Type type in types.Where(t => typeof(IGH_DocumentObject).IsAssignableFrom(t)))
            {
                try
                {
                    var sample = (IGH_DocumentObject)Activator.CreateInstance(type);
                    if (EmitObjectProxy(sample.ComponentGuid) == null)
                        ObjectProxies.Add(new GH_ObjectProxy(sample, info?.Id ?? Guid.Empty));
                }
                catch (TargetInvocationException e)
                {
                    LoadingExceptions.Add(e.InnerException);
                }
            }
            return true;
        }

        public GH_ObjectProxy EmitObjectProxy(Guid id) => ObjectProxies.FirstOrDefault(p => p.Guid == id);

        public IGH_DocumentObject EmitObject(Guid id) => EmitObjectProxy(id)?.CreateInstance();
    }
}
