// Stand-in for the Grasshopper host: the widgets drawn over the canvas.
using System.Drawing;

namespace Grasshopper.GUI.Widgets
{
    public interface IGH_Widget
    {
        string Name { get; }
        bool Visible { get; set; }
        /// <summary>Whether the widget is under the point, given in control and in canvas coordinates.</summary>
        bool Contains(Point controlPoint, PointF canvasPoint);
    }
}
