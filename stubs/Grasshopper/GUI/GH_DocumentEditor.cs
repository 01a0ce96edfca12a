// Stand-in for the Grasshopper host: the editor window with its menu, toolbar, canvas and status bar.
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper.GUI
{
    public class GH_Toolstrip : ToolStrip { }
    public class GH_MenuStrip : MenuStrip { }
    public class GH_DoubleBufferedPanel : Panel
    {
        public GH_DoubleBufferedPanel() { DoubleBuffered = true; }
    }

    public partial class GH_DocumentEditor : Form
    {
        // Grasshopper keeps its toolbar in this private field; plug-ins reach it by reflection.
        private GH_Toolstrip m_toolbar;
        private GH_MenuStrip m_menu;
        private readonly Panel m_canvasPanel;
        private readonly StatusStrip m_status;
        private readonly ToolStripStatusLabel m_statusLabel;

        public GH_DocumentEditor()
        {
            Text = "Grasshopper";
            Size = new Size(1100, 700);
            // The canvas panel comes first, so Controls[0] holds the canvas; the bars dock around it.
            m_canvasPanel = new Panel { Dock = DockStyle.Fill, Name = "CanvasPanel" };
            Canvas = new GH_Canvas { Dock = DockStyle.Fill };
            m_canvasPanel.Controls.Add(Canvas);
            Controls.Add(m_canvasPanel);
            m_toolbar = new GH_Toolstrip { Dock = DockStyle.Top, Name = "Toolbar" };
            Controls.Add(m_toolbar);
            m_menu = new GH_MenuStrip { Dock = DockStyle.Top };
            m_menu.Items.Add(new ToolStripMenuItem("File"));
            m_menu.Items.Add(new ToolStripMenuItem("Edit"));
            m_menu.Items.Add(new ToolStripMenuItem("View"));
            Controls.Add(m_menu);
            MainMenuStrip = m_menu;
            m_status = new StatusStrip();
            m_statusLabel = new ToolStripStatusLabel();
            m_status.Items.Add(m_statusLabel);
            Controls.Add(m_status);
        }

        public GH_Canvas Canvas { get; }
        public string StatusText => m_statusLabel.Text;

        public void SetStatusBarEvent(GH_RuntimeMessage message) => m_statusLabel.Text = message?.Message;
    }
}
