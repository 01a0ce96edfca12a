// Stand-in for the Grasshopper host: the canvas's events for plug-ins, its painter, widgets and active interaction, and named views.
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.GUI.Widgets;
using Grasshopper.Kernel;

namespace Grasshopper.GUI.Canvas
{
    public enum GH_ObjectResponse { Ignore, Capture, Release, Handled }
    public enum GH_WireType { generic, item, list, tree }
    public enum GH_WireDirection { left, right }
    public enum GH_PickBox { Window, Crossing }

    public class GH_CanvasDocumentChangedEventArgs : EventArgs { }

    public partial class GH_Canvas
    {
        public delegate void CanvasPaintBackgroundEventHandler(GH_Canvas sender);
        public delegate void CanvasPrePaintGroupsEventHandler(GH_Canvas sender);
        public delegate void CanvasPrePaintWidgetsEventHandler(GH_Canvas sender);
        public delegate void CanvasPostPaintObjectsEventHandler(GH_Canvas sender);
        public delegate void DocumentChangedEventHandler(GH_Canvas sender, GH_CanvasDocumentChangedEventArgs e);
        public delegate void Document_ObjectsAddedEventHandler(GH_Document sender, GH_DocObjectEventArgs e);
        public delegate void Document_ObjectsDeletedEventHandler(GH_Document sender, GH_DocObjectEventArgs e);

        public event CanvasPaintBackgroundEventHandler CanvasPaintBackground;
        public event CanvasPrePaintGroupsEventHandler CanvasPrePaintGroups;
        public event CanvasPrePaintWidgetsEventHandler CanvasPrePaintWidgets;
        public event CanvasPostPaintObjectsEventHandler CanvasPostPaintObjects;
        public event DocumentChangedEventHandler DocumentChanged;
        public event Document_ObjectsAddedEventHandler Document_ObjectsAdded;
        public event Document_ObjectsDeletedEventHandler Document_ObjectsDeleted;

        GH_Painter m_painter;
        GH_AbstractInteraction m_interaction;

        /// <summary>The graphics of the paint in progress, in canvas coordinates; null outside painting.</summary>
        public Graphics Graphics { get; private set; }

        /// <summary>The widgets drawn over the canvas; the stand-in canvas has none.</summary>
        public List<IGH_Widget> Widgets { get; } = new List<IGH_Widget>();

        public GH_Painter Painter => m_painter ?? (m_painter = new GH_Painter(this));

        /// <summary>The interaction that takes the mouse; setting another one ends the one before.</summary>
        public GH_AbstractInteraction ActiveInteraction
        {
            get => m_interaction;
            set
            {
                if (m_interaction != null && m_interaction != value) m_interaction.Destroy();
                m_interaction = value;
            }
        }
    }

    public partial class GH_Viewport
    {
        /// <summary>The pan offset in whole pixels.</summary>
        public Point Origin => Point.Round(Tx);
        public int OriginX { get => Origin.X; set => Tx = new PointF(value, Tx.Y); }
        public int OriginY { get => Origin.Y; set => Tx = new PointF(Tx.X, value); }
    }

    /// <summary>A view of the canvas: the region of canvas coordinates it shows.</summary>
    public class GH_NamedView
    {
        readonly RectangleF m_region;

        public GH_NamedView(GH_Viewport viewport, RectangleF region) { m_region = region; }

        /// <summary>Zooms and pans the canvas so that the whole region shows, centred. The stand-in does not animate, so it takes no frames.</summary>
        public void SetToViewport(GH_Canvas canvas, int frames)
        {
            GH_Viewport viewport = canvas.Viewport;
            viewport.Zoom = Math.Min(canvas.Width / m_region.Width, canvas.Height / m_region.Height);
            viewport.Tx = new PointF(canvas.Width / 2f - (m_region.X + m_region.Width / 2f) * viewport.Zoom, canvas.Height / 2f - (m_region.Y + m_region.Height / 2f) * viewport.Zoom);
            canvas.Refresh();
        }
    }
}
