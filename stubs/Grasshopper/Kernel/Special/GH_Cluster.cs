// Stand-in for the Grasshopper host: clusters, objects holding a document of their own; linked copies share its id.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Grasshopper.Kernel.Special
{
    public class GH_Cluster : GH_ActiveObject
    {
        static readonly Bitmap s_icon = new Bitmap(24, 24);
        /// <summary>The cluster's own document; read by reflection, under this name.</summary>
        GH_Document InternalDocument;
        Bitmap m_iconOverride;

        public GH_Cluster() : base("Cluster", "Cluster", "A cluster of objects", "Params", "Util") { }

        public override Guid ComponentGuid => new Guid("f31d8d7a-7536-4ac8-9c96-fde6ecda4d0a");
        public Guid DocumentId => InternalDocument?.DocumentID ?? Guid.Empty;
        protected override Bitmap Icon => m_iconOverride ?? s_icon;
        public void SetIconOverride(Bitmap icon) => m_iconOverride = icon;

        /// <summary>The clusters of the same document that share this one's inner document id, itself included; reached by reflection.</summary>
        IEnumerable<GH_Cluster> LinkedClusters() => OnPingDocument()?.FindClusters(DocumentId) ?? new List<GH_Cluster> { this };

        public override void CollectData() { }
        public override void ComputeData() { }
        protected override IEnumerable<IGH_ActiveObject> DownstreamObjects() => Enumerable.Empty<IGH_ActiveObject>();
        internal override IEnumerable<IGH_ActiveObject> UpstreamObjects() => Enumerable.Empty<IGH_ActiveObject>();
    }
}
