// Stand-in for Grasshopper.DataTree<T> (a tree of any values, branches sorted by path).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;

namespace Grasshopper
{
    public class DataTree<T> : IGH_DataTree
    {
        private readonly List<GH_Path> paths = new List<GH_Path>();
        private readonly List<List<T>> branches = new List<List<T>>();

        public IList<GH_Path> Paths => paths.AsReadOnly();
        public List<List<T>> Branches => branches;
        public int BranchCount => branches.Count;
        public int DataCount => branches.Sum(b => b.Count);

        public List<T> EnsurePath(GH_Path path) => Tree.Ensure(paths, branches, path);

        public void Add(T data, GH_Path path)
        {
            EnsurePath(path).Add(data);
        }

        public void AddRange(IEnumerable<T> data, GH_Path path)
        {
            EnsurePath(path).AddRange(data);
        }

        public List<T> Branch(int index) => branches[index];

        public List<T> Branch(GH_Path path) => paths.IndexOf(path) is int i && i >= 0 ? branches[i] : null;

        public List<T> AllData() => branches.SelectMany(b => b).ToList();

        IList IGH_DataTree.Branch(int index) => branches[index];
    }
}
