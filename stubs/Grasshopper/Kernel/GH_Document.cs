// Stand-in for the Grasshopper host: the document, which holds the objects and solves them in order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public class GH_SolutionEventArgs : EventArgs
    {
        public GH_SolutionEventArgs(GH_Document document, TimeSpan duration) { Document = document; Duration = duration; }
        public GH_Document Document { get; }
        public TimeSpan Duration { get; }
    }

    public partial class GH_Document
    {
        readonly List<IGH_DocumentObject> m_objects = new List<IGH_DocumentObject>();
        bool m_solving, m_anotherPass;
        GH_ScheduleDelegate m_scheduled;
        public const int MaxPasses = 100000;

        public GH_Document() { DocumentIdField = Guid.NewGuid(); }

        public Guid DocumentID => DocumentIdField;
        public string FilePath { get; set; }
        public bool Enabled { get; set; } = true;
        public IGH_DocumentOwner Owner { get; set; }
        public IEnumerable<IGH_DocumentObject> Objects => m_objects;
        public int ObjectCount => m_objects.Count;
        public TimeSpan SolutionTime { get; private set; }
        public bool IsSolving => m_solving;

        public delegate void SolutionEndEventHandler(object sender, GH_SolutionEventArgs e);
        public delegate void GH_ScheduleDelegate(GH_Document doc);
        public event SolutionEndEventHandler SolutionEnd;

        public bool AddObject(IGH_DocumentObject obj, bool update)
        {
            if (obj == null || m_objects.Contains(obj)) return false;
            m_objects.Add(obj);
            if (obj is GH_DocumentObject d) { d.m_document = this; d.AddedToDocument(this); }
            if (update) NewSolution(false);
            return true;
        }

        public bool RemoveObject(IGH_DocumentObject obj, bool update)
        {
            if (!m_objects.Remove(obj)) return false;
            var all = obj is IGH_Component c ? c.Params.Input.Concat(c.Params.Output) : obj is IGH_Param single ? new[] { single } : Enumerable.Empty<IGH_Param>();
            foreach (var p in all.ToList())
            {
                foreach (var r in p.Recipients.ToList()) { r.RemoveSource(p); r.ExpireSolution(false); }
                p.RemoveAllSources();
            }
            if (obj is GH_DocumentObject d) { d.RemovedFromDocument(this); d.m_document = null; }
            if (update) NewSolution(false);
            return true;
        }

        public List<IGH_ActiveObject> ActiveObjects() => m_objects.OfType<IGH_ActiveObject>().ToList();

        internal void RequestAnotherPass() => m_anotherPass = true;

        /// <summary>
        /// Solves every expired object, its sources first. When an object expires during the solution
        /// (for instance itself, to run another step), another pass follows. Ends with SolutionEnd.
        /// </summary>
        public void NewSolution(bool expireAllObjects)
        {
            if (expireAllObjects)
                foreach (var o in ActiveObjects()) { o.ClearData(); o.Phase = GH_SolutionPhase.Blank; }
            if (m_solving) { m_anotherPass = true; return; }
            if (!Enabled) return;
            m_solving = true;
            var watch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                int passes = 0;
                do
                {
                    m_anotherPass = false;
                    var visiting = new HashSet<IGH_ActiveObject>();
                    foreach (var o in ActiveObjects()) Solve(o, visiting);
                } while (m_anotherPass && ++passes < MaxPasses);
            }
            finally
            {
                m_solving = false;
                SolutionTime = watch.Elapsed;
            }
            SolutionEnd?.Invoke(this, new GH_SolutionEventArgs(this, SolutionTime));
            var scheduled = m_scheduled;
            m_scheduled = null;
            if (scheduled != null) { scheduled(this); NewSolution(false); }
        }

        /// <summary>Runs the callback when the current solution has ended (at once, without the delay), then solves again.</summary>
        public void ScheduleSolution(int delay, GH_ScheduleDelegate callback)
        {
            // The delay is ignored here. Grasshopper waits about that many milliseconds before
            // running the scheduled solution.
            m_scheduled += callback;
            if (!m_solving) NewSolution(false);
        }

        void Solve(IGH_ActiveObject obj, HashSet<IGH_ActiveObject> visiting)
        {
            if (obj.Phase != GH_SolutionPhase.Blank || obj.Locked || !visiting.Add(obj)) return;
            if (obj is GH_ActiveObject a)
            {
                foreach (var up in a.UpstreamObjects()) Solve(up, visiting);
                a.Solve();
            }
        }
    }
}
