// Stand-in for the Rhino host (RhinoCommon): the document's tables of named strings and of views.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Display;

namespace Rhino.DocObjects.Tables
{
    /// <summary>Texts kept in the document under keys.</summary>
    public class StringTable
    {
        readonly Dictionary<string, string> m_strings = new Dictionary<string, string>();

        public string GetValue(string key, string defaultValue) => m_strings.TryGetValue(key, out string value) ? value : defaultValue;
        public string GetValue(string key) => GetValue(key, null);

        /// <summary>Keeps the value under the key; returns the value it held before, or null.</summary>
        public string SetString(string key, string value)
        {
            m_strings.TryGetValue(key, out string previous);
            m_strings[key] = value;
            return previous;
        }
    }

    /// <summary>The open views, each a window of its own.</summary>
    public class ViewTable
    {
        readonly List<RhinoView> m_views = new List<RhinoView>();

        public RhinoView ActiveView { get; set; }

        /// <summary>The open view with this title.</summary>
        public RhinoView Find(string mainViewportName, bool compareCase)
            => m_views.FirstOrDefault(v => string.Equals(v.Title, mainViewportName, compareCase ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase));

        /// <summary>Opens a view with this title in a window at the position; it leaves the table when its window closes.</summary>
        public RhinoView Add(string title, DefinedViewportProjection projection, Rectangle position, bool floating)
        {
            var view = new RhinoView(title, position);
            m_views.Add(view);
            view.Closed += () => { m_views.Remove(view); if (ActiveView == view) ActiveView = null; };
            return view;
        }
    }
}
