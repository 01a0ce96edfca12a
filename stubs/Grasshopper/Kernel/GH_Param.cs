// Stand-in for the Grasshopper host: parameters, which hold the data of wires, their sources and their persistent values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    /// <summary>How the host stand-in turns values into a parameter's data.</summary>
    internal interface IGH_GooConverter
    {
        IGH_Goo ToGoo(object value);
        void SetPersistentData(params object[] values);
    }

    public abstract partial class GH_Param<T> : GH_ActiveObject, IGH_Param, IGH_GooConverter where T : class, IGH_Goo
    {
        readonly List<IGH_Param> m_sources = new List<IGH_Param>();
        readonly List<IGH_Param> m_recipients = new List<IGH_Param>();
        protected GH_Structure<T> m_data = new GH_Structure<T>();

        protected GH_Param(string name, string nickname, string description, string category, string subCategory, GH_ParamAccess access)
            : base(name, nickname, description, category, subCategory)
        {
            Access = access;
            MutableNickName = true;
        }

        public Type Type => typeof(T);
        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public bool MutableNickName { get; set; }
        public GH_ParamWireDisplay WireDisplay { get; set; }
        public virtual bool Hidden { get; set; }

        /// <summary>input or output when the parameter belongs to a component, floating when it stands alone on the canvas.</summary>
        public GH_ParamKind Kind
        {
            get
            {
                if (Attributes?.Parent?.DocObject is IGH_Component c)
                    return c.Params.Input.Contains(this) ? GH_ParamKind.input : GH_ParamKind.output;
                return GH_ParamKind.floating;
            }
        }

        public IList<IGH_Param> Sources => m_sources;
        public IList<IGH_Param> Recipients => m_recipients;
        public int SourceCount => m_sources.Count;
        public GH_Structure<T> VolatileData => m_data;
        IGH_Structure IGH_Param.VolatileData => m_data;
        public int VolatileDataCount => m_data.DataCount;

        public void AddSource(IGH_Param source)
        {
            if (source == null || m_sources.Contains(source)) return;
            m_sources.Add(source);
            if (!source.Recipients.Contains(this)) source.Recipients.Add(this);
        }
        public void RemoveSource(IGH_Param source)
        {
            m_sources.Remove(source);
            source?.Recipients.Remove(this);
        }
        public void RemoveAllSources()
        {
            foreach (var s in m_sources.ToList()) RemoveSource(s);
        }

        public override void ClearData()
        {
            base.ClearData();
            m_data.Clear();
        }

        /// <summary>Turns any value into this parameter's goo type; null when it can't be converted.</summary>
        public virtual T Convert(object value)
        {
            if (value == null) return null;
            if (value is T t) return t;
            return GH_Convert.TryConvert(value, typeof(T), out object r) ? (T)r : null;
        }

        /// <summary>Data from the sources, converted and with their paths kept; the persistent data when there is no source.</summary>
        public override void CollectData()
        {
            m_data.Clear();
            if (m_sources.Count == 0) { CollectPersistentData(); return; }
            foreach (var s in m_sources)
            {
                var tree = s.VolatileData;
                foreach (var path in tree.Paths)
                {
                    var target = m_data.EnsurePath(path);
                    foreach (object item in tree.get_Branch(path)) target.Add(Convert(item));
                }
            }
        }
        protected virtual void CollectPersistentData() { }
        IGH_Goo IGH_GooConverter.ToGoo(object value) => Convert(value);
        void IGH_GooConverter.SetPersistentData(params object[] values) => (this as GH_PersistentParam<T>)?.SetPersistentData(values);
        public override void ComputeData() { }

        protected override IEnumerable<IGH_ActiveObject> DownstreamObjects()
        {
            foreach (var r in m_recipients)
                yield return r.Attributes?.Parent?.DocObject is IGH_ActiveObject owner ? owner : r;
        }
        internal override IEnumerable<IGH_ActiveObject> UpstreamObjects()
        {
            foreach (var s in m_sources)
                yield return s.Attributes?.Parent?.DocObject is IGH_ActiveObject owner ? owner : s;
        }

        /// <summary>A component's input or output expires with its component.</summary>
        public override void ExpireSolution(bool recompute)
        {
            if (Attributes?.Parent?.DocObject is IGH_ActiveObject owner) owner.ExpireSolution(recompute);
            else base.ExpireSolution(recompute);
        }
    }

    /// <summary>A parameter that keeps values set by the user, used when nothing is wired in.</summary>
    public abstract class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
        protected GH_PersistentParam(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory, GH_ParamAccess.item) { }

        public GH_Structure<T> PersistentData { get; } = new GH_Structure<T>();

        public void SetPersistentData(params object[] values)
        {
            PersistentData.Clear();
            foreach (object v in values)
            {
                if (v is IEnumerable list && !(v is string) && !(v is IGH_Goo))
                    foreach (object item in list) PersistentData.Append(Convert(item));
                else PersistentData.Append(Convert(v));
            }
        }

        protected override void CollectPersistentData()
        {
            foreach (var path in PersistentData.Paths) m_data.AppendRange(PersistentData[path], path);
        }
    }
}
