// Stand-in for the Grasshopper host: the ribbon of component tabs, one per category of the registered components.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;

namespace Grasshopper.GUI.Ribbon
{
    public class GH_Ribbon : Control
    {
        public List<GH_RibbonTab> Tabs { get; } = new List<GH_RibbonTab>();

        /// <summary>Builds the tabs again from the component server, in the order the categories first appear.</summary>
        public void PopulateRibbon()
        {
            Tabs.Clear();
            Tabs.AddRange(Instances.ComponentServer.ObjectProxies.OfType<GH_ObjectProxy>().Select(p => p.Category).Distinct().Select(c => new GH_RibbonTab(c)));
        }

        public void LayoutRibbon() => Invalidate();
    }

    public class GH_RibbonTab
    {
        public GH_RibbonTab(string name) { NameFull = name; }
        public string NameFull { get; }
    }
}
