/*
 * Adds a toolbar toggle to the Grasshopper canvas that, while on, lets the user hold Alt and
 * left-drag a box to cut every wire the box touches. Switching it on saves the state in
 * Grasshopper settings and hooks the canvas key, mouse and background-paint events; switching it
 * off unhooks them. Alt arms the tool and mouse down stores a start point in canvas space. Mouse
 * move then grows a rectangle that the paint handler fills in red. Mouse up intersects each wire
 * curve with that rectangle, records one undo event, removes the sources that were hit and
 * re-solves the document once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Plugin;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Grasshopper.Kernel.Parameters;

using Grasshopper.GUI.Gradient;
using System.Drawing.Drawing2D;

using GH_IO.Serialization;
using GH_IO.Types;
using Grasshopper;

namespace prisaTor.ZalveTor
{
    /// <summary>
    /// A ToolStripButton whose Checked state mirrors isActive; every canvas handler below checks
    /// isActive first, so they do nothing while the button is off.
    /// </summary>
    public class DeleteWireButton : ToolStripButton
    {
        /// <summary>
        /// Canvas taken from Grasshopper.Instances.ActiveCanvas at construction; used for cursors,
        /// viewport conversion, painting and refreshes.
        /// </summary>
        GH_Canvas creator;
        /// <summary>
        /// Target cell size read by CellCentres; the grid step is this value times the square root
        /// of 2.
        /// </summary>
        int _Order;
        bool isActive;
        /// <summary>
        /// True only while Alt is held without Shift or Control; mouse down and mouse up only act
        /// on a drag when this is set.
        /// </summary>
        private bool armed;
        /// <summary>
        /// Current selection rectangle in canvas coordinates; Rectangle.Empty means nothing is
        /// drawn and nothing is cut.
        /// </summary>
        private Rectangle box;
        /// <summary>
        /// Canvas-space point where the left button went down while armed; one corner of box.
        /// </summary>
        private PointF dragStart;
        /// <summary>
        /// Only read by PaintBoxWithOutline, where Crossing gives the outline a 2-2 dash.
        /// </summary>
        private GH_PickBox pickBox;
        private bool dragging;

        static DeleteWireButton()
        {
            prisaTor.Serialization.WrapperAdapterDeSerializer.PopAuthentication();
            dorraVan.Containers.MappingList.kLjw4iIsCLsZtxc4lksN0j();
        }

        public DeleteWireButton()
        {
            // InitializeButton ends in SetActive, which may hook canvas events at once, so creator
            // must be set there before any handler runs.
            InitializeButton();
            Load();
            MouseDown += OnButtonMouseDown;
        }
        void Load()
        {
        }
        void InitializeButton()
        {
            // Captured once; SetActive and the handlers rely on it being non-null.
            creator = Grasshopper.Instances.ActiveCanvas;
            // 按钮文字
            Text = (string)ReflectDecorator(832);
            this.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            this.Image = (Image)RevertPrototype();
            ToolTipText = (string)ReflectDecorator(6850);
            Checked = false;
            isActive = false;
            this.Padding = new Padding(1, 1, 1, 1);
            // The saved setting is compared with the same string that SetActive stores when
            // switching on, so the tool comes back in the state it was last left in.
            bool setup = Grasshopper.Instances.Settings.GetValue((string)ReflectDecorator(7132), (string)ReflectDecorator(478)) == (string)ReflectDecorator(3736);
            SetActive(setup);
        }
        void SetActive(bool active)
        {
            if (active)
            {
                this.Image = (Image)ExcludeDecorator();
                ToolTipText = (string)ReflectDecorator(7168);
                isActive = true;
                Checked = true;
                Grasshopper.Instances.Settings.SetValue((string)ReflectDecorator(7132), (string)ReflectDecorator(3736));

                // Each handler is removed before it is added so that repeated SetActive(true)
                // calls never register it twice and never fire it twice per event.
                creator.CanvasPaintBackground -= Canvas_PaintBackground;
                creator.CanvasPaintBackground += Canvas_PaintBackground;

                Grasshopper.Instances.ActiveCanvas.KeyDown -= Canvas_KeyDown;
                Grasshopper.Instances.ActiveCanvas.KeyDown += Canvas_KeyDown;
                Grasshopper.Instances.ActiveCanvas.KeyUp -= Canvas_KeyUp;
                Grasshopper.Instances.ActiveCanvas.KeyUp += Canvas_KeyUp;

                Grasshopper.Instances.ActiveCanvas.MouseUp -= Canvas_MouseUp;
                Grasshopper.Instances.ActiveCanvas.MouseUp += Canvas_MouseUp;
                Grasshopper.Instances.ActiveCanvas.MouseDown -= Canvas_MouseDown;
                Grasshopper.Instances.ActiveCanvas.MouseDown += Canvas_MouseDown;
                Grasshopper.Instances.ActiveCanvas.MouseMove -= Canvas_MouseMove;
                Grasshopper.Instances.ActiveCanvas.MouseMove += Canvas_MouseMove;
            }

            else
            {
                this.Image = (Image)RevertPrototype();
                ToolTipText = (string)ReflectDecorator(6850);
                isActive = false;
                Checked = false;
                Grasshopper.Instances.Settings.SetValue((string)ReflectDecorator(7132), (string)ReflectDecorator(478));
                // Clears any delete cursor left attached while the tool was armed.
                Grasshopper.Instances.CursorServer.ResetCursor(creator);

                creator.CanvasPaintBackground -= Canvas_PaintBackground;

                Grasshopper.Instances.ActiveCanvas.KeyDown -= Canvas_KeyDown;
                Grasshopper.Instances.ActiveCanvas.KeyUp -= Canvas_KeyUp;
                Grasshopper.Instances.ActiveCanvas.MouseUp -= Canvas_MouseUp;
                Grasshopper.Instances.ActiveCanvas.MouseDown -= Canvas_MouseDown;
                Grasshopper.Instances.ActiveCanvas.MouseMove -= Canvas_MouseMove;
            }

        }

        void OnButtonMouseDown(object instance, MouseEventArgs vis)
        {
            bool flag = vis.Button == MouseButtons.Left;
            if (flag)
            {
                // Only the left button toggles; the new Checked value drives SetActive, which also
                // keeps isActive in step.
                this.Checked = !this.Checked;
                SetActive(this.Checked);
            }
        }



        void Canvas_KeyDown(object v, KeyEventArgs pol)
        {
            if (this.isActive)
            {
                // Any key press first disarms, so only a press with Alt alone held (no Shift, no
                // Control) arms the tool.
                this.armed = false;
                bool flag2 = pol.Shift != true && pol.Control != true && pol.Alt == true;
                if (flag2)
                {
                    this.armed = true;
                    Grasshopper.Instances.CursorServer.AttachCursor(this.creator, (string)ReflectDecorator(7448));
                }
            }
        }

        private void Canvas_KeyUp(object setup, KeyEventArgs b)
        {
            if (this.isActive)
            {
                // Releasing any key, Alt included, disarms; a drag stops cutting once Alt is let
                // go before the mouse button.
                this.armed = false;
            }
        }

        private void Canvas_MouseDown(object init, MouseEventArgs caller)
        {
            // Each press clears the previous box and drag, so a fresh drag always starts from an
            // empty selection.
            this.box = Rectangle.Empty;
            this.dragging = false;
            // Converts the control-space mouse position to canvas space, so dragStart matches the
            // canvas coordinates that box uses.
            GH_CanvasMouseEvent e = new GH_CanvasMouseEvent(this.creator.Viewport, caller);
            if (this.isActive)
            {
                if (this.armed)
                {
                    Grasshopper.Instances.CursorServer.AttachCursor(this.creator, (string)ReflectDecorator(7448));
                    bool flag2 = caller.Button == MouseButtons.Left;
                    if (flag2)
                    {
                        this.dragStart = e.CanvasLocation;
                        this.dragging = true;
                    }
                }
            }
        }

        private void Canvas_MouseUp(object last, MouseEventArgs visitor)
        {
            if (!this.isActive)
            {
                return;
            }

            Dictionary<string, IGH_Param[]> results_Repose = new Dictionary<string, IGH_Param[]>();
            Dictionary<string, IGH_Param> reponseList = new Dictionary<string, IGH_Param>();
            Grasshopper.Instances.CursorServer.ResetCursor(this.creator);
            // The box's canvas-space edges become a planar surface on World XY, so the wire curves
            // and the selection can be intersected in the same 2D coordinates.
            Interval intervalX = new Interval((double)this.box.Left, (double)this.box.Right);
            Interval intervalY = new Interval((double)this.box.Top, (double)this.box.Bottom);
            PlaneSurface planeSurface = new PlaneSurface(Plane.WorldXY, intervalX, intervalY);
            this.dragging = false;

            bool flag2 = visitor.Button == MouseButtons.Left && this.armed;
            if (flag2)
            {
                //Wire刪除功能
                Dictionary<Curve, IGH_Param[]> results = CustomWireFunction.FindWireParam();
                Curve[] wire_curve = results.Keys.ToArray();

                for (int j = 0; j < results.Count; j++)
                {
                    Curve pPath = wire_curve[j];
                    Curve[] res1 = null;
                    Point3d[] res2 = null;

                    // Tolerance 1.0 is in canvas units; any overlap curve returned counts as a hit
                    // on that wire.
                    bool flag3 = Intersection.CurveBrep(pPath, planeSurface.ToBrep(), 1.0, out res1, out res2);
                    if (flag3 && res1 != null && res1.Length != 0)
                    {
                        // Keys and Values of the same unchanged Dictionary enumerate in matching
                        // order, so index j picks the pair that belongs to wire_curve[j].
                        IGH_Param[] thisProject = results.Values.ToArray()[j];

                        string QueryCode = thisProject[0].InstanceGuid.ToString();
                        // The key joins the two parameter GUIDs, so each wire is stored once per
                        // pair.
                        string OriginalKey = String.Concat(QueryCode, (string)ReflectDecorator(7478), thisProject[1].InstanceGuid.ToString());

                        results_Repose.Add(OriginalKey, thisProject);
                        // reponseList keeps each affected parameter once, keyed by its GUID, even
                        // when several of its wires are cut.
                        if (!reponseList.ContainsKey(QueryCode))
                        {
                            reponseList.Add(QueryCode, thisProject[0]);
                        }
                    }
                }
            }

            // Clearing box before Refresh removes the red rectangle at once, whether or not
            // anything was cut.
            this.box = Rectangle.Empty;
            this.creator.Refresh();

            if (results_Repose != null && results_Repose.Count != 0)
            {
                // The undo record is taken before any RemoveSource call, so undo restores the
                // wiring as it was before the cut.
                Grasshopper.Instances.ActiveCanvas.Document.UndoUtil.RecordWireEvent((string)ReflectDecorator(7484), reponseList.Values);

                // DestroyDecorator returns results_Repose.Count, so each collected pair is
                // disconnected once.
                for (int result = 0; result < DestroyDecorator(results_Repose); result++)
                {
                    IGH_Param[] customSearching = results_Repose.Values.ToArray()[result];
                    customSearching[0].RemoveSource(customSearching[1]);
                }

                // After the cuts, each recipient parameter is expired once, in turn on the UI thread,
                // without triggering its own recompute, then one NewSolution call re-runs the
                // document once for the whole batch.
                foreach (var recipient in reponseList.Values)
                {
                    recipient.ExpireSolution(false);
                }
                Grasshopper.Instances.ActiveCanvas.Document.NewSolution(false);
            }
        }

        private void Canvas_MouseMove(object first, MouseEventArgs cust)
        {
            GH_CanvasMouseEvent e = new GH_CanvasMouseEvent(this.creator.Viewport, cust);
            if (!this.isActive)
            {
                this.creator.Refresh();
                return;
            }

            // The box is rebuilt on each move; without both armed and dragging it stays empty and
            // nothing is painted.
            this.box = Rectangle.Empty;
            if (this.armed)
            {
                Grasshopper.Instances.CursorServer.AttachCursor(this.creator, (string)ReflectDecorator(7448));
                if (this.dragging)
                {
                    this.creator.Invalidate();
                    // The union of two zero-size rectangles gives a normalised box whatever the
                    // drag direction: start (50,40) and current (20,70) give X=20, Y=40, width 30,
                    // height 30.
                    this.box = Rectangle.Union(new Rectangle(System.Drawing.Point.Round(this.dragStart), new Size(0, 0)), new Rectangle(System.Drawing.Point.Round(e.CanvasLocation), new Size(0, 0)));

                    bool flag4 = cust.X < this.dragStart.X;
                    if (flag4)
                    {
                        this.pickBox = GH_PickBox.Crossing;
                    }
                    else
                    {
                        this.pickBox = GH_PickBox.Crossing;
                    }
                }
            }
            else
            {
                this.box = Rectangle.Empty;
            }

            this.creator.Refresh();
        }

        private void Canvas_PaintBackground(GH_Canvas res)
        {
            // Both sides zero means Rectangle.Empty or an unmoved click; nothing is filled then.
            bool empty = this.box.Width == 0 && this.box.Height == 0;
            if (!empty)
            {
                //长按背景颜色
                SolidBrush brush = new SolidBrush(Color.FromArgb(150, 255, 0, 0));
                // Drawn during background paint, in canvas coordinates, so the translucent red box
                // sits under the components and wires.
                this.creator.Graphics.FillRectangle(brush, this.box);
                brush.Dispose();
            }
        }

        void PaintBoxWithOutline(GH_Canvas setup)
        {
            bool empty = this.box.Width == 0 && this.box.Height == 0;
            if (!empty)
            {
                //长按背景颜色
                SolidBrush brush = new SolidBrush(Color.FromArgb(50, 255, 0, 0));
                creator.Graphics.FillRectangle(brush, box);
                brush.Dispose();

                //白色虚线边框设置
                Pen pen = new Pen(Color.White, 1f);
                if (this.pickBox == GH_PickBox.Crossing)
                {
                    pen.DashPattern = new float[] { 2f, 2f };
                }
                creator.Graphics.SmoothingMode = SmoothingMode.None;
                // The box is projected into control pixels and drawn with the transform reset, so
                // the 1-pixel dashed outline keeps its width at any zoom; the viewport transform
                // is then applied again so later canvas drawing is not shifted.
                Rectangle composer = Rectangle.Round(creator.Viewport.ProjectRectangle(box));
                creator.Graphics.ResetTransform();
                creator.Graphics.DrawRectangle(pen, composer);
                creator.Viewport.ApplyTransformation(creator.Graphics);
                pen.Dispose();
            }
        }
        List<PointF> CellCentres(Rectangle last)
        {
            int a, b;
            // a and b count how many whole steps of _Order times the square root of 2 fit across
            // and down; the grid then has a+1 by b+1 cells.
            a = (int)Math.Floor(last.Width / (_Order * Math.Sqrt(2d)));
            b = (int)Math.Floor(last.Height / (_Order * Math.Sqrt(2d)));
            // h and v are half a cell, so odd multipliers 1, 3, 5 … land on cell centres: width
            // 100 and _Order 10 give a=7, h=6.25 and x offsets 6.25, 18.75 … 93.75.
            float h = (float)last.Width / (float)(2 * (a + 1));
            float v = (float)last.Height / (float)(2 * (b + 1));
            List<PointF> PointF = new List<PointF>();
            // Outer loop over columns, inner over rows, so the points come out column by column,
            // (a+1)*(b+1) in all.
            for (int i = 1; i < 2 * (a + 1); i += 2)
            {
                for (int j = 1; j < 2 * (b + 1); j += 2)
                {

                    var originPos = new PointF((float)(last.X + h * i),
                                               (float)(last.Y + v * j));
                    PointF.Add(originPos);
                }
            }

            return PointF;
        }

        internal static Object RevertPrototype()
        {
            return dorraVan.prisaTor_Res.prisaTor_DeleteWireOff;
        }

        internal static Object ReflectDecorator(int res_Ptr)
        {
            return (
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(res_Ptr)
                );
        }


        internal static Object ExcludeDecorator()
                =>
                dorraVan.prisaTor_Res.prisaTor_DeleteWireOn;


        /// <summary>
        /// Casts its argument to the result dictionary used in Canvas_MouseUp and returns its entry
        /// count; any other type throws InvalidCastException.
        /// </summary>
        internal static int DestroyDecorator(Object b) => ((Dictionary<String, IGH_Param[]>)b).Count;
    }

}
