// Stand-in for RhinoCommon's Rhino.Runtime.HostUtils (named callbacks) and for Rhino starting up.
// StartHost installs, once per process, an AppDomain.AssemblyResolve handler as Rhino does: a request
// by simple name, with or without ".dll", is answered from the loaded assemblies, else by LoadFrom
// out of the requesting assembly's folder, the loaded assemblies' folders or the AppDomain base folder.
// Each StartHost call makes a fresh empty RhinoDoc the ActiveDoc.
// Simplifications: named callbacks are plain handlers kept by name; the event args carry nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Rhino.Runtime
{
    public class NamedParametersEventArgs : EventArgs, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public static class HostUtils
    {
        private static readonly Dictionary<string, EventHandler<NamedParametersEventArgs>> callbacks = new Dictionary<string, EventHandler<NamedParametersEventArgs>>();
        private static bool resolverInstalled;

        public static RhinoDoc StartHost()
        {
            lock (callbacks)
            {
                if (!resolverInstalled)
                {
                    AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
                    resolverInstalled = true;
                }
            }
            RhinoDoc.ActiveDoc = new RhinoDoc();
            return RhinoDoc.ActiveDoc;
        }

        public static void RegisterNamedCallback(string name, EventHandler<NamedParametersEventArgs> callback)
        {
            lock (callbacks) callbacks[name] = callback;
        }

        public static bool ExecuteNamedCallback(string name, NamedParametersEventArgs args)
        {
            EventHandler<NamedParametersEventArgs> callback;
            lock (callbacks)
            {
                if (!callbacks.TryGetValue(name, out callback) || callback == null)
                    return false;
            }
            callback(null, args);
            return true;
        }

        private static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            string name = args.Name.Split(',')[0].Trim();
            if (name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                name = name.Substring(0, name.Length - 4);
            Assembly[] loaded = AppDomain.CurrentDomain.GetAssemblies();
            Assembly match = loaded.FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
            if (match != null)
                return match;

            var folders = new List<string>();
            if (!string.IsNullOrEmpty(args.RequestingAssembly?.Location))
                folders.Add(Path.GetDirectoryName(args.RequestingAssembly.Location));
            folders.AddRange(loaded.Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location)).Select(a => Path.GetDirectoryName(a.Location)));
            folders.Add(AppDomain.CurrentDomain.BaseDirectory);
            foreach (string folder in folders.Distinct())
            {
                string path = Path.Combine(folder, name + ".dll");
                if (File.Exists(path))
                    return Assembly.LoadFrom(path);
            }
            return null;
        }
    }
}
