/*
 * Lets the user drag a wire from one Grasshopper parameter, snap its loose end to a parameter
 * under the cursor, and connect the two with a left click. The constructor works out which side of
 * the dragged parameter the wire leaves from (m_fromInput) and subscribes Canvas_PostPaintObjects,
 * which draws the preview wire each frame from m_dragParam to m_cursor. Mouse moves refresh
 * m_cursor and m_targetParam, or pan the canvas while the right button is held. A left press hands
 * both parameters to ApplyWire, and Escape ends the interaction. Destroy must undo the
 * constructor's subscription.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.GUI.Ribbon;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Undo.Actions;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Undo;
using prisaTor.Serialization;

namespace prisaTor.ZalveTor
{
    /// <summary>
    /// Wire interaction that draws a wire from a param to the cursor and connects it to the param it is dropped on.
    /// </summary>
    public partial class GH_WireInteraction3 : GH_WireInteraction
    {

        #region Fields
        /// <summary>
        /// True when the dragged parameter is the receiving end, so the parameter under the cursor
        /// supplies the data. ApplyWire and RespondToMouseUp both use it to decide recipient and
        /// provider. It also picks which grip the preview starts at and which side the target
        /// search looks for.
        /// </summary>
        bool m_fromInput = false;
        /// <summary>
        /// Set to false in the constructor. When true and the count read from the provider is above
        /// zero, ApplyWire runs an extra block of steps on the recipient after connecting.
        /// </summary>
        bool m_passSources = false;
        /// <summary>
        /// NaN is the starting value. The paint handler tests both components of m_cursor and draws
        /// nothing on a match, so no wire is drawn until the first mouse move assigns a real point.
        /// </summary>
        PointF m_cursor = new PointF(float.NaN, float.NaN);
        /// <summary>
        /// Param the wire is dragged from.
        /// </summary>
        IGH_Param m_dragParam = null;
        /// <summary>
        /// Param under cursor.
        /// </summary>
        IGH_Param m_targetParam = null;
        /// <summary>
        /// Wire mode chosen by the modifier keys.
        /// </summary>
        InheritedType m_mode = InheritedType.None;

        ///<summary>
        ///Viewport position at the start of a pan.
        ///</summary>
        protected Point m_originalTarget;

        ///<summary>
        ///Mouse position at the start of a pan.
        ///</summary>
        protected Point m_panStart;

        ///<summary>
        ///Stores whether or not the pan cursor has been attached.
        ///</summary>
        protected bool m_newCursor = false;

        ///<summary>
        ///Stops right-button moves from panning the canvas.
        ///</summary>
        protected bool m_preventUpdate = false;

        #endregion

        #region Static
        /// <summary>
        /// Runs once, before the first constructor or static member of this type is used, so both
        /// calls below always precede any instance setup.
        /// </summary>
        static GH_WireInteraction3()
        {
            WrapperAdapterDeSerializer.PopAuthentication();
            dorraVan.Containers.MappingList.kLjw4iIsCLsZtxc4lksN0j();
        }

        /// <summary>
        /// Casts the argument to GH_Document. A non-document argument throws InvalidCastException
        /// and null throws NullReferenceException. ApplyWire always passes the document read from
        /// this interaction.
        /// </summary>
        private static GH_UndoUtil GetUndoUtil(object document)
        {
            return ((GH_Document)document).UndoUtil;
        }

        #endregion
        #region Constructor
        public GH_WireInteraction3(GH_Canvas iParent, GH_CanvasMouseEvent mEvent, IGH_Param Source)
            : base(iParent, mEvent, Source)
        {
            dorraVan.Items.PrinterWriterItem.CloneCallback();
            // These reset every field the rest of the constructor and the handlers rely on. In
            // particular, m_fromInput stays true for any parameter kind the switch below does not
            // list.
            m_fromInput = true;
            m_passSources = false;
            m_cursor = new PointF(float.NaN, float.NaN);
            m_mode = InheritedType.None;
            ReponseSetter.ResolveDatabase(iParent, ReponseSetter.ForgotTag);
            // Every subscription here must be matched by the removal in Destroy. Otherwise the
            // canvas keeps calling Canvas_PostPaintObjects on a finished interaction.
            iParent.CanvasPostPaintObjects += new GH_Canvas.CanvasPostPaintObjectsEventHandler(Canvas_PostPaintObjects);
            m_dragParam = Source;
            GH_ParamKind gH_ParamKind = QueueSetter.ResolveDatabase(Source, QueueSetter.CallTag);
            switch (gH_ParamKind)
            {
                case GH_ParamKind.floating:
                    // A floating parameter is checked twice. If the first check fails, the wire
                    // leaves from the output side; if only the second fails, it leaves from the
                    // input side. If both pass, the mouse position decides.
                    if (!ManagerDatabase.ResolveDatabase(BridgeDatabase.ResolveDatabase(Source, BridgeDatabase.ResolveAttr), ManagerDatabase.UpdateProcess))
                    {
                        m_fromInput = false;
                    }
                    else if (!ManagerDatabase.ResolveDatabase(BridgeDatabase.ResolveDatabase(Source, BridgeDatabase.ResolveAttr), ManagerDatabase.MapProcess))
                    {
                        m_fromInput = true;
                    }
                    else
                    {
                        // The value stored in distance is measured from the grip the preview
                        // leaves rightward from when m_fromInput is false, and compared with the
                        // same measure for the other grip. For example, 5 against 12 makes closer
                        // true and m_fromInput false, so the wire starts from that nearer grip.
                        PointF grip = MerchantSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(Source, BridgeDatabase.ResolveAttr), MerchantSetter.InstantiateProcess);
                        float distance = GlobalSetter.ResolveDatabase(UtilsSetter.ResolveDatabase(ref grip, UtilsSetter.StartEvent) - PublisherSetter.ResolveDatabase(mEvent, PublisherSetter.RestartTag), GlobalSetter.CreateTag);
                        grip = MerchantSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(Source, BridgeDatabase.ResolveAttr), MerchantSetter.CompareProcess);
                        bool closer = distance < GlobalSetter.ResolveDatabase(UtilsSetter.ResolveDatabase(ref grip, UtilsSetter.StartEvent) - PublisherSetter.ResolveDatabase(mEvent, PublisherSetter.RestartTag), GlobalSetter.CreateTag);
                        m_fromInput = !closer;
                    }
                    break;
                case GH_ParamKind.input:
                    m_fromInput = true;
                    break;
                case GH_ParamKind.output:
                    m_fromInput = false;
                    break;
            }
            // This is the same call, with the same argument, that UpdateWireMode makes when it
            // returns to None. Since m_mode is None here, the UpdateWireMode call below only adds
            // a call if a modifier key is already held.
            ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), WrapperAdapterDeSerializer.VisitAuthentication(8122), ProcessSetter.DisableEvent);
            UpdateWireMode();
            m_newCursor = false;
            m_preventUpdate = false;
            // The pan baseline is captured now, so a right drag that starts without a prior press
            // still offsets the view from where the interaction began.
            m_panStart = SetterDatabase.ResolveDatabase(mEvent, SetterDatabase.ComputeProcess);
            m_originalTarget = SetterDatabase.ResolveDatabase(TagSetter.ResolveDatabase(iParent, TagSetter.PushEvent), SetterDatabase.MapTag);
        }

        #endregion
        #region Destroy
        /// <summary>
        /// Reverses the constructor's canvas call and subscription before the base teardown.
        /// Removing a new delegate instance works because delegates compare equal when their target
        /// and method match.
        /// </summary>
        public override void Destroy()
        {
            ReponseSetter.ResolveDatabase(m_canvas, ReponseSetter.CompareTag);
            m_canvas.CanvasPostPaintObjects -= new GH_Canvas.CanvasPostPaintObjectsEventHandler(Canvas_PostPaintObjects);
            base.Destroy();
        }

        #endregion
        #region Wire mode
        /// <summary>
        /// The modifier keys are compared for exact equality, so Shift and Control held together
        /// match neither branch and fall through to None. Each branch returns early when the mode
        /// is unchanged, so the call before each assignment runs only on a transition. For example,
        /// pressing Shift from None makes the call with 8146 and sets Source; releasing it makes
        /// the call with 8122 and sets None.
        /// </summary>
        private void UpdateWireMode()
        {
            Keys keys = MappingDatabase.ResolveDatabase(MappingDatabase.MapAttr);
            if (keys == Keys.Shift)
            {
                if (m_mode == InheritedType.Source)
                {
                    return;
                }
                ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), WrapperAdapterDeSerializer.VisitAuthentication(8146), ProcessSetter.DisableEvent);
                m_mode = InheritedType.Source;
                return;
            }

            if (keys == Keys.Control)
            {
                if (m_mode == InheritedType.Target)
                {
                    return;
                }
                ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), WrapperAdapterDeSerializer.VisitAuthentication(8170), ProcessSetter.DisableEvent);
                m_mode = InheritedType.Target;
                return;
            }

            if (m_mode == InheritedType.None)
            {
                return;
            }
            ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), WrapperAdapterDeSerializer.VisitAuthentication(8122), ProcessSetter.DisableEvent);
            m_mode = InheritedType.None;
        }

        #endregion
        #region Event
        /// <summary>
        /// The base handler and the mode refresh run first on every move. A right-button move then
        /// pans the canvas and never looks for a target, while any other move re-snaps the wire.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            base.RespondToMouseMove(sender, e);
            UpdateWireMode();

            if (ExceptionDatabase.ResolveDatabase(e, ExceptionDatabase.ReflectProcess) == MouseButtons.Right)
            {
                if (!ManagerDatabase.ResolveDatabase(this, ManagerDatabase.InstantiateTag))
                {
                    base.RespondToMouseMove(sender, e);
                }
                if (!m_active)
                {
                    return GH_ObjectResponse.Ignore;
                }
                // While this flag is set, right drags leave the view untouched but still return
                // Ignore.
                if (m_preventUpdate)
                {
                    return GH_ObjectResponse.Ignore;
                }
                // The cursor call runs once per right drag. RespondToMouseUp clears m_newCursor,
                // so the next drag makes it again.
                if (!m_newCursor)
                {
                    ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), sender, WrapperAdapterDeSerializer.VisitAuthentication(13088), ProcessSetter.DisableEvent);
                    m_newCursor = true;
                }
                // The offsets are measured from the press position rather than from the previous
                // move, and the viewport is set to its original position plus the offset. For
                // example, a start at (100, 50) and a current position of (130, 40) give dx 30 and
                // dy -10. Because of this, repeated moves do not accumulate drift.
                int dx = AlgoDatabase.ResolveDatabase(e, AlgoDatabase.RemoveTag) - SingletonDatabase.ResolveDatabase(ref m_panStart, SingletonDatabase.CalculateSetter);
                int dy = AlgoDatabase.ResolveDatabase(e, AlgoDatabase.AddTag) - SingletonDatabase.ResolveDatabase(ref m_panStart, SingletonDatabase.DisableSetter);
                WrapCursor();
                GetterDatabase.ResolveDatabase(TagSetter.ResolveDatabase(sender, TagSetter.PushEvent), SingletonDatabase.ResolveDatabase(ref m_originalTarget, SingletonDatabase.CalculateSetter) + dx, GetterDatabase.InsertTag);
                GetterDatabase.ResolveDatabase(TagSetter.ResolveDatabase(sender, TagSetter.PushEvent), SingletonDatabase.ResolveDatabase(ref m_originalTarget, SingletonDatabase.DisableSetter) + dy, GetterDatabase.DeleteTag);
                EventDatabase.ResolveDatabase(sender, EventDatabase.PrepareDatabase);
                ReponseSetter.ResolveDatabase(sender, ReponseSetter.ViewTag);
                return GH_ObjectResponse.Ignore;
            }

            if (!m_active)
            {
                return GH_ObjectResponse.Ignore;
            }

            // Without a document there is nothing to search, so the move is ignored and m_cursor
            // keeps its last value.
            GH_Document document = FieldDatabase.ResolveDatabase(sender, FieldDatabase.RemoveAttr);
            if (document == null)
            {
                return GH_ObjectResponse.Ignore;
            }

            m_cursor = MerchantSetter.ResolveDatabase(e, MerchantSetter.ManageEvent);
            // The target is cleared on every move, so a parameter snapped on an earlier move never
            // outlives the cursor leaving it. Each early return below then leaves the wire ending
            // at the raw cursor point.
            m_targetParam = null;
            // The two boolean flags are always opposites chosen by m_fromInput, so the search
            // looks on the side opposite the dragged parameter. The search also receives the
            // cursor point and 20.
            IGH_Attributes gH_Attributes = MappingSetter.ResolveDatabase(document, MerchantSetter.ResolveDatabase(e, MerchantSetter.ManageEvent), false, !m_fromInput, m_fromInput, 20, MappingSetter.InitTag);
            if (gH_Attributes == null)
            {
                EventDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), EventDatabase.PrepareDatabase);
                return GH_ObjectResponse.Handled;
            }

            // A value read from the found attributes is compared with the same value read from
            // m_dragParam's attributes. When they are equal, no target is set and the loose end
            // stays at the cursor.
            if (ComparatorSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(gH_Attributes, BridgeDatabase.OrderTag), ComparatorSetter.InsertProcess) == ComparatorSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(BridgeDatabase.ResolveDatabase(m_dragParam, BridgeDatabase.ResolveAttr), BridgeDatabase.OrderTag), ComparatorSetter.InsertProcess))
            {
                EventDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), EventDatabase.PrepareDatabase);
                return GH_ObjectResponse.Handled;
            }

            // Only parameters can become targets. Any other object found under the cursor leaves
            // m_targetParam null.
            if (!(ComparatorSetter.ResolveDatabase(gH_Attributes, ComparatorSetter.InsertProcess) is IGH_Param))
            {
                EventDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), EventDatabase.PrepareDatabase);
                return GH_ObjectResponse.Handled;
            }

            m_targetParam = (IGH_Param)ComparatorSetter.ResolveDatabase(gH_Attributes, ComparatorSetter.InsertProcess);
            // The end point snaps to the target's grip on the side facing the dragged parameter.
            // Its output-side grip is used when the target supplies data, and its input-side grip
            // otherwise.
            if (m_fromInput)
            {
                m_cursor = MerchantSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(m_targetParam, BridgeDatabase.ResolveAttr), MerchantSetter.InstantiateProcess);
            }
            else
            {
                m_cursor = MerchantSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(m_targetParam, BridgeDatabase.ResolveAttr), MerchantSetter.CompareProcess);
            }
            EventDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), EventDatabase.PrepareDatabase);
            return GH_ObjectResponse.Handled;
        }

        /// <summary>
        /// Only a left press with a dragged parameter can connect, and it does so only once a
        /// target has been snapped. The response passed to ApplyWire is discarded, and Handled
        /// keeps the interaction alive, so it ends through RespondToMouseUp or Escape.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            MouseButtons button = ExceptionDatabase.ResolveDatabase(e, ExceptionDatabase.ReflectProcess);
            if (button == MouseButtons.Left && m_dragParam != null)
            {
                ManagerDatabase.ResolveDatabase(this, ManagerDatabase.InstantiateTag);
                ManagerDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), ManagerDatabase.InvokeTag);
                if (m_targetParam != null)
                {
                    ApplyWire(GH_ObjectResponse.Release);
                    CallbackDatabase.ResolveDatabase(FieldDatabase.ResolveDatabase(sender, FieldDatabase.RemoveAttr), false, CallbackDatabase.NewEvent);
                }
                CallbackDatabase.ResolveDatabase(FieldDatabase.ResolveDatabase(sender, FieldDatabase.RemoveAttr), false, CallbackDatabase.NewEvent);
                return GH_ObjectResponse.Handled;
            }

            // Any other button press re-bases the pan, so the following right drag measures its
            // offsets from this press.
            m_panStart = SetterDatabase.ResolveDatabase(e, SetterDatabase.ComputeProcess);
            m_originalTarget = SetterDatabase.ResolveDatabase(TagSetter.ResolveDatabase(sender, TagSetter.PushEvent), SetterDatabase.MapTag);
            return GH_ObjectResponse.Handled;
        }

        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), sender, WrapperAdapterDeSerializer.VisitAuthentication(8122), ProcessSetter.DisableEvent);
            m_newCursor = false;
            // Ends the interaction on a left release only when provider is already among the
            // recipient's sources. Otherwise, and while no target has been snapped, the interaction
            // stays alive, so the wire can still be placed with a later click.
            IGH_Param recipient = m_fromInput ? m_dragParam : m_targetParam;
            IGH_Param provider = m_fromInput ? m_targetParam : m_dragParam;
            if (ExceptionDatabase.ResolveDatabase(e, ExceptionDatabase.ReflectProcess) == MouseButtons.Left
                && recipient != null
                && ObjectSetter.ResolveDatabase(recipient, ObjectSetter.CheckTag).Contains(provider))
            {
                return GH_ObjectResponse.Release;
            }
            return GH_ObjectResponse.Ignore;
        }

        /// <summary>
        /// Refreshing the mode on key release lets letting go of Shift or Control return to None
        /// without waiting for a mouse move.
        /// </summary>
        public override GH_ObjectResponse RespondToKeyUp(GH_Canvas sender, KeyEventArgs e)
        {
            UpdateWireMode();
            return GH_ObjectResponse.Handled;
        }

        public override GH_ObjectResponse RespondToKeyDown(GH_Canvas sender, KeyEventArgs e)
        {
            Keys keys = RefSetter.ResolveDatabase(e, RefSetter.RevertEvent);
            // Both Escape and Cancel end the interaction with Release after the call on the
            // canvas. Any other key only refreshes the mode.
            if (keys == Keys.Escape || keys == Keys.Cancel)
            {
                EventSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), sender, EventSetter.MoveEvent);
                return GH_ObjectResponse.Release;
            }

            UpdateWireMode();
            return GH_ObjectResponse.Handled;
        }

        /// <summary>
        /// Returns the given response once the connection step has run, or Release when the
        /// relevant check fails. The modifier keys are read again here rather than taken from
        /// m_mode, so the keys held at the moment of the click decide the branch.
        /// </summary>
        private GH_ObjectResponse ApplyWire(GH_ObjectResponse response)
        {
            IGH_Param recipient = m_fromInput ? m_dragParam : m_targetParam;
            IGH_Param provider = m_fromInput ? m_targetParam : m_dragParam;
            // GH_AutoSaveTrigger.wire_event is passed to the document before any wire change is
            // made.
            AdvisorSetter.ResolveDatabase(FieldDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), FieldDatabase.RemoveAttr), GH_AutoSaveTrigger.wire_event, AdvisorSetter.ListTag);

            // With Control held, a separate check runs, and the change on recipient happens only
            // if provider is already one of its sources. Otherwise the response comes back without
            // any change.
            if (MappingDatabase.ResolveDatabase(MappingDatabase.MapAttr) == Keys.Control)
            {
                if (!FieldSetter.ResolveDatabase(ExporterSetter.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), ExporterSetter.DefineTag), provider, recipient, FieldSetter.PrintTag))
                {
                    return GH_ObjectResponse.Release;
                }
                if (ObjectSetter.ResolveDatabase(recipient, ObjectSetter.CheckTag).Contains(provider))
                {
                    // The undo record is made against recipient before the change on the next
                    // line. Keep this order so the record is taken ahead of that change.
                    PageSetter.ResolveDatabase(GetUndoUtil(FieldDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), FieldDatabase.RemoveAttr)), WrapperAdapterDeSerializer.VisitAuthentication(13112), recipient, PageSetter.MoveTag);
                    PrototypeSetter.ResolveDatabase(recipient, provider, PrototypeSetter.RunEvent);
                }
                return response;
            }

            // Without Control, a different check on the same pair must pass before anything is
            // recorded or connected.
            if (!FieldSetter.ResolveDatabase(ExporterSetter.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), ExporterSetter.DefineTag), provider, recipient, FieldSetter.FindTag))
            {
                return GH_ObjectResponse.Release;
            }

            // Shift records one undo entry. Without Shift, a different entry is recorded and an
            // extra call runs on recipient before the connection step below. The same connection
            // call follows in both cases.
            if (MappingDatabase.ResolveDatabase(MappingDatabase.MapAttr) == Keys.Shift)
            {
                PageSetter.ResolveDatabase(GetUndoUtil(FieldDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), FieldDatabase.RemoveAttr)), WrapperAdapterDeSerializer.VisitAuthentication(13138), recipient, PageSetter.MoveTag);
            }
            else
            {
                PageSetter.ResolveDatabase(GetUndoUtil(FieldDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), FieldDatabase.RemoveAttr)), WrapperAdapterDeSerializer.VisitAuthentication(13158), recipient, PageSetter.MoveTag);
                ReponseSetter.ResolveDatabase(recipient, ReponseSetter.ReadTag);
            }

            PrototypeSetter.ResolveDatabase(recipient, provider, PrototypeSetter.CalculateTag);

            // This runs only when m_passSources is set and the count read from provider is greater
            // than zero. It records two undo steps and then applies the provider's value to
            // recipient.
            if (m_passSources && AlgoDatabase.ResolveDatabase(UtilsDatabase.ResolveDatabase(provider, UtilsDatabase.DisableTag), AlgoDatabase.PushTag) > 0)
            {
                RuleSetter.ResolveDatabase(GetUndoUtil(FieldDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), FieldDatabase.RemoveAttr)), WrapperAdapterDeSerializer.VisitAuthentication(13178), recipient, RuleSetter.ManageTag);
                MapperSetter.ResolveDatabase(GetUndoUtil(FieldDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), FieldDatabase.RemoveAttr)), 2, MapperSetter.ResolveTag);
                DecoratorDatabase.ResolveDatabase(recipient, UtilsDatabase.ResolveDatabase(provider, UtilsDatabase.DisableTag), DecoratorDatabase.IncludeTag);
                ReponseSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(BridgeDatabase.ResolveDatabase(recipient, BridgeDatabase.ResolveAttr), BridgeDatabase.OrderTag), ReponseSetter.FillTag);
            }
            return response;
        }

        /// <summary>
        /// Draws the preview wire after the canvas objects, and only once m_cursor holds a point
        /// that passes both checks.
        /// </summary>
        private void Canvas_PostPaintObjects(GH_Canvas canvas)
        {
            if (MethodSetter.ResolveDatabase(UtilsSetter.ResolveDatabase(ref m_cursor, UtilsSetter.StartEvent), MethodSetter.SearchTag))
            {
                return;
            }
            if (MethodSetter.ResolveDatabase(UtilsSetter.ResolveDatabase(ref m_cursor, UtilsSetter.LogoutProcess), MethodSetter.SearchTag))
            {
                return;
            }

            try
            {
                CallbackSetter.ResolveDatabase(SpecificationSetter.ResolveDatabase(canvas, SpecificationSetter.AssetEvent), SmoothingMode.HighQuality, CallbackSetter.QueryEvent);
                PointF pointB = m_cursor;
                PointF pointA;
                GH_WireDirection directionA;
                GH_WireDirection directionB;
                bool selectedA;
                bool selectedB;
                GH_WireType wireType;
                // Until a target is snapped, the wire is drawn as generic and unselected. Once
                // snapped, it becomes an item wire and takes each end's selection state from its
                // attributes.
                if (m_targetParam == null)
                {
                    wireType = GH_WireType.generic;
                    selectedA = false;
                    selectedB = false;
                }
                else
                {
                    wireType = GH_WireType.item;
                    selectedA = ManagerDatabase.ResolveDatabase(BridgeDatabase.ResolveDatabase(m_dragParam, BridgeDatabase.ResolveAttr), ManagerDatabase.FlushTag);
                    selectedB = ManagerDatabase.ResolveDatabase(BridgeDatabase.ResolveDatabase(m_targetParam, BridgeDatabase.ResolveAttr), ManagerDatabase.FlushTag);
                }

                // When m_fromInput is true, the wire starts at the dragged parameter's left-facing
                // grip and heads left, ending rightward at the cursor. Otherwise it starts at the
                // right-facing grip and heads right, so the preview always leaves from the side
                // the wire will attach to.
                if (m_fromInput)
                {
                    pointA = MerchantSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(m_dragParam, BridgeDatabase.ResolveAttr), MerchantSetter.CompareProcess);
                    directionA = GH_WireDirection.left;
                    directionB = GH_WireDirection.right;
                }
                else
                {
                    pointA = MerchantSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(m_dragParam, BridgeDatabase.ResolveAttr), MerchantSetter.InstantiateProcess);
                    directionA = GH_WireDirection.right;
                    directionB = GH_WireDirection.left;
                }

                WatcherSetter.ResolveDatabase(AdapterSetter.ResolveDatabase(canvas, AdapterSetter.ConcatTag), pointA, pointB, directionA, directionB, selectedA, selectedB, wireType, WatcherSetter.ConnectTag);
            }
            catch (Exception ex)
            {
                // Any exception during drawing skips the wire for this frame. Fresh locals are
                // filled with fixed values rather than the values computed in the try block: both
                // points become m_cursor, both directions left, and the type tree. These are
                // joined with the exception into one string array and passed, together with a Guid
                // built from a stored string, to a single call.
                Guid id = new Guid(WrapperAdapterDeSerializer.VisitAuthentication(13194));
                PointF pointB = m_cursor;
                GH_WireType wireType = GH_WireType.tree;
                bool selectedA = false;
                bool selectedB = false;
                PointF pointA = m_cursor;
                GH_WireDirection directionA = GH_WireDirection.left;
                GH_WireDirection directionB = GH_WireDirection.left;
                PoolSetter.ResolveDatabase(id, ImporterDatabase.ResolveDatabase(new string[]
                {
                    WrapperAdapterDeSerializer.VisitAuthentication(13274),
                    UtilsDatabase.ResolveDatabase(ex, UtilsDatabase.SetTag),
                    RepositorySetter.ResolveDatabase(RepositorySetter.PatchTag),
                    WrapperAdapterDeSerializer.VisitAuthentication(13354),
                    RepositorySetter.ResolveDatabase(RepositorySetter.PatchTag),
                    StateSetter.ResolveDatabase(WrapperAdapterDeSerializer.VisitAuthentication(13378), UtilsSetter.ResolveDatabase(ref pointA, UtilsSetter.StartEvent), UtilsSetter.ResolveDatabase(ref pointA, UtilsSetter.LogoutProcess), StateSetter.PostTag),
                    RepositorySetter.ResolveDatabase(RepositorySetter.PatchTag),
                    StateSetter.ResolveDatabase(WrapperAdapterDeSerializer.VisitAuthentication(13408), UtilsSetter.ResolveDatabase(ref pointB, UtilsSetter.StartEvent), UtilsSetter.ResolveDatabase(ref pointB, UtilsSetter.LogoutProcess), StateSetter.PostTag),
                    RepositorySetter.ResolveDatabase(RepositorySetter.PatchTag),
                    ListenerDatabase.ResolveDatabase(WrapperAdapterDeSerializer.VisitAuthentication(13438), directionA, ListenerDatabase.PatchSetter),
                    RepositorySetter.ResolveDatabase(RepositorySetter.PatchTag),
                    ListenerDatabase.ResolveDatabase(WrapperAdapterDeSerializer.VisitAuthentication(13462), directionB, ListenerDatabase.PatchSetter),
                    RepositorySetter.ResolveDatabase(RepositorySetter.PatchTag),
                    StateSetter.ResolveDatabase(WrapperAdapterDeSerializer.VisitAuthentication(13486), selectedA, selectedB, StateSetter.PostTag),
                    RepositorySetter.ResolveDatabase(RepositorySetter.PatchTag),
                    ListenerDatabase.ResolveDatabase(WrapperAdapterDeSerializer.VisitAuthentication(13524), wireType, ListenerDatabase.PatchSetter)
                }, ImporterDatabase.GetAttr), PoolSetter.RunTag);
            }
        }

        #endregion
    }

}
