// Proxy classes D to I (see Proxies.A-C.cs).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.GUI.Ribbon;
using Grasshopper.GUI.Widgets;
using Grasshopper.Kernel;
using Rhino.Geometry;

internal static class DatabaseAttr
{
    internal static readonly Action<object, FormBorderStyle> ReadMerchant = (form, v) => ((Form)form).FormBorderStyle = v;

    internal static void ResolveDatabase(object a, FormBorderStyle b, Action<object, FormBorderStyle> f) => f(a, b);
}

/// <summary>The date comparison of the expiry check: true when the first date is later.</summary>
internal static class DatabaseDatabase
{
    /// <summary>
    /// Strictly later, so equal dates give false. Only ticks are compared; the two dates need the
    /// same Kind for the result to hold.
    /// </summary>
    internal static readonly Func<DateTime, DateTime, bool> FillDatabase = (a, b) => a > b;

    internal static bool ResolveDatabase(DateTime a, DateTime b, Func<DateTime, DateTime, bool> f) => f(a, b);
}

internal static class DecoratorAttr
{
    /// <summary>
    /// Vertical puts Panel1 and Panel2 side by side with an upright splitter; Horizontal stacks
    /// them.
    /// </summary>
    internal static readonly Action<object, Orientation> SelectMerchant = (split, v) => ((SplitContainer)split).Orientation = v;

    internal static void ResolveDatabase(object a, Orientation b, Action<object, Orientation> f) => f(a, b);
}

/// <summary>Names, texts and tool-tips.</summary>
internal static class DecoratorDatabase
{
    internal static readonly Action<object, string> DeleteSetter = (item, v) => ((ToolStripItem)item).Name = v;
    internal static readonly Action<object, string> IncludeMerchant = (control, v) => ((Control)control).Name = v;
    /// <summary>
    /// NickName is the label shown on the canvas. It is separate from the object's Name.
    /// </summary>
    internal static readonly Action<object, string> IncludeTag = (obj, v) => ((IGH_DocumentObject)obj).NickName = v;
    internal static readonly Action<object, string> OrderSetter = (item, v) => ((ToolStripItem)item).ToolTipText = v;
    /// <summary>
    /// Same call as IncludeMerchant.
    /// </summary>
    internal static readonly Action<object, string> PrepareSetter = (control, v) => ((Control)control).Name = v;
    internal static readonly Action<object, string> PrintProcess = (control, v) => ((Control)control).Text = v;
    /// <summary>
    /// Same call as DeleteSetter.
    /// </summary>
    internal static readonly Action<object, string> TestDatabase = (item, v) => ((ToolStripItem)item).Name = v;
    internal static readonly Action<object, string> UpdateError = (item, v) => ((ToolStripItem)item).Text = v;

    internal static void ResolveDatabase(object a, string b, Action<object, string> f) => f(a, b);
}

internal static class DefinitionSetter
{
    /// <summary>
    /// Creates a new MD5 instance on every call. ConnectionSetter hashes with it, and
    /// ConfigurationSetter encodes the 16-byte result.
    /// </summary>
    internal static readonly Func<System.Security.Cryptography.MD5> RateProcess = System.Security.Cryptography.MD5.Create;

    internal static System.Security.Cryptography.MD5 ResolveDatabase(Func<System.Security.Cryptography.MD5> f) => f();
}

internal static class DispatcherAttr
{
    /// <summary>
    /// Same effect as setting Location and then Size, in a single call.
    /// </summary>
    internal static readonly Action<object, int, int, int, int> CollectManager = (control, x, y, width, height) => ((Control)control).SetBounds(x, y, width, height);

    internal static void ResolveDatabase(object a, int b, int c, int d, int e, Action<object, int, int, int, int> f) => f(a, b, c, d, e);
}

internal static class ErrorSetter
{
    internal static readonly Func<Plane> FlushEvent = () => Plane.WorldXY;

    internal static Plane ResolveDatabase(Func<Plane> f) => f();
}

