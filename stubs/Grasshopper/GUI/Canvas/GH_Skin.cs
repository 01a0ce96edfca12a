// Stand-in for the Grasshopper host: the colours of the canvas, and the painter that draws wires.
using System;
using System.Drawing;

namespace Grasshopper.GUI.Canvas
{
    public class GH_PaletteStyle
    {
        public GH_PaletteStyle(Color fill, Color edge, Color text) { Fill = fill; Edge = edge; Text = text; }
        public Color Fill { get; }
        public Color Edge { get; }
        public Color Text { get; }
    }

    /// <summary>The colours objects and wires are drawn in.</summary>
    public static class GH_Skin
    {
        public static GH_PaletteStyle palette_normal_standard = new GH_PaletteStyle(Color.FromArgb(200, 200, 200), Color.Black, Color.Black);
        public static GH_PaletteStyle palette_hidden_standard = new GH_PaletteStyle(Color.FromArgb(140, 140, 145), Color.Black, Color.Black);
        public static GH_PaletteStyle palette_locked_standard = new GH_PaletteStyle(Color.FromArgb(120, 120, 120), Color.FromArgb(60, 60, 60), Color.FromArgb(60, 60, 60));
        public static GH_PaletteStyle palette_warning_standard = new GH_PaletteStyle(Color.FromArgb(255, 140, 20), Color.Black, Color.Black);
        public static GH_PaletteStyle palette_error_standard = new GH_PaletteStyle(Color.FromArgb(200, 0, 0), Color.Black, Color.White);
        public static Color wire_default = Color.FromArgb(150, 0, 0, 0);
        public static Color wire_empty = Color.FromArgb(180, 255, 60, 0);
    }

    public class GH_Painter
    {
        readonly GH_Canvas m_canvas;

        public GH_Painter(GH_Canvas canvas) { m_canvas = canvas; }

        /// <summary>
        /// Draws a wire on the canvas's graphics as a curve leaving each end in its direction; a wire with a selected end is
        /// green, a generic one thin.
        /// </summary>
        public void DrawConnection(PointF pointA, PointF pointB, GH_WireDirection directionA, GH_WireDirection directionB, bool selectedA, bool selectedB, GH_WireType type)
        {
            float reach = Math.Max(20f, Math.Abs(pointB.X - pointA.X) / 2f);
            var a = new PointF(pointA.X + (directionA == GH_WireDirection.right ? reach : -reach), pointA.Y);
            var b = new PointF(pointB.X + (directionB == GH_WireDirection.right ? reach : -reach), pointB.Y);
            using (var pen = new Pen(selectedA || selectedB ? Color.FromArgb(150, 0, 160, 0) : GH_Skin.wire_default, type == GH_WireType.generic ? 1f : 2f))
                m_canvas.Graphics.DrawBezier(pen, pointA, a, b, pointB);
        }
    }
}
