/*
 * Lists the active objects of the canvas's document as rows sorted by processor time, slowest
 * first, and filters them by a minimum and a maximum millisecond value typed into two digit-only
 * text boxes. RebuildItems collects and sorts the objects into items, LayoutItems stacks one row
 * per item, and Panel_Paint with RenderItem draws each row with its icon, its name and its time as
 * a share of the solution time. Moving the mouse sets SelectedItem as a hover index; a click
 * copies it into ClickItem and moves the canvas view to that object, and Canvas_PrePaintWidgets
 * then rings that object on the canvas. Assigning Canvas hooks the canvas events, AttachDocument
 * adds handlers that rebuild the list on document changes and solution ends, and closing the form
 * removes them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Gradient;
using Grasshopper.GUI.Widgets;
namespace dorraVan
{   
    public partial class ProfilerSortForm : Form
    {
        /// <summary>
        /// Index of the row under the mouse, or -1 for none; set through SelectedItem so that the
        /// list repaints.
        /// </summary>
        int selectedItem;
        /// <summary>
        /// Index of the last clicked row; RenderItem tints it orange and Canvas_PrePaintWidgets
        /// rings its object on the canvas.
        /// </summary>
        int clickItem;
        /// <summary>
        /// Height of each row in pixels, scaled once for the display by the static constructor.
        /// </summary>
        static readonly int itemHeight;
        /// <summary>
        /// Rows in descending order of processor time, as RebuildItems fills them; row indexes here
        /// are the values that SelectedItem and ClickItem hold.
        /// </summary>
        readonly List<Profiler_Item> items;
        private TableLayoutPanel tableLayoutPanel1;
        private System.ComponentModel.IContainer components;
        public TextBox textBox1;
        public TextBox textBox2;
        public Label label1;
        public Panel panel1;
        public Grasshopper.GUI.GH_DoubleBufferedPanel ghBufferPanel;
        GH_Canvas gH_Canvas;
        private Label UI_label;

        static ProfilerSortForm()
        {
            itemHeight = Global_Proc.UiAdjust(30);
        }

        /// <summary>
        /// Turns a numeric id into display text through an external lookup; every caption, format
        /// string and control name in this form comes from here.
        /// </summary>
        private static string GetString(int id)
        {
            return prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(id);
        }

        /// <summary>
        /// Removing each handler before adding it again leaves exactly one subscription, however
        /// often this runs. Delegates compare equal by target and method, so the fresh delegate
        /// passed to -= matches the one added earlier.
        /// </summary>
        internal void AttachDocument()
        {
            Instances.ActiveCanvas.DocumentChanged -= new GH_Canvas.DocumentChangedEventHandler(Canvas_DocumentChanged);
            Instances.ActiveCanvas.DocumentChanged += new GH_Canvas.DocumentChangedEventHandler(Canvas_DocumentChanged);
            if (gH_Canvas.Document != null)
            {
                RebuildItems();
                gH_Canvas.Document.SolutionEnd -= new GH_Document.SolutionEndEventHandler(Document_SolutionEnd);
                gH_Canvas.Document.SolutionEnd += new GH_Document.SolutionEndEventHandler(Document_SolutionEnd);
            }
            RebuildItems();
        }

        internal void ClearItems()
        {
            items.Clear();
        }

        /// <summary>
        /// Runs when another document becomes active, so the rows and the SolutionEnd subscription
        /// are renewed for it.
        /// </summary>
        private void Canvas_DocumentChanged(GH_Canvas sender, GH_CanvasDocumentChangedEventArgs e)
        {
            ClearItems();
            AttachDocument();
        }

        /// <summary>
        /// Each finished solution changes processor times, so the rows are rebuilt and re-sorted.
        /// </summary>
        private void Document_SolutionEnd(object sender, GH_SolutionEventArgs e)
        {
            ClearItems();
            AttachDocument();
        }

        private void FixTextRendering(object sender, EventArgs e)
        {
            GH_WindowsControlUtil.FixTextRenderingDefault(Controls);
            textBox1.Focus();
        }

        private void ProfilerSortForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            UnhookCanvas();
            if (gH_Canvas == null)
            {
                return;
            }
            // The closed form stops following document changes and solutions, which AttachDocument
            // subscribed it to.
            Instances.ActiveCanvas.DocumentChanged -= new GH_Canvas.DocumentChangedEventHandler(Canvas_DocumentChanged);
            if (gH_Canvas.Document != null)
            {
                gH_Canvas.Document.SolutionEnd -= new GH_Document.SolutionEndEventHandler(Document_SolutionEnd);
            }
            List<IGH_Widget> widgets = Instances.ActiveCanvas.Widgets;
            // The canvas widget is found by its display name, which is looked up by id, and is
            // hidden if it is showing.
            IGH_Widget profiler = widgets.Where(widget => widget.Name == GetString(19236)).FirstOrDefault();
            if (profiler != null && profiler.Visible)
            {
                profiler.Visible = false;
                Instances.RedrawCanvas();
            }
            gH_Canvas.Invalidate();
        }

        private void RefreshList(object sender, EventArgs e)
        {
            ghBufferPanel.Invalidate();
        }

        public int SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                // Repainting only on a real change keeps mouse moves within one row from
                // invalidating the panel each time.
                if (selectedItem != value)
                {
                    selectedItem = value;
                    ghBufferPanel.Invalidate();
                }
            }
        }

        public int ClickItem
        {
            get
            {
                return clickItem;
            }
            set
            {
                clickItem = value;
            }
        }

        private void RedrawList(object sender, EventArgs e)
        {
            ghBufferPanel.Invalidate();
        }

        /// <summary>
        /// Runs on every canvas paint before the widgets. The ring's diameter is the diagonal of
        /// the object's bounds: a 30 by 40 object gives 50, inflated by the 20 margin on each side
        /// to a 90 wide circle, and by the 40 glow on each side to a 170 wide outer circle.
        /// </summary>
        private void Canvas_PrePaintWidgets(GH_Canvas canvas)
        {
            GraphicsPath outline = null;
            GraphicsPath glowPath = null;
            RectangleF circle = RectangleF.Empty;
            RectangleF outerCircle = RectangleF.Empty;
            float diameter = 0f;
            float margin = 20f;
            float glowWidth = 40f;
            // Without a valid ClickItem no paths are built, and the early return below draws
            // nothing.
            bool hasItems = items != null && items.Count != 0;
            if (hasItems && ClickItem >= 0 && ClickItem < items.Count)
            {
                RectangleF bounds = ((IGH_ActiveObject)items[ClickItem].Obj).Attributes.Bounds;
                diameter = Convert.ToSingle(Math.Sqrt(Math.Pow(bounds.Width, 2d) + Math.Pow(bounds.Height, 2d)));
                PointF centre = new PointF(bounds.X + 0.5f * bounds.Width, bounds.Y + 0.5f * bounds.Height);
                circle = new RectangleF(centre.X - diameter / 2f, centre.Y - diameter / 2f, diameter, diameter);
                circle.Inflate(margin, margin);
                outline = new GraphicsPath();
                outline.AddEllipse(circle);
                outerCircle = circle;
                outerCircle.Inflate(glowWidth, glowWidth);
                // Two ellipses in one path form a ring, so the gradient fills only the band
                // between the dashed circle and the outer circle.
                glowPath = new GraphicsPath();
                glowPath.AddEllipse(circle);
                glowPath.AddEllipse(outerCircle);
            }
            if (outline == null || glowPath == null)
            {
                return;
            }
            PathGradientBrush brush = new PathGradientBrush(glowPath);
            Blend blend = new Blend(4);
            // The middle stop is glow / (diameter + glow + margin); for the example above that is
            // 40 / 110, about 0.36.
            blend.Positions = new float[] { 0f, glowWidth / (diameter + glowWidth + margin), 1f };
            blend.Factors = new float[] { 0f, 1f, 1f };
            brush.Blend = blend;
            brush.SurroundColors = new Color[] { Color.FromArgb(0, Color.DarkOrange) };
            brush.CenterColor = Color.FromArgb(30, Color.DarkOrange);
            brush.CenterPoint = new PointF(outerCircle.X + 0.5f * outerCircle.Width, outerCircle.Y + 0.5f * outerCircle.Height);
            canvas.Graphics.FillPath(brush, glowPath);
            brush.Dispose();
            Pen pen = new Pen(Color.DarkOrange, 2f);
            pen.DashPattern = new float[] { 3f, 2f };
            pen.DashCap = DashCap.Round;
            canvas.Graphics.DrawPath(pen, outline);
            pen.Dispose();
            outline.Dispose();
            // Repaints the list along with the canvas, so canvas selection changes show up in the
            // green row tints.
            ghBufferPanel.Invalidate();
        }

        /// <summary>
        /// Handles both added and deleted objects, since either one changes the set of rows.
        /// </summary>
        private void Document_ObjectsChanged(GH_Document sender, EventArgs e)
        {
            RebuildItems();
        }

        /// <summary>
        /// Subscribes to the canvas and to its host form; UnhookCanvas removes the same handlers
        /// and must stay symmetric with this method.
        /// </summary>
        private void HookCanvas()
        {
            if (gH_Canvas == null)
            {
                return;
            }
            Form form = gH_Canvas.FindForm();
            if (form != null)
            {
                form.Activated += new EventHandler(RedrawList);
            }
            gH_Canvas.Click += new EventHandler(RedrawList);
            gH_Canvas.CanvasPrePaintWidgets += new GH_Canvas.CanvasPrePaintWidgetsEventHandler(Canvas_PrePaintWidgets);
            gH_Canvas.Document_ObjectsAdded += new GH_Canvas.Document_ObjectsAddedEventHandler(Document_ObjectsChanged);
            gH_Canvas.Document_ObjectsDeleted += new GH_Canvas.Document_ObjectsDeletedEventHandler(Document_ObjectsChanged);
        }

        private void UnhookCanvas()
        {
            if (gH_Canvas == null)
            {
                return;
            }
            Form form = gH_Canvas.FindForm();
            if (form != null)
            {
                form.Activated -= new EventHandler(RedrawList);
            }
            gH_Canvas.Click -= new EventHandler(RedrawList);
            gH_Canvas.CanvasPrePaintWidgets -= new GH_Canvas.CanvasPrePaintWidgetsEventHandler(Canvas_PrePaintWidgets);
            gH_Canvas.Document_ObjectsAdded -= new GH_Canvas.Document_ObjectsAddedEventHandler(Document_ObjectsChanged);
            gH_Canvas.Document_ObjectsDeleted -= new GH_Canvas.Document_ObjectsDeletedEventHandler(Document_ObjectsChanged);
        }

        private void Panel_MouseClick(object sender, MouseEventArgs e)
        {
            // A click outside any row still records SelectedItem, so -1 clears the orange
            // highlight. A hover index left past the end of a list rebuilt smaller selects no row.
            ClickItem = SelectedItem;
            if (SelectedItem < 0 || SelectedItem >= items.Count)
            {
                return;
            }
            // Rounding snaps the bounds to whole pixels, and the 100 units of padding on each side
            // keep some space around the object once the view is set.
            RectangleF region = Rectangle.Round(((IGH_ActiveObject)items[SelectedItem].Obj).Attributes.Bounds);
            region.Inflate(100f, 100f);
            GH_NamedView view = new GH_NamedView(gH_Canvas.Viewport, region);
            view.SetToViewport(gH_Canvas, 200);
        }

        /// <summary>
        /// The form takes focus on hover. The hover index changes only when the pointer is over a
        /// row, so the space below the last row keeps the previous index.
        /// </summary>
        private void Panel_MouseMove(object sender, MouseEventArgs e)
        {
            if (!Focused)
            {
                Focus();
            }
            if (items == null || items.Count == 0)
            {
                SelectedItem = -1;
                return;
            }
            for (int i = 0; i <= items.Count - 1; i++)
            {
                if (items[i].Bounds.Contains(e.Location))
                {
                    SelectedItem = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Rows are laid out again on every paint so that they follow the current panel width. The
        /// hovered row is drawn last, so its grey border lines are not painted over by a
        /// neighbouring row.
        /// </summary>
        private void Panel_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            if (items == null || items.Count == 0)
            {
                return;
            }
            LayoutItems();
            e.Graphics.TextRenderingHint = GH_TextRenderingConstants.GH_SmoothText;
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            for (int i = 0; i <= items.Count - 1; i++)
            {
                if (i != SelectedItem)
                {
                    RenderItem(e.Graphics, i);
                }
            }
            if (SelectedItem >= 0)
            {
                RenderItem(e.Graphics, SelectedItem);
            }
        }

        private void LayoutItems()
        {
            if (items == null)
            {
                return;
            }
            // Rows stack with no gaps: row i spans itemHeight pixels starting at i times
            // itemHeight.
            int y = 0;
            for (int i = 0; i <= items.Count - 1; i++)
            {
                items[i].SetBounds(new Rectangle(0, y, ghBufferPanel.Width, itemHeight));
                y = items[i].Bounds.Bottom;
            }
        }

        /// <summary>
        /// Background precedence is a green blend when the object is selected on the canvas, then
        /// an orange blend on top for the clicked row, and the hovered row replaces both with the
        /// system highlight colour. Text stays at alpha 150 unless the row is clicked or hovered.
        /// </summary>
        private void RenderItem(Graphics graphics, int index)
        {
            if (index >= items.Count)
            {
                return;
            }
            IGH_ActiveObject obj = (IGH_ActiveObject)items[index].Obj;
            Color backColour = BackColor;
            Color textColour = Color.FromArgb(150, ForeColor);
            if (obj.Attributes.Selected)
            {
                backColour = GH_GraphicsUtil.BlendColour(backColour, Color.LimeGreen, 0.5);
            }
            if (index == ClickItem)
            {
                backColour = GH_GraphicsUtil.BlendColour(backColour, Color.Orange, 0.5);
                textColour = ForeColor;
            }
            if (index == SelectedItem)
            {
                backColour = GH_GraphicsUtil.ScaleColour(SystemColors.Highlight, 1d);
                textColour = ForeColor;
            }
            SolidBrush backBrush = new SolidBrush(backColour);
            SolidBrush textBrush = new SolidBrush(textColour);
            StringFormat nameFormat = new StringFormat();
            nameFormat.Alignment = StringAlignment.Near;
            nameFormat.LineAlignment = StringAlignment.Center;
            nameFormat.Trimming = StringTrimming.EllipsisCharacter;
            nameFormat.FormatFlags = StringFormatFlags.NoWrap;
            Rectangle bounds = items[index].Bounds;
            graphics.FillRectangle(backBrush, bounds);
            if (index == SelectedItem)
            {
                graphics.DrawLine(Pens.DarkGray, 0, bounds.Top, Width, bounds.Top);
                graphics.DrawLine(Pens.DarkGray, 0, bounds.Bottom, Width, bounds.Bottom);
            }
            Rectangle iconBounds = items[index].IconBounds;
            Bitmap icon = obj.Icon_24x24;
            if (icon == null)
            {
                // A blank bitmap stands in for objects without an icon, so RenderIcon draws an
                // empty square.
                icon = new Bitmap(Global_Proc.UiAdjust(24), Global_Proc.UiAdjust(24));
            }
            RenderIcon(graphics, iconBounds, icon);
            Rectangle nameBounds = items[index].NameBounds;
            nameBounds.Inflate(-2, -1);
            string nickName = obj.NickName;
            string name = obj.Name;
            // Only the name is shown when the nickname is empty or differs from it only in letter
            // case; otherwise both are passed to a two-argument format.
            if (string.IsNullOrEmpty(nickName) || string.Equals(nickName, name, StringComparison.OrdinalIgnoreCase))
            {
                graphics.DrawString(string.Format(GetString(16682), name), Font, textBrush, nameBounds, nameFormat);
            }
            else
            {
                graphics.DrawString(string.Format(GetString(16692), name, nickName), Font, textBrush, nameBounds, nameFormat);
            }
            string time;
            Color timeColour;
            GetTimeInfo(obj, out time, out timeColour);
            SolidBrush timeBrush = new SolidBrush(timeColour);
            StringFormat timeFormat = new StringFormat();
            timeFormat.Alignment = StringAlignment.Far;
            timeFormat.LineAlignment = StringAlignment.Center;
            timeFormat.FormatFlags = StringFormatFlags.NoWrap;
            Rectangle timeBounds = items[index].TimeBounds;
            timeBounds.Inflate(-2, -1);
            // GetTimeInfo returns empty text for objects with no recorded time or when there is no
            // document, and then no time is drawn.
            if (!string.IsNullOrEmpty(time))
            {
                graphics.DrawString(string.Format(GetString(16682), time), Font, timeBrush, timeBounds, timeFormat);
            }
        }

        /// <summary>
        /// Draws the icon as a square whose side is the frame's smaller dimension less 4, centred
        /// in the frame. A 24 by 30 frame gives a 20 by 20 image, and the previous interpolation
        /// mode is restored afterwards.
        /// </summary>
        public void RenderIcon(Graphics graphics, RectangleF frame, Image icon)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException(GetString(16822));
            }
            if (icon == null)
            {
                return;
            }
            float iconWidth = icon.Width;
            float iconHeight = icon.Height;
            float frameWidth = frame.Width;
            float frameHeight = frame.Height;
            if (!(iconWidth > 0f && iconHeight > 0f && frameWidth > 0f && frameHeight > 0f))
            {
                return;
            }
            PointF centre = new PointF(frame.X + 0.5f * frameWidth, frame.Y + 0.5f * frameHeight);
            float width = Math.Abs(Math.Min(frameWidth, frameHeight) - 4f);
            float height = Math.Abs(Math.Min(frameWidth, frameHeight) - 4f);
            RectangleF target = new RectangleF(centre.X - 0.5f * width, centre.Y - 0.5f * height, width, height);
            InterpolationMode mode = graphics.InterpolationMode;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.DrawImage(icon, target);
            graphics.InterpolationMode = mode;
        }

        /// <summary>
        /// Builds the row's time text and its colour. For example, 1500 ms in a 3000 ms solution
        /// takes the seconds branch with a fraction of 0.5, which is coloured with the gradient's
        /// middle grip.
        /// </summary>
        private void GetTimeInfo(IGH_ActiveObject obj, out string text, out Color colour)
        {
            TimeSpan time = obj.ProcessorTime;
            if (!(time.TotalMilliseconds > 0d))
            {
                text = "";
                colour = Color.Gray;
                return;
            }
            bool hasDocument = gH_Canvas != null && gH_Canvas.Document != null && gH_Canvas.Document.ObjectCount != 0;
            if (!hasDocument)
            {
                text = "";
                colour = Color.Gray;
                return;
            }
            TimeSpan total = gH_Canvas.Document.SolutionTime;
            // A zero solution time turns a positive time into infinity, which the clamp below caps
            // at 1, that is 100 percent.
            double fraction = time.TotalMilliseconds / total.TotalMilliseconds;
            fraction = Math.Max(fraction, 0d);
            fraction = Math.Min(fraction, 1d);
            string result;
            // The unit is chosen by the largest one that is at least 1, so 90 seconds is shown in
            // minutes, as 1.5.
            if (time.TotalHours >= 1d)
            {
                result = string.Format(GetString(17066), time.TotalHours, fraction * 100d);
            }
            else if (time.TotalMinutes >= 1d)
            {
                result = string.Format(GetString(17102), time.TotalMinutes, fraction * 100d);
            }
            else if (time.TotalSeconds >= 1d)
            {
                result = string.Format(GetString(17138), time.TotalSeconds, fraction * 100d);
            }
            else
            {
                result = string.Format(GetString(17174), time.TotalMilliseconds, fraction * 100d);
            }
            text = result;
            colour = TimeGradient.ColourAt(fraction);
        }

        /// <summary>
        /// Uses the same unit thresholds as GetTimeInfo but without a percentage; RebuildItems uses
        /// it for the status line with the total solution time.
        /// </summary>
        private string FormatTime(TimeSpan time)
        {
            string text;
            if (time.TotalHours >= 1d)
            {
                text = string.Format(GetString(17208), time.TotalHours);
            }
            else if (time.TotalMinutes >= 1d)
            {
                text = string.Format(GetString(17228), time.TotalMinutes);
            }
            else if (time.TotalSeconds >= 1d)
            {
                text = string.Format(GetString(17248), time.TotalSeconds);
            }
            else
            {
                text = string.Format(GetString(17268), time.TotalMilliseconds);
            }
            return text;
        }

        /// <summary>
        /// Maps a share of solution time from 0 to 1 to grey through orange to red-orange; a new
        /// gradient is built on each access.
        /// </summary>
        private static GH_Gradient TimeGradient
        {
            get
            {
                GH_Gradient gradient = new GH_Gradient();
                gradient.AddGrip(0d, Color.FromArgb(80, 80, 80));
                gradient.AddGrip(0.5, Color.FromArgb(255, 155, 0));
                gradient.AddGrip(1d, Color.FromArgb(255, 50, 0));
                return gradient;
            }
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            RebuildItems();
        }

        /// <summary>
        /// Only digits and backspace can be typed, so no decimal point or minus sign can be
        /// entered; text that fails to parse counts as 0 in RebuildItems.
        /// </summary>
        private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar != '\b' && (e.KeyChar < '0' || e.KeyChar > '9'))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The list shrinks to zero height. RebuildItems has already cleared items, so the canvas
        /// redraw paints no ring.
        /// </summary>
        private void ShowEmpty()
        {
            ghBufferPanel.Height = 0;
            panel1.BackgroundImageLayout = ImageLayout.Center;
            Instances.RedrawCanvas();
        }

        /// <summary>
        /// Rebuilds the rows from scratch: it updates the status line, reads the bounds, keeps the
        /// objects that match, sorts them by time and resizes the panel.
        /// </summary>
        private void RebuildItems()
        {
            items.Clear();
            if (gH_Canvas != null && gH_Canvas.Document != null && gH_Canvas.Document.ObjectCount != 0)
            {
                UI_label.Text = GetString(17286) + FormatTime(gH_Canvas.Document.SolutionTime);
            }
            if (gH_Canvas == null || !gH_Canvas.IsDocument)
            {
                ShowEmpty();
                return;
            }
            double minimum;
            double maximum;
            // A failed parse leaves 0. A maximum of 0 or less means no upper limit, so with both
            // boxes empty every object with a time above 0 ms is kept. The bounds are exclusive:
            // min 5 keeps only times above 5 ms.
            double.TryParse(textBox1.Text, out minimum);
            double.TryParse(textBox2.Text, out maximum);
            if (maximum <= 0d)
            {
                maximum = double.MaxValue;
            }
            List<IGH_ActiveObject> objects = new List<IGH_ActiveObject>();
            List<double> times = new List<double>();
            foreach (IGH_ActiveObject obj in gH_Canvas.Document.ActiveObjects())
            {
                // Objects whose name or nickname equals the looked-up text are left out of the
                // list.
                if (obj.Name != GetString(16842) && obj.NickName != GetString(16842))
                {
                    double time = obj.ProcessorTime.TotalMilliseconds;
                    if (time > minimum && time < maximum)
                    {
                        objects.Add(obj);
                        times.Add(time);
                    }
                }
            }
            IGH_ActiveObject[] sorted = objects.ToArray();
            double[] keys = times.ToArray();
            if (sorted == null || sorted.Length == 0)
            {
                ShowEmpty();
                return;
            }
            // Sorts the objects by their matching times in ascending order; the reversal then puts
            // the slowest first.
            Array.Sort(keys, sorted);
            sorted = Enumerable.Reverse(sorted).ToArray();
            foreach (IGH_ActiveObject obj in sorted)
            {
                items.Add(new Profiler_Item(obj));
            }
            LayoutItems();
            // One spare row of height below the last row; with three rows of 30 pixels the panel
            // would be 120 high, and the scrolling host panel1 adapts to that height.
            ghBufferPanel.Height = items[items.Count - 1].Bounds.Bottom + itemHeight;
            ghBufferPanel.Invalidate();
            Instances.RedrawCanvas();
        }

        private void ProfilerSortForm_Load(object sender, EventArgs e)
        {
            // Starting with no hovered row keeps the highlight off until the mouse moves over a
            // row.
            SelectedItem = -1;
            RebuildItems();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Three table rows: a 24 pixel filter row (minimum box, label, maximum box), the scrolling
        /// list, and a 24 pixel status line. The two boxes share the same handlers, and
        /// ghBufferPanel is docked to the top of the auto-scrolling panel1 so that setting its
        /// Height drives scrolling.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.textBox1 = new TextBox();
            this.label1 = new Label();
            this.textBox2 = new TextBox();
            this.panel1 = new Panel();
            this.ghBufferPanel = new Grasshopper.GUI.GH_DoubleBufferedPanel();
            this.UI_label = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 30f));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            this.tableLayoutPanel1.Controls.Add(this.textBox1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBox2, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.UI_label, 0, 2);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = GetString(16894);
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24f));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24f));
            this.tableLayoutPanel1.Size = new Size(234, 311);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // textBox1
            // 
            this.textBox1.Dock = DockStyle.Fill;
            this.textBox1.Location = new Point(3, 3);
            this.textBox1.Name = GetString(17304);
            this.textBox1.Size = new Size(96, 21);
            this.textBox1.TabIndex = 0;
            this.textBox1.TextAlign = HorizontalAlignment.Center;
            this.textBox1.TextChanged += new EventHandler(this.TextBox_TextChanged);
            this.textBox1.KeyPress += new KeyPressEventHandler(this.TextBox_KeyPress);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = DockStyle.Fill;
            this.label1.Location = new Point(105, 0);
            this.label1.Name = GetString(13546);
            this.label1.Size = new Size(24, 24);
            this.label1.TabIndex = 2;
            this.label1.Text = GetString(17324);
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // textBox2
            // 
            this.textBox2.Dock = DockStyle.Fill;
            this.textBox2.Location = new Point(135, 3);
            this.textBox2.Name = GetString(16932);
            this.textBox2.Size = new Size(96, 21);
            this.textBox2.TabIndex = 1;
            this.textBox2.TextAlign = HorizontalAlignment.Center;
            this.textBox2.TextChanged += new EventHandler(this.TextBox_TextChanged);
            this.textBox2.KeyPress += new KeyPressEventHandler(this.TextBox_KeyPress);
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.tableLayoutPanel1.SetColumnSpan(this.panel1, 3);
            this.panel1.Controls.Add(this.ghBufferPanel);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(3, 27);
            this.panel1.Name = GetString(14990);
            this.panel1.Size = new Size(228, 257);
            this.panel1.TabIndex = 3;
            // 
            // ghBufferPanel
            // 
            this.ghBufferPanel.Dock = DockStyle.Top;
            this.ghBufferPanel.Location = new Point(0, 0);
            this.ghBufferPanel.Name = GetString(16952);
            this.ghBufferPanel.Size = new Size(209, 277);
            this.ghBufferPanel.TabIndex = 4;
            this.ghBufferPanel.Paint += new PaintEventHandler(this.Panel_Paint);
            this.ghBufferPanel.MouseClick += new MouseEventHandler(this.Panel_MouseClick);
            this.ghBufferPanel.MouseMove += new MouseEventHandler(this.Panel_MouseMove);
            // 
            // UI_label
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.UI_label, 3);
            this.UI_label.Dock = DockStyle.Fill;
            this.UI_label.Location = new Point(3, 287);
            this.UI_label.Name = GetString(13580);
            this.UI_label.Size = new Size(228, 24);
            this.UI_label.TabIndex = 5;
            this.UI_label.Text = GetString(17332);
            this.UI_label.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // ProfilerSortForm
            // 
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new Size(234, 311);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = prisaTor_Res.prisaTorLOGO_CL;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(250, 39);
            this.Name = GetString(17356);
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = GetString(17392);
            this.Load += new EventHandler(this.ProfilerSortForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The setter unhooks the previous canvas before replacing it, so no handlers stay on a
        /// canvas the form no longer shows. It then hooks the new canvas and rebuilds the rows at
        /// once.
        /// </summary>
        public GH_Canvas Canvas
        {
            get
            {
                return gH_Canvas;
            }
            set
            {
                if (gH_Canvas != null)
                {
                    UnhookCanvas();
                    gH_Canvas = null;
                }
                gH_Canvas = value;
                HookCanvas();
                RebuildItems();
            }
        }

        private partial class Profiler_Item
        {
            /// <summary>
            /// Holds the listed object as object; every reader casts it to IGH_ActiveObject.
            /// </summary>
            public readonly object Obj;
            /// <summary>
            /// Full row rectangle in panel coordinates, used for hit testing in Panel_MouseMove and
            /// for the row background; IconBounds, NameBounds and TimeBounds are the areas within
            /// the row that RenderItem draws into.
            /// </summary>
            public Rectangle Bounds;
            public Rectangle IconBounds;
            public Rectangle NameBounds;
            public Rectangle TimeBounds;

            public Profiler_Item(IGH_ActiveObject obj)
            {
                Obj = obj;
            }
        }
    }
}
