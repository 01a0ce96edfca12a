using System.Drawing;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;

namespace dorraVan
{
    /// <summary>
    /// Lists the plug-in libraries the component server has loaded, with version and file.
    /// </summary>
    public class ManagePluginsDialog : Form
    {
        private ListView listView1;

        public ManagePluginsDialog()
        {
            InitializeComponent();
            // The libraries are read once, when the dialog is built. Libraries loaded while it is
            // open are not added.
            foreach (GH_AssemblyInfo library in Instances.ComponentServer.Libraries)
            {
                // The cell order must match the Name, Version and File columns added in
                // InitializeComponent.
                listView1.Items.Add(new ListViewItem(new[] { library.Name, library.Version, library.Location }));
            }
        }

        private void InitializeComponent()
        {
            this.listView1 = new ListView();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Columns.Add("Name", 160);
            this.listView1.Columns.Add("Version", 80);
            this.listView1.Columns.Add("File", 300);
            this.listView1.Dock = DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.View = View.Details;
            // 
            // ManagePluginsDialog
            // 
            this.ClientSize = new Size(560, 300);
            this.Controls.Add(this.listView1);
            this.Icon = prisaTor_Res.prisaTorLOGO_CL;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Text = "Plug-ins";
            this.ResumeLayout(false);
        }
    }
}