/// <summary>Calls without arguments or result.</summary>
internal static class EventDatabase
{
    /// <summary>
    /// After Dispose the brush's GDI+ handle is released, and the brush must not be used again.
    /// </summary>
    internal static readonly Action<object> CancelEvent = brush => ((Brush)brush).Dispose();
    /// <summary>
    /// Undoes the viewport transform applied by AccountSetter.InterruptEvent, so later drawing is
    /// in control pixels.
    /// </summary>
    internal static readonly Action<object> LoginEvent = graphics => ((Graphics)graphics).ResetTransform();
    internal static readonly Action<object> NewDatabase = component => ((Component)component).Dispose();
    /// <summary>
    /// Refresh invalidates and then paints at once.
    /// </summary>
    internal static readonly Action<object> PrepareDatabase = control => ((Control)control).Refresh();
    /// <summary>
    /// Invalidate only queues a repaint. ResetAttr (Update) paints queued regions now without
    /// queuing more.
    /// </summary>
    internal static readonly Action<object> PublishEvent = control => ((Control)control).Invalidate();
    internal static readonly Action<object> RegisterDatabase = control => ((Control)control).Hide();
    internal static readonly Action<object> ResetAttr = control => ((Control)control).Update();
    internal static readonly Action<object> RevertAttr = document => ((GH_Document)document).ClearModified();
    /// <summary>
    /// After Dispose the pen must not be used again.
    /// </summary>
    internal static readonly Action<object> SetupEvent = pen => ((Pen)pen).Dispose();
    internal static readonly Action<object> StartSetter = ribbon => ((GH_Ribbon)ribbon).LayoutRibbon();
    internal static readonly Action<object> TestSetter = ribbon => ((GH_Ribbon)ribbon).PopulateRibbon();
    internal static readonly Action<object> WriteSetter = container => ((IContainer)container).Dispose();

    internal static void ResolveDatabase(object a, Action<object> f) => f(a);
}

internal static class EventEvent
{
    internal static readonly Action<object, ComboBoxStyle> PrintSchema = (comboBox, v) => ((ComboBox)comboBox).DropDownStyle = v;

    internal static void ResolveDatabase(object a, ComboBoxStyle b, Action<object, ComboBoxStyle> f) => f(a, b);
}

internal static class EventSetter
{
    internal static readonly Action<object, object> MoveEvent = (server, control) => ((GH_CursorServer)server).ResetCursor((Control)control);

    internal static void ResolveDatabase(object a, object b, Action<object, object> f) => f(a, b);
}

/// <summary>Flags on forms and controls.</summary>
internal static class ExceptionAttr
{
    /// <summary>
    /// DoubleBuffered is protected on Control, so its setter is reached through reflection with
    /// nonPublic set to true. The lookup runs in the static initializer. If it finds nothing, the
    /// initializer throws, and every member of ExceptionAttr then fails with
    /// TypeInitializationException.
    /// </summary>
    static readonly Action<Control, bool> DoubleBufferedSetter = (Action<Control, bool>)Delegate.CreateDelegate(typeof(Action<Control, bool>),
        typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic).GetSetMethod(true));

    internal static readonly Action<object, bool> CancelSchema = (textBox, v) => ((TextBoxBase)textBox).ReadOnly = v;
    internal static readonly Action<object, bool> CloneCustomer = (form, v) => ((Form)form).TopMost = v;
    internal static readonly Action<object, bool> ComputeCustomer = (form, v) => ((Form)form).ControlBox = v;
    internal static readonly Action<object, bool> ForgotCustomer = (form, v) => ((Form)form).ShowInTaskbar = v;
    internal static readonly Action<object, bool> MoveSchema = (list, v) => ((ListControl)list).FormattingEnabled = v;
    /// <summary>
    /// Reads DoubleBufferedSetter when called rather than when created.
    /// </summary>
    internal static readonly Action<object, bool> PopCustomer = (control, v) => DoubleBufferedSetter((Control)control, v);
    internal static readonly Action<object, bool> ResetManager = (control, v) => ((Control)control).Enabled = v;
    internal static readonly Action<object, bool> StopCustomer = (form, v) => ((Form)form).ShowIcon = v;

    internal static void ResolveDatabase(object a, bool b, Action<object, bool> f) => f(a, b);
}

