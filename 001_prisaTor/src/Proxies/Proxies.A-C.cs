// The proxy classes that stand between the code and the members it calls. Each class stands for one
// delegate signature. Each of its static fields is bound to the one member (and kind of call) that the field stood
// for, as read from its call sites, and ResolveDatabase calls the field it is given with the arguments before it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Widgets;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

/// <summary>Colours.</summary>
internal static class AccountDatabase
{
    internal static readonly Func<Color> CallError = () => Color.Magenta;
    internal static readonly Func<Color> PrepareEvent = () => Color.White;
    /// <summary>
    /// Transparent has alpha 0, so anything filled with it leaves the background showing.
    /// </summary>
    internal static readonly Func<Color> SelectDatabase = () => Color.Transparent;

    /// <summary>
    /// Every ResolveDatabase only invokes the delegate it is given. A null delegate throws
    /// NullReferenceException, and an argument of the wrong type throws InvalidCastException in the
    /// field's cast.
    /// </summary>
    internal static Color ResolveDatabase(Func<Color> f) => f();
}

/// <summary>A viewport's transform put on a graphics.</summary>
internal static class AccountSetter
{
    /// <summary>
    /// Puts the graphics into this viewport's canvas coordinates. EventDatabase.LoginEvent calls
    /// ResetTransform, which returns it to identity.
    /// </summary>
    internal static readonly Action<object, object> InterruptEvent = (viewport, graphics) => ((GH_Viewport)viewport).ApplyTransformation((Graphics)graphics);

    internal static void ResolveDatabase(object a, object b, Action<object, object> f) => f(a, b);
}

/// <summary>The canvas painter.</summary>
internal static class AdapterSetter
{
    internal static readonly Func<object, object> ConcatTag = canvas => ((GH_Canvas)canvas).Painter;

    internal static object ResolveDatabase(object a, Func<object, object> f) => f(a);
}

internal static class AdvisorAttr
{
    internal static readonly Action<object, SizeGripStyle> CallCustomer = (form, v) => ((Form)form).SizeGripStyle = v;

    internal static void ResolveDatabase(object a, SizeGripStyle b, Action<object, SizeGripStyle> f) => f(a, b);
}

internal static class AdvisorSetter
{
    internal static readonly Action<object, GH_AutoSaveTrigger> ListTag = (document, trigger) => ((GH_Document)document).AutoSave(trigger);

    internal static void ResolveDatabase(object a, GH_AutoSaveTrigger b, Action<object, GH_AutoSaveTrigger> f) => f(a, b);
}

/// <summary>Whole numbers read from controls, events, documents and strings.</summary>
internal static class AlgoDatabase
{
    /// <summary>
    /// ControlX and ControlY are in control pixels. MerchantSetter.ManageEvent and
    /// PublisherSetter.RestartTag give the canvas position of the same event.
    /// </summary>
    internal static readonly Func<object, int> AddTag = e => ((GH_CanvasMouseEvent)e).ControlY;
    internal static readonly Func<object, int> DeleteProcess = param => ((IGH_Param)param).SourceCount;
    /// <summary>
    /// SelectedIndex is -1 when nothing is selected. Otherwise it lies from 0 to the count from
    /// MoveProcess minus one.
    /// </summary>
    internal static readonly Func<object, int> FindProcess = comboBox => ((ComboBox)comboBox).SelectedIndex;
    internal static readonly Func<object, int> MoveProcess = items => ((ComboBox.ObjectCollection)items).Count;
    internal static readonly Func<object, int> PopProcess = document => ((GH_Document)document).SelectedCount;
    /// <summary>
    /// A null string passes the cast and then throws NullReferenceException on Length.
    /// </summary>
    internal static readonly Func<object, int> PushTag = text => ((string)text).Length;
    internal static readonly Func<object, int> RemoveTag = e => ((GH_CanvasMouseEvent)e).ControlX;
    internal static readonly Func<object, int> RestartSetter = control => ((Control)control).Width;
    internal static readonly Func<object, int> StopSetter = control => ((Control)control).Height;
    internal static readonly Func<object, int> TestEvent = e => ((MouseEventArgs)e).X;

    internal static int ResolveDatabase(object a, Func<object, int> f) => f(a);
}

