/*
 * Docks a Rhino view inside the Grasshopper document editor, toggled from a toolbar button. A left
 * click creates a named Rhino view and moves its window into a left-docked panel with a splitter
 * beside the editor's canvas. The window's title bar and sizing border are removed. The on/off
 * state is stored in the active document's string table, so the constructor restores it. Resize
 * handlers keep the panel width as a ratio of the editor width, and the view window follows the
 * panel. A right click instead opens a separate, centred, topmost view window.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Grasshopper;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects.Tables;
using prisaTor.Serialization;

namespace prisaTor.ZalveTor
{
    public class CustomViewportButton : ToolStripButton
    {
        /// <summary>
        /// Win32 style-access index and style bits: the sizing border and the title bar, cleared
        /// from the embedded view's window.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const long WS_THICKFRAME = 0x00040000L;
        private const long WS_CAPTION = 0x00C00000L;

        /// <summary>
        /// Tracks maximize transitions of the editor, so OnPanelResize can skip the resize that
        /// maximizing triggers.
        /// </summary>
        private bool wasMaximized;
        private RhinoView view;

        /// <summary>
        /// Panel width as a fraction of the editor's first child width minus the 4-pixel splitter,
        /// starting at 0.3 and kept at or below 1.
        /// </summary>
        private double widthRatio;
        /// <summary>
        /// Handle of the embedded view; zero until EmbedView runs, and ResizeView does nothing
        /// while it is zero.
        /// </summary>
        private IntPtr viewHandle;

        private Panel viewPanel;
        private Splitter splitter;


        public bool isActive;


        #region user32.dll
        [DllImport("user32.dll", EntryPoint = "GetParent", ExactSpelling = true, CharSet = CharSet.Auto)]
        internal static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "SetParent", ExactSpelling = true, CharSet = CharSet.Auto)]
        internal static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos", CharSet = CharSet.Auto)]
        internal static extern int SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, int flags);


        [DllImport("user32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", EntryPoint = "PostMessage", SetLastError = true)]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        #endregion

        #region Grans
        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern long SetWindowLong(IntPtr hWnd, int nIndex, long dwNewLong);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern long GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "ShowWindow", CharSet = CharSet.Auto)]
        private static extern bool ShowWindow(IntPtr hWnd, short nCmdShow);


        [DllImport("user32.dll", EntryPoint = "FindWindowA")]
        public static extern IntPtr FindWindowA(string lpClassName, string lpWindowName);

        /// <summary>
        /// Fills a Rect, whose four ints match the Win32 RECT layout.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowRect", SetLastError = true)]
        public static extern IntPtr GetWindowRect(IntPtr lpClassName, ref Rect lpWindowName);

        #endregion


        static CustomViewportButton()
        {
            WrapperAdapterDeSerializer.PopAuthentication();
        }

        /// <summary>
        /// The panel and splitter must exist before InitializeButton, because it may call
        /// SetActive, which adds or removes them.
        /// </summary>
        public CustomViewportButton()
        {
            wasMaximized = false;
            widthRatio = 0.3;

            Panel viewPanel = new Panel();
            viewPanel.Name = GetString(3152);
            viewPanel.Dock = DockStyle.Left;
            this.viewPanel = viewPanel;

            Splitter splitter = new Splitter();
            splitter.Name = GetString(3184);
            splitter.Dock = DockStyle.Left;
            splitter.Width = 4;
            this.splitter = splitter;

            isActive = false;

            InitializeButton();
            Load();
            MouseDown += HandleMouseDown;
            RhinoDoc.CloseDocument += OnCloseDocument;
        }

        private static string GetString(int id)
        {
            return WrapperAdapterDeSerializer.VisitAuthentication(id);
        }

        /// <summary>
        /// Every lookup and every add or remove of the panel, splitter and canvas goes through the
        /// first child control of the document editor.
        /// </summary>
        private static Control.ControlCollection EditorControls
        {
            get { return Instances.DocumentEditor.Controls[0].Controls; }
        }

        /// <summary>
        /// Searches all descendants by name and returns the first match, or null.
        /// </summary>
        private static Control FindEditorControl(string name)
        {
            return EditorControls.Find(name, true).FirstOrDefault();
        }

        /// <summary>
        /// Drops the view reference first, so a later activation creates a fresh view instead of
        /// reusing the closed document's view.
        /// </summary>
        private void OnCloseDocument(object sender, DocumentEventArgs e)
        {
            vv = null;
            SetActive(false);
        }

        private void InitializeButton()
        {
            Name = GetString(250);
            ImageScaling = ToolStripItemImageScaling.SizeToFit;
            Image = dorraVan.prisaTor_Res.prisaTor_CustomViewport;
            ToolTipText = GetString(3222);
            Padding = new Padding(1, 1, 1, 1);

            // Restores the state from the document: active only if the stored value equals the
            // "on" string that SetActive writes.
            bool wasActive = RhinoDoc.ActiveDoc.Strings.GetValue(GetString(3696)) == GetString(3736);
            SetActive(wasActive);
        }

        private void Load()
        {
        }


        /// <summary>
        /// When turning off, the panel and splitter are only detached, and the view is kept.
        /// Turning on again reuses the view unless it is null or has an empty viewport id.
        /// </summary>
        private void SetActive(bool active)
        {
            if (!active)
            {
                Image = dorraVan.prisaTor_Res.prisaTor_CustomViewport;
                ToolTipText = GetString(3222);
                isActive = false;
                Checked = false;
                RhinoDoc.ActiveDoc.Strings.SetString(GetString(3696), GetString(478));
                DetachPanels();
                return;
            }

            Image = dorraVan.prisaTor_Res.prisaTor_CustomViewport;
            ToolTipText = GetString(3748);
            isActive = true;
            Checked = true;
            RhinoDoc.ActiveDoc.Strings.SetString(GetString(3696), GetString(3736));

            bool viewMissing = vv == null || vv.ActiveViewportID == Guid.Empty;
            if (viewMissing)
            {
                EmbedView();
                viewPanel.Width = Convert.ToInt32(Instances.ActiveCanvas.Width * widthRatio);

                // Removing the canvas and adding it back moves it to the end of the collection.
                // This fixes its place in the docking order relative to the newly added panel and
                // splitter.
                Control canvas = FindEditorControl(GetString(2442));
                EditorControls.Add(splitter);
                EditorControls.Add(viewPanel);
                EditorControls.Remove(canvas);
                EditorControls.Add(canvas);
            }

            // Runs on both paths. It adds only the pieces that are not already present by name, so
            // the splitter and panel added just above are not duplicated.
            AttachPanels();
        }


        /// <summary>
        /// Creates the view when needed, then moves the parent window of the view's handle into
        /// viewPanel.
        /// </summary>
        private void EmbedView()
        {
            string viewName = GetString(4212);
            ViewTable views = RhinoDoc.ActiveDoc.Views;
            Rectangle bounds = new Rectangle(0, 0, 500, 500);

            bool viewMissing = vv == null || vv.ActiveViewportID == Guid.Empty;
            if (viewMissing)
            {
                // A panel that is still attached means an earlier embedding exists. It is
                // detached, and any view with the same name is closed before a new one is added.
                Control panel = FindEditorControl(GetString(3152));
                if (panel != null)
                {
                    DetachPanels();
                    RhinoView oldView = views.Find(viewName, false);
                    if (oldView != null)
                        oldView.Close();
                }

                vv = views.Add(viewName, DefinedViewportProjection.Perspective, bounds, true);
                // Removing the handler before adding it keeps one subscription to the static
                // Destroy event.
                RhinoView.Destroy -= OnViewDestroyed;
                RhinoView.Destroy += OnViewDestroyed;
            }

            if (vv == null)
                return;

            vv.Maximized = true;
            views.ActiveView = vv;
            viewHandle = vv.Handle;
            // The view's parent window is the one that is moved and restyled, not the view handle
            // itself.
            SetParent(GetParent(viewHandle), viewPanel.Handle);

            long style = GetWindowLong(GetParent(viewHandle), GWL_STYLE);
            style &= ~WS_THICKFRAME;
            style &= ~WS_CAPTION;
            SetWindowLong(GetParent(viewHandle), GWL_STYLE, style);

            // Sizes the window from the panel's current width, which SetActive set to 30% of the
            // canvas width on first embedding.
            ResizeView(false);
            // Each handler is removed before it is added, so a view embedded again after the last
            // one was destroyed or its document closed keeps one subscription per event.
            viewPanel.Resize -= OnPanelResize;
            viewPanel.Resize += OnPanelResize;
            Instances.DocumentEditor.ResizeBegin -= OnEditorResizeBegin;
            Instances.DocumentEditor.ResizeBegin += OnEditorResizeBegin;
            Instances.DocumentEditor.Resize -= OnEditorResize;
            Instances.DocumentEditor.Resize += OnEditorResize;
            Instances.DocumentEditor.ResizeEnd -= OnEditorResizeEnd;
            Instances.DocumentEditor.ResizeEnd += OnEditorResizeEnd;
        }



        /// <summary>
        /// Reacts only when the destroyed view has the same viewport id as the embedded view. It
        /// then unsubscribes and switches the button off, which detaches the panels.
        /// </summary>
        private void OnViewDestroyed(object sender, ViewEventArgs e)
        {
            if (vv == null)
                return;

            if (e.View.ActiveViewportID != vv.ActiveViewportID)
                return;

            RhinoView.Destroy -= OnViewDestroyed;
            vv = null;
            SetActive(false);
        }

        private void AttachPanels()
        {
            if (viewPanel == null || splitter == null)
                return;

            Control panel = FindEditorControl(GetString(3152));
            Control existingSplitter = FindEditorControl(GetString(3184));
            Control canvas = FindEditorControl(GetString(2442));

            if (existingSplitter == null)
                EditorControls.Add(splitter);

            if (panel == null)
                EditorControls.Add(viewPanel);

            EditorControls.Remove(canvas);
            EditorControls.Add(canvas);
        }



        private void DetachPanels()
        {
            if (viewPanel == null || splitter == null)
                return;

            Control panel = FindEditorControl(GetString(3152));
            Control existingSplitter = FindEditorControl(GetString(3184));

            if (panel != null)
                EditorControls.Remove(panel);

            if (existingSplitter != null)
                EditorControls.Remove(existingSplitter);
        }


        /// <summary>
        /// Window size adds 16 and 39 pixels to the 500x500 view for the frame. On a 1920x1040
        /// working area: left = round(1404/2) = 702, top = round(501/2) = 250 (round-half-to-even).
        /// Math.Abs keeps the position non-negative on smaller screens.
        /// </summary>
        private void OpenFloatingView()
        {
            string viewName = GetString(4244);
            int width = 500;
            int height = 500;
            int windowWidth = width + 16;
            int windowHeight = height + 39;
            ViewTable views = RhinoDoc.ActiveDoc.Views;

            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            int left = Convert.ToInt32(Math.Abs(Math.Round(Convert.ToDouble(screen.Width - windowWidth) / 2d)));
            int top = Convert.ToInt32(Math.Abs(Math.Round(Convert.ToDouble(screen.Height - windowHeight) / 2d)));
            Rectangle bounds = new Rectangle(left, top, windowWidth, windowHeight);

            RhinoView floatingView = null;
            // A view is created only when none with this name exists. If one does, floatingView
            // stays null and the method returns without activating it.
            if (views.Find(viewName, false) == null)
            {
                // Holding exactly Shift during the click gives a Top projection instead of
                // Perspective.
                DefinedViewportProjection projection = Control.ModifierKeys == Keys.Shift
                    ? DefinedViewportProjection.Top
                    : DefinedViewportProjection.Perspective;
                floatingView = views.Add(viewName, projection, bounds, true);
            }

            if (floatingView == null)
                return;

            views.ActiveView = floatingView;
            IntPtr handle = floatingView.Handle;
            // An insert-after of -1 makes the window topmost. Flags 3 keep its current size and
            // position.
            SetWindowPos(GetParent(handle), -1, 0, 0, 0, 0, 3);
        }


        private void HandleMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Checked is flipped by hand on mouse down, and SetActive then sets it to the same
                // value.
                Checked = !Checked;
                SetActive(Checked);
            }

            if (e.Button == MouseButtons.Right)
                OpenFloatingView();
        }

        /// <summary>
        /// The panel handler is detached for the whole interactive resize, so during a drag only
        /// OnEditorResize runs and the width ratio is kept.
        /// </summary>
        private void OnEditorResizeEnd(object sender, EventArgs e)
        {
            viewPanel.Resize += OnPanelResize;
        }

        private void OnEditorResizeBegin(object sender, EventArgs e)
        {
            viewPanel.Resize -= OnPanelResize;
        }

        private void OnEditorResize(object sender, EventArgs e)
        {
            if (Instances.DocumentEditor.WindowState != FormWindowState.Minimized)
                ResizeView(true);
        }

        /// <summary>
        /// After the editor is maximized, the first panel resize only sets wasMaximized. Back in
        /// Normal state, the view is resized only if no maximize was pending, and the flag is
        /// cleared. While maximized, later resizes pass through.
        /// </summary>
        private void OnPanelResize(object sender, EventArgs e)
        {
            FormWindowState state = Instances.DocumentEditor.WindowState;

            if (!wasMaximized && state == FormWindowState.Maximized)
            {
                wasMaximized = true;
                return;
            }

            if (state == FormWindowState.Normal)
            {
                if (!wasMaximized)
                    ResizeView(false);
                wasMaximized = false;
                return;
            }

            if (wasMaximized && state != FormWindowState.Minimized)
                ResizeView(false);
        }

        public RhinoView vv
        {
            get { return view; }
            set { view = value; }
        }


        /// <summary>
        /// With fitToEditor true, the width comes from the ratio. For example, an editor child 1004
        /// pixels wide leaves 1000, so the panel becomes 300. With it false, the panel width is
        /// kept and the ratio is recomputed: 250 of 1000 gives 0.25.
        /// </summary>
        private void ResizeView(bool fitToEditor)
        {
            if (viewHandle == IntPtr.Zero)
                return;

            int width;
            if (fitToEditor)
            {
                int available = Instances.DocumentEditor.Controls[0].Width - 4;
                width = Convert.ToInt32(available * widthRatio);
                if (width > available)
                    width = available;
                if (width <= 0)
                    width = 0;
                viewPanel.Width = width;
            }
            else
            {
                width = viewPanel.Width;
                double ratio = (double)viewPanel.Width / (double)(Instances.DocumentEditor.Controls[0].Width - 4);
                // A ratio above 1 is clamped to 1. A negative ratio leaves the previous widthRatio
                // unchanged.
                if (ratio > 1d)
                    widthRatio = 1d;
                else if (!(ratio < 0d))
                    widthRatio = ratio;
            }

            // Resizes the reparented parent window to fill the panel at its origin.
            SetWindowPos(GetParent(viewHandle), 0, 0, 0, width, viewPanel.Height, 32u);

            if (vv == null)
                return;

            // The view's own size and maximized state are set again after its parent window is
            // resized.
            vv.Size = new Size(width, viewPanel.Height);
            vv.Maximized = true;
        }

        public struct Rect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
    }
}