internal static class ExceptionDatabase
{
    /// <summary>
    /// There are two sources of the button: plain WinForms mouse events and Grasshopper canvas
    /// events. Each field casts to only one of them.
    /// </summary>
    internal static readonly Func<object, MouseButtons> ListSetter = e => ((MouseEventArgs)e).Button;
    internal static readonly Func<object, MouseButtons> ReflectProcess = e => ((GH_CanvasMouseEvent)e).Button;

    internal static MouseButtons ResolveDatabase(object a, Func<object, MouseButtons> f) => f(a);
}

internal static class ExceptionSetter
{
    /// <summary>
    /// string.Join(", ", {"a", "b"}) gives "a, b".
    /// </summary>
    internal static readonly Func<string, IEnumerable<string>, string> DefineProcess = string.Join;

    internal static string ResolveDatabase(string a, IEnumerable<string> b, Func<string, IEnumerable<string>, string> f) => f(a, b);
}

internal static class ExporterAttr
{
    /// <summary>
    /// Only adds the handler. Nothing here removes it, so each call adds one more invocation.
    /// </summary>
    internal static readonly Action<object, FormClosedEventHandler> RestartCustomer = (form, handler) => ((Form)form).FormClosed += handler;

    internal static void ResolveDatabase(object a, FormClosedEventHandler b, Action<object, FormClosedEventHandler> f) => f(a, b);
}

/// <summary>The document a wire is checked against.</summary>
internal static class ExporterSetter
{
    /// <summary>
    /// Same member as FieldDatabase.RemoveAttr, typed as object.
    /// </summary>
    internal static readonly Func<object, object> DefineTag = canvas => ((GH_Canvas)canvas).Document;

    internal static object ResolveDatabase(object a, Func<object, object> f) => f(a);
}

internal static class ExpressionDatabase
{
    internal static readonly Func<GH_SettingsServer> CompareSetter = () => Instances.Settings;

    internal static GH_SettingsServer ResolveDatabase(Func<GH_SettingsServer> f) => f();
}

internal static class ExpressionSetter
{
    /// <summary>
    /// Needs both the control-pixel position and the canvas position of the same point.
    /// </summary>
    internal static readonly Func<object, Point, PointF, bool> CreateProcess = (widget, controlPoint, canvasPoint) => ((IGH_Widget)widget).Contains(controlPoint, canvasPoint);

    internal static bool ResolveDatabase(object a, Point b, PointF c, Func<object, Point, PointF, bool> f) => f(a, b, c);
}

internal static class FactoryAttr
{
    /// <summary>
    /// Copies a block of screen pixels of the given size from (x, y) on the screen to (toX, toY) in
    /// the graphics.
    /// </summary>
    internal static readonly Action<object, int, int, int, int, Size> ExcludeCustomer = (graphics, x, y, toX, toY, size) => ((Graphics)graphics).CopyFromScreen(x, y, toX, toY, size);

    internal static void ResolveDatabase(object a, int b, int c, int d, int e, Size g, Action<object, int, int, int, int, Size> f) => f(a, b, c, d, e, g);
}

internal static class FactorySetter
{
    internal static readonly Func<object, GH_Canvas> UpdateTag = interaction => ((GH_AbstractInteraction)interaction).Canvas;

    internal static GH_Canvas ResolveDatabase(object a, Func<object, GH_Canvas> f) => f(a);
}

internal static class FieldDatabase
{
    internal static readonly Func<object, GH_Document> RateAttr = io => ((GH_DocumentIO)io).Document;
    internal static readonly Func<object, GH_Document> RemoveAttr = canvas => ((GH_Canvas)canvas).Document;

    internal static GH_Document ResolveDatabase(object a, Func<object, GH_Document> f) => f(a);
}

