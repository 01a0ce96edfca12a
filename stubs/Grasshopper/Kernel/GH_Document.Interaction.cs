// Stand-in for the Grasshopper host: what the canvas asks of a document: selection, hit tests at canvas points, wires,
// undo records, clusters and saving.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Undo;

namespace Grasshopper.Kernel
{
    public enum GH_AutoSaveTrigger { wire_event }

    /// <summary>What a canvas point hits: input grip, output grip, the body of a parameter, or another object.</summary>
    public enum GH_ObjectSpecies { None = 0, InputGrip = 256, OutputGrip = 512, Parameter = 768 }

    public class GH_RelevantObjectData
    {
        public GH_RelevantObjectData(IGH_DocumentObject obj, GH_ObjectSpecies species)
        {
            Object = obj;
            ObjectSpecies = species;
        }
        public IGH_DocumentObject Object { get; }
        public IGH_Param Param => Object as IGH_Param;
        public GH_ObjectSpecies ObjectSpecies { get; }
    }

    public class GH_DocObjectEventArgs : EventArgs { }

    public static class Tracing
    {
        /// <summary>Reports a failed assumption with its id.</summary>
        public static void Assert(Guid id, string message) => Console.Error.WriteLine($"Assert {id}: {message}");
    }

    public partial class GH_Document
    {
        /// <summary>The id linked copies of a cluster share; read and written by reflection, under this name.</summary>
        Guid DocumentIdField;
        GH_UndoUtil m_undoUtil;
        internal readonly List<GH_UndoRecord> m_undoRecords = new List<GH_UndoRecord>();

        /// <summary>Grips are hit within this many canvas units.</summary>
        public const float GripRadius = 10f;

        public GH_UndoUtil UndoUtil => m_undoUtil ?? (m_undoUtil = new GH_UndoUtil(this));

        public List<IGH_DocumentObject> SelectedObjects() => m_objects.Where(o => o.Attributes.Selected).ToList();
        public int SelectedCount => SelectedObjects().Count;
        public void DeselectAll()
        {
            foreach (var obj in m_objects) obj.Attributes.Selected = false;
        }

        /// <summary>The parameters of the document: the inputs and outputs of components and the floating parameters.</summary>
        IEnumerable<IGH_Param> Parameters()
            => m_objects.SelectMany(o => o is IGH_Component c ? c.Params.Input.Concat(c.Params.Output) : o is IGH_Param p ? new[] { p } : Enumerable.Empty<IGH_Param>());

        /// <summary>A grip within the grip radius, else the topmost object whose box holds the point; null for empty canvas.</summary>
        public GH_RelevantObjectData RelevantObjectAtPoint(PointF pt)
        {
            foreach (IGH_Param p in Parameters())
            {
                if (p.Attributes.HasInputGrip && Distance(p.Attributes.InputGrip, pt) <= GripRadius) return new GH_RelevantObjectData(p, GH_ObjectSpecies.InputGrip);
                if (p.Attributes.HasOutputGrip && Distance(p.Attributes.OutputGrip, pt) <= GripRadius) return new GH_RelevantObjectData(p, GH_ObjectSpecies.OutputGrip);
            }
            IGH_DocumentObject hit = m_objects.LastOrDefault(o => o.Attributes.Bounds.Contains(pt));
            if (hit == null) return null;
            return new GH_RelevantObjectData(hit, hit is IGH_Param ? GH_ObjectSpecies.Parameter : GH_ObjectSpecies.None);
        }

        /// <summary>
        /// The attributes of the parameter whose input (if asked) or output (if asked) grip is nearest the point within the radius;
        /// limitToOutside skips grips inside the box of their top-level object.
        /// </summary>
        public IGH_Attributes FindAttributeByGrip(PointF point, bool limitToOutside, bool includeInputs, bool includeOutputs, int radius)
        {
            IGH_Attributes best = null;
            double bestDistance = radius;
            foreach (IGH_Param p in Parameters())
            {
                var grips = new List<PointF>();
                if (includeInputs && p.Attributes.HasInputGrip) grips.Add(p.Attributes.InputGrip);
                if (includeOutputs && p.Attributes.HasOutputGrip) grips.Add(p.Attributes.OutputGrip);
                foreach (PointF grip in grips)
                {
                    if (limitToOutside && p.Attributes.GetTopLevel.Bounds.Contains(point)) continue;
                    double d = Distance(grip, point);
                    if (d <= bestDistance) { best = p.Attributes; bestDistance = d; }
                }
            }
            return best;
        }

        /// <summary>The attributes whose box, grown by the radius, holds the point: the parameters of components first unless only top-level objects are asked for.</summary>
        public IGH_Attributes FindAttribute(PointF point, bool topLevelOnly, int radius)
        {
            bool Near(IGH_Attributes a) { RectangleF box = a.Bounds; box.Inflate(radius, radius); return box.Contains(point); }
            if (!topLevelOnly)
                foreach (IGH_Param p in Parameters().Where(p => p.Attributes.Parent != null))
                    if (Near(p.Attributes)) return p.Attributes;
            return m_objects.Select(o => o.Attributes).LastOrDefault(Near);
        }

        static double Distance(PointF a, PointF b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));

        /// <summary>A wire may run between two different parameters of this document.</summary>
        public bool CanConnect(IGH_Param source, IGH_Param target) => source != target && source.OnPingDocument() == this && target.OnPingDocument() == this;

        /// <summary>A wire may be taken away between parameters of this document.</summary>
        public bool CanDisconnect(IGH_Param source, IGH_Param target) => source.OnPingDocument() == this && target.OnPingDocument() == this;

        /// <summary>The clusters whose inner document has this id.</summary>
        public List<GH_Cluster> FindClusters(Guid documentId) => m_objects.OfType<GH_Cluster>().Where(c => c.DocumentId == documentId).ToList();

        /// <summary>After a save the document counts as unchanged; the stand-in keeps no record of changes.</summary>
        public void ClearModified() { }

        /// <summary>Keeps a copy of a document that has a file, beside it under the same name with ".autosave" added.</summary>
        public void AutoSave(GH_AutoSaveTrigger trigger)
        {
            if (!string.IsNullOrEmpty(FilePath)) new GH_DocumentIO(this).SaveTo(FilePath + ".autosave");
        }
    }

    public class GH_DocumentIO
    {
        public GH_DocumentIO(GH_Document document) { Document = document; }

        public GH_Document Document { get; }

        /// <summary>Writes the document to its file; false when it has no file or the file cannot be written.</summary>
        public bool Save() => !string.IsNullOrEmpty(Document.FilePath) && SaveTo(Document.FilePath);

        /// <summary>The document as an archive of its objects: name, nickname and id of each, in order.</summary>
        internal bool SaveTo(string path)
        {
            var archive = new GH_LooseChunk("Definition");
            int i = 0;
            foreach (IGH_DocumentObject obj in Document.Objects)
            {
                archive.SetString("Name", i, obj.Name);
                archive.SetString("NickName", i, obj.NickName);
                archive.SetString("InstanceGuid", i, obj.InstanceGuid.ToString());
                i++;
            }
            archive.SetInt32("ObjectCount", i);
            try
            {
                File.WriteAllText(path, archive.Serialize_Xml());
                return true;
            }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }
    }
}
