// Stand-in for the Grasshopper host: the cursor server, canvas invalidation and the DPI scaling of the user interface.
using System;
using System.Drawing;
using Grasshopper.GUI;

namespace Grasshopper
{
    public static partial class Instances
    {
        public static GH_CursorServer CursorServer { get; } = new GH_CursorServer();

        /// <summary>Marks the active canvas for repainting, without painting now.</summary>
        public static void InvalidateCanvas() => ActiveCanvas?.Invalidate();
    }

    public static class Global_Proc
    {
        static float s_dpi;

        /// <summary>A size in pixels at 96 dpi scaled to the screen's dpi.</summary>
        public static int UiAdjust(int value)
        {
            if (s_dpi == 0)
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero)) s_dpi = g.DpiX;
            return (int)Math.Round(value * s_dpi / 96f);
        }
    }
}
