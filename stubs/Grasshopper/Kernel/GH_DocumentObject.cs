// Stand-in for the Grasshopper host: the base classes of document objects, their attributes (layout on the canvas) and runtime messages.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Grasshopper.Kernel
{
    public abstract partial class GH_DocumentObject : IGH_DocumentObject
    {
        internal GH_Document m_document;
        IGH_Attributes m_attributes;

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subCategory;
            InstanceGuid = Guid.NewGuid();
        }

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public Guid InstanceGuid { get; internal set; }
        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Icon => null;
        public Bitmap Icon_24x24 => Icon;

        public IGH_Attributes Attributes
        {
            get { if (m_attributes == null) CreateAttributes(); return m_attributes; }
            set => m_attributes = value;
        }
        public virtual void CreateAttributes() => m_attributes = new GH_Attributes(this);

        /// <summary>The document this object lives in; a component's parameters answer with their component's document.</summary>
        public GH_Document OnPingDocument()
        {
            if (m_document != null) return m_document;
            var top = Attributes?.GetTopLevel?.DocObject;
            return top != null && !ReferenceEquals(top, this) ? top.OnPingDocument() : null;
        }

        public abstract void ExpireSolution(bool recompute);

        public virtual void AddedToDocument(GH_Document document) { }
        public virtual void RemovedFromDocument(GH_Document document) { }

        /// <summary>Fills a context menu the way the canvas does on a right click.</summary>
        public virtual bool AppendMenuItems(ToolStripDropDown menu)
        {
            // In this stub the menu gets only the object's own items. Grasshopper also adds its
            // standard items, such as preview and enable, around them.
            AppendAdditionalMenuItems(menu);
            return true;
        }
        protected virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }

        /// <summary>
        /// These write and read nothing in this stub. Grasshopper stores the object's own fields,
        /// such as its names and instance id.
        /// </summary>
        public virtual bool Write(GH_IO.Serialization.GH_IWriter writer) => true;
        public virtual bool Read(GH_IO.Serialization.GH_IReader reader) => true;

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text) => Menu_AppendItem(menu, text, null, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click) => Menu_AppendItem(menu, text, click, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled) => Menu_AppendItem(menu, text, click, enabled, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled, bool @checked)
        {
            var item = new ToolStripMenuItem(text) { Enabled = enabled, Checked = @checked };
            if (click != null) item.Click += click;
            menu?.Items.Add(item);
            return item;
        }
        public static ToolStripSeparator Menu_AppendSeparator(ToolStrip menu)
        {
            var sep = new ToolStripSeparator();
            menu?.Items.Add(sep);
            return sep;
        }

        public override string ToString() => NickName ?? Name;
    }

    public class GH_RuntimeMessage
    {
        public GH_RuntimeMessage(string text, GH_RuntimeMessageLevel level = GH_RuntimeMessageLevel.Blank, string source = null)
        {
            Message = text; Type = level; Source = source;
        }
        public string Message { get; }
        public GH_RuntimeMessageLevel Type { get; }
        public string Source { get; }
        public override string ToString() => $"{Type}: {Message}";
    }

    /// <summary>An object that takes part in solutions: it collects data, computes and expires.</summary>
    public abstract partial class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        readonly List<GH_RuntimeMessage> m_messages = new List<GH_RuntimeMessage>();
        bool m_reexpire;

        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        public bool Locked { get; set; }
        public TimeSpan ProcessorTime { get; protected set; }
        public GH_SolutionPhase Phase { get; set; }

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) => m_messages.Add(new GH_RuntimeMessage(text, level, NickName));
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) => m_messages.Where(m => m.Type == level).Select(m => m.Message).ToList();
        public IList<GH_RuntimeMessage> AllRuntimeMessages => m_messages;
        public GH_RuntimeMessageLevel RuntimeMessageLevel => m_messages.Count == 0 ? GH_RuntimeMessageLevel.Blank : m_messages.Max(m => m.Type);
        public void ClearRuntimeMessages() => m_messages.Clear();

        public virtual void ClearData() => ClearRuntimeMessages();
        public abstract void CollectData();
        public abstract void ComputeData();

        /// <summary>The objects that consume this object's data.</summary>
        protected abstract IEnumerable<IGH_ActiveObject> DownstreamObjects();
        /// <summary>The objects whose data this object consumes.</summary>
        internal abstract IEnumerable<IGH_ActiveObject> UpstreamObjects();

        /// <summary>
        /// Clears this object and everything downstream. With recompute, the document solves again; an
        /// object that expires itself while it computes is solved once more after the current pass.
        /// </summary>
        public override void ExpireSolution(bool recompute)
        {
            if (Phase == GH_SolutionPhase.Computing) m_reexpire = true;
            else if (Phase != GH_SolutionPhase.Blank)
            {
                ClearData();
                Phase = GH_SolutionPhase.Blank;
            }
            foreach (var d in DownstreamObjects().ToList())
                if (d.Phase != GH_SolutionPhase.Blank) d.ExpireSolution(false);
            if (recompute) OnPingDocument()?.NewSolution(false);
        }

        /// <summary>Runs CollectData and ComputeData, timing them; used by the document's solution.</summary>
        internal void Solve()
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            Phase = GH_SolutionPhase.Computing;
            try
            {
                CollectData();
                ComputeData();
            }
            finally
            {
                ProcessorTime = watch.Elapsed;
                Phase = GH_SolutionPhase.Computed;
                if (m_reexpire)
                {
                    m_reexpire = false;
                    Phase = GH_SolutionPhase.Blank;
                    OnPingDocument()?.RequestAnotherPass();
                }
            }
        }
    }

    /// <summary>Attributes place an object on the canvas: its box, its grips and its selection state.</summary>
    public partial class GH_Attributes : IGH_Attributes
    {
        public const float RowHeight = 20f, BoxWidth = 140f, ParamWidth = 40f;

        public GH_Attributes(IGH_DocumentObject owner) { DocObject = owner; }
        public IGH_DocumentObject DocObject { get; }
        public RectangleF Bounds { get; set; }
        public PointF Pivot { get => m_pivot; set { m_pivot = value; ExpireLayout(); PerformLayout(); } }
        PointF m_pivot;
        public virtual bool Selected { get; set; }
        public IGH_Attributes Parent { get; set; }
        public IGH_Attributes GetTopLevel => Parent == null ? this : Parent.GetTopLevel;
        public bool IsTopLevel => Parent == null;

        IGH_Param Param => DocObject as IGH_Param;
        public bool HasInputGrip => Param != null && Param.Kind != GH_ParamKind.output;
        public bool HasOutputGrip => Param != null && Param.Kind != GH_ParamKind.input;
        public PointF InputGrip => new PointF(Bounds.Left, Bounds.Top + Bounds.Height / 2);
        public PointF OutputGrip => new PointF(Bounds.Right, Bounds.Top + Bounds.Height / 2);

        public virtual void ExpireLayout() { }

        /// <summary>A component is a box with its inputs in a column on the left and its outputs on the right; a floating parameter is a small box.</summary>
        public virtual void PerformLayout()
        {
            // Sizes here are fixed constants. Grasshopper measures the names to size boxes, so
            // bounds and grip positions in this stub differ from the canvas.
            if (DocObject is IGH_Component comp)
            {
                int rows = Math.Max(1, Math.Max(comp.Params.Input.Count, comp.Params.Output.Count));
                Bounds = new RectangleF(m_pivot.X, m_pivot.Y, BoxWidth, rows * RowHeight);
                Place(comp.Params.Input, m_pivot.X);
                Place(comp.Params.Output, m_pivot.X + BoxWidth - ParamWidth);
            }
            else if (Parent == null)
                Bounds = new RectangleF(m_pivot.X, m_pivot.Y, BoxWidth / 2, RowHeight);
        }

        void Place(List<IGH_Param> ps, float x)
        {
            for (int i = 0; i < ps.Count; i++)
            {
                var a = ps[i].Attributes;
                a.Parent = this;
                a.Bounds = new RectangleF(x, m_pivot.Y + i * RowHeight, ParamWidth, RowHeight);
            }
        }
    }
}