/// <summary>Whether a wire from the source to the target may be made or taken away.</summary>
internal static class FieldSetter
{
    /// <summary>
    /// Takes the source before the target. This is the reverse of PrototypeSetter, which takes the
    /// target first.
    /// </summary>
    internal static readonly Func<object, IGH_Param, IGH_Param, bool> FindTag = (document, source, target) => ((GH_Document)document).CanConnect(source, target);
    internal static readonly Func<object, IGH_Param, IGH_Param, bool> PrintTag = (document, source, target) => ((GH_Document)document).CanDisconnect(source, target);

    internal static bool ResolveDatabase(object a, IGH_Param b, IGH_Param c, Func<object, IGH_Param, IGH_Param, bool> f) => f(a, b, c);
}

internal static class FilterDatabase
{
    internal static readonly Func<object, Guid> RunSetter = proxy => ((IGH_ObjectProxy)proxy).LibraryGuid;
    internal static readonly Func<object, Guid> SetEvent = obj => ((IGH_DocumentObject)obj).InstanceGuid;
    internal static readonly Func<object, Guid> SetSetter = info => ((GH_AssemblyInfo)info).Id;

    internal static Guid ResolveDatabase(object a, Func<object, Guid> f) => f(a);
}

/// <summary>Whole-number settings.</summary>
internal static class GetterDatabase
{
    /// <summary>
    /// Row and column styles (ProcAttr, InfoAttr) are kept separately from these counts and are
    /// matched to rows and columns by index.
    /// </summary>
    internal static readonly Action<object, int> AddSchema = (table, v) => ((TableLayoutPanel)table).RowCount = v;
    internal static readonly Action<object, int> CompareSchema = (table, v) => ((TableLayoutPanel)table).ColumnCount = v;
    internal static readonly Action<object, int> DeleteTag = (viewport, v) => ((GH_Viewport)viewport).OriginY = v;
    internal static readonly Action<object, int> InsertTag = (viewport, v) => ((GH_Viewport)viewport).OriginX = v;
    /// <summary>
    /// -1 clears the selection. Any other value outside 0 to the item count minus one throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    internal static readonly Action<object, int> ListProcess = (comboBox, v) => ((ComboBox)comboBox).SelectedIndex = v;
    /// <summary>
    /// The distance must fit inside the container less the panels' minimum sizes, or the setter
    /// throws.
    /// </summary>
    internal static readonly Action<object, int> RateMerchant = (split, v) => ((SplitContainer)split).SplitterDistance = v;
    /// <summary>
    /// Items after index v move down by one.
    /// </summary>
    internal static readonly Action<object, int> ValidateSchema = (items, v) => ((ComboBox.ObjectCollection)items).RemoveAt(v);
    internal static readonly Action<object, int> ViewMerchant = (control, v) => ((Control)control).TabIndex = v;

    internal static void ResolveDatabase(object a, int b, Action<object, int> f) => f(a, b);
}

internal static class GetterEvent
{
    /// <summary>
    /// A token is only meaningful within the module it was read from. A token that does not resolve
    /// to a type there throws.
    /// </summary>
    internal static readonly Func<object, int, object> CollectSchema = (module, token) => ((Module)module).ResolveType(token);

    internal static object ResolveDatabase(object a, int b, Func<object, int, object> f) => f(a, b);
}

internal static class GetterSetter
{
    /// <summary>
    /// Dash lengths are multiples of the pen width: width 2 with {4, 2} gives 8-pixel dashes and
    /// 4-pixel gaps. Every entry must be positive.
    /// </summary>
    internal static readonly Action<object, float[]> CountEvent = (pen, v) => ((Pen)pen).DashPattern = v;

    internal static void ResolveDatabase(object a, float[] b, Action<object, float[]> f) => f(a, b);
}

internal static class GlobalAttr
{
    internal delegate Size Handler(ref Rectangle r);

    /// <summary>
    /// A custom delegate type, so the rectangle can be passed by ref; the handler only reads it.
    /// </summary>
    internal static readonly Handler ReflectCustomer = (ref Rectangle r) => r.Size;

    internal static Size ResolveDatabase(ref Rectangle a, Handler f) => f(ref a);
}

/// <summary>The sides and sizes of a rectangle.</summary>
internal static class GlobalDatabase
{
    /// <summary>
    /// A custom delegate type, so the rectangle can be passed by ref; the handlers only read it.
    /// </summary>
    internal delegate int Handler(ref Rectangle r);

