/*
 * A Grasshopper tool strip button whose image depends on the result of Astrict.ShowWarningMessage.
 * Releasing the left mouse button opens a modal about dialog, and releasing the right one opens a
 * menu for placing the plugin's tool strip. Each menu item writes the shared static
 * AssemblyPriority.stripLocation, calls ShowToolButtons on the active canvas, and saves its own
 * label text under one settings key. The four edge items also call ChangeStripLocation after
 * ShowToolButtons, which the toolbar item does not.
 */
using System;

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
    public class About : ToolStripButton
    {
        public About()
        {
            this.Name = prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(646);
            // A true result selects the InValid image and a false result selects the Valid one;
            // nothing here reevaluates it after construction.
            if (prisaTor.PluginLoading.Astrict.ShowWarningMessage())
            {
                this.Image = dorraVan.prisaTor_Res.prisaTor_AboutInValid as System.Drawing.Image;
            }
            else
            {
                this.Image = dorraVan.prisaTor_Res.prisaTor_AboutValid as System.Drawing.Image;
            }
            // SizeToFit scales the bitmap to the button height, so the resource size does not have
            // to match the strip.
            this.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            this.Padding = new Padding(1, 1, 1, 1);
            this.ToolTipText = prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1276);
            this.Load();
            // MouseUp is used instead of Click because its MouseEventArgs carries which button was
            // released, which the handler needs to choose between the dialog and the menu.
            this.MouseUp += this.ClickedButton;
        }

        /// <summary>
        /// Only left and right releases are handled; a middle or extra button release does nothing.
        /// </summary>
        void ClickedButton(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Open About
                dorraVan.AboutForm mAboutForm = new dorraVan.AboutForm();
                mAboutForm.StartPosition = FormStartPosition.CenterScreen;
                // ShowDialog blocks until the form closes, and a form shown modally is not
                // disposed on close, so it is disposed explicitly on the next line.
                mAboutForm.ShowDialog();
                mAboutForm.Dispose();
            }
            else if (e.Button == MouseButtons.Right)
            {
                // A new menu is built on every right release, so the items always reflect the
                // current handlers.
                System.Windows.Forms.ContextMenuStrip mMenu = new System.Windows.Forms.ContextMenuStrip();

                // toolbar
                mMenu.Items.Add(new System.Windows.Forms.ToolStripMenuItem(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(586), null, (object sender2, EventArgs e2) =>
                {
                    // The static location is written before the AssemblyPriority calls that
                    // follow, and the value persists for later calls from elsewhere.
                    prisaTor.PluginLoading.AssemblyPriority.stripLocation = prisaTor.PluginLoading.AssemblyPriority.prisaTorStripLocation.OnToolBar;
                    prisaTor.PluginLoading.AssemblyPriority.ShowToolButtons(Grasshopper.Instances.ActiveCanvas);
                    // The stored value uses the same string id as the item's label, so the saved
                    // setting equals the text of the chosen item; each edge item follows the same
                    // pattern with its own id.
                    Grasshopper.Instances.Settings.SetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(608), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(586));
                }));
                // The separator sets the toolbar choice apart from the four edge placements below
                // it.
                mMenu.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                // left
                mMenu.Items.Add(new System.Windows.Forms.ToolStripMenuItem(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1406), null, (object sender2, EventArgs e2) =>
                {
                    prisaTor.PluginLoading.AssemblyPriority.stripLocation = prisaTor.PluginLoading.AssemblyPriority.prisaTorStripLocation.Left;
                    prisaTor.PluginLoading.AssemblyPriority.ShowToolButtons(Grasshopper.Instances.ActiveCanvas);
                    // Unlike the toolbar item, each edge item moves the strip with
                    // ChangeStripLocation after showing the buttons.
                    prisaTor.PluginLoading.AssemblyPriority.ChangeStripLocation(Grasshopper.Instances.ActiveCanvas);
                    Grasshopper.Instances.Settings.SetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(608), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1406));
                }));
                // top
                mMenu.Items.Add(new System.Windows.Forms.ToolStripMenuItem(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1418), null, (object sender2, EventArgs e2) =>
                {
                    prisaTor.PluginLoading.AssemblyPriority.stripLocation = prisaTor.PluginLoading.AssemblyPriority.prisaTorStripLocation.Top;
                    prisaTor.PluginLoading.AssemblyPriority.ShowToolButtons(Grasshopper.Instances.ActiveCanvas);
                    prisaTor.PluginLoading.AssemblyPriority.ChangeStripLocation(Grasshopper.Instances.ActiveCanvas);
                    Grasshopper.Instances.Settings.SetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(608), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1418));
                }));
                // right
                mMenu.Items.Add(new System.Windows.Forms.ToolStripMenuItem(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1428), null, (object sender2, EventArgs e2) =>
                {
                    prisaTor.PluginLoading.AssemblyPriority.stripLocation = prisaTor.PluginLoading.AssemblyPriority.prisaTorStripLocation.Right;
                    prisaTor.PluginLoading.AssemblyPriority.ShowToolButtons(Grasshopper.Instances.ActiveCanvas);
                    prisaTor.PluginLoading.AssemblyPriority.ChangeStripLocation(Grasshopper.Instances.ActiveCanvas);
                    Grasshopper.Instances.Settings.SetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(608), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1428));
                }));
                // bottom
                mMenu.Items.Add(new System.Windows.Forms.ToolStripMenuItem(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1442), null, (object sender2, EventArgs e2) =>
                {
                    prisaTor.PluginLoading.AssemblyPriority.stripLocation = prisaTor.PluginLoading.AssemblyPriority.prisaTorStripLocation.Bottom;
                    prisaTor.PluginLoading.AssemblyPriority.ShowToolButtons(Grasshopper.Instances.ActiveCanvas);
                    prisaTor.PluginLoading.AssemblyPriority.ChangeStripLocation(Grasshopper.Instances.ActiveCanvas);
                    Grasshopper.Instances.Settings.SetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(608), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1442));
                }));
                // Show!!
                mMenu.Show(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
            }
        }

        private void Load() // no use
        {
        }
    }
}
