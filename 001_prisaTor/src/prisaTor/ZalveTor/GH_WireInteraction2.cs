/*
 * Lets the user drag a wire out of one Grasshopper parameter and connect it to another on the
 * canvas. The constructor stores the source in invocation, uses m_Filter to choose which end of a
 * link the source stands for, hooks a post-paint handler and records where a pan starts. Mouse
 * moves then either pan the canvas with the right button or hit-test for a target parameter,
 * keeping it in @object and snapping m_Descriptor to its grip. A left press with a target calls
 * ApplyWire, which orders the pair by m_Filter and changes their link according to the held key,
 * as UpdateWireMode tracks in _State. Canvas_PostPaintObjects draws from the source grip to
 * m_Descriptor until Destroy unhooks it.
 */
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.Kernel;
using prisaTor.Serialization;
using dorraVan.Items;
using dorraVan.Containers;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace prisaTor.ZalveTor
{
	public partial class GH_WireInteraction2 : GH_AbstractInteraction
	{
		/// <summary>
		/// m_Filter starts true and m_Context false, and the parameter kind below may then
		/// overwrite m_Filter.
		/// </summary>
		public GH_WireInteraction2(GH_Canvas iParent, GH_CanvasMouseEvent mEvent, IGH_Param Source)
		: base(iParent, mEvent, true)
		{
			UpdateAlgo();
			this.m_Filter = true;
			this.m_Context = false;
			// A NaN end point makes Canvas_PostPaintObjects skip drawing until the first mouse move
			// sets a real point.
			this.m_Descriptor = new PointF(float.NaN, float.NaN);
			this._State = OptionStyle.MOVING;
			ReponseSetter.ResolveDatabase(iParent, ReponseSetter.ForgotTag);
			// Hooks Canvas_PostPaintObjects into post-paint so the wire is drawn over the objects.
			// Destroy must unhook the same handler or the canvas keeps a reference to this instance.
			MapAlgo(iParent, new GH_Canvas.CanvasPostPaintObjectsEventHandler(this.Canvas_PostPaintObjects));
			// Source is kept as the fixed end for the whole drag and is never reassigned.
			this.invocation = Source;
			GH_ParamKind gh_ParamKind = QueueSetter.ResolveDatabase(Source, QueueSetter.CallTag);
			// For a floating parameter, which can sit on either side, two checks on its attributes
			// decide the side. If only the first fails, m_Filter is false. If only the second
			// fails, m_Filter is true. If both pass, the distance to the mouse decides.
			if (gh_ParamKind == GH_ParamKind.floating)
			{
				if (!ManagerDatabase.ResolveDatabase(BridgeDatabase.ResolveDatabase(Source, BridgeDatabase.ResolveAttr), ManagerDatabase.UpdateProcess))
				{
					this.m_Filter = false;
				}
				else if (!ManagerDatabase.ResolveDatabase(BridgeDatabase.ResolveDatabase(Source, BridgeDatabase.ResolveAttr), ManagerDatabase.MapProcess))
				{
					this.m_Filter = true;
				}
				else
				{
					PointF pointF = MerchantSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(Source, BridgeDatabase.ResolveAttr), MerchantSetter.InstantiateProcess);
					float num = GlobalSetter.ResolveDatabase(UtilsSetter.ResolveDatabase(ref pointF, UtilsSetter.StartEvent) - PublisherSetter.ResolveDatabase(mEvent, PublisherSetter.RestartTag), GlobalSetter.CreateTag);
					pointF = MerchantSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(Source, BridgeDatabase.ResolveAttr), MerchantSetter.CompareProcess);
					// The same value is taken from each of the two grip points against the mouse
					// event, and the smaller one wins. For example, 3 for the first grip against
					// 12 for the second makes flag true and m_Filter false.
					bool flag = num < GlobalSetter.ResolveDatabase(UtilsSetter.ResolveDatabase(ref pointF, UtilsSetter.StartEvent) - PublisherSetter.ResolveDatabase(mEvent, PublisherSetter.RestartTag), GlobalSetter.CreateTag);
					if (flag)
					{
						this.m_Filter = false;
					}
					else
					{
						this.m_Filter = true;
					}
				}
			}
			else if (gh_ParamKind == GH_ParamKind.input)
			{
				this.m_Filter = true;
			}
			else if (gh_ParamKind == GH_ParamKind.output)
			{
				this.m_Filter = false;
			}
			// This uses resource 8122, the same one UpdateWireMode applies for MOVING. Since
			// _State already starts as MOVING, this call sets up that mode's effect directly.
			ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), WrapperAdapterDeSerializer.VisitAuthentication(8122), ProcessSetter.DisableEvent);
			// With _State already MOVING, this only changes anything when Shift or Control is held
			// as the drag begins.
			this.UpdateWireMode();
			this.m_newCursor = false;
			this.m_preventUpdate = false;
			// The press point and the canvas value read through TagSetter are saved together, so a
			// later right-drag offset is applied to the value as it was at the press.
			this.m_panStart = SetterDatabase.ResolveDatabase(mEvent, SetterDatabase.ComputeProcess);
			this.m_originalTarget = SetterDatabase.ResolveDatabase(TagSetter.ResolveDatabase(iParent, TagSetter.PushEvent), SetterDatabase.MapTag);
		}

		public override void Destroy()
		{
			// The handler must be the same method on the same instance as the one hooked in the
			// constructor, so that delegate equality lets the -= in CompareAlgo remove it.
			ReponseSetter.ResolveDatabase(this.m_canvas, ReponseSetter.CompareTag);
			CompareAlgo(this.m_canvas, new GH_Canvas.CanvasPostPaintObjectsEventHandler(this.Canvas_PostPaintObjects));
			base.Destroy();
		}

		private void UpdateWireMode()
		{
			// The Keys value is compared for exact equality, so holding Shift and Control together
			// matches neither case and falls back to MOVING.
			Keys keys = MappingDatabase.ResolveDatabase(MappingDatabase.MapAttr);
			if (keys == Keys.Shift)
			{
				// Each branch runs its ProcessSetter call only when _State actually changes, so
				// repeated mouse moves and key events do not reapply it.
				if (this._State != OptionStyle.POINT_JOIN)
				{
					ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), (string)VerifyAlgo(8146), ProcessSetter.DisableEvent);
					this._State = OptionStyle.POINT_JOIN;
				}
			}
			else if (keys == Keys.Control)
			{
				if (this._State != OptionStyle.POINTS_JOIN_ALPHA)
				{
					ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), (string)VerifyAlgo(8170), ProcessSetter.DisableEvent);
					this._State = OptionStyle.POINTS_JOIN_ALPHA;
				}
			}
			else
			{
				if (this._State != OptionStyle.MOVING)
				{
					ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), (string)VerifyAlgo(8122), ProcessSetter.DisableEvent);
					this._State = OptionStyle.MOVING;
				}
			}
		}

		public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
		{
			base.RespondToMouseMove(sender, e);
			this.UpdateWireMode();
			// A right-button move pans the canvas instead of looking for a target, and it never
			// returns Handled.
			bool flag = ExceptionDatabase.ResolveDatabase(e, ExceptionDatabase.ReflectProcess) == MouseButtons.Right;
			if (flag)
			{
				if (!ManagerDatabase.ResolveDatabase(this, ManagerDatabase.InstantiateTag))
				{
					// The base handler runs a second time here when the ManagerDatabase check on
					// this instance fails.
					base.RespondToMouseMove(sender, e);
				}
				if (!this.m_active || this.m_preventUpdate)
				{
					return GH_ObjectResponse.Ignore;
				}
				// m_newCursor limits this call to once per right-drag, and RespondToMouseUp clears
				// it.
				if (!this.m_newCursor)
				{
					ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), sender, (string)VerifyAlgo(13088), ProcessSetter.DisableEvent);
					this.m_newCursor = true;
				}
				// The offsets are measured from m_panStart, not from the previous move, and are
				// added to m_originalTarget. For example, a start of 100 and a current 130 give
				// num 30, so the value is set to original + 30 no matter how many moves came
				// before.
				int num = AlgoDatabase.ResolveDatabase(e, AlgoDatabase.RemoveTag) - SingletonDatabase.ResolveDatabase(ref this.m_panStart, SingletonDatabase.CalculateSetter);
				int num2 = AlgoDatabase.ResolveDatabase(e, AlgoDatabase.AddTag) - SingletonDatabase.ResolveDatabase(ref this.m_panStart, SingletonDatabase.DisableSetter);
				this.WrapCursor();
				GetterDatabase.ResolveDatabase(TagSetter.ResolveDatabase(sender, TagSetter.PushEvent), SingletonDatabase.ResolveDatabase(ref this.m_originalTarget, SingletonDatabase.CalculateSetter) + num, GetterDatabase.InsertTag);
				GetterDatabase.ResolveDatabase(TagSetter.ResolveDatabase(sender, TagSetter.PushEvent), SingletonDatabase.ResolveDatabase(ref this.m_originalTarget, SingletonDatabase.DisableSetter) + num2, GetterDatabase.DeleteTag);
				EventDatabase.ResolveDatabase(sender, EventDatabase.PrepareDatabase);
				ReponseSetter.ResolveDatabase(sender, ReponseSetter.ViewTag);
				return GH_ObjectResponse.Ignore;
			}
			if (!this.m_active)
			{
				return GH_ObjectResponse.Ignore;
			}
			GH_Document doc = FieldDatabase.ResolveDatabase(sender, FieldDatabase.RemoveAttr);
			if (doc == null)
			{
				return GH_ObjectResponse.Ignore;
			}
			// The free end follows the pointer and @object is cleared on every move, so a target
			// is kept only while it is under the pointer.
			this.m_Descriptor = MerchantSetter.ResolveDatabase(e, MerchantSetter.ManageEvent);
			this.@object = null;
			// m_Filter and its negation are passed as a pair of flags, so the search settings flip
			// when the source's end flips.
			IGH_Attributes iGH_Attributes = MappingSetter.ResolveDatabase(doc, MerchantSetter.ResolveDatabase(e, MerchantSetter.ManageEvent), false, !this.m_Filter, this.m_Filter, 20, MappingSetter.InitTag);
			// There is no target when nothing is hit, when the hit's OrderTag value equals the
			// source's own, or when the hit's object is not an IGH_Param.
			bool flag2 = iGH_Attributes == null
				|| ComparatorSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(iGH_Attributes, BridgeDatabase.OrderTag), ComparatorSetter.InsertProcess) == ComparatorSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(BridgeDatabase.ResolveDatabase(this.invocation, BridgeDatabase.ResolveAttr), BridgeDatabase.OrderTag), ComparatorSetter.InsertProcess)
				|| !(ComparatorSetter.ResolveDatabase(iGH_Attributes, ComparatorSetter.InsertProcess) is IGH_Param);
			if (!flag2)
			{
				this.@object = (IGH_Param)ComparatorSetter.ResolveDatabase(iGH_Attributes, ComparatorSetter.InsertProcess);
				// The free end snaps to the target grip opposite the one the wire starts from.
				// With m_Filter true the target uses InstantiateProcess and the source uses
				// CompareProcess, and with m_Filter false the reverse.
				if (this.m_Filter)
				{
					this.m_Descriptor = MerchantSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(this.@object, BridgeDatabase.ResolveAttr), MerchantSetter.InstantiateProcess);
				}
				else
				{
					this.m_Descriptor = MerchantSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(this.@object, BridgeDatabase.ResolveAttr), MerchantSetter.CompareProcess);
				}
			}
			EventDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), EventDatabase.PrepareDatabase);
			return GH_ObjectResponse.Handled;
		}

		public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
		{
			MouseButtons mouseButtons = ExceptionDatabase.ResolveDatabase(e, ExceptionDatabase.ReflectProcess);
			// Any press that is not the left button, or any press with no source, re-bases the
			// pan. The next right-drag then starts from this press point and the canvas value at
			// this moment.
			bool flag = mouseButtons == MouseButtons.Left && this.invocation != null;
			if (!flag)
			{
				this.m_panStart = SetterDatabase.ResolveDatabase(e, SetterDatabase.ComputeProcess);
				this.m_originalTarget = SetterDatabase.ResolveDatabase(TagSetter.ResolveDatabase(sender, TagSetter.PushEvent), SetterDatabase.MapTag);
				return GH_ObjectResponse.Handled;
			}
			// ApplyWire's result is not used. The press always returns Handled, whether or not a
			// target was set.
			if (this.@object != null)
			{
				this.ApplyWire(GH_ObjectResponse.Release);
				CallbackDatabase.ResolveDatabase(FieldDatabase.ResolveDatabase(sender, FieldDatabase.RemoveAttr), false, CallbackDatabase.NewEvent);
			}
			CallbackDatabase.ResolveDatabase(FieldDatabase.ResolveDatabase(sender, FieldDatabase.RemoveAttr), false, CallbackDatabase.NewEvent);
			return GH_ObjectResponse.Handled;
		}

		public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
		{
			// Resource 8122, the MOVING one, is reapplied to the sender. m_newCursor is cleared so
			// the next right-drag applies its own resource again.
			ProcessSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), sender, (string)VerifyAlgo(8122), ProcessSetter.DisableEvent);
			this.m_newCursor = false;
			// The pair is ordered by m_Filter exactly as in ApplyWire, so the Contains test looks
			// at the same end of the link.
			IGH_Param igh_Param = Utility.TernaryIf<IGH_Param>(this.m_Filter, this.invocation, this.@object);
			IGH_Param igh_Param2 = Utility.TernaryIf<IGH_Param>(this.m_Filter, this.@object, this.invocation);
			// A left release over an existing link ends the interaction. Otherwise, and while no
			// target is under the pointer, the drag stays alive, so a further click can still commit.
			bool flag = ExceptionDatabase.ResolveDatabase(e, ExceptionDatabase.ReflectProcess) == MouseButtons.Left
				&& igh_Param != null
				&& ObjectSetter.ResolveDatabase(igh_Param, ObjectSetter.CheckTag).Contains(igh_Param2);
			GH_ObjectResponse gh_ObjectResponse;
			if (flag)
			{
				gh_ObjectResponse = GH_ObjectResponse.Release;
			}
			else
			{
				gh_ObjectResponse = GH_ObjectResponse.Ignore;
			}
			return gh_ObjectResponse;
		}

		public override GH_ObjectResponse RespondToKeyUp(GH_Canvas sender, KeyEventArgs e)
		{
			// Releasing Shift or Control goes back through UpdateWireMode, so the mode drops back
			// to MOVING without a mouse move.
			this.UpdateWireMode();
			return GH_ObjectResponse.Handled;
		}

		public override GH_ObjectResponse RespondToKeyDown(GH_Canvas sender, KeyEventArgs e)
		{
			Keys keys = RefSetter.ResolveDatabase(e, RefSetter.RevertEvent);
			// Only Escape or Cancel ends the interaction. Every other key re-evaluates the mode
			// and keeps the drag alive.
			bool flag = keys == Keys.Escape || keys == Keys.Cancel;
			GH_ObjectResponse result;
			if (flag)
			{
				EventSetter.ResolveDatabase(AttrSetter.ResolveDatabase(AttrSetter.PrintEvent), sender, EventSetter.MoveEvent);
				result = GH_ObjectResponse.Release;
			}
			else
			{
				this.UpdateWireMode();
				result = GH_ObjectResponse.Handled;
			}
			return result;
		}

		/// <summary>
		/// v is returned on each path that goes on after its FieldSetter check. Release is returned
		/// when that check fails.
		/// </summary>
		private GH_ObjectResponse ApplyWire(GH_ObjectResponse v)
		{
			IGH_Param igh_Param = Utility.TernaryIf<IGH_Param>(this.m_Filter, this.invocation, this.@object);
			IGH_Param igh_Param2 = Utility.TernaryIf<IGH_Param>(this.m_Filter, this.@object, this.invocation);
			AdvisorSetter.ResolveDatabase(FieldDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), FieldDatabase.RemoveAttr), GH_AutoSaveTrigger.wire_event, AdvisorSetter.ListTag);
			// The Control branch checks with PrintTag. It calls PrototypeSetter only when
			// igh_Param2 is already in igh_Param's CheckTag list, so an unlinked pair returns v
			// unchanged.
			if (MappingDatabase.ResolveDatabase(MappingDatabase.MapAttr) == Keys.Control)
			{
				if (!FieldSetter.ResolveDatabase(ExporterSetter.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), ExporterSetter.DefineTag), igh_Param2, igh_Param, FieldSetter.PrintTag))
				{
					return GH_ObjectResponse.Release;
				}
				if (ObjectSetter.ResolveDatabase(igh_Param, ObjectSetter.CheckTag).Contains(igh_Param2))
				{
					PageSetter.ResolveDatabase(LogoutAlgo(FieldDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), FieldDatabase.RemoveAttr)), WrapperAdapterDeSerializer.VisitAuthentication(13112), igh_Param, PageSetter.MoveTag);
					PrototypeSetter.ResolveDatabase(igh_Param, igh_Param2, PrototypeSetter.RunEvent);
				}
				return v;
			}
			// Without Control the check uses FindTag. Shift records with resource 13138 and skips
			// the ReadTag call, and any other key records with 13158 and calls it. Both paths then
			// reach CalculateTag.
			if (!FieldSetter.ResolveDatabase(ExporterSetter.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), ExporterSetter.DefineTag), igh_Param2, igh_Param, FieldSetter.FindTag))
			{
				return GH_ObjectResponse.Release;
			}
			if (MappingDatabase.ResolveDatabase(MappingDatabase.MapAttr) == Keys.Shift)
			{
				PageSetter.ResolveDatabase(LogoutAlgo(FieldDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), FieldDatabase.RemoveAttr)), (string)VerifyAlgo(13138), igh_Param, PageSetter.MoveTag);
			}
			else
			{
				PageSetter.ResolveDatabase(LogoutAlgo(FieldDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), FieldDatabase.RemoveAttr)), WrapperAdapterDeSerializer.VisitAuthentication(13158), igh_Param, PageSetter.MoveTag);
				ReponseSetter.ResolveDatabase(igh_Param, ReponseSetter.ReadTag);
			}
			PrototypeSetter.ResolveDatabase(igh_Param, igh_Param2, PrototypeSetter.CalculateTag);
			// The last step runs only when m_Context is set and igh_Param2 has a positive PushTag
			// count. The constructor leaves m_Context false.
			bool flag = this.m_Context && AlgoDatabase.ResolveDatabase(UtilsDatabase.ResolveDatabase(igh_Param2, UtilsDatabase.DisableTag), AlgoDatabase.PushTag) > 0;
			if (flag)
			{
				RuleSetter.ResolveDatabase(LogoutAlgo(FieldDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), FieldDatabase.RemoveAttr)), (string)VerifyAlgo(13178), igh_Param, RuleSetter.ManageTag);
				MapperSetter.ResolveDatabase(FieldDatabase.ResolveDatabase(FactorySetter.ResolveDatabase(this, FactorySetter.UpdateTag), FieldDatabase.RemoveAttr).UndoUtil, 2, MapperSetter.ResolveTag);
				DecoratorDatabase.ResolveDatabase(igh_Param, UtilsDatabase.ResolveDatabase(igh_Param2, UtilsDatabase.DisableTag), DecoratorDatabase.IncludeTag);
				ReponseSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(BridgeDatabase.ResolveDatabase(igh_Param, BridgeDatabase.ResolveAttr), BridgeDatabase.OrderTag), ReponseSetter.FillTag);
			}
			return v;
		}

		private void Canvas_PostPaintObjects(GH_Canvas res)
		{
			// The StartEvent and LogoutProcess parts of m_Descriptor go through the same check, so
			// either one alone stops drawing.
			if (MethodSetter.ResolveDatabase(UtilsSetter.ResolveDatabase(ref this.m_Descriptor, UtilsSetter.StartEvent), MethodSetter.SearchTag))
			{
				return;
			}
			if (MethodSetter.ResolveDatabase(UtilsSetter.ResolveDatabase(ref this.m_Descriptor, UtilsSetter.LogoutProcess), MethodSetter.SearchTag))
			{
				return;
			}
			try
			{
				CallbackSetter.ResolveDatabase(SpecificationSetter.ResolveDatabase(res, SpecificationSetter.AssetEvent), SmoothingMode.HighQuality, CallbackSetter.QueryEvent);
				PointF pointF2 = this.m_Descriptor;
				GH_WireType gh_WireType;
				bool flag5;
				bool flag4;
				// With no target the wire is generic and both ends are unselected. With a target
				// it is an item wire, and each end takes its flag from its own attributes.
				if (this.@object == null)
				{
					gh_WireType = GH_WireType.generic;
					flag5 = false;
					flag4 = false;
				}
				else
				{
					gh_WireType = GH_WireType.item;
					flag5 = ManagerDatabase.ResolveDatabase(BridgeDatabase.ResolveDatabase(this.invocation, BridgeDatabase.ResolveAttr), ManagerDatabase.FlushTag);
					flag4 = ManagerDatabase.ResolveDatabase(BridgeDatabase.ResolveDatabase(this.@object, BridgeDatabase.ResolveAttr), ManagerDatabase.FlushTag);
				}
				PointF pointF;
				GH_WireDirection gh_WireDirection;
				GH_WireDirection gh_WireDirection2;
				// The source grip and the pair of directions swap with m_Filter, matching the
				// opposite grip chosen for the target in RespondToMouseMove.
				if (this.m_Filter)
				{
					pointF = MerchantSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(this.invocation, BridgeDatabase.ResolveAttr), MerchantSetter.CompareProcess);
					gh_WireDirection = GH_WireDirection.left;
					gh_WireDirection2 = GH_WireDirection.right;
				}
				else
				{
					pointF = MerchantSetter.ResolveDatabase(BridgeDatabase.ResolveDatabase(this.invocation, BridgeDatabase.ResolveAttr), MerchantSetter.InstantiateProcess);
					gh_WireDirection = GH_WireDirection.right;
					gh_WireDirection2 = GH_WireDirection.left;
				}
				WatcherSetter.ResolveDatabase(AdapterSetter.ResolveDatabase(res, AdapterSetter.ConcatTag), pointF, pointF2, gh_WireDirection, gh_WireDirection2, flag5, flag4, gh_WireType, WatcherSetter.ConnectTag);
			}
			catch (Exception ex)
			{
				// A failure while drawing does not escape the paint handler. The exception text
				// and labelled values are joined, with RepositorySetter entries between them, and
				// passed to PoolSetter under a fixed Guid.
				Guid id = new Guid((string)VerifyAlgo(13194));
				PointF pointII = this.m_Descriptor;
				GH_WireType wireType = GH_WireType.tree;
				bool selectedA = false;
				bool selectedB = false;
				PointF pointII2 = this.m_Descriptor;
				GH_WireDirection directionA = GH_WireDirection.left;
				GH_WireDirection directionB = GH_WireDirection.left;
				PoolSetter.ResolveDatabase(id, ImporterDatabase.ResolveDatabase(new string[]
				{
					(string)VerifyAlgo(13274),
					UtilsDatabase.ResolveDatabase(ex, UtilsDatabase.SetTag),
					RepositorySetter.ResolveDatabase(RepositorySetter.PatchTag),
					(string)VerifyAlgo(13354),
					RepositorySetter.ResolveDatabase(RepositorySetter.PatchTag),
					StateSetter.ResolveDatabase(WrapperAdapterDeSerializer.VisitAuthentication(13378), (object)UtilsSetter.ResolveDatabase(ref pointII2, UtilsSetter.StartEvent), (object)UtilsSetter.ResolveDatabase(ref pointII2, UtilsSetter.LogoutProcess), StateSetter.PostTag),
					RepositorySetter.ResolveDatabase(RepositorySetter.PatchTag),
					StateSetter.ResolveDatabase((string)VerifyAlgo(13408), (object)UtilsSetter.ResolveDatabase(ref pointII, UtilsSetter.StartEvent), (object)UtilsSetter.ResolveDatabase(ref pointII, UtilsSetter.LogoutProcess), StateSetter.PostTag),
					RepositorySetter.ResolveDatabase(RepositorySetter.PatchTag),
					ListenerDatabase.ResolveDatabase((string)VerifyAlgo(13438), (object)directionA, ListenerDatabase.PatchSetter),
					RepositorySetter.ResolveDatabase(RepositorySetter.PatchTag),
					ListenerDatabase.ResolveDatabase((string)VerifyAlgo(13462), (object)directionB, ListenerDatabase.PatchSetter),
					RepositorySetter.ResolveDatabase(RepositorySetter.PatchTag),
					StateSetter.ResolveDatabase(WrapperAdapterDeSerializer.VisitAuthentication(13486), (object)selectedA, (object)selectedB, StateSetter.PostTag),
					RepositorySetter.ResolveDatabase(RepositorySetter.PatchTag),
					ListenerDatabase.ResolveDatabase((string)VerifyAlgo(13524), (object)wireType, ListenerDatabase.PatchSetter)
				}, ImporterDatabase.GetAttr), PoolSetter.RunTag);
			}
		}

		/// <summary>
		/// This runs once per type, before the first instance. RemoveAlgo puts MappingList's snap
		/// threshold back to 100.
		/// </summary>
		static GH_WireInteraction2()
		{
			InstantiateAlgo();
			RemoveAlgo();
		}

		internal static void UpdateAlgo()
		{
			PrinterWriterItem.CloneCallback();
		}

		/// <summary>
		/// Both arguments are cast directly, so a non-GH_Canvas or a handler of another delegate
		/// type throws InvalidCastException.
		/// </summary>
		internal static void MapAlgo(object canvas, object handler)
		{
			((GH_Canvas)canvas).CanvasPostPaintObjects += (GH_Canvas.CanvasPostPaintObjectsEventHandler)handler;
		}

		internal static void CompareAlgo(object canvas, object handler)
		{
			((GH_Canvas)canvas).CanvasPostPaintObjects -= (GH_Canvas.CanvasPostPaintObjectsEventHandler)handler;
		}

		/// <summary>
		/// This only forwards the id and returns object, so callers cast the result to string
		/// themselves.
		/// </summary>
		internal static object VerifyAlgo(int id)
		{
			return WrapperAdapterDeSerializer.VisitAuthentication(id);
		}

		/// <summary>
		/// Callers pass the GH_Document that FieldDatabase returns, so the cast matches and yields
		/// that document's UndoUtil.
		/// </summary>
		internal static object LogoutAlgo(object document)
		{
			return ((GH_Document)document).UndoUtil;
		}

		internal static void InstantiateAlgo()
		{
			WrapperAdapterDeSerializer.PopAuthentication();
		}

		internal static void RemoveAlgo()
		{
			MappingList.ResetSnapThreshold();
		}

		/// <summary>
		/// This is true when the source acts as the input end, as for input parameters. It chooses
		/// the grips, the directions and the order of each pair.
		/// </summary>
		private bool m_Filter;

		private bool m_Context;

		/// <summary>
		/// This is the free end of the wire. It holds NaN until the first move and, while a target
		/// is found, the target's grip.
		/// </summary>
		private PointF m_Descriptor;

		private IGH_Param invocation;

		/// <summary>
		/// This is the parameter under the pointer at the last move, or null. ApplyWire is called
		/// only while it is set.
		/// </summary>
		private IGH_Param @object;

		private GH_WireInteraction2.OptionStyle _State;

		/// <summary>
		/// This is the canvas value read at the last pan base, and pan offsets are added to it.
		/// </summary>
		protected Point m_originalTarget;

		/// <summary>
		/// This is the event position from the constructor or the last non-left press.
		/// </summary>
		protected Point m_panStart;

		protected bool m_newCursor;

		/// <summary>
		/// When this is set, right-button panning is skipped. The constructor clears it.
		/// </summary>
		protected bool m_preventUpdate;
	}
}