    internal static readonly Handler FillEvent = (ref Rectangle r) => r.Top;
    internal static readonly Handler ForgotAttr = (ref Rectangle r) => r.Width;
    /// <summary>
    /// Right is X + Width and is exclusive, so Rectangle(10, 20, 30, 40) gives 40.
    /// </summary>
    internal static readonly Handler IncludeEvent = (ref Rectangle r) => r.Right;
    internal static readonly Handler RateEvent = (ref Rectangle r) => r.Y;
    /// <summary>
    /// Left is the same value as X.
    /// </summary>
    internal static readonly Handler ResolveEvent = (ref Rectangle r) => r.Left;
    /// <summary>
    /// Bottom is Y + Height and is exclusive, so Rectangle(10, 20, 30, 40) gives 60.
    /// </summary>
    internal static readonly Handler SearchEvent = (ref Rectangle r) => r.Bottom;
    internal static readonly Handler SelectEvent = (ref Rectangle r) => r.X;
    internal static readonly Handler UpdateAttr = (ref Rectangle r) => r.Height;

    internal static int ResolveDatabase(ref Rectangle a, Handler f) => f(ref a);
}

internal static class GlobalSetter
{
    /// <summary>
    /// The method group binds to the float overload. -0.5f gives 0.5f, and NaN stays NaN.
    /// </summary>
    internal static readonly Func<float, float> CreateTag = Math.Abs;

    internal static float ResolveDatabase(float a, Func<float, float> f) => f(a);
}

internal static class IdentifierSetter
{
    internal static readonly Func<object, byte[], string> CallMerchant = (encoding, bytes) => ((Encoding)encoding).GetString(bytes);

    internal static string ResolveDatabase(object a, byte[] b, Func<object, byte[], string> f) => f(a, b);
}

internal static class ImporterDatabase
{
    /// <summary>
    /// Concatenates with no separator, so {"ab", "cd"} gives "abcd".
    /// </summary>
    internal static readonly Func<string[], string> GetAttr = string.Concat;

    internal static string ResolveDatabase(string[] a, Func<string[], string> f) => f(a);
}

internal static class IndexerDatabase
{
    /// <summary>
    /// This is in screen coordinates. ClassSetter.RemoveProcess turns it into a control's client
    /// coordinates.
    /// </summary>
    internal static readonly Func<Point> ReadSetter = () => Cursor.Position;

    internal static Point ResolveDatabase(Func<Point> f) => f();
}

internal static class InfoAttr
{
    internal static readonly Action<object, ColumnStyle> LogoutSchema = (styles, style) => ((TableLayoutColumnStyleCollection)styles).Add(style);

    internal static void ResolveDatabase(object a, ColumnStyle b, Action<object, ColumnStyle> f) => f(a, b);
}

internal static class InfoDatabase
{
    /// <summary>
    /// Alpha comes first, then red, green and blue, each from 0 to 255, or ArgumentException is
    /// thrown. (255, 0, 0, 255) is opaque blue.
    /// </summary>
    internal static readonly Func<int, int, int, int, Color> StopEvent = Color.FromArgb;

    internal static Color ResolveDatabase(int a, int b, int c, int d, Func<int, int, int, int, Color> f) => f(a, b, c, d);
}

internal static class InfoSetter
{
    internal static readonly Action<object, AnchorStyles> AddMerchant = (control, v) => ((Control)control).Anchor = v;

    internal static void ResolveDatabase(object a, AnchorStyles b, Action<object, AnchorStyles> f) => f(a, b);
}

