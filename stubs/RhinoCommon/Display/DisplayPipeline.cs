// Stand-in for the Rhino host (RhinoCommon): the viewport display. There is no viewport here, so the draw calls draw nothing.
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum PointStyle { Simple, ControlPoint, RoundSimple }

    public partial class DisplayPipeline
    {
        public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) { }
        public void DrawArrow(Line line, Color color) { }
        public void DrawLineArrow(Line line, Color color, int thickness, double arrowSize) { }
        public void DrawPolyline(IEnumerable<Point3d> polyline, Color color, int thickness) { }
        public void Draw2dText(string text, Color color, Point3d worldPosition, bool middleJustified) { }
    }
}
