/*
 * A toolbar button that, once toggled on, listens to left clicks and Escape presses on the
 * Grasshopper canvas so that wires can be built by clicking. A left click on the button flips its
 * checked state, and SetActive changes the icon, caption and canvas handler registrations to
 * match. While the button is active, Canvas_MouseDown wraps each left click in a canvas mouse
 * event and passes it to StartInteraction. StartInteraction looks up the object under the cursor
 * and starts a wire, a rewire or a window selection. The wireClicks counter is shared between
 * StartInteraction and Canvas_KeyDown, and the static helpers at the end wrap resource lookups,
 * string lookups and collection counts.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.GUI.Widgets;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using prisaTor;
using dorraVan.Containers;
using dorraVan.Items;
using prisaTor.Serialization;

namespace prisaTor.ZalveTor
{
    /// <summary>
    /// ToolStripButton subclass whose only state is the isActive flag and the wireClicks counter.
    /// Every handler reads the canvas through TagDatabase when it runs, so no canvas reference is
    /// held in a field.
    /// </summary>
    public class EasyWireButton : ToolStripButton
    {
        /// <summary>
        /// True only between SetActive(true) and SetActive(false). Canvas_MouseDown checks it, so a
        /// click that still reaches the handler while the button is off starts nothing.
        /// </summary>
        public bool isActive;
        
        /// <summary>
        /// Set to 0 by the constructor, by Escape and by most clicks that do not land on a
        /// parameter; see StartInteraction for the full rule.
        /// </summary>
        private int wireClicks;

        /// <summary>
        /// Runs once, before the first EasyWireButton is created, so both setup calls finish before
        /// any instance constructor uses the lookups.
        /// </summary>
        static EasyWireButton()
        {
            MapDecorator();
            MappingList.kLjw4iIsCLsZtxc4lksN0j();
        }

        /// <summary>
        /// The fields are set before InitializeButton because InitializeButton ends in SetActive,
        /// which overwrites isActive. The button's own mouse handler is attached last, after the
        /// starting state is in place.
        /// </summary>
        public EasyWireButton()
        {
            PrinterWriterItem.CloneCallback();
            isActive = false;
            wireClicks = 0;
            InitializeButton();
            Load();
            StructDatabase.ResolveDatabase(this, new MouseEventHandler(OnButtonMouseDown), StructDatabase.CheckSetter);
        }
        
        private void InitializeButton()
        {
            // These defaults match what SetActive(false) sets: the caption from lookup 7522, the
            // Off image and an unchecked state. The button therefore looks inactive until the
            // stored flag is applied below.
            DecoratorDatabase.ResolveDatabase(this, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(864), DecoratorDatabase.DeleteSetter);
            ObjectDatabase.ResolveDatabase(this, ToolStripItemImageScaling.SizeToFit, ObjectDatabase.ViewSetter);
            ReaderDatabase.ResolveDatabase(this, (Image) EasyWireButton.StopDecorator(), ReaderDatabase.InitSetter);
            DecoratorDatabase.ResolveDatabase(this, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(7522), DecoratorDatabase.OrderSetter);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.CustomizeSetter);
            isActive = false;
            ReponseDatabase.ResolveDatabase(this, new Padding(1, 1, 1, 1), ReponseDatabase.InvokeSetter);
            // The stored flag decides the starting state; SetActive then sets the icon,
            // caption, isActive and the canvas handlers to match it.
            bool flag = WriterDatabase.ResolveDatabase(BaseDatabase.ResolveDatabase(ExpressionDatabase.ResolveDatabase(ExpressionDatabase.CompareSetter), (string) EasyWireButton.ForgotDecorator(7796), (string) EasyWireButton.ForgotDecorator(478), BaseDatabase.AddSetter), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(3736), WriterDatabase.CountDatabase);
            SetActive(flag);
        }
        
        private void Load()
        {
        }
        
        /// <summary>
        /// Both branches set the same four things: image, caption, isActive and checked state. Each
        /// then passes a pair of looked-up strings to ClassDatabase and registers the canvas
        /// handlers. With true, Canvas_MouseDown goes through InvokeEvent and then CheckEvent, and
        /// Canvas_KeyDown through AddEvent and then InsertEvent. With false, each handler goes
        /// through only the first of its two operations.
        /// </summary>
        private void SetActive(bool active)
        {
            if (active)
            {
                ReaderDatabase.ResolveDatabase(this, (Image) EasyWireButton.CallDecorator(), ReaderDatabase.InitSetter);
                DecoratorDatabase.ResolveDatabase(this, (string) EasyWireButton.ForgotDecorator(7828), DecoratorDatabase.OrderSetter);
                isActive = true;
                CallbackDatabase.ResolveDatabase(this, true, CallbackDatabase.CustomizeSetter);
                // The ids here (7796 with 3736) and in the inactive branch (7796 with 478) are the
                // same three lookups that InitializeButton uses when it reads the starting flag.
                ClassDatabase.ResolveDatabase(ExpressionDatabase.ResolveDatabase(ExpressionDatabase.CompareSetter), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(7796), (string) EasyWireButton.ForgotDecorator(3736), ClassDatabase.LogoutSetter);
                StructDatabase.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), new MouseEventHandler(Canvas_MouseDown), StructDatabase.InvokeEvent);
                StructDatabase.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), new MouseEventHandler(Canvas_MouseDown), StructDatabase.CheckEvent);
                SetterSetter.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), new KeyEventHandler(Canvas_KeyDown), SetterSetter.AddEvent);
                SetterSetter.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), new KeyEventHandler(Canvas_KeyDown), SetterSetter.InsertEvent);
                // Returning here keeps the inactive steps below from undoing what this branch has
                // just set.
                return;
            }
            ReaderDatabase.ResolveDatabase(this, (Image) EasyWireButton.StopDecorator(), ReaderDatabase.InitSetter);
            DecoratorDatabase.ResolveDatabase(this, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(7522), DecoratorDatabase.OrderSetter);
            isActive = false;
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.CustomizeSetter);
            ClassDatabase.ResolveDatabase(ExpressionDatabase.ResolveDatabase(ExpressionDatabase.CompareSetter), (string) EasyWireButton.ForgotDecorator(7796), (string) EasyWireButton.ForgotDecorator(478), ClassDatabase.LogoutSetter);
            StructDatabase.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), new MouseEventHandler(Canvas_MouseDown), StructDatabase.InvokeEvent);
            SetterSetter.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), new KeyEventHandler(Canvas_KeyDown), SetterSetter.AddEvent);
        }
        
        private void OnButtonMouseDown(object asset, MouseEventArgs pred)
        {
            // Only a left click toggles. The checked state is flipped first and read back after,
            // so SetActive gets the new value, not the old one.
            if (ExceptionDatabase.ResolveDatabase(pred, ExceptionDatabase.ListSetter) == MouseButtons.Left)
            {
                CallbackDatabase.ResolveDatabase(this, !ManagerDatabase.ResolveDatabase(this, ManagerDatabase.CompareAttr), CallbackDatabase.CustomizeSetter);
                SetActive(ManagerDatabase.ResolveDatabase(this, ManagerDatabase.CompareAttr));
            }
        }
        
        private void Canvas_MouseDown(object info, MouseEventArgs caller)
        {
            Grasshopper.GUI.Canvas.GH_Canvas gH_Canvas = TagDatabase.ResolveDatabase(TagDatabase.SetDatabase);
            // The event is built from the canvas viewport and the raw mouse arguments before any
            // check runs. StartInteraction then receives the same event type that the Grasshopper
            // interaction constructors take.
            Grasshopper.GUI.GH_CanvasMouseEvent gH_CanvasMouseEvent = new GH_CanvasMouseEvent(TagSetter.ResolveDatabase(gH_Canvas, TagSetter.PushEvent), caller);
            if (isActive && (ExceptionDatabase.ResolveDatabase(caller, ExceptionDatabase.ListSetter)) == MouseButtons.Left)
            {
                StartInteraction(gH_CanvasMouseEvent);
            }
        }
        
        private void Canvas_KeyDown(object v, KeyEventArgs selection)
        {
            // Escape drops a started wire count back to 0, so the next click on a parameter begins
            // a fresh wire instead of being taken as the second click.
            bool flag = (RefSetter.ResolveDatabase(selection, RefSetter.RevertEvent) == Keys.Escape);
            if (flag)
            {
                wireClicks = 0;
            }
        }
        
        /// <summary>
        /// wireClicks is 0 or 1 and tracks a started wire. A first click on a parameter sets it to 1
        /// and starts a wire. A second click on a parameter sets it back to 0 and starts nothing. A
        /// click on a widget or on empty canvas also sets it to 0.
        /// </summary>
        private void StartInteraction(GH_CanvasMouseEvent config)
        {
            // The button is read again from the wrapped event, so the method does its own
            // left-button check.
            MouseButtons mouseButtons = ExceptionDatabase.ResolveDatabase(config, ExceptionDatabase.ReflectProcess);
            GH_Canvas gH_Canvas = TagDatabase.ResolveDatabase(TagDatabase.SetDatabase);
            if (mouseButtons != MouseButtons.Left)
            {
                return;
            }
            // With no document on the canvas, gH_RelevantObjectData stays null and control falls
            // through to the widget and selection path.
            GH_Document gH_Document = FieldDatabase.ResolveDatabase(gH_Canvas, FieldDatabase.RemoveAttr);
            GH_RelevantObjectData gH_RelevantObjectData = null;
            if (gH_Document != null)
            {
                // CollectionSetter gets the document and a point taken from the event, and its
                // result decides whether the parameter path below is taken.
                gH_RelevantObjectData = CollectionSetter.ResolveDatabase(gH_Document, MerchantSetter.ResolveDatabase(config, MerchantSetter.ManageEvent), CollectionSetter.ExcludeProcess);
            }
            if (gH_RelevantObjectData != null)
            {
                GH_ObjectSpecies gH_ObjectSpecies = ProxySetter.ResolveDatabase(gH_RelevantObjectData, ProxySetter.DestroyProcess);
                // Only these three species values go on. Any other object under the cursor ends
                // the click, and wireClicks is left as it is.
                if (!(((int) gH_ObjectSpecies == 256) || ((int) gH_ObjectSpecies == 512) || ((int) gH_ObjectSpecies == 768)))
                {
                    return;
                }
                // This is an exact comparison: Shift and Control must both be held with no other
                // modifier. A rewire interaction is then built for the object. Only if its check
                // passes is the string from lookup 8100 passed to the canvas and the interaction
                // started. This path never changes wireClicks.
                if (MappingDatabase.ResolveDatabase(MappingDatabase.MapAttr) == (Keys.Shift | Keys.Control))
                {
                    GH_RewireInteraction gH_RewireInteraction = new GH_RewireInteraction(gH_Canvas, config, TestsSetter.ResolveDatabase(gH_RelevantObjectData, TestsSetter.CloneProcess));
                    if (ManagerDatabase.ResolveDatabase(gH_RewireInteraction, ManagerDatabase.AwakeProcess))
                    {
                        ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), gH_Canvas, (string) EasyWireButton.ForgotDecorator(8100), ProcessSetter.DisableEvent);
                        RulesSetter.ResolveDatabase(gH_Canvas, gH_RewireInteraction, RulesSetter.WriteProcess);
                    }
                    return;
                }
                // Trace: with wireClicks at 0, a click on parameter A sets it to 1 and a wire
                // interaction starts from A. A click on parameter B sets it back to 0 and nothing
                // new starts. A click on parameter C sets it to 1 again and starts a new wire from
                // C.
                if (wireClicks == 0)
                {
                    wireClicks++;
                    RulesSetter.ResolveDatabase(gH_Canvas, new GH_WireInteraction3(gH_Canvas, config, TestsSetter.ResolveDatabase(gH_RelevantObjectData, TestsSetter.CloneProcess)), RulesSetter.WriteProcess);
                    return;
                }
                wireClicks = 0;
                return;
            }
            // A hit on a canvas widget clears the count and ends the click, so no window selection
            // starts over the widget.
            if (FindWidgetAt(SetterDatabase.ResolveDatabase(config, SetterDatabase.ComputeProcess)) >= 0)
            {
                wireClicks = 0;
                return;
            }
            // flag2 can be true only when Shift is up, so with both keys held it is false. flag4
            // is computed only when neither Shift nor Control is held, and it is true only if a
            // document exists and its AlgoDatabase count is above 0.
            bool flag = (MappingDatabase.ResolveDatabase(MappingDatabase.MapAttr) & Keys.Shift) == Keys.Shift;
            bool flag2 = !flag && (MappingDatabase.ResolveDatabase(MappingDatabase.MapAttr) & Keys.Control) == Keys.Control;
            bool flag4 = false;
            if (!flag && !flag2)
            {
                GH_Document gH_Document2 = FieldDatabase.ResolveDatabase(gH_Canvas, FieldDatabase.RemoveAttr);
                flag4 = gH_Document2 != null && AlgoDatabase.ResolveDatabase(gH_Document2, AlgoDatabase.PopProcess) > 0;
            }
            // With no Shift or Control and a positive count, the document step and the
            // TokenDatabase step run before the new window selection. Holding Shift or Control
            // skips both.
            if (flag4)
            {
                ReponseSetter.ResolveDatabase(FieldDatabase.ResolveDatabase(gH_Canvas, FieldDatabase.RemoveAttr), ReponseSetter.StopProcess);
                TokenDatabase.ResolveDatabase(TokenDatabase.ForgotProcess);
            }
            // Every click that reaches this point starts a window selection interaction and sets
            // the wire count back to 0.
            RulesSetter.ResolveDatabase(gH_Canvas, new GH_WindowSelectInteraction(gH_Canvas, config), RulesSetter.WriteProcess);
            wireClicks = 0;
        }
        
        /// <summary>
        /// Returns the index of the matching widget, or -1 if none matches. The point is converted
        /// once through the canvas viewport into task, and each widget is tested with both the
        /// original point and task.
        /// </summary>
        private int FindWidgetAt(Point def)
        {
            GH_Canvas gH_Canvas = TagDatabase.ResolveDatabase(TagDatabase.SetDatabase);
            int result = -1;
            PointF task = InvocationSetter.ResolveDatabase(TagSetter.ResolveDatabase(gH_Canvas, TagSetter.PushEvent), ClientSetter.ResolveDatabase(def, ClientSetter.CallProcess), InvocationSetter.RestartProcess);
            // The loop walks from Count-1 down to 0, so the widget latest in the list is tried
            // first, and the break keeps that index when several match. With 3 widgets where
            // indices 0 and 2 match, the result is 2. With an empty list the loop never runs and
            // -1 is returned.
            for (int i = (EasyWireButton.RestartDecorator(WorkerDatabase.ResolveDatabase(gH_Canvas, WorkerDatabase.ExcludeEvent)) - 1); i >= 0; i += -1)
            {
                if (ManagerDatabase.ResolveDatabase(WorkerDatabase.ResolveDatabase(gH_Canvas, WorkerDatabase.ExcludeEvent)[i], ManagerDatabase.DestroyEvent) && ExpressionSetter.ResolveDatabase(WorkerDatabase.ResolveDatabase(gH_Canvas, WorkerDatabase.ExcludeEvent)[i], def, task, ExpressionSetter.CreateProcess))
                {
                    result = i;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns false when the first check on pol fails and true when the second check fails.
        /// Otherwise it compares task with two points of pol. The helper is passed each x and y
        /// difference with 2.0, so the two sums act as squared distances and no square root is
        /// needed to compare them. Example: task (0,0), first (3,4) gives 25 and second (1,1) gives
        /// 2, so the result is false. Equal sums also give false.
        /// </summary>
        internal static bool IsNearerInputGrip(PointF task, object pol)
        {
            bool result;
            if (!ManagerDatabase.ResolveDatabase(pol, ManagerDatabase.UpdateProcess))
            {
                result = false;
            }
            else
            {
                if (!ManagerDatabase.ResolveDatabase(pol, ManagerDatabase.MapProcess))
                {
                    result = true;
                }
                else
                {
                    PointF first = MerchantSetter.ResolveDatabase(pol, MerchantSetter.CompareProcess);
                    double num = ContextSetter.ResolveDatabase((UtilsSetter.ResolveDatabase(ref task, UtilsSetter.StartEvent)) - UtilsSetter.ResolveDatabase(ref first, UtilsSetter.StartEvent), 2.0, ContextSetter.VerifyProcess) + ContextSetter.ResolveDatabase((UtilsSetter.ResolveDatabase(ref task, UtilsSetter.LogoutProcess)) - UtilsSetter.ResolveDatabase(ref first, UtilsSetter.LogoutProcess), 2.0, ContextSetter.VerifyProcess);
                    PointF second = MerchantSetter.ResolveDatabase(pol, MerchantSetter.InstantiateProcess);
                    double num2 = ContextSetter.ResolveDatabase((UtilsSetter.ResolveDatabase(ref task, UtilsSetter.StartEvent)) - UtilsSetter.ResolveDatabase(ref second, UtilsSetter.StartEvent), 2.0, ContextSetter.VerifyProcess) + ContextSetter.ResolveDatabase((UtilsSetter.ResolveDatabase(ref task, UtilsSetter.LogoutProcess)) - UtilsSetter.ResolveDatabase(ref second, UtilsSetter.LogoutProcess), 2.0, ContextSetter.VerifyProcess);
                    result = (num < num2);
                }
            }
            return result;
        }
        
        /// <summary>
        /// Does nothing when exactly Alt is held, when there is no document, or when no attributes
        /// are found at the mouse position. Otherwise it passes the canvas a string chosen by the
        /// exact modifier state: one for none, one for Shift alone and one for Control alone. The
        /// checks use ==, so a combination such as Shift+Alt matches no branch and passes nothing.
        /// </summary>
        private void UpdateCursor()
        {
            GH_Canvas gH_Canvas = TagDatabase.ResolveDatabase(TagDatabase.SetDatabase);
            if (MappingDatabase.ResolveDatabase(MappingDatabase.MapAttr) == Keys.Alt)
            {
                return;
            }
            GH_Document gH_Document = FieldDatabase.ResolveDatabase(gH_Canvas, FieldDatabase.RemoveAttr);
            if (gH_Document == null)
            {
                return;
            }
            // The position is read from the canvas and converted through the viewport, the same
            // conversion FindWidgetAt uses.
            PointF task = ClientSetter.ResolveDatabase(ClassSetter.ResolveDatabase(gH_Canvas, IndexerDatabase.ResolveDatabase(IndexerDatabase.ReadSetter), ClassSetter.RemoveProcess), ClientSetter.CallProcess);
            task = InvocationSetter.ResolveDatabase(TagSetter.ResolveDatabase(gH_Canvas, TagSetter.PushEvent), task, InvocationSetter.RestartProcess);
            IGH_Attributes iGH_Attributes = ParserSetter.ResolveDatabase(gH_Document, task, true, 12, ParserSetter.AddProcess);
            if (iGH_Attributes == null)
            {
                return;
            }
            if (MappingDatabase.ResolveDatabase(MappingDatabase.MapAttr) == Keys.None)
            {
                ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), gH_Canvas, (string) EasyWireButton.ForgotDecorator(8122), ProcessSetter.DisableEvent);
                return;
            }
            if (MappingDatabase.ResolveDatabase(MappingDatabase.MapAttr) == Keys.Shift)
            {
                ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), gH_Canvas, (string) EasyWireButton.ForgotDecorator(8146), ProcessSetter.DisableEvent);
                return;
            }
            if (MappingDatabase.ResolveDatabase(MappingDatabase.MapAttr) == Keys.Control)
            {
                ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), gH_Canvas, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(8170), ProcessSetter.DisableEvent);
                return;
            }
            // For Shift+Control over a parameter's attributes, CreateDecorator picks which count
            // is checked. If the point is nearer the first point, the AlgoDatabase count is used;
            // otherwise the ObjectSetter collection count is used. A count of 0 or less triggers
            // the ParamSetter call. The lookup 8100 string is passed last either way, the same one
            // the rewire path in StartInteraction uses.
            if ((MappingDatabase.ResolveDatabase(MappingDatabase.MapAttr) == (Keys.Shift | Keys.Control)) && (ComparatorSetter.ResolveDatabase(iGH_Attributes, ComparatorSetter.InsertProcess) is IGH_Param))
            {
                IGH_Param iGH_Param = (IGH_Param) ComparatorSetter.ResolveDatabase(iGH_Attributes, ComparatorSetter.InsertProcess);
                if (EasyWireButton.CreateDecorator(task, iGH_Attributes))
                {
                    if (AlgoDatabase.ResolveDatabase(iGH_Param, AlgoDatabase.DeleteProcess) <= 0)
                    {
                        ParamSetter.ResolveDatabase(gH_Canvas, BaseSetter.ResolveDatabase(BaseSetter.ViewProcess), ParamSetter.InitProcess);
                    }
                }
                else if (EasyWireButton.UpdateDecorator(ObjectSetter.ResolveDatabase(iGH_Param, ObjectSetter.OrderProcess)) <= 0)
                {
                    ParamSetter.ResolveDatabase(gH_Canvas, BaseSetter.ResolveDatabase(BaseSetter.ViewProcess), ParamSetter.InitProcess);
                }
                ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), gH_Canvas, (string) EasyWireButton.ForgotDecorator(8100), ProcessSetter.DisableEvent);
            }
        }

        /// <summary>
        /// The Off image, used by InitializeButton and by SetActive(false); CallDecorator returns
        /// the On image for SetActive(true).
        /// </summary>
        internal static object StopDecorator()
        {
            return dorraVan.prisaTor_Res.prisaTor_EasyWireOff;
        }

        /// <summary>
        /// Same lookup as calling VisitAuthentication directly, but returned as object, so callers
        /// cast the result to string.
        /// </summary>
        internal static object ForgotDecorator(int res_Ptr)
        {
            return prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(res_Ptr);
        }

        internal static object CallDecorator()
        {
            return dorraVan.prisaTor_Res.prisaTor_EasyWireOn;
        }

        /// <summary>
        /// Explicit cast: a value that is not a List&lt;IGH_Widget&gt; throws InvalidCastException.
        /// FindWidgetAt passes the canvas widget collection here.
        /// </summary>
        internal static int RestartDecorator(object b)
        {
            return ((List<IGH_Widget>) b).Count;
        }

        /// <summary>
        /// Forwards to IsNearerInputGrip, so UpdateCursor shares the same distance rule and its
        /// example.
        /// </summary>
        internal static bool CreateDecorator(PointF task, object b)
        {
            return IsNearerInputGrip(task, b);
        }

        /// <summary>
        /// Casts to ICollection&lt;IGH_Param&gt; to read Count, which UpdateCursor compares with 0.
        /// </summary>
        internal static int UpdateDecorator(object b)
        {
            return ((ICollection<IGH_Param>) b).Count;
        }

        /// <summary>
        /// Called first in the static constructor, before the MappingList call.
        /// </summary>
        internal static void MapDecorator()
        {
            prisaTor.Serialization.WrapperAdapterDeSerializer.PopAuthentication();
        }
    }
}
