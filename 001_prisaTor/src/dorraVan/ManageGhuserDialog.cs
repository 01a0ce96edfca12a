using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace dorraVan
{
    /// <summary>
    /// Lists the user objects (.ghuser files) in the user-object folder of the current user.
    /// </summary>
    public class ManageGhuserDialog : Form
    {
        private ListView listView1;

        public ManageGhuserDialog()
        {
            InitializeComponent();
            // The folder is the roaming application-data path for the current user. If it does not
            // exist, the list stays empty.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Grasshopper", "UserObjects");
            if (Directory.Exists(folder))
            {
                // AllDirectories also takes files in subfolders, so the same name can appear twice
                // with different paths.
                foreach (string file in Directory.GetFiles(folder, "*.ghuser", SearchOption.AllDirectories))
                {
                    listView1.Items.Add(new ListViewItem(new[] { Path.GetFileNameWithoutExtension(file), file }));
                }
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
            this.listView1.Columns.Add("File", 380);
            this.listView1.Dock = DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.View = View.Details;
            // 
            // ManageGhuserDialog
            // 
            this.ClientSize = new Size(560, 300);
            this.Controls.Add(this.listView1);
            this.Icon = prisaTor_Res.prisaTorLOGO_CL;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Text = "User objects";
            this.ResumeLayout(false);
        }
    }
}