/// <summary>Sizes.</summary>
internal static class InstanceDatabase
{
    internal static readonly Action<object, Size> CreateError = (item, v) => ((ToolStripItem)item).Size = v;
    /// <summary>
    /// ClientSize excludes the border and title bar, so the outer Size is larger by the frame.
    /// </summary>
    internal static readonly Action<object, Size> FindMerchant = (form, v) => ((Form)form).ClientSize = v;
    internal static readonly Action<object, Size> MapError = (control, v) => ((Control)control).Size = v;
    internal static readonly Action<object, Size> PushMerchant = (form, v) => ((Form)form).MaximumSize = v;
    internal static readonly Action<object, Size> ResolveMerchant = (form, v) => ((Form)form).MinimumSize = v;
    internal static readonly Action<object, Size> SetupDatabase = (strip, v) => ((ToolStrip)strip).ImageScalingSize = v;
    /// <summary>
    /// Same call as MapError.
    /// </summary>
    internal static readonly Action<object, Size> SortDatabase = (control, v) => ((Control)control).Size = v;

    internal static void ResolveDatabase(object a, Size b, Action<object, Size> f) => f(a, b);
}

internal static class InstanceEvent
{
    /// <summary>
    /// A token is only meaningful within the module it was read from. A token that does not resolve
    /// to a method there throws.
    /// </summary>
    internal static readonly Func<object, int, object> RateSchema = (module, token) => ((Module)module).ResolveMethod(token);

    internal static object ResolveDatabase(object a, int b, Func<object, int, object> f) => f(a, b);
}

internal static class InstanceSetter
{
    /// <summary>
    /// Relies on the implicit Rectangle to RectangleF conversion.
    /// </summary>
    internal static readonly Func<Rectangle, RectangleF> CustomizeEvent = r => r;

    internal static RectangleF ResolveDatabase(Rectangle a, Func<Rectangle, RectangleF> f) => f(a);
}

internal static class InterceptorAttr
{
    /// <summary>
    /// The image is scaled to fill width by height.
    /// </summary>
    internal static readonly Action<object, object, int, int, int, int> DestroyCustomer = (graphics, image, x, y, width, height) => ((Graphics)graphics).DrawImage((Image)image, x, y, width, height);

    internal static void ResolveDatabase(object a, object b, int c, int d, int e, int g, Action<object, object, int, int, int, int> f) => f(a, b, c, d, e, g);
}

internal static class InterceptorDatabase
{
    /// <summary>
    /// The square root of a negative number is NaN.
    /// </summary>
    internal static readonly Func<double, double> CollectEvent = Math.Sqrt;
    /// <summary>
    /// Floor rounds toward negative infinity: -1.5 gives -2, and 1.5 gives 1.
    /// </summary>
    internal static readonly Func<double, double> ResetEvent = Math.Floor;

    internal static double ResolveDatabase(double a, Func<double, double> f) => f(a);
}

internal static class InterpreterDatabase
{
    /// <summary>
    /// Two nulls compare equal. A single null compares unequal, with no exception.
    /// </summary>
    internal static readonly Func<string, string, StringComparison, bool> ConnectSetter = string.Equals;

    internal static bool ResolveDatabase(string a, string b, StringComparison c, Func<string, string, StringComparison, bool> f) => f(a, b, c);
}

internal static class InvocationDatabase
{
    internal static readonly Action<object, ToolStripLayoutStyle> CallSetter = (strip, v) => ((ToolStrip)strip).LayoutStyle = v;

    internal static void ResolveDatabase(object a, ToolStripLayoutStyle b, Action<object, ToolStripLayoutStyle> f) => f(a, b);
}

internal static class InvocationSetter
{
    /// <summary>
    /// Inverse of the viewport's projection of points.
    /// </summary>
    internal static readonly Func<object, PointF, PointF> RestartProcess = (viewport, p) => ((GH_Viewport)viewport).UnprojectPoint(p);

    internal static PointF ResolveDatabase(object a, PointF b, Func<object, PointF, PointF> f) => f(a, b);
}

internal static class IssuerDatabase
{
    /// <summary>
    /// Returns null when no property matches both the name and the flags.
    /// </summary>
    internal static readonly Func<Type, string, BindingFlags, PropertyInfo> ChangeSetter = (type, name, flags) => type.GetProperty(name, flags);

    internal static PropertyInfo ResolveDatabase(Type a, string b, BindingFlags c, Func<Type, string, BindingFlags, PropertyInfo> f) => f(a, b, c);
}
