// Stand-in for Grasshopper.Kernel.Data.GH_Path (the address of a branch in a data tree, e.g. {0;2}).
using System;
using System.Linq;

namespace Grasshopper.Kernel.Data
{
    public sealed class GH_Path : IComparable<GH_Path>, IEquatable<GH_Path>
    {
        private readonly int[] indices;

        public GH_Path(params int[] indices)
        {
            this.indices = (int[])indices.Clone();
        }

        public int Length => indices.Length;
        public int this[int index] => indices[index];

        public GH_Path AppendElement(int index)
        {
            return new GH_Path(indices.Concat(new[] { index }).ToArray());
        }

        public int CompareTo(GH_Path other)
        {
            for (int i = 0; i < Math.Min(Length, other.Length); i++)
            {
                if (indices[i] != other.indices[i])
                    return indices[i].CompareTo(other.indices[i]);
            }
            return Length.CompareTo(other.Length);
        }

        public bool Equals(GH_Path other) => other != null && indices.SequenceEqual(other.indices);

        public override bool Equals(object obj) => Equals(obj as GH_Path);

        public override int GetHashCode() => indices.Aggregate(17, (hash, i) => hash * 31 + i);

        public override string ToString() => "{" + string.Join(";", indices) + "}";

        public static bool operator ==(GH_Path a, GH_Path b) => ReferenceEquals(a, b) || (a is object && a.Equals(b));

        public static bool operator !=(GH_Path a, GH_Path b) => !(a == b);
    }
}
