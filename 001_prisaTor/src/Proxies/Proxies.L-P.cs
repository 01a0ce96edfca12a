// Proxy classes L to P (see Proxies.A-C.cs).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.GUI.Widgets;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Undo;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

internal static class ListenerDatabase
{
    /// <summary>
    /// {0} takes the object. A format that names {1} or higher throws FormatException.
    /// </summary>
    internal static readonly Func<string, object, string> PatchSetter = string.Format;

    internal static string ResolveDatabase(string a, object b, Func<string, object, string> f) => f(a, b);
}

/// <summary>Yes-or-no questions.</summary>
internal static class ManagerDatabase
{
    internal static readonly Func<object, bool> AwakeProcess = interaction => ((GH_AbstractInteraction)interaction).IsActive;
    /// <summary>
    /// Modifier state as it was at this key event. MappingDatabase.MapAttr reads the live state
    /// instead.
    /// </summary>
    internal static readonly Func<object, bool> CalculateEvent = e => ((KeyEventArgs)e).Control;
    internal static readonly Func<object, bool> CompareAttr = button => ((ToolStripButton)button).Checked;
    internal static readonly Func<object, bool> CustomizeDatabase = control => ((Control)control).IsDisposed;
    internal static readonly Func<object, bool> DestroyEvent = widget => ((IGH_Widget)widget).Visible;
    internal static readonly Func<object, bool> FindEvent = e => ((KeyEventArgs)e).Shift;
    internal static readonly Func<object, bool> FlushTag = attributes => ((IGH_Attributes)attributes).Selected;
    /// <summary>
    /// Same member as AwakeProcess.
    /// </summary>
    internal static readonly Func<object, bool> InstantiateTag = interaction => ((GH_AbstractInteraction)interaction).IsActive;
    /// <summary>
    /// Focus returns false when the control cannot take focus, for instance while it is hidden or
    /// disabled.
    /// </summary>
    internal static readonly Func<object, bool> InvokeTag = control => ((Control)control).Focus();
    internal static readonly Func<object, bool> MapProcess = attributes => ((IGH_Attributes)attributes).HasOutputGrip;
    internal static readonly Func<object, bool> ReadEvent = e => ((KeyEventArgs)e).Alt;
    /// <summary>
    /// Returns whether the view was closed.
    /// </summary>
    internal static readonly Func<object, bool> RunDatabase = view => ((RhinoView)view).Close();
    internal static readonly Func<object, bool> UpdateProcess = attributes => ((IGH_Attributes)attributes).HasInputGrip;

    internal static bool ResolveDatabase(object a, Func<object, bool> f) => f(a);
}

internal static class ManagerSetter
{
    internal static readonly Func<object, Brep> ConcatEvent = surface => ((PlaneSurface)surface).ToBrep();

    internal static Brep ResolveDatabase(object a, Func<object, Brep> f) => f(a);
}

internal static class MapperDatabase
{
    internal static readonly Action<object, GH_UndoRecord> ViewAttr = (undo, record) => ((GH_UndoUtil)undo).RecordEvent(record);

    internal static void ResolveDatabase(object a, GH_UndoRecord b, Action<object, GH_UndoRecord> f) => f(a, b);
}

internal static class MapperSetter
{
    internal static readonly Action<object, int> ResolveTag = (undo, count) => ((GH_UndoUtil)undo).MergeRecords(count);

    internal static void ResolveDatabase(object a, int b, Action<object, int> f) => f(a, b);
}

internal static class MappingAttr
{
    internal static readonly Action<object, AutoSizeMode> WriteCustomer = (form, v) => ((Form)form).AutoSizeMode = v;

    internal static void ResolveDatabase(object a, AutoSizeMode b, Action<object, AutoSizeMode> f) => f(a, b);
}

internal static class MappingDatabase
{
    /// <summary>
    /// Reads the modifier keys held right now, not those held at the time of any event.
    /// </summary>
    internal static readonly Func<Keys> MapAttr = () => Control.ModifierKeys;

