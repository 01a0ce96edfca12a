// Stand-in for the Grasshopper host: components, their parameter managers and their solve loop.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public class GH_ComponentParamServer
    {
        readonly IGH_Component m_owner;
        public GH_ComponentParamServer(IGH_Component owner) { m_owner = owner; }
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();

        public bool RegisterInputParam(IGH_Param param) => RegisterInputParam(param, Input.Count);
        public bool RegisterInputParam(IGH_Param param, int index)
        {
            Input.Insert(Math.Min(Math.Max(index, 0), Input.Count), param);
            param.Attributes.Parent = m_owner.Attributes;
            return true;
        }
        public bool RegisterOutputParam(IGH_Param param)
        {
            Output.Add(param);
            param.Attributes.Parent = m_owner.Attributes;
            return true;
        }
        public bool UnregisterInputParameter(IGH_Param param) => UnregisterInputParameter(param, true);
        public bool UnregisterInputParameter(IGH_Param param, bool isolate)
        {
            if (isolate) param.RemoveAllSources();
            return Input.Remove(param);
        }
        /// <summary>Lays the component out again after its parameters changed.</summary>
        public void OnParametersChanged() => m_owner.Attributes.PerformLayout();
        public IGH_Param Find(string name) => Input.FirstOrDefault(p => p.Name == name) ?? Input.FirstOrDefault(p => p.NickName == name);
    }

    public abstract partial class GH_Component : GH_ActiveObject, IGH_Component
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            Params = new GH_ComponentParamServer(this);
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
            Attributes.PerformLayout();
        }

        public GH_ComponentParamServer Params { get; }
        public string Message { get; set; }
        public bool Hidden { get; set; }
        public int IterationCount { get; private set; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        protected virtual void BeforeSolveInstance() { }
        protected virtual void AfterSolveInstance() { }

        public virtual bool IsPreviewCapable => Params.Output.Any(p => typeof(Rhino.Geometry.GeometryBase).IsAssignableFrom(p.Type) || p.Type == typeof(Types.GH_Point) || p.Type == typeof(Types.GH_Curve) || p.Type == typeof(Types.GH_Mesh));
        public virtual BoundingBox ClippingBox => BoundingBox.Empty;
        public virtual void DrawViewportWires(IGH_PreviewArgs args) { }
        public virtual void DrawViewportMeshes(IGH_PreviewArgs args) { }

        protected override void AppendAdditionalMenuItems(ToolStripDropDown menu) => AppendAdditionalComponentMenuItems(menu);
        protected virtual void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) { }

        public override void ClearData()
        {
            base.ClearData();
            // Called from SolveInstance it clears the outputs only: the inputs hold this solution's data.
            foreach (var p in Phase == GH_SolutionPhase.Computing ? Params.Output : Params.Input.Concat(Params.Output)) p.ClearData();
        }

        public override void CollectData()
        {
            foreach (var p in Params.Input) p.CollectData();
        }

        /// <summary>
        /// Solves the component: a required input without data stops it with a warning; otherwise SolveInstance
        /// runs once per item of the longest item-access input (once when there is none), and an exception
        /// becomes an error message, as Grasshopper does.
        /// </summary>
        public override void ComputeData()
        {
            foreach (var p in Params.Output) p.ClearData();
            IterationCount = 0;
            foreach (var p in Params.Input)
                if (!p.Optional && p.VolatileDataCount == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {p.NickName} failed to collect data");
                    return;
                }
            // Counts the iterations over flat data: every item of an item input and every branch
            // of a list input, with tree inputs adding none. Grasshopper instead matches inputs
            // branch by branch and repeats the last item of a shorter list, so results can differ
            // when the inputs hold several branches.
            int iterations = 1;
            foreach (var p in Params.Input)
            {
                if (p.Access == GH_ParamAccess.item) iterations = Math.Max(iterations, p.VolatileDataCount);
                else if (p.Access == GH_ParamAccess.list) iterations = Math.Max(iterations, p.VolatileData.PathCount);
            }
            IterationCount = iterations;
            BeforeSolveInstance();
            for (int i = 0; i < iterations; i++)
            {
                try { SolveInstance(new GH_DataAccess(this, i, iterations)); }
                catch (Exception e)
                {
                    if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + e.Message);
                }
            }
            AfterSolveInstance();
        }

        protected override IEnumerable<IGH_ActiveObject> DownstreamObjects()
        {
            foreach (var o in Params.Output)
                foreach (var r in o.Recipients)
                    yield return r.Attributes?.Parent?.DocObject is IGH_ActiveObject owner ? owner : r;
        }
        internal override IEnumerable<IGH_ActiveObject> UpstreamObjects()
        {
            foreach (var i in Params.Input)
                foreach (var s in i.Sources)
                    yield return s.Attributes?.Parent?.DocObject is IGH_ActiveObject owner ? owner : s;
        }

        public class GH_InputParamManager
        {
            readonly GH_Component m_owner;
            internal GH_InputParamManager(GH_Component owner) { m_owner = owner; }
            public IGH_Param this[int index] => m_owner.Params.Input[index];
            public int ParamCount => m_owner.Params.Input.Count;

            int Add(IGH_Param p, string name, string nick, string desc, GH_ParamAccess access)
            {
                p.Name = name; p.NickName = nick; p.Description = desc; p.Access = access;
                m_owner.Params.RegisterInputParam(p);
                return m_owner.Params.Input.Count - 1;
            }
            int Add<P>(string name, string nick, string desc, GH_ParamAccess access, object def) where P : IGH_Param, new()
            {
                var p = new P();
                ((IGH_GooConverter)p).SetPersistentData(def);
                return Add(p, name, nick, desc, access);
            }

            public int AddGenericParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_GenericObject(), name, nick, desc, access);
            public int AddBooleanParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_Boolean(), name, nick, desc, access);
            public int AddBooleanParameter(string name, string nick, string desc, GH_ParamAccess access, bool @default) => Add<Param_Boolean>(name, nick, desc, access, @default);
            public int AddIntegerParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_Integer(), name, nick, desc, access);
            public int AddIntegerParameter(string name, string nick, string desc, GH_ParamAccess access, int @default) => Add<Param_Integer>(name, nick, desc, access, @default);
            public int AddNumberParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_Number(), name, nick, desc, access);
            public int AddNumberParameter(string name, string nick, string desc, GH_ParamAccess access, double @default) => Add<Param_Number>(name, nick, desc, access, @default);
            public int AddTextParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_String(), name, nick, desc, access);
            public int AddIntervalParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_Interval(), name, nick, desc, access);
            public int AddIntervalParameter(string name, string nick, string desc, GH_ParamAccess access, Interval @default) => Add<Param_Interval>(name, nick, desc, access, @default);
            public int AddPointParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_Point(), name, nick, desc, access);
            public int AddVectorParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_Vector(), name, nick, desc, access);
            public int AddCurveParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_Curve(), name, nick, desc, access);
            public int AddMeshParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_Mesh(), name, nick, desc, access);
        }

        public class GH_OutputParamManager
        {
            readonly GH_Component m_owner;
            internal GH_OutputParamManager(GH_Component owner) { m_owner = owner; }
            public IGH_Param this[int index] => m_owner.Params.Output[index];
            public int ParamCount => m_owner.Params.Output.Count;

            int Add(IGH_Param p, string name, string nick, string desc, GH_ParamAccess access)
            {
                p.Name = name; p.NickName = nick; p.Description = desc; p.Access = access;
                m_owner.Params.RegisterOutputParam(p);
                return m_owner.Params.Output.Count - 1;
            }

            public int AddGenericParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_GenericObject(), name, nick, desc, access);
            public int AddBooleanParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_Boolean(), name, nick, desc, access);
            public int AddIntegerParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_Integer(), name, nick, desc, access);
            public int AddNumberParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_Number(), name, nick, desc, access);
            public int AddTextParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_String(), name, nick, desc, access);
            public int AddPointParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_Point(), name, nick, desc, access);
            public int AddVectorParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_Vector(), name, nick, desc, access);
            public int AddCurveParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_Curve(), name, nick, desc, access);
            public int AddMeshParameter(string name, string nick, string desc, GH_ParamAccess access) => Add(new Param_Mesh(), name, nick, desc, access);
            public void Register_DoubleParam(string name, string nick, string desc, GH_ParamAccess access) => AddNumberParameter(name, nick, desc, access);
            public void Register_GenericParam(string name, string nick, string desc, GH_ParamAccess access) => AddGenericParameter(name, nick, desc, access);
            public void Register_GenericParam(string name, string nick, string desc) => AddGenericParameter(name, nick, desc, GH_ParamAccess.item);
            public void Register_CurveParam(string name, string nick, string desc) => AddCurveParameter(name, nick, desc, GH_ParamAccess.item);
        }
    }
}
