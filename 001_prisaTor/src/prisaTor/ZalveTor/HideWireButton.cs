/*
 * Turns a tool strip button into an on/off mode for the Grasshopper canvas: while it is on, the
 * user drags a rectangle and every wire crossing it is set to hidden or faint display, with an
 * undo record. SetActive switches the mode: it picks the icon and text for the current hide/fade
 * choice and attaches or detaches the canvas key, mouse and background-paint handlers. Once the
 * mode is on, a key press arms the drag and Canvas_MouseDown records the start point.
 * Canvas_MouseMove then grows the shared box, Canvas_PaintBackground fills it, and Canvas_MouseUp
 * intersects each wire curve with it and changes the matched params. The handlers talk only
 * through the instance fields isActive, armed, dragging, box and dragStart, so Canvas_KeyDown must
 * arm before a press can start a drag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms.Design;
using Grasshopper.Kernel;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Undo;
using Grasshopper.Kernel.Undo.Actions;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using GH_IO.Serialization;


namespace prisaTor.ZalveTor
{
    /// <summary>
    /// Holds the per-button drag state in instance fields, plus one static field and a group of
    /// static helpers used by the instance code.
    /// </summary>
    public class HideWireButton : ToolStripButton
    {
        //=============================================================
        #region
        //Constructor
        public HideWireButton() 
        {
            // Runs before any field is set, so whatever it prepares is ready for the resource
            // lookups made through RemoveDecorator below.
            InstantiateDecorator();
            _Canvas = TagDatabase.ResolveDatabase(TagDatabase.SetDatabase);
            // m_Publisher is read only by CellCentres, where it scales the cell size.
            m_Publisher = 6;
            isActive = false;
            // hideMode must be false before InitializeButton, because SetActive reads it there to
            // pick the starting icon and text.
            hideMode = false;
            armed = false;
            dragging = false;
            // InitializeButton ends by calling SetActive, so the button is fully set up, handlers
            // included, before this constructor returns.
            InitializeButton();
            Load();
            // OnButtonMouseDown is handed over only after the button is set up, so a click can't
            // reach SetActive before the icon and state exist.
            StructDatabase.ResolveDatabase(this, OnButtonMouseDown, StructDatabase.CheckSetter);
        }
        #endregion
        private void InitializeButton()
        {
            // Sets _Canvas again, so calling InitializeButton on its own still leaves the canvas
            // field filled.
            _Canvas = TagDatabase.ResolveDatabase(TagDatabase.SetDatabase);
            DecoratorDatabase.ResolveDatabase(this, (string)RemoveDecorator(892), DecoratorDatabase.DeleteSetter);
            ObjectDatabase.ResolveDatabase(this, ToolStripItemImageScaling.SizeToFit, ObjectDatabase.ViewSetter);
            // The faint-off icon is only a starting value; SetActive below replaces it to match
            // the mode and the stored state.
            this.Image = (Image)AddDecorator();
            DecoratorDatabase.ResolveDatabase(this, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(8200), DecoratorDatabase.OrderSetter);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.CustomizeSetter);

            isActive = false;
            hideMode = false;
            ReponseDatabase.ResolveDatabase(this, new Padding(1, 1, 1, 1), ReponseDatabase.InvokeSetter);

            // Reads the starting state through the keys RemoveDecorator(8612),
            // RemoveDecorator(478) and RemoveDecorator(3736), the same ones SetActive passes to
            // ClassDatabase when it turns off and on.
            bool flag = WriterDatabase.ResolveDatabase(BaseDatabase.ResolveDatabase(ExpressionDatabase.ResolveDatabase(ExpressionDatabase.CompareSetter), (string)RemoveDecorator(8612), (string)RemoveDecorator(478), BaseDatabase.AddSetter), (string)RemoveDecorator(3736), WriterDatabase.CountDatabase);
            // Applies the value read above, so the icon, text and canvas handlers agree with it
            // from the start.
            SetActive(flag);
        }
        private void Load()
        {

        }
        /// <summary>
        /// Maps state to icon: off with hide gives HideWireOff, off with fade gives FaintWireOff,
        /// on with hide gives HideWireOn, and on with fade gives FaintWireOn.
        /// </summary>
        private void SetActive(bool active)
        {
            // hideMode picks hiding (true) or fading (false); it only changes the icon and
            // text here, while the handlers read it when they apply the change.
            if (!active)
            {
                // Both the icon and the text depend on hideMode, so a right-click, which flips
                // hideMode and calls here again, refreshes both without changing isActive.
                if (hideMode)
                {
                    Image = (Image)OrderDecorator();
                    DecoratorDatabase.ResolveDatabase(this, (string)RemoveDecorator(9466), DecoratorDatabase.OrderSetter);
                }
                else
                {
                    Image = (Image)AddDecorator();
                    DecoratorDatabase.ResolveDatabase(this, (string)RemoveDecorator(9860), DecoratorDatabase.OrderSetter);
                }
                // Canvas handlers check isActive first, so clearing it here makes any event still
                // in flight a no-op.
                isActive = false;
                CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.CustomizeSetter);
                // Passes the off key pair (8612, 478), in contrast with the on branch's pair
                // (8612, 3736); InitializeButton reads the same keys at start.
                ClassDatabase.ResolveDatabase(ExpressionDatabase.ResolveDatabase(ExpressionDatabase.CompareSetter), (string)RemoveDecorator(8612), (string)RemoveDecorator(478), ClassDatabase.LogoutSetter);
                EventSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), _Canvas, EventSetter.MoveEvent);

                // Only removes the paint handler, so no selection box is drawn while the mode is
                // off.
                ViewDecorator(_Canvas, new GH_Canvas.CanvasPaintBackgroundEventHandler(Canvas_PaintBackground));
                // Each canvas handler is passed through once here, against twice in the on branch,
                // so turning the mode off leaves none of its drag handling running.
                SetterSetter.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), Canvas_KeyDown, SetterSetter.AddEvent);
                SetterSetter.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), Canvas_KeyUp, SetterSetter.DeleteEvent);
                StructDatabase.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), Canvas_MouseUp, StructDatabase.InitEvent);
                StructDatabase.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), Canvas_MouseDown, StructDatabase.InvokeEvent);
                StructDatabase.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), Canvas_MouseMove, StructDatabase.ListEvent);
            }
            else
            {
                if (hideMode)
                {
                    Image = (Image)InsertDecorator();
                    DecoratorDatabase.ResolveDatabase(this, (string)RemoveDecorator(8644), DecoratorDatabase.OrderSetter);
                }
                else
                {
                    Image = (Image)DeleteDecorator();
                    DecoratorDatabase.ResolveDatabase(this, (string)RemoveDecorator(9056), DecoratorDatabase.OrderSetter);
                }
                // isActive is set before the handlers are attached, so the first event they
                // receive already sees the mode as on.
                isActive = true;
                CallbackDatabase.ResolveDatabase(this, true, CallbackDatabase.CustomizeSetter);
                // Builds the first key through WrapperAdapterDeSerializer.VisitAuthentication
                // directly; RemoveDecorator(8612) makes the same call, so it is the same key used
                // in the off branch.
                ClassDatabase.ResolveDatabase(ExpressionDatabase.ResolveDatabase(ExpressionDatabase.CompareSetter), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(8612), (string)RemoveDecorator(3736), ClassDatabase.LogoutSetter);

                // Removing before adding keeps exactly one Canvas_PaintBackground subscription,
                // however many times this runs while already on.
                ViewDecorator(_Canvas, new GH_Canvas.CanvasPaintBackgroundEventHandler(Canvas_PaintBackground));
                InitDecorator(_Canvas, new GH_Canvas.CanvasPaintBackgroundEventHandler(Canvas_PaintBackground));

                // Each handler gets the same call as in the off branch and then a second one,
                // matching the remove-then-add order used for Canvas_PaintBackground just above.
                SetterSetter.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), Canvas_KeyDown, SetterSetter.AddEvent);
                SetterSetter.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), Canvas_KeyDown, SetterSetter.InsertEvent);

                SetterSetter.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), Canvas_KeyUp, SetterSetter.DeleteEvent);
                SetterSetter.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), Canvas_KeyUp, SetterSetter.ViewEvent);

                StructDatabase.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), Canvas_MouseUp, StructDatabase.InitEvent);
                StructDatabase.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), Canvas_MouseUp, StructDatabase.OrderEvent);

                StructDatabase.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), Canvas_MouseDown, StructDatabase.InvokeEvent);
                StructDatabase.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), Canvas_MouseDown, StructDatabase.CheckEvent);

                StructDatabase.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), Canvas_MouseMove, StructDatabase.ListEvent);
                StructDatabase.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), Canvas_MouseMove, StructDatabase.DefineEvent);
            }
        }
        ////Mouse Interaction
        ////Process the Mouse Interaction

        private void OnButtonMouseDown(object sender, MouseEventArgs e)
        {
            // Right-click switches between hide and fade and refreshes the icon, but leaves the
            // checked state alone; left-click flips the checked state and then applies it.
            if (ExceptionDatabase.ResolveDatabase(e, ExceptionDatabase.ListSetter) == MouseButtons.Right)
            {
                hideMode = !hideMode;
                // Passes the checked state as it is, so only the icon and text change on a
                // right-click. Middle and other buttons fall through both branches and do nothing.
                ApplyCheckedState(sender, e);
            }
            else if (ExceptionDatabase.ResolveDatabase(e, ExceptionDatabase.ListSetter) == MouseButtons.Left)
            {
                // The check state flips first, so SetActive applies the new state.
                CallbackDatabase.ResolveDatabase(this, !ManagerDatabase.ResolveDatabase(this, ManagerDatabase.CompareAttr), CallbackDatabase.CustomizeSetter);

                ApplyCheckedState(sender, e);

            }
        }
        /// <summary>
        /// Shared end step of both click branches: it re-applies whatever the checked state is now.
        /// </summary>
        private void ApplyCheckedState(object sender, MouseEventArgs e)
        {
            SetActive(ManagerDatabase.ResolveDatabase(this, ManagerDatabase.CompareAttr));
        }

        /// <summary>
        /// Runs on every key press; when the mode is off it leaves armed as it was.
        /// </summary>
        private void Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            if (isActive)
            {
                // Reset first, so pressing any key other than the accepted combination disarms a
                // drag that an earlier key had armed.
                armed = false;
                // Arms the drag only for the one accepted modifier combination; any other key
                // leaves armed false, so a plain drag keeps the canvas's own behavior.
                bool flag = !ManagerDatabase.ResolveDatabase(e, ManagerDatabase.FindEvent) && ManagerDatabase.ResolveDatabase(e, ManagerDatabase.ReadEvent) && !ManagerDatabase.ResolveDatabase(e, ManagerDatabase.CalculateEvent);
                if (flag)
                {
                    armed = true;
                    // The same ProcessSetter call runs again in Canvas_MouseDown and
                    // Canvas_MouseMove while armed, so it is re-applied throughout the drag.
                    ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), _Canvas, (string)RemoveDecorator(10252), ProcessSetter.DisableEvent);
                }
            }
        }
        private void Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            if (isActive)
            {
                // Letting go of a key always disarms the drag, even with one in progress;
                // Canvas_MouseUp then skips the wire search because armed is false.
                armed = false;
            }
            else return;
        }
        private void Canvas_MouseDown(object sender, MouseEventArgs e)
        {
            // box and dragging are cleared on every press, even when the mode is off, so a
            // leftover rectangle from an earlier drag never carries into a new one.
            box = new Rectangle();
            dragging = false;
            // The canvas event is built before the checks because dragStart is read from it in
            // canvas terms. Canvas_MouseMove builds its current point the same way, so both
            // corners share one space.
            GH_CanvasMouseEvent canvarg = new GH_CanvasMouseEvent(TagSetter.ResolveDatabase(_Canvas, TagSetter.PushEvent), e);
            if (isActive)
            {
                if (armed)
                {
                    ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), _Canvas, (string)RemoveDecorator(10252), ProcessSetter.DisableEvent);
                    // Only a left press starts a drag; a right or middle press while armed returns
                    // without setting dragging, so Canvas_MouseMove never grows a box.
                    bool leftbutton = ExceptionDatabase.ResolveDatabase(e, ExceptionDatabase.ListSetter) == MouseButtons.Left;
                    if (leftbutton)
                    {
                        dragStart = MerchantSetter.ResolveDatabase(canvarg, MerchantSetter.ManageEvent);
                        // dragging marks that an armed left press started this drag;
                        // Canvas_MouseMove only grows the rectangle while it is set.
                        dragging = true;
                        return;
                    }
                    else return;
                }
                else return;
            }
            else return;
        }
        private void Canvas_MouseUp(object sender, MouseEventArgs e)
        {
            // When the mode is off, the release passes straight through and box is left alone.
            if (!isActive) return;

            // Keyed by a string read from the first param of each hit wire, so two wires that
            // share that first param lead to one entry, one undo action and one display change.
            Dictionary<string, IGH_Param> dic_Existing_DefaultDisplay = new Dictionary<string, IGH_Param>();
            EventSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), _Canvas, EventSetter.MoveEvent);
            // The rectangle's extent is read from box now, before box is cleared further down, and
            // becomes the plane surface the wire curves are tested against.
            Interval width = new Interval(GlobalDatabase.ResolveDatabase(ref box, GlobalDatabase.ResolveEvent), GlobalDatabase.ResolveDatabase(ref box, GlobalDatabase.IncludeEvent));
            Interval height = new Interval(GlobalDatabase.ResolveDatabase(ref box, GlobalDatabase.FillEvent), GlobalDatabase.ResolveDatabase(ref box, GlobalDatabase.SearchEvent));
            PlaneSurface plane = new PlaneSurface(ErrorSetter.ResolveDatabase(ErrorSetter.FlushEvent), width, height);
            // dragging is cleared on every release, armed or not, so the next Canvas_MouseMove
            // won't grow a box until a new armed left press.
            dragging = false;

            // A right release, or one after Canvas_KeyUp cleared armed, skips the search. The
            // dictionary then stays empty and the display change below doesn't run.
            if (ExceptionDatabase.ResolveDatabase(e, ExceptionDatabase.ListSetter) == MouseButtons.Left && armed)
            {
                var dic_Curve_IGHParams = CustomWireFunction.FindWireParam();
                // The Keys array and the Values array read below come from the same dictionary,
                // whose Keys and Values list entries in matching order, so index i pairs each
                // curve with its own params.
                Curve[] curve_list = Enumerable.ToArray(dic_Curve_IGHParams.Keys);

                for (int i = 0; i < InvokeDecorator(dic_Curve_IGHParams); i++)
                {
                    Curve curve = curve_list[i];
                    Curve[] curveregion = null;
                    Point3d[] crossed= null;
                    
                    // Tests the curve against the plane surface with a tolerance of 1. Only a
                    // non-empty curveregion counts as a hit; crossed is filled but never read.
                    bool intersect = CustomerSetter.ResolveDatabase(curve, ManagerSetter.ResolveDatabase(plane, ManagerSetter.ConcatEvent), 1, ref curveregion, ref crossed, CustomerSetter.ConnectEvent);
                    if (intersect)
                    {
                        if (curveregion != null && curveregion.Length != 0)
                        {
                            var value = Enumerable.ToArray(dic_Curve_IGHParams.Values)[i];
                            string key = FilterDatabase.ResolveDatabase(value[0], FilterDatabase.SetEvent).ToString();
                            // Skips keys already present, so a later curve with the same first
                            // param neither throws on Add nor replaces the earlier entry.
                            if (!dic_Existing_DefaultDisplay.ContainsKey(key))
                            {
                                dic_Existing_DefaultDisplay.Add(key, value[0]);
                            }
                        }
                    }
                }
            }
            // Clearing the rectangle before the redraw stops Canvas_PaintBackground from painting a
            // stale selection box.
            box = new Rectangle();
            // The redraw runs on every release, hit or not, so the cleared box disappears from the
            // canvas even when no wires were found.
            EventDatabase.ResolveDatabase(_Canvas, EventDatabase.PrepareDatabase);

            // Nothing is recorded or changed when no wire was hit, so a drag over empty canvas
            // leaves no empty undo step.
            if (CheckDecorator(dic_Existing_DefaultDisplay) != 0)
            {
                // The undo record is built from the collected params before the loop below changes
                // them, so each GH_WireDisplayAction is made while its param still has its earlier
                // display.
                MapperDatabase.ResolveDatabase(ListDecorator(FieldDatabase.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), FieldDatabase.RemoveAttr)), CreateUndoRecord((string)RemoveDecorator(10274), dic_Existing_DefaultDisplay.Values), MapperDatabase.ViewAttr);
                for (int j = 0; j < dic_Existing_DefaultDisplay.Count; j++)
                {
                    IGH_Param param = Enumerable.ToArray(dic_Existing_DefaultDisplay.Values)[j];
                    // hideMode is read at release time, so a right-click between drags changes the
                    // mode for the next selection only.
                    if (hideMode)
                    {
                        ReaderSetter.ResolveDatabase(param, GH_ParamWireDisplay.hidden, ReaderSetter.InvokeProcess);
                    }
                    else
                    {
                        ReaderSetter.ResolveDatabase(param, GH_ParamWireDisplay.faint, ReaderSetter.InvokeProcess);
                    }
                }
            }
        }

        /// <summary>
        /// Bundles one GH_WireDisplayAction per param under the given name, in the order the
        /// collection yields them. Canvas_MouseUp calls it only with a non-empty set, so the record
        /// always holds at least one action there.
        /// </summary>
        private GH_UndoRecord CreateUndoRecord(string ids,
        IEnumerable<IGH_Param> collection)
        {
            GH_UndoRecord undoRecord =
            new GH_UndoRecord(ids);

            foreach (IGH_Param param in collection)
            {
                GH_WireDisplayAction action =
                new GH_WireDisplayAction(param);
                undoRecord.AddAction(action);
            }
            return undoRecord;
        }
        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            GH_CanvasMouseEvent canvarg = new GH_CanvasMouseEvent(TagSetter.ResolveDatabase(_Canvas, TagSetter.PushEvent), e);

            if (isActive)
            {
                // Cleared on every move while the mode is on, so moving without an armed drag
                // empties the box and Canvas_PaintBackground draws nothing.
                box = new Rectangle();
                if (armed)
                {
                    ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), _Canvas, (string)RemoveDecorator(10252), ProcessSetter.DisableEvent);
                    if (dragging)
                    {
                        EventDatabase.ResolveDatabase(_Canvas, EventDatabase.PublishEvent);
                        // The box is built from two zero-size rectangles, one at dragStart and one
                        // at the current canvas point, so it follows the drag whichever way the
                        // pointer moves from the start.
                        box = ResolverSetter.ResolveDatabase(new Rectangle(AlgoSetter.ResolveDatabase(dragStart, AlgoSetter.ChangeEvent), new Size(0, 0)), new Rectangle(AlgoSetter.ResolveDatabase(MerchantSetter.ResolveDatabase(canvarg, MerchantSetter.ManageEvent), AlgoSetter.ChangeEvent), new Size(0, 0)), ResolverSetter.CalcEvent);
                        bool leftbutton = AlgoDatabase.ResolveDatabase(e, AlgoDatabase.TestEvent) < UtilsSetter.ResolveDatabase(ref dragStart, UtilsSetter.StartEvent);
                        if (leftbutton)
                        {
                            // Both outcomes of the comparison give GH_PickBox.Crossing, so after
                            // any drag step pickBox is Crossing; PaintBoxWithOutline reads it to
                            // choose a dashed pen.
                            pickBox = GH_PickBox.Crossing;
                        }
                        else pickBox = GH_PickBox.Crossing;
                    }
                }
            }
            // Redraws on every move, even when inactive, so the painted box always matches the box
            // just computed or cleared.
            EventDatabase.ResolveDatabase(_Canvas, EventDatabase.PrepareDatabase);
        }
        /// <summary>
        /// Called by the canvas while the mode is on, since SetActive adds this handler only then;
        /// it reads the shared box that the mouse handlers keep up to date.
        /// </summary>
        private void Canvas_PaintBackground(object instance)
        {
            // The box counts as empty only when both of its measures are zero. A box of width 0
            // and height 40 still goes on to the fill.
            bool isEmpty = GlobalDatabase.ResolveDatabase(ref box, GlobalDatabase.ForgotAttr) == 0 && GlobalDatabase.ResolveDatabase(ref box, GlobalDatabase.UpdateAttr) == 0;
            if (isEmpty) return;

            // A new brush is made on each paint and passed to EventDatabase right after the fill,
            // so none is kept between paints.
            SolidBrush myBrush = new SolidBrush(InfoDatabase.ResolveDatabase(150, 255, 255, 0, InfoDatabase.StopEvent));
            WriterSetter.ResolveDatabase(SpecificationSetter.ResolveDatabase(_Canvas, SpecificationSetter.AssetEvent), myBrush, box, WriterSetter.ValidateEvent);
            EventDatabase.ResolveDatabase(myBrush, EventDatabase.CancelEvent);
        }
        /// <summary>
        /// Draws the same filled box as Canvas_PaintBackground with a smaller first color argument
        /// (50 against 150), then adds an outline around it.
        /// </summary>
        private void PaintBoxWithOutline(object asset)
        {
            bool isEmpty = GlobalDatabase.ResolveDatabase(ref box, GlobalDatabase.ForgotAttr) == 0 && GlobalDatabase.ResolveDatabase(ref box, GlobalDatabase.UpdateAttr) == 0;
            if (isEmpty) return;
            SolidBrush myBrush = new SolidBrush(InfoDatabase.ResolveDatabase(50, 255, 255, 0, InfoDatabase.StopEvent));
            WriterSetter.ResolveDatabase(SpecificationSetter.ResolveDatabase(_Canvas, SpecificationSetter.AssetEvent), myBrush, box, WriterSetter.ValidateEvent);
            EventDatabase.ResolveDatabase(myBrush, EventDatabase.CancelEvent);
            Pen pen = new Pen(AccountDatabase.ResolveDatabase(AccountDatabase.PrepareEvent), 1);
            // pickBox is only ever set to Crossing, in Canvas_MouseMove, so the dash pattern is
            // set up after any drag.
            if (pickBox == GH_PickBox.Crossing)
            {
                GetterSetter.ResolveDatabase(pen, new float[] { RecordDatabase.ResolveDatabase(2, RecordDatabase.InterruptDatabase), RecordDatabase.ResolveDatabase(2, RecordDatabase.InterruptDatabase) }, GetterSetter.CountEvent);
            }
            CallbackSetter.ResolveDatabase(SpecificationSetter.ResolveDatabase(_Canvas, SpecificationSetter.AssetEvent), SmoothingMode.None, CallbackSetter.QueryEvent);
            // Turns box into selectionRec through the canvas viewport, then draws the outline with
            // that rectangle and the pen.
            var selectionRec = RecordSetter.ResolveDatabase(PolicySetter.ResolveDatabase(TagSetter.ResolveDatabase(_Canvas, TagSetter.PushEvent), InstanceSetter.ResolveDatabase(box, InstanceSetter.CustomizeEvent), PolicySetter.GetEvent), RecordSetter.SortEvent);
            EventDatabase.ResolveDatabase(SpecificationSetter.ResolveDatabase(_Canvas, SpecificationSetter.AssetEvent), EventDatabase.LoginEvent);
            ComposerSetter.ResolveDatabase(SpecificationSetter.ResolveDatabase(_Canvas, SpecificationSetter.AssetEvent), pen, selectionRec, ComposerSetter.VisitEvent);
            AccountSetter.ResolveDatabase(TagSetter.ResolveDatabase(_Canvas, TagSetter.PushEvent), SpecificationSetter.ResolveDatabase(_Canvas, SpecificationSetter.AssetEvent), AccountSetter.InterruptEvent);
            // The pen made above is passed to EventDatabase once drawing ends, just as the brush
            // is passed earlier in this method.
            EventDatabase.ResolveDatabase(pen, EventDatabase.SetupEvent);
        }

        ////Some functions for this item
        #region
        private List<PointF> CellCentres(Rectangle config)
        {
            // a_count is the number of cell steps that fit across the width for spacing
            // m_Publisher (6 from the constructor); b_count does the same for the height.
            int a_count = (int)InterceptorDatabase.ResolveDatabase((float)GlobalDatabase.ResolveDatabase(ref config, GlobalDatabase.ForgotAttr) / ((float)m_Publisher * InterceptorDatabase.ResolveDatabase(2.0, InterceptorDatabase.CollectEvent)), InterceptorDatabase.ResetEvent);
            int b_count = (int)InterceptorDatabase.ResolveDatabase((float)GlobalDatabase.ResolveDatabase(ref config, GlobalDatabase.UpdateAttr) / ((float)m_Publisher * InterceptorDatabase.ResolveDatabase(2.0, InterceptorDatabase.CollectEvent)), InterceptorDatabase.ResetEvent);
            // Half the width of one of a_count + 1 equal columns. With width 60 and a_count 2,
            // splitright is 60 / 6 = 10.
            float splitright = (float)GlobalDatabase.ResolveDatabase(ref config, GlobalDatabase.ForgotAttr) / ((float)(2 * (a_count + 1)));
            float splitbottom = (float)GlobalDatabase.ResolveDatabase(ref config, GlobalDatabase.UpdateAttr) / ((float)(2 * (b_count + 1)));

            List<PointF> result_onepoint = new List<PointF>();

            // Odd steps i = 1, 3, 5 with splitright 10 give x offsets 10, 30 and 50, the centres
            // of three 20-wide columns. Rows work the same way, giving (a_count + 1) * (b_count +
            // 1) points, column by column.
            for (int i = 1; i < 2 * (a_count + 1); i += 2)
            {
                for (int j = 1; j < 2 * (b_count + 1); j += 2)
                {
                    // Offsets are added to two origin values read from config, so the centres lie
                    // inside the rectangle wherever it sits.
                    PointF buff = new PointF(GlobalDatabase.ResolveDatabase(ref config, GlobalDatabase.SelectEvent) + splitright * i, GlobalDatabase.ResolveDatabase(ref config, GlobalDatabase.RateEvent) + splitbottom * j);
                    result_onepoint.Add(buff);
                }
            }
            return result_onepoint;
        }



        #endregion
        #region
        /// <summary>
        /// Runs once, before any instance is built or any static member is used, so both setup
        /// steps finish before the constructor calls InstantiateDecorator.
        /// </summary>
        static HideWireButton()
        {
            DefineDecorator();
            PrintDecorator();
        }
        internal static void InstantiateDecorator()
        {
            dorraVan.Items.PrinterWriterItem.CloneCallback();

        }
        /// <summary>
        /// True while CompareDecorator is null.
        /// </summary>
        internal static bool VerifyDecorator()
        {
            return HideWireButton.CompareDecorator == null;
        }
        internal static HideWireButton LogoutDecorator()
        {
            return HideWireButton.CompareDecorator;
        }
        /// <summary>
        /// Casts to string at every call site here; icon texts and settings keys all come through
        /// this lookup.
        /// </summary>
        internal static object RemoveDecorator(int res_Ptr)
        {
            return prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(res_Ptr);
        }
        internal static object AddDecorator()
        {
            return dorraVan.prisaTor_Res.prisaTor_FaintWireOff;
        }
        internal static object InsertDecorator()
        {
            return dorraVan.prisaTor_Res.prisaTor_HideWireOn;
        }
        internal static object DeleteDecorator()
        {
            return dorraVan.prisaTor_Res.prisaTor_FaintWireOn;
        }
        /// <summary>
        /// Removes the handler c from canvas b. Removing one that isn't attached does nothing, so
        /// SetActive can call this whatever the current state is.
        /// </summary>
        internal static void ViewDecorator(object b, object c)
        {
            ((GH_Canvas)b).CanvasPaintBackground -= (GH_Canvas.CanvasPaintBackgroundEventHandler)c;
        }
        /// <summary>
        /// Adds c to b's paint event. Each call adds another subscription, which is why SetActive
        /// always removes first.
        /// </summary>
        internal static void InitDecorator(object b, object c)
        {
            ((GH_Canvas)b).CanvasPaintBackground += (GH_Canvas.CanvasPaintBackgroundEventHandler)c;
        }
        internal static object OrderDecorator()
        {
            return dorraVan.prisaTor_Res.prisaTor_HideWireOff;
        }
        /// <summary>
        /// Throws InvalidCastException for anything other than a Dictionary&lt;Curve,
        /// IGH_Param[]&gt;; Canvas_MouseUp uses it as the bound of the curve loop.
        /// </summary>
        internal static int InvokeDecorator(object b)
        {
            return ((Dictionary<Curve, IGH_Param[]>)b).Count;
        }
        /// <summary>
        /// Count of the hit params collected in Canvas_MouseUp; zero there means no undo record and
        /// no display change.
        /// </summary>
        internal static int CheckDecorator(object b)
        {
            return ((Dictionary<string, IGH_Param>)b).Count;
        }
        /// <summary>
        /// Returns the UndoUtil of the document passed in; Canvas_MouseUp hands the new
        /// wire-display record to it.
        /// </summary>
        internal static object ListDecorator(object b)
        {
            return ((GH_Document)b).UndoUtil;
        }
        internal static void DefineDecorator()
        {
            prisaTor.Serialization.WrapperAdapterDeSerializer.PopAuthentication();
        }
        internal static void PrintDecorator()
        {
            dorraVan.Containers.MappingList.kLjw4iIsCLsZtxc4lksN0j();
        }
        /// <summary>
        /// Static, so one value is shared by every button; only VerifyDecorator and LogoutDecorator
        /// read it.
        /// </summary>
        private static HideWireButton CompareDecorator;
        #endregion





        /// <summary>
        /// The canvas the handlers draw on and redraw, set in both the constructor and
        /// InitializeButton.
        /// </summary>
        GH_Canvas _Canvas;
        int m_Publisher;
        /// <summary>
        /// Mirrors the state SetActive last applied; every canvas handler checks it before doing
        /// anything.
        /// </summary>
        bool isActive;
        bool hideMode;
        /// <summary>
        /// Set only by Canvas_KeyDown for the accepted key combination and cleared on any key
        /// release, so it is true only while that combination is held.
        /// </summary>
        bool armed;
        /// <summary>
        /// Drag rectangle shared by the mouse handlers and the paint methods; a zero-size value
        /// means there is nothing to draw.
        /// </summary>
        Rectangle box;
        /// <summary>
        /// Canvas point of the armed left press; Canvas_MouseMove measures the box from it.
        /// </summary>
        PointF dragStart;
        GH_PickBox pickBox;
        /// <summary>
        /// True from an armed left press until the next release; it lets Canvas_MouseMove tell a
        /// drag from a plain move while armed.
        /// </summary>
        bool dragging;

    }
}