    internal static Keys ResolveDatabase(Func<Keys> f) => f();
}

internal static class MappingSetter
{
    internal static readonly Func<object, PointF, bool, bool, bool, int, IGH_Attributes> InitTag = (document, p, limitToOutside, inputs, outputs, radius)
        => ((GH_Document)document).FindAttributeByGrip(p, limitToOutside, inputs, outputs, radius);

    internal static IGH_Attributes ResolveDatabase(object a, PointF b, bool c, bool d, bool e, int g, Func<object, PointF, bool, bool, bool, int, IGH_Attributes> f) => f(a, b, c, d, e, g);
}

internal static class MerchantDatabase
{
    internal static readonly Func<object, ToolStripItemCollection> PatchDatabase = strip => ((ToolStrip)strip).Items;

    internal static ToolStripItemCollection ResolveDatabase(object a, Func<object, ToolStripItemCollection> f) => f(a);
}

/// <summary>Points on the canvas.</summary>
internal static class MerchantSetter
{
    internal static readonly Func<object, PointF> CompareProcess = attributes => ((IGH_Attributes)attributes).InputGrip;
    internal static readonly Func<object, PointF> InstantiateProcess = attributes => ((IGH_Attributes)attributes).OutputGrip;
    /// <summary>
    /// In canvas units, unlike ControlX and ControlY in AlgoDatabase. PublisherSetter.RestartTag
    /// gives its X.
    /// </summary>
    internal static readonly Func<object, PointF> ManageEvent = e => ((GH_CanvasMouseEvent)e).CanvasLocation;

    internal static PointF ResolveDatabase(object a, Func<object, PointF> f) => f(a);
}

internal static class MessageAttr
{
    internal static readonly Func<object, SplitterPanel> InterruptMerchant = split => ((SplitContainer)split).Panel2;
    /// <summary>
    /// Panel1 is the top or left panel, depending on Orientation.
    /// </summary>
    internal static readonly Func<object, SplitterPanel> LoginMerchant = split => ((SplitContainer)split).Panel1;

    internal static SplitterPanel ResolveDatabase(object a, Func<object, SplitterPanel> f) => f(a);
}

internal static class MessageDatabase
{
    internal static readonly Func<GH_DocumentEditor> ChangeDatabase = () => Instances.DocumentEditor;

    internal static GH_DocumentEditor ResolveDatabase(Func<GH_DocumentEditor> f) => f();
}

internal static class MethodSetter
{
    /// <summary>
    /// Needed because NaN compares unequal to everything, itself included.
    /// </summary>
    internal static readonly Func<float, bool> SearchTag = float.IsNaN;

    internal static bool ResolveDatabase(float a, Func<float, bool> f) => f(a);
}

internal static class MockAttr
{
    internal static readonly Func<object, TableLayoutControlCollection> InstantiateSchema = table => ((TableLayoutPanel)table).Controls;

    internal static TableLayoutControlCollection ResolveDatabase(object a, Func<object, TableLayoutControlCollection> f) => f(a);
}

internal static class MockSetter
{
    internal static readonly Action<object, Font> DeleteMerchant = (control, v) => ((Control)control).Font = v;

    internal static void ResolveDatabase(object a, Font b, Action<object, Font> f) => f(a, b);
}

internal static class ModelDatabase
{
    /// <summary>
    /// Writes a line to the Rhino command history.
    /// </summary>
    internal static readonly Action<string> PostSetter = RhinoApp.WriteLine;

    internal static void ResolveDatabase(string a, Action<string> f) => f(a);
}

internal static class ObjectDatabase
{
    internal static readonly Action<object, ToolStripItemImageScaling> ViewSetter = (item, v) => ((ToolStripItem)item).ImageScaling = v;

    internal static void ResolveDatabase(object a, ToolStripItemImageScaling b, Action<object, ToolStripItemImageScaling> f) => f(a, b);
}