internal static class AlgoSetter
{
    /// <summary>
    /// Point.Round rounds each coordinate to the nearest whole number, with ties going to even. So
    /// (2.5, 3.5) becomes (2, 4) and (-1.6, 0.4) becomes (-2, 0).
    /// </summary>
    internal static readonly Func<PointF, Point> ChangeEvent = Point.Round;

    internal static Point ResolveDatabase(PointF a, Func<PointF, Point> f) => f(a);
}

/// <summary>Locations.</summary>
internal static class AttrDatabase
{
    internal static readonly Action<object, Point> CreateSetter = (control, p) => ((Control)control).Location = p;
    internal static readonly Action<object, Point> FlushDatabase = (form, p) => ((Form)form).Location = p;

    internal static void ResolveDatabase(object a, Point b, Action<object, Point> f) => f(a, b);
}

internal static class AttrSetter
{
    internal static readonly Func<GH_CursorServer> PrintEvent = () => Instances.CursorServer;

    internal static GH_CursorServer ResolveDatabase(Func<GH_CursorServer> f) => f();
}

internal static class AuthenticationAttr
{
    internal static readonly Action<object, AutoScaleMode> MoveMerchant = (control, v) => ((ContainerControl)control).AutoScaleMode = v;

    internal static void ResolveDatabase(object a, AutoScaleMode b, Action<object, AutoScaleMode> f) => f(a, b);
}

internal static class AuthenticationDatabase
{
    /// <summary>
    /// This is local time. DateTime comparison looks only at ticks, not at Kind, so comparing it
    /// with a UTC value is off by the local offset.
    /// </summary>
    internal static readonly Func<DateTime> IncludeDatabase = () => DateTime.Now;

    internal static DateTime ResolveDatabase(Func<DateTime> f) => f();
}

internal static class BaseDatabase
{
    /// <summary>
    /// Returns the default when the key is not stored. ClassDatabase.LogoutSetter writes the value
    /// under the same key.
    /// </summary>
    internal static readonly Func<object, string, string, string> AddSetter = (settings, key, @default) => ((GH_SettingsServer)settings).GetValue(key, @default);

    internal static string ResolveDatabase(object a, string b, string c, Func<object, string, string, string> f) => f(a, b, c);
}

internal static class BaseSetter
{
    internal static readonly Func<Cursor> ViewProcess = () => Cursors.No;

    internal static Cursor ResolveDatabase(Func<Cursor> f) => f();
}

internal static class BridgeDatabase
{
    /// <summary>
    /// For attributes nested in another object, such as a parameter inside a component, this is the
    /// owner's attributes. For top-level attributes it is the attributes themselves.
    /// </summary>
    internal static readonly Func<object, IGH_Attributes> OrderTag = attributes => ((IGH_Attributes)attributes).GetTopLevel;
    internal static readonly Func<object, IGH_Attributes> ResolveAttr = obj => ((IGH_DocumentObject)obj).Attributes;

    internal static IGH_Attributes ResolveDatabase(object a, Func<object, IGH_Attributes> f) => f(a);
}

/// <summary>Flags.</summary>
internal static class CallbackDatabase
{
    internal static readonly Action<object, bool> CheckMerchant = (button, v) => ((ButtonBase)button).UseVisualStyleBackColor = v;
    internal static readonly Action<object, bool> CloneEvent = (widget, v) => ((IGH_Widget)widget).Visible = v;
    /// <summary>
    /// ResumeLayout(true) also performs any pending layout at once. False only lifts the
    /// suspension.
    /// </summary>
    internal static readonly Action<object, bool> ComputeError = (control, v) => ((Control)control).ResumeLayout(v);
    internal static readonly Action<object, bool> CustomizeSetter = (button, v) => ((ToolStripButton)button).Checked = v;
    internal static readonly Action<object, bool> DisableMerchant = (form, v) => ((Form)form).MaximizeBox = v;
    /// <summary>
    /// Same call as ComputeError; the two fields are interchangeable.
    /// </summary>
    internal static readonly Action<object, bool> FlushMerchant = (control, v) => ((Control)control).ResumeLayout(v);
    internal static readonly Action<object, bool> GetDatabase = (control, v) => ((Control)control).Visible = v;
    internal static readonly Action<object, bool> InsertMerchant = (label, v) => ((Label)label).AutoSize = v;
    internal static readonly Action<object, bool> ManageMerchant = (form, v) => ((Form)form).MinimizeBox = v;
    /// <summary>
    /// The flag goes to NewSolution unchanged; true also expires every object before solving.
    /// </summary>
    internal static readonly Action<object, bool> NewEvent = (document, v) => ((GH_Document)document).NewSolution(v);
    internal static readonly Action<object, bool> ResetDatabase = (strip, v) => ((ToolStrip)strip).AutoSize = v;

