// Stand-in for the Grasshopper host: the data access a component gets for each iteration of its solve.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public class GH_DataAccess : IGH_DataAccess
    {
        readonly GH_Component m_owner;
        readonly int m_iterations;

        public GH_DataAccess(GH_Component owner, int iteration, int iterations)
        {
            m_owner = owner; Iteration = iteration; m_iterations = iterations;
        }

        public int Iteration { get; }

        int IndexOf(string name)
        {
            var p = m_owner.Params.Find(name);
            return p == null ? -1 : m_owner.Params.Input.IndexOf(p);
        }

        static bool Cast<T>(object item, ref T destination)
        {
            if (item == null) return false;
            if (item is T t) { destination = t; return true; }
            if (item is IGH_Goo goo) return goo.CastTo(ref destination);
            if (GH_Convert.TryConvert(item, typeof(T), out object r)) { destination = (T)r; return true; }
            return false;
        }

        /// <summary>The item of this iteration; the last one is repeated when the input is shorter.</summary>
        public bool GetData<T>(int index, ref T destination)
        {
            if (index < 0 || index >= m_owner.Params.Input.Count) return false;
            var items = m_owner.Params.Input[index].VolatileData.AllData(false).ToList();
            if (items.Count == 0) return false;
            return Cast(items[Math.Min(Iteration, items.Count - 1)], ref destination);
        }
        public bool GetData<T>(string name, ref T destination) => GetData(IndexOf(name), ref destination);

        /// <summary>All items of the input; with several branches, the branch of this iteration.</summary>
        public bool GetDataList<T>(int index, List<T> list)
        {
            if (index < 0 || index >= m_owner.Params.Input.Count) return false;
            var data = m_owner.Params.Input[index].VolatileData;
            if (data.DataCount == 0) return false;
            IEnumerable items = data.PathCount > 1 ? data.get_Branch(data.Paths[Math.Min(Iteration, data.PathCount - 1)]) : data.AllData(false);
            foreach (object item in items)
            {
                T v = default(T);
                if (Cast(item, ref v)) list.Add(v);
            }
            return true;
        }
        public bool GetDataList<T>(string name, List<T> list) => GetDataList(IndexOf(name), list);

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            tree = new GH_Structure<T>();
            if (index < 0 || index >= m_owner.Params.Input.Count) return false;
            var data = m_owner.Params.Input[index].VolatileData;
            foreach (var path in data.Paths)
            {
                var branch = tree.EnsurePath(path);
                foreach (object item in data.get_Branch(path))
                {
                    T v = default(T);
                    branch.Add(Cast(item, ref v) ? v : default(T));
                }
            }
            return true;
        }

        GH_Path OutputPath => new GH_Path(m_iterations > 1 ? Iteration : 0);

        static IGH_Goo Convert(IGH_Param p, object value) => ((IGH_GooConverter)p).ToGoo(value);

        public bool SetData(int index, object data)
        {
            if (index < 0 || index >= m_owner.Params.Output.Count) return false;
            var p = m_owner.Params.Output[index];
            // In this stub every item goes to branch {0} whatever the iteration, so results from
            // different input branches land together; in Grasshopper the output path follows the
            // input path of the iteration.
            p.VolatileData.AppendObject(Convert(p, data), new GH_Path(0));
            return true;
        }
        public bool SetData(string name, object data) => SetData(m_owner.Params.Output.FindIndex(p => p.Name == name || p.NickName == name), data);

        public bool SetDataList(int index, IEnumerable data)
        {
            if (index < 0 || index >= m_owner.Params.Output.Count) return false;
            var p = m_owner.Params.Output[index];
            var path = OutputPath;
            p.VolatileData.EnsureBranch(path);
            if (data != null)
                foreach (object item in data) p.VolatileData.AppendObject(Convert(p, item), path);
            return true;
        }

        public bool SetDataTree(int index, IGH_Structure tree)
        {
            if (index < 0 || index >= m_owner.Params.Output.Count) return false;
            var p = m_owner.Params.Output[index];
            foreach (var path in tree.Paths)
            {
                p.VolatileData.EnsureBranch(path).Clear();
                foreach (object item in tree.get_Branch(path)) p.VolatileData.AppendObject(Convert(p, item), path);
            }
            return true;
        }
    }
}