internal static class ObjectSetter
{
    /// <summary>
    /// Sources are the incoming wires and Recipients the outgoing ones. AlgoDatabase.DeleteProcess
    /// gives the count of Sources.
    /// </summary>
    internal static readonly Func<object, IList<IGH_Param>> CheckTag = param => ((IGH_Param)param).Sources;
    internal static readonly Func<object, IList<IGH_Param>> OrderProcess = param => ((IGH_Param)param).Recipients;

    internal static IList<IGH_Param> ResolveDatabase(object a, Func<object, IList<IGH_Param>> f) => f(a);
}

internal static class PageSetter
{
    internal static readonly Action<object, string, IGH_Param> MoveTag = (undo, name, param) => ((GH_UndoUtil)undo).RecordWireEvent(name, param);

    internal static void ResolveDatabase(object a, string b, IGH_Param c, Action<object, string, IGH_Param> f) => f(a, b, c);
}

internal static class ParamSetter
{
    internal static readonly Action<object, Cursor> InitProcess = (control, v) => ((Control)control).Cursor = v;

    internal static void ResolveDatabase(object a, Cursor b, Action<object, Cursor> f) => f(a, b);
}

internal static class ParamsDatabase
{
    /// <summary>
    /// Value must lie between Minimum and Maximum, or the setter throws
    /// ArgumentOutOfRangeException, so set the bounds first.
    /// </summary>
    internal static readonly Action<object, decimal> ConcatAttr = (upDown, v) => ((NumericUpDown)upDown).Value = v;
    /// <summary>
    /// Raising Minimum above the current Value moves the Value up to it.
    /// </summary>
    internal static readonly Action<object, decimal> DefineMerchant = (upDown, v) => ((NumericUpDown)upDown).Minimum = v;
    /// <summary>
    /// Lowering Maximum below the current Value moves the Value down to it.
    /// </summary>
    internal static readonly Action<object, decimal> OrderMerchant = (upDown, v) => ((NumericUpDown)upDown).Maximum = v;

    internal static void ResolveDatabase(object a, decimal b, Action<object, decimal> f) => f(a, b);
}

internal static class ParserAttr
{
    /// <summary>
    /// The token resolves back through GetterEvent or InstanceEvent only within the same module.
    /// </summary>
    internal static readonly Func<object, int> SelectSchema = member => ((MemberInfo)member).MetadataToken;

    internal static int ResolveDatabase(object a, Func<object, int> f) => f(a);
}

internal static class ParserDatabase
{
    /// <summary>
    /// Returns the default when the key is not stored.
    /// </summary>
    internal static readonly Func<object, string, bool, bool> InstantiateSetter = (settings, key, @default) => ((GH_SettingsServer)settings).GetValue(key, @default);

    internal static bool ResolveDatabase(object a, string b, bool c, Func<object, string, bool, bool> f) => f(a, b, c);
}

internal static class ParserSetter
{
    internal static readonly Func<object, PointF, bool, int, IGH_Attributes> AddProcess = (document, p, topLevelOnly, radius) => ((GH_Document)document).FindAttribute(p, topLevelOnly, radius);

    internal static IGH_Attributes ResolveDatabase(object a, PointF b, bool c, int d, Func<object, PointF, bool, int, IGH_Attributes> f) => f(a, b, c, d);
}

internal static class PolicyDatabase
{
    internal static readonly Action<object, DockStyle> LoginDatabase = (control, v) => ((Control)control).Dock = v;
    internal static readonly Action<object, DockStyle> SetupMerchant = (split, v) => ((SplitContainer)split).Dock = v;

    internal static void ResolveDatabase(object a, DockStyle b, Action<object, DockStyle> f) => f(a, b);
}

internal static class PolicyEvent
{
    /// <summary>
    /// Binds without a target object. A method whose signature does not fit the delegate type
    /// throws ArgumentException.
    /// </summary>
    internal static readonly Func<object, object, object> RevertSchema = (type, method) => Delegate.CreateDelegate((Type)type, (MethodInfo)method);