    internal static void ResolveDatabase(object a, bool b, Action<object, bool> f) => f(a, b);
}

internal static class CallbackEvent
{
    /// <summary>
    /// GetFields with no binding flags returns public fields only, both static and instance.
    /// </summary>
    internal static readonly Func<object, object> ResetSchema = type => ((Type)type).GetFields();

    internal static object ResolveDatabase(object a, Func<object, object> f) => f(a);
}

internal static class CallbackSetter
{
    internal static readonly Action<object, SmoothingMode> QueryEvent = (graphics, v) => ((Graphics)graphics).SmoothingMode = v;

    internal static void ResolveDatabase(object a, SmoothingMode b, Action<object, SmoothingMode> f) => f(a, b);
}

internal static class CandidateSetter
{
    internal static readonly Func<object, object> FlushProcess = editor => ((GH_DocumentEditor)editor).FormShepard;

    internal static object ResolveDatabase(object a, Func<object, object> f) => f(a);
}

internal static class ClassDatabase
{
    internal static readonly Action<object, string, string> LogoutSetter = (settings, key, value) => ((GH_SettingsServer)settings).SetValue(key, value);

    internal static void ResolveDatabase(object a, string b, string c, Action<object, string, string> f) => f(a, b, c);
}

internal static class ClassSetter
{
    /// <summary>
    /// PointToScreen and PointToClient are inverses. A point taken to the screen and back through
    /// the same control is unchanged.
    /// </summary>
    internal static readonly Func<object, Point, Point> FillProcess = (control, p) => ((Control)control).PointToScreen(p);
    internal static readonly Func<object, Point, Point> RemoveProcess = (control, p) => ((Control)control).PointToClient(p);

    internal static Point ResolveDatabase(object a, Point b, Func<object, Point, Point> f) => f(a, b);
}

internal static class ClientDatabase
{
    /// <summary>
    /// Convert.ToInt32 rounds to the nearest whole number, with ties going to even. So 2.5 gives 2,
    /// 3.5 gives 4 and -2.5 gives -2. NaN, or a value outside the int range, throws
    /// OverflowException.
    /// </summary>
    internal static readonly Func<double, int> ForgotSetter = Convert.ToInt32;

    internal static int ResolveDatabase(double a, Func<double, int> f) => f(a);
}

internal static class ClientSetter
{
    /// <summary>
    /// Relies on the implicit Point to PointF conversion, so (3, 4) becomes (3f, 4f).
    /// </summary>
    internal static readonly Func<Point, PointF> CallProcess = p => p;

    internal static PointF ResolveDatabase(Point a, Func<Point, PointF> f) => f(a);
}

internal static class CollectionSetter
{
    internal static readonly Func<object, PointF, GH_RelevantObjectData> ExcludeProcess = (document, p) => ((GH_Document)document).RelevantObjectAtPoint(p);

    internal static GH_RelevantObjectData ResolveDatabase(object a, PointF b, Func<object, PointF, GH_RelevantObjectData> f) => f(a, b);
}

internal static class ComparatorSetter
{
    internal static readonly Func<object, IGH_DocumentObject> InsertProcess = attributes => ((IGH_Attributes)attributes).DocObject;

    internal static IGH_DocumentObject ResolveDatabase(object a, Func<object, IGH_DocumentObject> f) => f(a);
}

internal static class ComposerSetter
{
    /// <summary>
    /// With a one-pixel pen the outline covers Width + 1 by Height + 1 pixels, so a 10 by 10
    /// rectangle draws 11 by 11.
    /// </summary>
    internal static readonly Action<object, object, Rectangle> VisitEvent = (graphics, pen, r) => ((Graphics)graphics).DrawRectangle((Pen)pen, r);

