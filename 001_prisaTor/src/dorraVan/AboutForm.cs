using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using prisaTor.PluginLoading;
using WrapperAdapterDeSerializer = prisaTor.Serialization.WrapperAdapterDeSerializer;

namespace dorraVan
{
    /// <summary>
    /// Shows the About form
    /// </summary>
    public class AboutForm : Form
    {
        private IContainer components;
        private SplitContainer splitContainer;
        private PictureBox picBoxAbout;
        private LinkLabel labelLink;

        /// <summary>
        /// Creates the form and its controls
        /// </summary>
        public AboutForm()
        {
            this.components = null;
            InitializeComponent();
        }

        /// <summary>
        /// Opens the link
        /// </summary>
        private void OnLabelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Help.ShowHelp(this, WrapperAdapterDeSerializer.VisitAuthentication(14392));
        }

        /// <summary>
        /// The link text depends on the warning check and replaces the default text set in
        /// InitializeComponent.
        /// </summary>
        private void AboutForm_Load(object sender, EventArgs e)
        {
            if (!Astrict.ShowWarningMessage())
            {
                this.labelLink.Text = WrapperAdapterDeSerializer.VisitAuthentication(14486);
            }
            else
            {
                this.labelLink.Text = WrapperAdapterDeSerializer.VisitAuthentication(14614);
            }
        }

        /// <summary>
        /// Disposing is true only on an explicit Dispose call, so managed components are released
        /// only then.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.splitContainer = new SplitContainer();
            this.picBoxAbout = new PictureBox();
            this.labelLink = new LinkLabel();
            ((ISupportInitialize)this.splitContainer).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((ISupportInitialize)this.picBoxAbout).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = DockStyle.Fill;
            this.splitContainer.FixedPanel = FixedPanel.Panel1;
            this.splitContainer.IsSplitterFixed = true;
            this.splitContainer.Location = new Point(0, 0);
            this.splitContainer.Name = WrapperAdapterDeSerializer.VisitAuthentication(14868);
            this.splitContainer.Orientation = Orientation.Horizontal;
            this.splitContainer.Panel1.Controls.Add(this.picBoxAbout);
            this.splitContainer.Panel2.Controls.Add(this.labelLink);
            this.splitContainer.Size = new Size(464, 226);
            this.splitContainer.SplitterDistance = 180;
            this.splitContainer.SplitterWidth = 3;
            this.splitContainer.TabIndex = 1;
            // 
            // picBoxAbout
            // 
            this.picBoxAbout.Dock = DockStyle.Top;
            this.picBoxAbout.ErrorImage = null;
            this.picBoxAbout.Image = prisaTor_Res.prisaTor_About3;
            this.picBoxAbout.InitialImage = prisaTor_Res.prisaTor_About3;
            this.picBoxAbout.Location = new Point(0, 0);
            this.picBoxAbout.Name = WrapperAdapterDeSerializer.VisitAuthentication(14110);
            this.picBoxAbout.Size = new Size(464, 180);
            this.picBoxAbout.TabIndex = 0;
            this.picBoxAbout.TabStop = false;
            // 
            // labelLink
            // 
            this.labelLink.Dock = DockStyle.Fill;
            this.labelLink.Location = new Point(0, 0);
            this.labelLink.Name = WrapperAdapterDeSerializer.VisitAuthentication(14902);
            this.labelLink.Size = new Size(464, 43);
            this.labelLink.TabIndex = 0;
            this.labelLink.TabStop = true;
            this.labelLink.Text = WrapperAdapterDeSerializer.VisitAuthentication(14486);
            this.labelLink.TextAlign = ContentAlignment.MiddleCenter;
            this.labelLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnLabelLinkClicked);
            // 
            // AboutForm
            // 
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(464, 226);
            this.Controls.Add(this.splitContainer);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = prisaTor_Res.prisaTorLOGO_CL;
            this.MaximizeBox = false;
            this.MaximumSize = new Size(480, 265);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(480, 265);
            this.Name = WrapperAdapterDeSerializer.VisitAuthentication(14926);
            this.Text = WrapperAdapterDeSerializer.VisitAuthentication(14948);
            this.Load += new EventHandler(this.AboutForm_Load);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainer).EndInit();
            this.splitContainer.ResumeLayout(false);
            ((ISupportInitialize)this.picBoxAbout).EndInit();
            this.ResumeLayout(false);
        }
    }
}