    internal static object ResolveDatabase(object a, object b, Func<object, object, object> f) => f(a, b);
}

internal static class PolicySetter
{
    internal static readonly Func<object, RectangleF, RectangleF> GetEvent = (viewport, r) => ((GH_Viewport)viewport).ProjectRectangle(r);

    internal static RectangleF ResolveDatabase(object a, RectangleF b, Func<object, RectangleF, RectangleF> f) => f(a, b);
}

internal static class PoolSetter
{
    internal static readonly Action<Guid, string> RunTag = Tracing.Assert;

    internal static void ResolveDatabase(Guid a, string b, Action<Guid, string> f) => f(a, b);
}

internal static class PrinterDatabase
{
    /// <summary>
    /// Text that is not valid Base64 throws FormatException. 24 characters ending in '==' decode to
    /// 16 bytes.
    /// </summary>
    internal static readonly Func<string, byte[]> ForgotMerchant = Convert.FromBase64String;
    /// <summary>
    /// Reads the whole file into memory; a missing file throws FileNotFoundException.
    /// </summary>
    internal static readonly Func<string, byte[]> NewSetter = File.ReadAllBytes;

    internal static byte[] ResolveDatabase(string a, Func<string, byte[]> f) => f(a);
}

internal static class PrinterSetter
{
    /// <summary>
    /// For a static field the target is ignored and may be null. A value of the wrong type throws
    /// ArgumentException.
    /// </summary>
    internal static readonly Action<object, object, object> EnableProcess = (field, target, value) => ((FieldInfo)field).SetValue(target, value);

    internal static void ResolveDatabase(object a, object b, object c, Action<object, object, object> f) => f(a, b, c);
}

internal static class ProcAttr
{
    internal static readonly Action<object, RowStyle> DeleteSchema = (styles, style) => ((TableLayoutRowStyleCollection)styles).Add(style);

    internal static void ResolveDatabase(object a, RowStyle b, Action<object, RowStyle> f) => f(a, b);
}

internal static class ProcSetter
{
    /// <summary>
    /// Pairs with AuthenticationAttr.MoveMerchant: scaling compares these design-time dimensions
    /// with the current ones.
    /// </summary>
    internal static readonly Action<object, SizeF> PrintMerchant = (control, v) => ((ContainerControl)control).AutoScaleDimensions = v;

    internal static void ResolveDatabase(object a, SizeF b, Action<object, SizeF> f) => f(a, b);
}

internal static class ProcessAttr
{
    internal static readonly Func<string, bool> CalcMerchant = string.IsNullOrEmpty;

    internal static bool ResolveDatabase(string a, Func<string, bool> f) => f(a);
}

/// <summary>Event handlers added.</summary>
internal static class ProcessDatabase
{
    /// <summary>
    /// Resize and PopSetter's SizeChanged both fire when the size changes.
    /// </summary>
    internal static readonly Action<object, EventHandler> ComputeSetter = (control, handler) => ((Control)control).Resize += handler;
    internal static readonly Action<object, EventHandler> FindSchema = (comboBox, handler) => ((ComboBox)comboBox).SelectedIndexChanged += handler;
    internal static readonly Action<object, EventHandler> InitSchema = (control, handler) => ((Control)control).TextChanged += handler;
    internal static readonly Action<object, EventHandler> ListMerchant = (control, handler) => ((Control)control).Click += handler;
    internal static readonly Action<object, EventHandler> MapSetter = (control, handler) => ((Control)control).VisibleChanged += handler;
    internal static readonly Action<object, EventHandler> PopSetter = (control, handler) => ((Control)control).SizeChanged += handler;
    /// <summary>
    /// Shown fires only the first time the form is displayed, after Load.
    /// </summary>
    internal static readonly Action<object, EventHandler> UpdateSetter = (form, handler) => ((Form)form).Shown += handler;
    /// <summary>
    /// Each call adds one more subscription; nothing in this class removes one.
    /// </summary>
    internal static readonly Action<object, EventHandler> WriteError = (form, handler) => ((Form)form).Load += handler;