    internal static void ResolveDatabase(object a, object b, Rectangle c, Action<object, object, Rectangle> f) => f(a, b, c);
}

internal static class ConfigurationSetter
{
    /// <summary>
    /// Every 3 bytes become 4 characters, padded with '='. A 16-byte MD5 digest from
    /// ConnectionSetter gives 24 characters ending in '=='.
    /// </summary>
    internal static readonly Func<byte[], string> PopMerchant = Convert.ToBase64String;

    internal static string ResolveDatabase(byte[] a, Func<byte[], string> f) => f(a);
}

internal static class ConnectionSetter
{
    /// <summary>
    /// The result length is fixed by the algorithm: 16 bytes for MD5. A null data array throws
    /// ArgumentNullException.
    /// </summary>
    internal static readonly Func<object, byte[], byte[]> ExcludeTag = (hash, data) => ((HashAlgorithm)hash).ComputeHash(data);

    internal static byte[] ResolveDatabase(object a, byte[] b, Func<object, byte[], byte[]> f) => f(a, b);
}

internal static class ConsumerAttr
{
    /// <summary>
    /// A column or row of -1 lets the panel place the control in the next free cell.
    /// </summary>
    internal static readonly Action<object, object, int, int> RemoveSchema = (controls, control, column, row) => ((TableLayoutControlCollection)controls).Add((Control)control, column, row);

    internal static void ResolveDatabase(object a, object b, int c, int d, Action<object, object, int, int> f) => f(a, b, c, d);
}

internal static class ConsumerSetter
{
    internal static readonly Action<object, ContentAlignment> InitMerchant = (label, v) => ((Label)label).TextAlign = v;

    internal static void ResolveDatabase(object a, ContentAlignment b, Action<object, ContentAlignment> f) => f(a, b);
}

/// <summary>A form shown with an owner.</summary>
internal static class ContainerSetter
{
    /// <summary>
    /// Show with an owner returns at once. The form stays above its owner and closes when the owner
    /// closes.
    /// </summary>
    internal static readonly Action<object, object> AwakeCustomer = (form, owner) => ((Form)form).Show((IWin32Window)owner);
    /// <summary>
    /// Same call as AwakeCustomer.
    /// </summary>
    internal static readonly Action<object, object> ConnectProcess = (form, owner) => ((Form)form).Show((IWin32Window)owner);

    internal static void ResolveDatabase(object a, object b, Action<object, object> f) => f(a, b);
}

internal static class ContextSetter
{
    /// <summary>
    /// Math.Pow(2, 10) is 1024. A negative base with a fractional exponent gives NaN.
    /// </summary>
    internal static readonly Func<double, double, double> VerifyProcess = Math.Pow;

    internal static double ResolveDatabase(double a, double b, Func<double, double, double> f) => f(a, b);
}

internal static class CustomerDatabase
{
    internal static readonly Func<RuntimeTypeHandle, Type> EnableDatabase = Type.GetTypeFromHandle;

    internal static Type ResolveDatabase(RuntimeTypeHandle a, Func<RuntimeTypeHandle, Type> f) => f(a);
}

internal static class CustomerSetter
{
    /// <summary>
    /// A custom delegate type, because Func cannot carry ref or out parameters.
    /// </summary>
    internal delegate bool Handler(object curve, object brep, double tolerance, ref Curve[] overlapCurves, ref Point3d[] intersectionPoints);

    /// <summary>
    /// CurveBrep writes both arrays through out, so whatever the caller passed in is replaced. The
    /// bool is true when the computation succeeded.
    /// </summary>
    internal static readonly Handler ConnectEvent = (object curve, object brep, double tolerance, ref Curve[] overlapCurves, ref Point3d[] intersectionPoints)
        => Intersection.CurveBrep((Curve)curve, (Brep)brep, tolerance, out overlapCurves, out intersectionPoints);

    internal static bool ResolveDatabase(object a, object b, double c, ref Curve[] d, ref Point3d[] e, Handler f) => f(a, b, c, ref d, ref e);
}
