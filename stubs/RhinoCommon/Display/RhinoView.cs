// Stand-in for the Rhino host (RhinoCommon): views (each a window of its own here) and HSV colours.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Rhino.Display
{
    public enum DefinedViewportProjection { None = 0, Top = 1, Perspective = 7 }

    public class RhinoView
    {
        readonly Form m_window;

        internal RhinoView(string title, Rectangle position)
        {
            m_window = new Form { Text = title, StartPosition = FormStartPosition.Manual, Bounds = position, ShowInTaskbar = false };
            ActiveViewportID = Guid.NewGuid();
            m_window.FormClosed += (s, e) =>
            {
                Closed?.Invoke();
                Destroy?.Invoke(this, new ViewEventArgs(this));
            };
            m_window.Show();
        }

        internal string Title => m_window.Text;
        internal event Action Closed;

        public Guid ActiveViewportID { get; }
        /// <summary>The window of the view.</summary>
        public IntPtr Handle => m_window.Handle;
        public bool Maximized
        {
            get => m_window.WindowState == FormWindowState.Maximized;
            set => m_window.WindowState = value ? FormWindowState.Maximized : FormWindowState.Normal;
        }
        public Size Size
        {
            get => m_window.ClientSize;
            set => m_window.ClientSize = value;
        }

        public bool Close()
        {
            m_window.Close();
            return true;
        }

        /// <summary>Raised when any view is closed.</summary>
        public static event EventHandler<ViewEventArgs> Destroy;
    }

    public class ViewEventArgs : EventArgs
    {
        public ViewEventArgs(RhinoView view) { View = view; }
        public RhinoView View { get; }
    }

    /// <summary>A colour by hue, saturation and value, each from 0 to 1, with an alpha.</summary>
    public struct ColorHSV
    {
        readonly double m_a, m_h, m_s, m_v;

        public ColorHSV(double hue, double saturation, double value) : this(1.0, hue, saturation, value) { }
        public ColorHSV(double alpha, double hue, double saturation, double value)
        {
            m_a = alpha; m_h = hue; m_s = saturation; m_v = value;
        }

        public Color ToArgbColor()
        {
            double h = (m_h - Math.Floor(m_h)) * 6.0, c = m_v * m_s, x = c * (1 - Math.Abs(h % 2 - 1)), m = m_v - c;
            double r = 0, g = 0, b = 0;
            switch ((int)h)
            {
                case 0: r = c; g = x; break;
                case 1: r = x; g = c; break;
                case 2: g = c; b = x; break;
                case 3: g = x; b = c; break;
                case 4: r = x; b = c; break;
                default: r = c; b = x; break;
            }
            int Byte(double t) => (int)Math.Round(Math.Max(0, Math.Min(1, t)) * 255);
            return Color.FromArgb(Byte(m_a), Byte(r + m), Byte(g + m), Byte(b + m));
        }
    }
}
