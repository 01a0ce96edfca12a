// Stand-in for the Grasshopper host: data trees (paths and structures).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    public class GH_Path : IComparable<GH_Path>
    {
        public int[] Indices { get; }
        public GH_Path(params int[] indices) { Indices = indices.Length == 0 ? new[] { 0 } : (int[])indices.Clone(); }
        public GH_Path AppendElement(int index) => new GH_Path(Indices.Concat(new[] { index }).ToArray());
        public int CompareTo(GH_Path other)
        {
            for (int i = 0; i < Math.Min(Indices.Length, other.Indices.Length); i++)
                if (Indices[i] != other.Indices[i]) return Indices[i].CompareTo(other.Indices[i]);
            return Indices.Length.CompareTo(other.Indices.Length);
        }
        public override bool Equals(object obj) => obj is GH_Path p && CompareTo(p) == 0;
        public override int GetHashCode() => Indices.Aggregate(17, (h, i) => h * 31 + i);
        public override string ToString() => "{" + string.Join(";", Indices) + "}";
    }

    public interface IGH_Structure
    {
        int DataCount { get; }
        int PathCount { get; }
        IList<GH_Path> Paths { get; }
        IList get_Branch(GH_Path path);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
        void AppendObject(IGH_Goo data, GH_Path path);
        IList EnsureBranch(GH_Path path);
        void Clear();
    }

    /// <summary>A tree of goo: an ordered map from paths to lists.</summary>
    public class GH_Structure<T> : IGH_Structure, IEnumerable<T> where T : IGH_Goo
    {
        readonly SortedList<GH_Path, List<T>> branches = new SortedList<GH_Path, List<T>>();
        public GH_Structure() { }
        public int DataCount => branches.Values.Sum(b => b.Count);
        public int PathCount => branches.Count;
        public IList<GH_Path> Paths => branches.Keys;
        public IList<List<T>> Branches => branches.Values;
        public List<T> this[GH_Path path] => branches[path];
        public IList get_Branch(GH_Path path) => branches.TryGetValue(path, out var b) ? b : null;
        public List<T> EnsurePath(GH_Path path)
        {
            if (!branches.TryGetValue(path, out var b)) branches.Add(path, b = new List<T>());
            return b;
        }
        public void Append(T data) => Append(data, new GH_Path(0));
        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
        public void Insert(T data, GH_Path path, int index)
        {
            var b = EnsurePath(path);
            while (b.Count < index) b.Add(default(T));
            if (index < b.Count) b[index] = data; else b.Add(data);
        }
        public void AppendObject(IGH_Goo data, GH_Path path) => Append((T)data, path);
        public IList EnsureBranch(GH_Path path) => EnsurePath(path);
        public List<T> FlattenData() => branches.Values.SelectMany(b => b).ToList();
        public IEnumerable<IGH_Goo> AllData(bool skipNulls) => FlattenData().Cast<IGH_Goo>().Where(g => !skipNulls || g != null);
        public void Clear() => branches.Clear();
        public IEnumerator<T> GetEnumerator() => FlattenData().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => string.Join(" ", branches.Select(kv => kv.Key + " [" + string.Join(", ", kv.Value.Select(v => v == null ? "<null>" : v.ToString())) + "]"));
    }
}
