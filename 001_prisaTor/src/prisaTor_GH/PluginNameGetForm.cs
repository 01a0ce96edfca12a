using System;
using System.Drawing;
using System.Windows.Forms;

namespace prisaTor_GH
{
    /// <summary>
    /// Asks for the name of the plug-in library to reload. pluginName holds the text entered and active
    /// is true only when the dialog was closed with OK.
    /// </summary>
    public class PluginNameGetForm : Form
    {
        private TableLayoutPanel tableLayoutPanel1;
        private TextBox textBox1;
        private Button button1;
        private Button button2;

        public string pluginName { get; private set; }

        public bool active { get; private set; }

        public PluginNameGetForm()
        {
            // Stays empty until OK is pressed.
            pluginName = "";
            InitializeComponent();
        }

        /// <summary>
        /// The form is shown again on every reload, so each showing starts unconfirmed.
        /// </summary>
        private void PluginNameGetForm_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                active = false;
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The trimmed text can be empty. active is still set to true, so callers must check
            // the name.
            pluginName = textBox1.Text.Trim();
            active = true;
            Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // Escape reaches this too, because this button is the form's CancelButton. Closing by
            // the title bar leaves active false from VisibleChanged.
            active = false;
            Close();
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.textBox1 = new TextBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            this.tableLayoutPanel1.Controls.Add(this.textBox1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.button1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.button2, 1, 1);
            this.tableLayoutPanel1.SetColumnSpan(this.textBox1, 2);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            // 
            // textBox1
            // 
            this.textBox1.Dock = DockStyle.Fill;
            this.textBox1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Dock = DockStyle.Fill;
            this.button1.TabIndex = 1;
            this.button1.Text = "OK";
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Dock = DockStyle.Fill;
            this.button2.TabIndex = 2;
            this.button2.Text = "Cancel";
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // PluginNameGetForm
            // 
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(240, 60);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Padding = new Padding(5);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Plug-in name";
            this.VisibleChanged += new EventHandler(this.PluginNameGetForm_VisibleChanged);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
