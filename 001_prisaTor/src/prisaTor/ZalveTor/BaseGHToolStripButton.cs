/*
 * An abstract base for canvas tool strip buttons that sets the name, image and tooltip, with the
 * same SizeToFit scaling and one-pixel padding that About uses. The constructor attaches no
 * handler, so ClickedButton runs only if a subclass connects it to an event.
 */
using System.Windows.Forms;
using System.Drawing;

using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Attributes;

namespace prisaTor.ZalveTor
{
  public abstract class BaseGHToolStripButton : ToolStripButton
  {
    // base class

    #region Constructors
    protected internal BaseGHToolStripButton(string name, Bitmap icon, string toolTipText)
    {
      //Name
      this.Name = name;
      // Button
      this.Image = icon;
      this.ImageScaling = ToolStripItemImageScaling.SizeToFit;
      this.Padding = new Padding(1, 1, 1, 1);
      // Tool tip
      this.ToolTipText = toolTipText;
    }
    #endregion

    #region method
    /// <summary>
    /// The default does nothing; subclasses override it to react to clicks.
    /// </summary>
    public virtual void ClickedButton(object sender, MouseEventArgs e)
    {
    }
    #endregion

  }
}
