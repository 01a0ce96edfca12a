// Stand-in for the Grasshopper host: what a component gets when the Rhino viewports redraw its preview.
using System.Drawing;
using System.Linq;
using Rhino.Display;

namespace Grasshopper.Kernel
{
    public class GH_PreviewArgs : IGH_PreviewArgs
    {
        public DisplayPipeline Display { get; } = new DisplayPipeline();
        public Color WireColour => Color.FromArgb(150, 0, 0);
        public Color WireColour_Selected => Color.FromArgb(0, 150, 0);

        /// <summary>Draws the preview of every shown component of the document, as a viewport redraw does.</summary>
        public static void RedrawViewports(GH_Document document)
        {
            var args = new GH_PreviewArgs();
            foreach (var c in document.Objects.OfType<GH_Component>().Where(c => !c.Hidden && c.IsPreviewCapable))
            {
                c.DrawViewportMeshes(args);
                c.DrawViewportWires(args);
            }
        }
    }
}
