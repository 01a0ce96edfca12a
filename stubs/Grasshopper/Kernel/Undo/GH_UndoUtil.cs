// Stand-in for the Grasshopper host: undo records, each a named list of actions that keep the state before a change.
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Undo.Actions;

namespace Grasshopper.Kernel.Undo
{
    public interface IGH_UndoAction { }

    public class GH_UndoRecord
    {
        public GH_UndoRecord(string name) { Name = name; }
        public string Name { get; }
        public List<IGH_UndoAction> Actions { get; } = new List<IGH_UndoAction>();
        public void AddAction(IGH_UndoAction action) => Actions.Add(action);
    }

    /// <summary>Records changes of a document in its undo history.</summary>
    public class GH_UndoUtil
    {
        readonly GH_Document m_document;

        public GH_UndoUtil(GH_Document document) { m_document = document; }

        public void RecordEvent(GH_UndoRecord record) => m_document.m_undoRecords.Add(record);

        /// <summary>Records the sources of the parameter, before its wires change.</summary>
        public void RecordWireEvent(string name, IGH_Param param) => RecordWireEvent(name, new[] { param });
        public void RecordWireEvent(string name, IEnumerable<IGH_Param> parameters)
        {
            var record = new GH_UndoRecord(name);
            foreach (IGH_Param p in parameters) record.AddAction(new GH_WireAction(p));
            RecordEvent(record);
        }

        public void RecordNickNameEvent(string name, IGH_DocumentObject obj)
        {
            var record = new GH_UndoRecord(name);
            record.AddAction(new GH_NickNameAction(obj));
            RecordEvent(record);
        }

        /// <summary>Makes the last records one, under the name of the first of them.</summary>
        public void MergeRecords(int count)
        {
            List<GH_UndoRecord> history = m_document.m_undoRecords;
            count = System.Math.Min(count, history.Count);
            if (count < 2) return;
            List<GH_UndoRecord> last = history.Skip(history.Count - count).ToList();
            history.RemoveRange(history.Count - count, count);
            var merged = new GH_UndoRecord(last[0].Name);
            foreach (IGH_UndoAction action in last.SelectMany(r => r.Actions)) merged.AddAction(action);
            history.Add(merged);
        }
    }
}

namespace Grasshopper.Kernel.Undo.Actions
{
    /// <summary>The wire display of a parameter before it changes.</summary>
    public class GH_WireDisplayAction : IGH_UndoAction
    {
        public GH_WireDisplayAction(IGH_Param param) { Param = param; WireDisplay = param.WireDisplay; }
        public IGH_Param Param { get; }
        public GH_ParamWireDisplay WireDisplay { get; }
    }

    /// <summary>The sources of a parameter before its wires change.</summary>
    public class GH_WireAction : IGH_UndoAction
    {
        public GH_WireAction(IGH_Param param) { Param = param; Sources = param.Sources.ToList(); }
        public IGH_Param Param { get; }
        public List<IGH_Param> Sources { get; }
    }

    /// <summary>The nickname of an object before it changes.</summary>
    public class GH_NickNameAction : IGH_UndoAction
    {
        public GH_NickNameAction(IGH_DocumentObject obj) { Object = obj; NickName = obj.NickName; }
        public IGH_DocumentObject Object { get; }
        public string NickName { get; }
    }
}
