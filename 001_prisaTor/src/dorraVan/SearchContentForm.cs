using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace dorraVan
{
    /// <summary>
    /// Searches the objects of the canvas document by name or nickname; choosing a found object zooms
    /// the canvas onto it, as the profiler form does.
    /// </summary>
    public class SearchContentForm : Form
    {
        private TextBox textBox1;
        private ListBox listBox1;
        private readonly GH_Canvas canvas;

        public SearchContentForm()
        {
            // The canvas is taken once at construction. A later change of the active canvas is not
            // followed.
            canvas = Instances.ActiveCanvas;
            InitializeComponent();
        }

        public GH_Canvas Canvas
        {
            get { return canvas; }
        }

        /// <summary>
        /// Lists the objects whose name or nickname holds the text, ignoring case; an empty text lists
        /// nothing.
        /// </summary>
        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            listBox1.Items.Clear();
            string text = textBox1.Text;
            if (canvas == null || canvas.Document == null || text.Length == 0)
            {
                return;
            }
            foreach (IGH_DocumentObject obj in canvas.Document.Objects.Where(o => Contains(o.Name, text) || Contains(o.NickName, text)))
            {
                listBox1.Items.Add(obj);
            }
        }

        private static bool Contains(string name, string text)
        {
            // An object with a null name or nickname never matches on that field.
            return name != null && name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            IGH_DocumentObject obj = listBox1.SelectedItem as IGH_DocumentObject;
            // Clearing the list on a new search also fires this with no selection.
            if (obj == null)
            {
                return;
            }
            RectangleF region = obj.Attributes.Bounds;
            // The bounds grow by 100 on each side, so a 50 by 20 box becomes 250 by 220.
            region.Inflate(100f, 100f);
            new GH_NamedView(canvas.Viewport, region).SetToViewport(canvas, 200);
        }

        private void InitializeComponent()
        {
            this.textBox1 = new TextBox();
            this.listBox1 = new ListBox();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Dock = DockStyle.Top;
            this.textBox1.TabIndex = 0;
            this.textBox1.TextChanged += new EventHandler(this.TextBox_TextChanged);
            // 
            // listBox1
            // 
            this.listBox1.Dock = DockStyle.Fill;
            this.listBox1.IntegralHeight = false;
            this.listBox1.TabIndex = 1;
            this.listBox1.SelectedIndexChanged += new EventHandler(this.ListBox_SelectedIndexChanged);
            // 
            // SearchContentForm
            // 
            this.ClientSize = new Size(234, 311);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.textBox1);
            this.Icon = prisaTor_Res.prisaTorLOGO_CL;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Search";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
