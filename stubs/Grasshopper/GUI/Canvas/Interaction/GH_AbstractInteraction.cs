// Stand-in for the Grasshopper host: the interactions that take the canvas's mouse and keys for a while.
using System.Windows.Forms;
using Grasshopper.Kernel;

namespace Grasshopper.GUI.Canvas.Interaction
{
    public abstract class GH_AbstractInteraction
    {
        protected GH_Canvas m_canvas;
        protected bool m_active;

        protected GH_AbstractInteraction(GH_Canvas iParent, GH_CanvasMouseEvent mEvent, bool iActive = true)
        {
            m_canvas = iParent;
            m_active = iActive;
        }

        public GH_Canvas Canvas => m_canvas;
        public bool IsActive => m_active;

        /// <summary>Ends the interaction; the canvas calls it when another interaction takes over.</summary>
        public virtual void Destroy() { }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToKeyDown(GH_Canvas sender, KeyEventArgs e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToKeyUp(GH_Canvas sender, KeyEventArgs e) => GH_ObjectResponse.Ignore;
    }

    /// <summary>Drags a wire out of a parameter.</summary>
    public class GH_WireInteraction : GH_AbstractInteraction
    {
        public GH_WireInteraction(GH_Canvas iParent, GH_CanvasMouseEvent mEvent, IGH_Param source) : base(iParent, mEvent, true) { }
    }

    /// <summary>Moves the wires of a parameter to another one.</summary>
    public class GH_RewireInteraction : GH_AbstractInteraction
    {
        public GH_RewireInteraction(GH_Canvas iParent, GH_CanvasMouseEvent mEvent, IGH_Param source) : base(iParent, mEvent, true) { }
    }

    /// <summary>Selects the objects in a box dragged on the canvas.</summary>
    public class GH_WindowSelectInteraction : GH_AbstractInteraction
    {
        public GH_WindowSelectInteraction(GH_Canvas iParent, GH_CanvasMouseEvent mEvent) : base(iParent, mEvent, true) { }
    }
}
