// Stand-in for Grasshopper.Kernel.Data.GH_Structure<T> and IGH_DataTree (goo trees: branches sorted by path).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    public interface IGH_DataTree
    {
        int BranchCount { get; }
        IList<GH_Path> Paths { get; }

        IList Branch(int index);
    }

    internal static class Tree
    {
        // Finds or inserts the branch at path, keeping the paths sorted.
        public static List<T> Ensure<T>(List<GH_Path> paths, List<List<T>> branches, GH_Path path)
        {
            int at = paths.BinarySearch(path);
            if (at >= 0)
                return branches[at];
            var branch = new List<T>();
            paths.Insert(~at, path);
            branches.Insert(~at, branch);
            return branch;
        }
    }

    public class GH_Structure<T> : IGH_DataTree where T : IGH_Goo
    {
        private readonly List<GH_Path> paths = new List<GH_Path>();
        private readonly List<List<T>> branches = new List<List<T>>();

        public IList<GH_Path> Paths => paths.AsReadOnly();
        public IList<List<T>> Branches => branches.AsReadOnly();
        public int PathCount => paths.Count;
        public int BranchCount => branches.Count;
        public int DataCount => branches.Sum(b => b.Count);
        public bool IsEmpty => DataCount == 0;
        public List<T> this[int index] => branches[index];
        public List<T> this[GH_Path path] => paths.IndexOf(path) is int i && i >= 0 ? branches[i] : null;

        public List<T> EnsurePath(GH_Path path) => Tree.Ensure(paths, branches, path);

        public void Append(T data, GH_Path path)
        {
            EnsurePath(path).Add(data);
        }

        public void AppendRange(IEnumerable<T> data, GH_Path path)
        {
            EnsurePath(path).AddRange(data);
        }

        public IEnumerable<IGH_Goo> AllData(bool skipNulls)
        {
            return branches.SelectMany(b => b).Where(x => !skipNulls || x != null).Cast<IGH_Goo>();
        }

        /// <summary>
        /// Grasshopper's Flatten takes an optional target path. This stub has no parameter and
        /// always flattens into {0}.
        /// </summary>
        public void Flatten()
        {
            if (paths.Count == 0)
                return;
            List<T> all = branches.SelectMany(b => b).ToList();
            Clear();
            AppendRange(all, new GH_Path(0));
        }

        public void Clear()
        {
            paths.Clear();
            branches.Clear();
        }

        IList IGH_DataTree.Branch(int index) => branches[index];
    }
}
