// Stand-in for Grasshopper.Kernel.IGH_DataAccess and its implementation (the "DA" of SolveInstance).
// Iterations: every branch of the non-tree inputs (shorter trees repeat their last branch) and, in it,
// every item of the longest item-access input (shorter ones repeat their last item). List access gives
// the iteration's branch, tree access the whole tree. Outputs go to the output params' volatile data:
// items into the iteration's branch path, lists into one branch per iteration when a branch is iterated
// more than once ({path;i}), trees at their own paths.
// A goo is read as T if it is a T, else as the T wrapped in a GH_ObjectWrapper, else by goo.CastTo<T>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public interface IGH_DataAccess
    {
        int Iteration { get; }

        bool GetData<T>(int index, ref T destination);

        bool GetData<T>(string name, ref T destination);

        bool GetDataList<T>(int index, List<T> list);

        bool GetDataList<T>(string name, List<T> list);

        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;

        bool GetDataTree<T>(string name, out GH_Structure<T> tree) where T : IGH_Goo;

        bool SetData(int index, object data);

        bool SetData(string name, object data);

        bool SetDataList(int index, IEnumerable data);

        bool SetDataList(string name, IEnumerable data);

        bool SetDataTree(int index, IGH_DataTree tree);

        bool SetDataTree(string name, IGH_DataTree tree);
    }

    public class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component component;
        private readonly List<int[]> iterations = new List<int[]>();
        private readonly IGH_Param driver;

        // Collects the component's inputs (unless collectData is false) and clears its outputs.
        public GH_DataAccess(GH_Component component, bool collectData = true)
        {
            this.component = component;
            if (collectData)
            {
                foreach (IGH_Param input in component.Params.Input)
                    input.CollectData();
            }
            foreach (IGH_Param output in component.Params.Output)
                output.ClearData();

            List<IGH_Param> iterated = component.Params.Input.Where(p => p.Access != GH_ParamAccess.tree).ToList();
            driver = iterated.OrderByDescending(p => p.VolatileData.PathCount).FirstOrDefault();
            int branches = Math.Max(1, driver?.VolatileData.PathCount ?? 0);
            for (int b = 0; b < branches; b++)
            {
                int items = iterated.Where(p => p.Access == GH_ParamAccess.item).Select(p => BranchOf(p, b).Count).DefaultIfEmpty(0).Max();
                for (int i = 0; i < Math.Max(1, items); i++)
                    iterations.Add(new[] { b, i, items });
            }
        }

        public int Iteration { get; private set; }

        public bool NextIteration()
        {
            if (Iteration + 1 >= iterations.Count)
                return false;
            Iteration++;
            return true;
        }

        public bool GetData<T>(string name, ref T destination) => GetData(component.Params.IndexOfInputParam(name), ref destination);

        public bool GetData<T>(int index, ref T destination)
        {
            IGH_Param param = Input(index);
            List<IGH_Goo> branch = param == null ? null : BranchOf(param, iterations[Iteration][0]);
            if (branch == null || branch.Count == 0)
                return false;
            IGH_Goo goo = branch[param.Access == GH_ParamAccess.item ? Math.Min(iterations[Iteration][1], branch.Count - 1) : 0];
            if (goo == null || !Convert(goo, out T value))
                return false;
            destination = value;
            return true;
        }

        public bool GetDataList<T>(string name, List<T> list) => GetDataList(component.Params.IndexOfInputParam(name), list);

        public bool GetDataList<T>(int index, List<T> list)
        {
            IGH_Param param = Input(index);
            List<IGH_Goo> branch = param == null ? null : BranchOf(param, iterations[Iteration][0]);
            if (branch == null || branch.Count == 0)
                return false;
            foreach (IGH_Goo goo in branch)
            {
                if (goo != null && Convert(goo, out T value))
                    list.Add(value);
            }
            return true;
        }

        public bool GetDataTree<T>(string name, out GH_Structure<T> tree) where T : IGH_Goo => GetDataTree(component.Params.IndexOfInputParam(name), out tree);

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            tree = new GH_Structure<T>();
            IGH_Param param = Input(index);
            if (param == null)
                return false;
            GH_Structure<IGH_Goo> data = param.VolatileData;
            for (int i = 0; i < data.PathCount; i++)
            {
                List<T> branch = tree.EnsurePath(data.Paths[i]);
                foreach (IGH_Goo goo in data[i])
                {
                    if (goo == null)
                        branch.Add(default);
                    else if (Convert(goo, out T value))
                        branch.Add(value);
                }
            }
            return true;
        }

        public bool SetData(string name, object data) => SetData(component.Params.IndexOfOutputParam(name), data);

        public bool SetData(int index, object data)
        {
            IGH_Param param = Output(index);
            if (param == null)
                return false;
            GH_Path path = OutputPath(false);
            return param.AddVolatileData(path, param.VolatileData.EnsurePath(path).Count, data);
        }

        public bool SetDataList(string name, IEnumerable data) => SetDataList(component.Params.IndexOfOutputParam(name), data);

        public bool SetDataList(int index, IEnumerable data)
        {
            IGH_Param param = Output(index);
            if (param == null || data == null)
                return false;
            GH_Path path = OutputPath(true);
            List<IGH_Goo> branch = param.VolatileData.EnsurePath(path);
            foreach (object item in data)
                param.AddVolatileData(path, branch.Count, item);
            return true;
        }

        public bool SetDataTree(string name, IGH_DataTree tree) => SetDataTree(component.Params.IndexOfOutputParam(name), tree);

        public bool SetDataTree(int index, IGH_DataTree tree)
        {
            IGH_Param param = Output(index);
            if (param == null || tree == null)
                return false;
            for (int i = 0; i < tree.BranchCount; i++)
            {
                List<IGH_Goo> branch = param.VolatileData.EnsurePath(tree.Paths[i]);
                foreach (object item in tree.Branch(i))
                    param.AddVolatileData(tree.Paths[i], branch.Count, item);
            }
            return true;
        }

        private IGH_Param Input(int index) => index >= 0 && index < component.Params.Input.Count ? component.Params.Input[index] : null;

        private IGH_Param Output(int index) => index >= 0 && index < component.Params.Output.Count ? component.Params.Output[index] : null;

        private static List<IGH_Goo> BranchOf(IGH_Param param, int branch)
        {
            GH_Structure<IGH_Goo> data = param.VolatileData;
            return data.PathCount == 0 ? new List<IGH_Goo>() : data[Math.Min(branch, data.PathCount - 1)];
        }

        private GH_Path OutputPath(bool list)
        {
            int[] at = iterations[Iteration];
            GH_Path path = driver != null && at[0] < driver.VolatileData.PathCount ? driver.VolatileData.Paths[at[0]] : new GH_Path(at[0]);
            return list && at[2] > 1 ? path.AppendElement(at[1]) : path;
        }

        private bool Convert<T>(IGH_Goo goo, out T value)
        {
            if (goo is T same)
            {
                value = same;
                return true;
            }
            if (goo is GH_ObjectWrapper wrapper && wrapper.Value is T wrapped)
            {
                value = wrapped;
                return true;
            }
            if (goo.CastTo(out value))
                return true;
            component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {goo.TypeName} to {typeof(T).Name}");
            return false;
        }
    }
}
