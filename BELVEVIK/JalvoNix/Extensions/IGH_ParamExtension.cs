/*
 * Wraps IGH_DataAccess reads by input Name so that a failed read and an input without data give
 * different results. The Get methods succeed only when usable data arrived. The TryGet methods
 * fall back to IsEmpty, which looks at the named input's volatile data directly. GetDataTree turns
 * the input's goo tree into a DataTree<T> at the same paths. CreateTwin copies a param and gives
 * the copy its own instance Guid.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace JalvoNix.Extensions
{
    // Reads a component's inputs by their Name: Get* for required inputs (false when there is no data),
    // TryGet* for optional inputs (true with null when there is no data, false only on a failure).
    public static class IGH_ParamExtension
    {
        // The component definitions are static and shared, so every component gets its own copy of each param.
        public static IGH_Param CreateTwin(this IGH_Param param)
        {
            var twin = GH_ComponentParamServer.CreateDuplicate(param);
            // A fresh InstanceGuid keeps the twin distinct from the param it was copied from.
            twin.NewInstanceGuid();
            return twin;
        }

        public static bool GetData<T>(this GH_ComponentParamServer server, IGH_DataAccess DA, string name, out T value) where T : class
        {
            value = null;
            // Success also needs a non-null value, so a caller that gets true can use value
            // without a null check.
            return DA.GetData(name, ref value) && value != null;
        }

        public static bool GetData<T>(this GH_ComponentParamServer server, IGH_DataAccess DA, string name, out T? value) where T : struct
        {
            T item = default;
            var found = DA.GetData(name, ref item);
            // With no data the caller gets null rather than default(T); for example, a bool input
            // without data gives null, not false.
            value = found ? item : null;
            return found;
        }

        public static bool TryGetData<T>(this GH_ComponentParamServer server, IGH_DataAccess DA, string name, out T value) where T : class
        {
            // When GetData fails, IsEmpty tells an input with no data (true, value null) apart
            // from data that failed to read or convert (false).
            return server.GetData(DA, name, out value) || IsEmpty(server, name);
        }

        public static bool TryGetData<T>(this GH_ComponentParamServer server, IGH_DataAccess DA, string name, out T? value) where T : struct
        {
            return server.GetData(DA, name, out value) || IsEmpty(server, name);
        }

        public static bool GetDataList<T>(this GH_ComponentParamServer server, IGH_DataAccess DA, string name, out IList<T> values)
        {
            var list = new List<T>();
            // An empty list counts as no data, so a branch whose items all fail conversion also
            // gives false with null values.
            var found = DA.GetDataList(name, list) && list.Count > 0;
            values = found ? list : null;
            return found;
        }

        public static bool TryGetDataList<T>(this GH_ComponentParamServer server, IGH_DataAccess DA, string name, out IList<T> values)
        {
            return server.GetDataList(DA, name, out values) || IsEmpty(server, name);
        }

        public static bool GetDataTree<T>(this GH_ComponentParamServer server, IGH_DataAccess DA, string name, out DataTree<T> tree)
        {
            tree = new DataTree<T>();
            // An input with no items gives false and an empty tree, not null.
            if (!DA.GetDataTree(name, out GH_Structure<IGH_Goo> structure) || structure.DataCount == 0)
                return false;

            for (int i = 0; i < structure.PathCount; i++)
            {
                foreach (var goo in structure[i])
                {
                    // Items that are already T are kept as they are, and other items are cast
                    // through the goo. Nulls and items that cannot be cast are dropped, so a
                    // branch left with no items does not appear in the result.
                    if (goo is T item || (goo != null && goo.CastTo(out item)))
                        tree.Add(item, structure.Paths[i]);
                }
            }
            return true;
        }

        private static bool IsEmpty(GH_ComponentParamServer server, string name)
        {
            // Counts the input's whole volatile data, not only the current iteration's branch, so
            // this is true only when the input has no data at all. First throws if no input has
            // this Name.
            return server.Input.First(x => x.Name == name).VolatileData.DataCount == 0;
        }
    }
}
