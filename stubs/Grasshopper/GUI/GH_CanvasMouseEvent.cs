// Stand-in for the Grasshopper host: mouse events on the canvas, named cursors, colour helpers and text rendering settings.
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.GUI
{
    /// <summary>A mouse event of the canvas control with its point also in canvas coordinates.</summary>
    public class GH_CanvasMouseEvent
    {
        readonly MouseEventArgs m_e;

        public GH_CanvasMouseEvent(GH_Viewport viewport, MouseEventArgs e)
        {
            m_e = e;
            CanvasLocation = viewport.UnprojectPoint(e.Location);
        }

        public MouseButtons Button => m_e.Button;
        public Point ControlLocation => m_e.Location;
        public int ControlX => m_e.X;
        public int ControlY => m_e.Y;
        public PointF CanvasLocation { get; }
        public float CanvasX => CanvasLocation.X;
    }

    /// <summary>Cursors for controls by name. The stand-in holds no named cursors, so every name gives the default cursor.</summary>
    public class GH_CursorServer
    {
        public void AttachCursor(Control control, string cursorName) => control.Cursor = Cursors.Default;
        public void ResetCursor(Control control) => control.Cursor = Cursors.Default;
    }

    public static class GH_GraphicsUtil
    {
        /// <summary>The colour the fraction t of the way from a to b, channel by channel.</summary>
        public static Color BlendColour(Color a, Color b, double t)
        {
            int Mix(int x, int y) => (int)Math.Round(x + (y - x) * Math.Max(0, Math.Min(1, t)));
            return Color.FromArgb(Mix(a.A, b.A), Mix(a.R, b.R), Mix(a.G, b.G), Mix(a.B, b.B));
        }

        /// <summary>The colour with red, green and blue multiplied by the factor, within 0 to 255.</summary>
        public static Color ScaleColour(Color colour, double factor)
        {
            int Scale(int x) => (int)Math.Round(Math.Max(0, Math.Min(255, x * factor)));
            return Color.FromArgb(colour.A, Scale(colour.R), Scale(colour.G), Scale(colour.B));
        }
    }

    public static class GH_TextRenderingConstants
    {
        public const TextRenderingHint GH_SmoothText = TextRenderingHint.AntiAliasGridFit;
    }

    public static class GH_WindowsControlUtil
    {
        /// <summary>Labels and buttons among the controls, at any depth, draw their text with GDI instead of GDI+.</summary>
        public static void FixTextRenderingDefault(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                if (control is ButtonBase button) button.UseCompatibleTextRendering = false;
                if (control is Label label) label.UseCompatibleTextRendering = false;
                FixTextRenderingDefault(control.Controls);
            }
        }
    }
}
