// Stand-in for the Grasshopper host: colour gradients.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Grasshopper.GUI.Gradient
{
    /// <summary>Colours at parameters, blended in between; before the first grip and after the last the end colours hold.</summary>
    public class GH_Gradient
    {
        readonly List<KeyValuePair<double, Color>> m_grips = new List<KeyValuePair<double, Color>>();

        public void AddGrip(double parameter, Color colour)
        {
            m_grips.Add(new KeyValuePair<double, Color>(parameter, colour));
            m_grips.Sort((a, b) => a.Key.CompareTo(b.Key));
        }

        public Color ColourAt(double t)
        {
            if (m_grips.Count == 0) return Color.Black;
            if (t <= m_grips[0].Key) return m_grips[0].Value;
            for (int i = 1; i < m_grips.Count; i++)
                if (t <= m_grips[i].Key)
                    return GH_GraphicsUtil.BlendColour(m_grips[i - 1].Value, m_grips[i].Value, (t - m_grips[i - 1].Key) / (m_grips[i].Key - m_grips[i - 1].Key));
            return m_grips.Last().Value;
        }
    }
}