    internal static void ResolveDatabase(object a, EventHandler b, Action<object, EventHandler> f) => f(a, b);
}

internal static class ProcessSetter
{
    internal static readonly Action<object, object, string> DisableEvent = (server, control, name) => ((GH_CursorServer)server).AttachCursor((Control)control, name);

    internal static void ResolveDatabase(object a, object b, string c, Action<object, object, string> f) => f(a, b, c);
}

internal static class ProducerAttr
{
    internal static readonly Func<object, TableLayoutRowStyleCollection> InsertSchema = table => ((TableLayoutPanel)table).RowStyles;

    internal static TableLayoutRowStyleCollection ResolveDatabase(object a, Func<object, TableLayoutRowStyleCollection> f) => f(a);
}

internal static class ProducerSetter
{
    internal static readonly Action<object, HorizontalAlignment> InvokeMerchant = (upDown, v) => ((UpDownBase)upDown).TextAlign = v;

    internal static void ResolveDatabase(object a, HorizontalAlignment b, Action<object, HorizontalAlignment> f) => f(a, b);
}

internal static class PrototypeAttr
{
    /// <summary>
    /// The fixed panel keeps its size when the container is resized, and the other panel takes the
    /// change.
    /// </summary>
    internal static readonly Action<object, FixedPanel> CollectMerchant = (split, v) => ((SplitContainer)split).FixedPanel = v;

    internal static void ResolveDatabase(object a, FixedPanel b, Action<object, FixedPanel> f) => f(a, b);
}

internal static class PrototypeDatabase
{
    /// <summary>
    /// For a static property the target may be null.
    /// </summary>
    internal static readonly Func<object, object, object> CalcSetter = (property, target) => ((PropertyInfo)property).GetValue(target);

    internal static object ResolveDatabase(object a, object b, Func<object, object, object> f) => f(a, b);
}

/// <summary>Wires: the second parameter as a source of the first.</summary>
internal static class PrototypeSetter
{
    /// <summary>
    /// The first argument is the parameter that receives data, and the second feeds it. This order
    /// is reversed from FieldSetter's checks.
    /// </summary>
    internal static readonly Action<object, object> CalculateTag = (target, source) => ((IGH_Param)target).AddSource((IGH_Param)source);
    internal static readonly Action<object, object> RunEvent = (target, source) => ((IGH_Param)target).RemoveSource((IGH_Param)source);

    internal static void ResolveDatabase(object a, object b, Action<object, object> f) => f(a, b);
}

internal static class ProxyDatabase
{
    internal static readonly Action<object, object> ReflectSetter = (controls, control) => ((Control.ControlCollection)controls).Add((Control)control);

    internal static void ResolveDatabase(object a, object b, Action<object, object> f) => f(a, b);
}

internal static class ProxySetter
{
    internal static readonly Func<object, GH_ObjectSpecies> DestroyProcess = data => ((GH_RelevantObjectData)data).ObjectSpecies;

    internal static GH_ObjectSpecies ResolveDatabase(object a, Func<object, GH_ObjectSpecies> f) => f(a);
}

internal static class PublisherAttr
{
    /// <summary>
    /// Throws for images with an indexed pixel format. The caller is left holding a Graphics that
    /// needs disposing.
    /// </summary>
    internal static readonly Func<object, Graphics> RevertManager = image => Graphics.FromImage((Image)image);

    internal static Graphics ResolveDatabase(object a, Func<object, Graphics> f) => f(a);
}

internal static class PublisherSetter
{
    /// <summary>
    /// In canvas units; the same as the X of MerchantSetter.ManageEvent.
    /// </summary>
    internal static readonly Func<object, float> RestartTag = e => ((GH_CanvasMouseEvent)e).CanvasX;

    internal static float ResolveDatabase(object a, Func<object, float> f) => f(a);
}
