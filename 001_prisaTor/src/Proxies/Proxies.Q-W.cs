// Proxy classes Q to W (see Proxies.A-C.cs).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.GUI.Ribbon;
using Grasshopper.GUI.Widgets;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Undo;

internal static class QueueAttr
{
    /// <summary>
    /// A custom delegate is needed because Func cannot take a ref parameter; passing the Rectangle
    /// by ref also avoids copying the struct on each call.
    /// </summary>
    internal delegate bool Handler(ref Rectangle r);

    /// <summary>
    /// True only when X, Y, Width and Height are all zero. A zero-width rectangle at (5,5) is not
    /// empty.
    /// </summary>
    internal static readonly Handler RateManager = (ref Rectangle r) => r.IsEmpty;

    /// <summary>
    /// Each ResolveDatabase in this file only invokes the delegate it is given. A null delegate
    /// throws NullReferenceException, and an argument of the wrong type makes the cast inside the
    /// delegate throw InvalidCastException.
    /// </summary>
    internal static bool ResolveDatabase(ref Rectangle a, Handler f) => f(ref a);
}

internal static class QueueSetter
{
    internal static readonly Func<object, GH_ParamKind> CallTag = param => ((IGH_Param)param).Kind;

    internal static GH_ParamKind ResolveDatabase(object a, Func<object, GH_ParamKind> f) => f(a);
}

internal static class ReaderDatabase
{
    internal static readonly Action<object, Image> InitSetter = (item, v) => ((ToolStripItem)item).Image = v;
    internal static readonly Action<object, Image> RunMerchant = (control, v) => ((Control)control).BackgroundImage = v;

    internal static void ResolveDatabase(object a, Image b, Action<object, Image> f) => f(a, b);
}

internal static class ReaderSetter
{
    internal static readonly Action<object, GH_ParamWireDisplay> InvokeProcess = (param, v) => ((IGH_Param)param).WireDisplay = v;

    internal static void ResolveDatabase(object a, GH_ParamWireDisplay b, Action<object, GH_ParamWireDisplay> f) => f(a, b);
}

internal static class RecordDatabase
{
    internal static readonly Func<int, int> InterruptDatabase = Global_Proc.UiAdjust;

    internal static int ResolveDatabase(int a, Func<int, int> f) => f(a);
}

internal static class RecordSetter
{
    /// <summary>
    /// Each field is rounded on its own with Math.Round, which rounds halves to even. For example,
    /// (0.5, 1.5, 2.5, 3.4) becomes (0, 2, 2, 3).
    /// </summary>
    internal static readonly Func<RectangleF, Rectangle> SortEvent = Rectangle.Round;

    internal static Rectangle ResolveDatabase(RectangleF a, Func<RectangleF, Rectangle> f) => f(a);
}

internal static class RefDatabase
{
    internal static readonly Action<object, Color> RateDatabase = (control, v) => ((Control)control).BackColor = v;
    /// <summary>
    /// Pixels of this color in the item's image are drawn as transparent.
    /// </summary>
    internal static readonly Action<object, Color> RestartError = (item, v) => ((ToolStripItem)item).ImageTransparentColor = v;

    internal static void ResolveDatabase(object a, Color b, Action<object, Color> f) => f(a, b);
}

internal static class RefSetter
{
    internal static readonly Func<object, Keys> RevertEvent = e => ((KeyEventArgs)e).KeyCode;

    internal static Keys ResolveDatabase(object a, Func<object, Keys> f) => f(a);
}

internal static class RegAttr
{
    internal static readonly Func<object, string> CustomizeSchema = widget => ((IGH_Widget)widget).Name;

    internal static string ResolveDatabase(object a, Func<object, string> f) => f(a);
}

internal static class RegistryDatabase
{
    /// <summary>
    /// Blocks until the dialog closes, and the DialogResult is dropped.
    /// </summary>
    internal static readonly Action<object> PrintSetter = form => ((Form)form).ShowDialog();

    internal static void ResolveDatabase(object a, Action<object> f) => f(a);
}

/// <summary>Margins and paddings.</summary>
internal static class ReponseDatabase
{
    /// <summary>
    /// CloneSetter and InvokeSetter both set ToolStripItem.Margin.
    /// </summary>
    internal static readonly Action<object, Padding> CloneSetter = (item, v) => ((ToolStripItem)item).Margin = v;
    internal static readonly Action<object, Padding> InvokeSetter = (item, v) => ((ToolStripItem)item).Margin = v;
    internal static readonly Action<object, Padding> StartSchema = (control, v) => ((Control)control).Padding = v;
    internal static readonly Action<object, Padding> TestSchema = (control, v) => ((Control)control).Margin = v;

    internal static void ResolveDatabase(object a, Padding b, Action<object, Padding> f) => f(a, b);
}

/// <summary>Calls on one object, without arguments or result.</summary>
internal static class ReponseSetter
{
    /// <summary>
    /// ConcatMerchant makes the same call. PerformLayout forces layout now, even while layout is
    /// suspended.
    /// </summary>
    internal static readonly Action<object> CompareError = control => ((Control)control).PerformLayout();
    /// <summary>
    /// Invalidate only queues a repaint; ViewTag's Update paints any pending invalid region at
    /// once.
    /// </summary>
    internal static readonly Action<object> CompareTag = control => ((Control)control).Invalidate();
    internal static readonly Action<object> ConcatMerchant = control => ((Control)control).PerformLayout();
    /// <summary>
    /// Marks the cached bounds as stale so they are rebuilt before the next draw.
    /// </summary>
    internal static readonly Action<object> FillTag = attributes => ((IGH_Attributes)attributes).ExpireLayout();
    /// <summary>
    /// StructAttr.MapCustomer makes the same call.
    /// </summary>
    internal static readonly Action<object> ForgotTag = control => ((Control)control).Select();
    /// <summary>
    /// This must be paired with EndInit (SearchMerchant) on the same component.
    /// </summary>
    internal static readonly Action<object> InstantiateMerchant = component => ((ISupportInitialize)component).BeginInit();
    /// <summary>
    /// This must follow the last write and come before the underlying stream is read. Otherwise the
    /// final padded block is missing from the output.
    /// </summary>
    internal static readonly Action<object> MapMerchant = stream => ((CryptoStream)stream).FlushFinalBlock();
    internal static readonly Action<object> ReadTag = param => ((IGH_Param)param).RemoveAllSources();
    /// <summary>
    /// VisitMerchant makes the same call. Suspensions nest, so every call needs its own matching
    /// resume.
    /// </summary>
    internal static readonly Action<object> RemoveMerchant = control => ((Control)control).SuspendLayout();
    internal static readonly Action<object> SearchMerchant = component => ((ISupportInitialize)component).EndInit();
    internal static readonly Action<object> StopProcess = document => ((GH_Document)document).DeselectAll();
    /// <summary>
    /// A form shown with ShowDialog is hidden rather than disposed by Close.
    /// </summary>
    internal static readonly Action<object> VerifyMerchant = form => ((Form)form).Close();
    internal static readonly Action<object> ViewTag = control => ((Control)control).Update();
    internal static readonly Action<object> VisitMerchant = control => ((Control)control).SuspendLayout();

    internal static void ResolveDatabase(object a, Action<object> f) => f(a);
}

internal static class RepositorySetter
{
    /// <summary>
    /// "\r\n" on Windows.
    /// </summary>
    internal static readonly Func<string> PatchTag = () => Environment.NewLine;

    internal static string ResolveDatabase(Func<string> f) => f();
}

internal static class ResolverAttr
{
    internal static readonly Action<object, ToolStripItemDisplayStyle> StopError = (item, v) => ((ToolStripItem)item).DisplayStyle = v;

    internal static void ResolveDatabase(object a, ToolStripItemDisplayStyle b, Action<object, ToolStripItemDisplayStyle> f) => f(a, b);
}

internal static class ResolverEvent
{
    /// <summary>
    /// Adding a null item throws ArgumentNullException.
    /// </summary>
    internal static readonly Action<object, string> ChangeSchema = (items, v) => ((ComboBox.ObjectCollection)items).Add(v);

    internal static void ResolveDatabase(object a, string b, Action<object, string> f) => f(a, b);
}

internal static class ResolverSetter
{
    /// <summary>
    /// Gives the smallest rectangle holding both. An empty rectangle still counts as a point at the
    /// origin, so Union(Empty, (10,10,5,5)) gives (0,0,15,15).
    /// </summary>
    internal static readonly Func<Rectangle, Rectangle, Rectangle> CalcEvent = Rectangle.Union;

    internal static Rectangle ResolveDatabase(Rectangle a, Rectangle b, Func<Rectangle, Rectangle, Rectangle> f) => f(a, b);
}

internal static class RuleSetter
{
    internal static readonly Action<object, string, IGH_Param> ManageTag = (undo, name, param) => ((GH_UndoUtil)undo).RecordNickNameEvent(name, param);

    internal static void ResolveDatabase(object a, string b, IGH_Param c, Action<object, string, IGH_Param> f) => f(a, b, c);
}

internal static class RulesSetter
{
    internal static readonly Action<object, object> WriteProcess = (canvas, interaction) => ((GH_Canvas)canvas).ActiveInteraction = (GH_AbstractInteraction)interaction;

    internal static void ResolveDatabase(object a, object b, Action<object, object> f) => f(a, b);
}

internal static class SchemaDatabase
{
    /// <summary>
    /// Returns null when no field matches. The flags must name Instance or Static together with
    /// Public or NonPublic, or nothing is found.
    /// </summary>
    internal static readonly Func<Type, string, BindingFlags, FieldInfo> PublishDatabase = (type, name, flags) => type.GetField(name, flags);

    internal static FieldInfo ResolveDatabase(Type a, string b, BindingFlags c, Func<Type, string, BindingFlags, FieldInfo> f) => f(a, b, c);
}

internal static class SerializerAttr
{
    internal static readonly Func<object, Size> SelectManager = image => ((Image)image).Size;

    internal static Size ResolveDatabase(object a, Func<object, Size> f) => f(a);
}

internal static class SerializerSetter
{
    internal static readonly Func<object, List<GH_RibbonTab>> PopTag = ribbon => ((GH_Ribbon)ribbon).Tabs;

    internal static List<GH_RibbonTab> ResolveDatabase(object a, Func<object, List<GH_RibbonTab>> f) => f(a);
}

internal static class SetterAttr
{
    internal static readonly Action<object, Icon> CalculateMerchant = (form, v) => ((Form)form).Icon = v;

    internal static void ResolveDatabase(object a, Icon b, Action<object, Icon> f) => f(a, b);
}

internal static class SetterDatabase
{
    /// <summary>
    /// The point is in control pixels, not canvas coordinates.
    /// </summary>
    internal static readonly Func<object, Point> ComputeProcess = e => ((GH_CanvasMouseEvent)e).ControlLocation;
    internal static readonly Func<object, Point> MapTag = viewport => ((GH_Viewport)viewport).Origin;

    internal static Point ResolveDatabase(object a, Func<object, Point> f) => f(a);
}

internal static class SetterEvent
{
    /// <summary>
    /// The span must be at least 1, or an ArgumentException is thrown.
    /// </summary>
    internal static readonly Action<object, object, int> ListSchema = (table, control, v) => ((TableLayoutPanel)table).SetColumnSpan((Control)control, v);
    internal static readonly Action<object, object, int> PrepareSchema = (table, control, v) => ((TableLayoutPanel)table).SetRowSpan((Control)control, v);

    internal static void ResolveDatabase(object a, object b, int c, Action<object, object, int> f) => f(a, b, c);
}

/// <summary>Key handlers on a control, taken away or added.</summary>
internal static class SetterSetter
{
    /// <summary>
    /// Despite the name, this removes the KeyDown handler and InsertEvent adds it. Removal only
    /// matches an equal delegate, and removing one that was never added does nothing.
    /// </summary>
    internal static readonly Action<object, KeyEventHandler> AddEvent = (control, handler) => ((Control)control).KeyDown -= handler;
    /// <summary>
    /// Removes the KeyUp handler; ViewEvent adds it.
    /// </summary>
    internal static readonly Action<object, KeyEventHandler> DeleteEvent = (control, handler) => ((Control)control).KeyUp -= handler;
    internal static readonly Action<object, KeyEventHandler> InsertEvent = (control, handler) => ((Control)control).KeyDown += handler;
    internal static readonly Action<object, KeyEventHandler> ViewEvent = (control, handler) => ((Control)control).KeyUp += handler;

    internal static void ResolveDatabase(object a, KeyEventHandler b, Action<object, KeyEventHandler> f) => f(a, b);
}

internal static class SingletonDatabase
{
    internal delegate int Handler(ref Point p);

    /// <summary>
    /// The Point is passed by ref so it is not copied; this reads only X, and DisableSetter reads
    /// Y.
    /// </summary>
    internal static readonly Handler CalculateSetter = (ref Point p) => p.X;
    internal static readonly Handler DisableSetter = (ref Point p) => p.Y;

    internal static int ResolveDatabase(ref Point a, Handler f) => f(ref a);
}

internal static class SingletonSetter
{
    /// <summary>
    /// Null when the form has no owner.
    /// </summary>
    internal static readonly Func<object, Form> PublishSchema = form => ((Form)form).Owner;
    /// <summary>
    /// Null when the control is not placed on any form.
    /// </summary>
    internal static readonly Func<object, Form> SearchProcess = control => ((Control)control).FindForm();

    internal static Form ResolveDatabase(object a, Func<object, Form> f) => f(a);
}

internal static class SpecificationDatabase
{
    /// <summary>
    /// A ToolStripItem belongs to only one strip, so adding it here takes it out of any collection
    /// it was in before.
    /// </summary>
    internal static readonly Action<object, ToolStripItem[]> CancelDatabase = (items, v) => ((ToolStripItemCollection)items).AddRange(v);

    internal static void ResolveDatabase(object a, ToolStripItem[] b, Action<object, ToolStripItem[]> f) => f(a, b);
}

internal static class SpecificationSetter
{
    internal static readonly Func<object, Graphics> AssetEvent = canvas => ((GH_Canvas)canvas).Graphics;

    internal static Graphics ResolveDatabase(object a, Func<object, Graphics> f) => f(a);
}

internal static class StateSetter
{
    /// <summary>
    /// The format may only use {0} and {1}; any higher index throws FormatException. For example,
    /// "{0}: {1}" with "a" and 3 gives "a: 3".
    /// </summary>
    internal static readonly Func<string, object, object, string> PostTag = string.Format;

    internal static string ResolveDatabase(string a, object b, object c, Func<string, object, object, string> f) => f(a, b, c);
}

internal static class StatusSetter
{
    internal static readonly Func<Encoding> RevertProcess = () => Encoding.UTF8;

    internal static Encoding ResolveDatabase(Func<Encoding> f) => f();
}

internal static class StrategyDatabase
{
    internal static readonly Action<object, object> CollectAttr = (server, document) => ((GH_DocumentServer)server).RemoveDocument((GH_Document)document);
    internal static readonly Action<object, object> SetupAttr = (server, document) => ((GH_DocumentServer)server).AddDocument((GH_Document)document);

    internal static void ResolveDatabase(object a, object b, Action<object, object> f) => f(a, b);
}

internal static class StrategySetter
{
    /// <summary>
    /// Every occurrence is replaced and a new string is returned. For example, 'a/b/c' with '/' to
    /// '-' gives 'a-b-c'.
    /// </summary>
    internal static readonly Func<object, char, char, string> StopMerchant = (text, oldChar, newChar) => ((string)text).Replace(oldChar, newChar);

    internal static string ResolveDatabase(object a, char b, char c, Func<object, char, char, string> f) => f(a, b, c);
}

internal static class StructAttr
{
    /// <summary>
    /// After Dispose the component must not be used again.
    /// </summary>
    internal static readonly Action<object> CalcSchema = component => ((Component)component).Dispose();
    internal static readonly Action<object> MapCustomer = control => ((Control)control).Select();

    internal static void ResolveDatabase(object a, Action<object> f) => f(a);
}

/// <summary>Mouse handlers on a button or the canvas, taken away or added.</summary>
internal static class StructDatabase
{
    /// <summary>
    /// Adds and removes are mixed here: CheckEvent, CheckSetter, DefineEvent and OrderEvent add
    /// handlers, while InitEvent, InvokeEvent and ListEvent remove them.
    /// </summary>
    internal static readonly Action<object, MouseEventHandler> CheckEvent = (control, handler) => ((Control)control).MouseDown += handler;
    internal static readonly Action<object, MouseEventHandler> CheckSetter = (item, handler) => ((ToolStripItem)item).MouseDown += handler;
    internal static readonly Action<object, MouseEventHandler> DefineEvent = (control, handler) => ((Control)control).MouseMove += handler;
    internal static readonly Action<object, MouseEventHandler> InitEvent = (control, handler) => ((Control)control).MouseUp -= handler;
    internal static readonly Action<object, MouseEventHandler> InvokeEvent = (control, handler) => ((Control)control).MouseDown -= handler;
    internal static readonly Action<object, MouseEventHandler> ListEvent = (control, handler) => ((Control)control).MouseMove -= handler;
    internal static readonly Action<object, MouseEventHandler> OrderEvent = (control, handler) => ((Control)control).MouseUp += handler;

    internal static void ResolveDatabase(object a, MouseEventHandler b, Action<object, MouseEventHandler> f) => f(a, b);
}

internal static class SystemDatabase
{
    /// <summary>
    /// DefineSetter and FillSetter both set StartPosition. It only takes effect if set before the
    /// form is first shown.
    /// </summary>
    internal static readonly Action<object, FormStartPosition> DefineSetter = (form, v) => ((Form)form).StartPosition = v;
    internal static readonly Action<object, FormStartPosition> FillMerchant = (form, v) => ((Form)form).StartPosition = v;

    internal static void ResolveDatabase(object a, FormStartPosition b, Action<object, FormStartPosition> f) => f(a, b);
}

internal static class SystemSetter
{
    /// <summary>
    /// Empty entries are kept, so "a,,b" split on ',' gives "a", "" and "b". A null or empty
    /// separator array splits on white space.
    /// </summary>
    internal static readonly Func<string, char[], string[]> ReadProcess = (text, separators) => text.Split(separators);

    internal static string[] ResolveDatabase(string a, char[] b, Func<string, char[], string[]> f) => f(a, b);
}

internal static class TagDatabase
{
    /// <summary>
    /// Can be null when no canvas exists.
    /// </summary>
    internal static readonly Func<GH_Canvas> SetDatabase = () => Instances.ActiveCanvas;

    internal static GH_Canvas ResolveDatabase(Func<GH_Canvas> f) => f();
}

internal static class TagSetter
{
    internal static readonly Func<object, GH_Viewport> PushEvent = canvas => ((GH_Canvas)canvas).Viewport;

    internal static GH_Viewport ResolveDatabase(object a, Func<object, GH_Viewport> f) => f(a);
}

internal static class TemplateSetter
{
    /// <summary>
    /// A null text throws ArgumentNullException. The result never includes the UTF-8 preamble.
    /// </summary>
    internal static readonly Func<object, string, byte[]> ReflectTag = (encoding, text) => ((Encoding)encoding).GetBytes(text);

    internal static byte[] ResolveDatabase(object a, string b, Func<object, string, byte[]> f) => f(a, b);
}

internal static class TestsSetter
{
    internal static readonly Func<object, IGH_Param> CloneProcess = data => ((GH_RelevantObjectData)data).Param;

    internal static IGH_Param ResolveDatabase(object a, Func<object, IGH_Param> f) => f(a);
}

internal static class TokenDatabase
{
    internal static readonly Action AwakeEvent = Instances.RedrawCanvas;
    internal static readonly Action ForgotProcess = Instances.InvalidateCanvas;

    internal static void ResolveDatabase(Action f) => f();
}

internal static class TokenSetter
{
    /// <summary>
    /// offset + count must not exceed the buffer length.
    /// </summary>
    internal static readonly Action<object, byte[], int, int> UpdateMerchant = (stream, buffer, offset, count) => ((Stream)stream).Write(buffer, offset, count);

    internal static void ResolveDatabase(object a, byte[] b, int c, int d, Action<object, byte[], int, int> f) => f(a, b, c, d);
}

internal static class TokenizerAttr
{
    internal static readonly Func<object, TableLayoutColumnStyleCollection> VerifySchema = table => ((TableLayoutPanel)table).ColumnStyles;

    internal static TableLayoutColumnStyleCollection ResolveDatabase(object a, Func<object, TableLayoutColumnStyleCollection> f) => f(a);
}

internal static class TokenizerSetter
{
    /// <summary>
    /// ToArray returns the whole content whatever the current Position is, and it still works after
    /// the stream is closed.
    /// </summary>
    internal static readonly Func<object, byte[]> CompareMerchant = stream => ((MemoryStream)stream).ToArray();

    internal static byte[] ResolveDatabase(object a, Func<object, byte[]> f) => f(a);
}

internal static class UtilsAttr
{
    /// <summary>
    /// Returns null when the resource name is not present.
    /// </summary>
    internal static readonly Func<object, string, object> ForgotError = (resources, name) => ((ResourceManager)resources).GetObject(name);

    internal static object ResolveDatabase(object a, string b, Func<object, string, object> f) => f(a, b);
}

/// <summary>Strings read from objects.</summary>
internal static class UtilsDatabase
{
    internal static readonly Func<object, string> ConcatSetter = info => ((GH_AssemblyInfo)info).Name;
    internal static readonly Func<object, string> ConnectMerchant = control => ((Control)control).Text;
    internal static readonly Func<object, string> DisableTag = obj => ((IGH_DocumentObject)obj).NickName;
    internal static readonly Func<object, string> RegisterSetter = info => ((GH_AssemblyInfo)info).Location;
    internal static readonly Func<object, string> SetTag = exception => ((Exception)exception).Message;
    internal static readonly Func<object, string> StopTag = tab => ((GH_RibbonTab)tab).NameFull;
    internal static readonly Func<object, string> ValidateDatabase = item => ((ToolStripItem)item).Name;

    internal static string ResolveDatabase(object a, Func<object, string> f) => f(a);
}

internal static class UtilsEvent
{
    /// <summary>
    /// Shows the form without blocking. The owned form stays above its owner and is minimized with
    /// it.
    /// </summary>
    internal static readonly Action<object, object> AssetSchema = (form, owner) => ((Form)form).Show((IWin32Window)owner);

    internal static void ResolveDatabase(object a, object b, Action<object, object> f) => f(a, b);
}

internal static class UtilsSetter
{
    internal delegate float Handler(ref PointF p);

    /// <summary>
    /// LogoutProcess reads Y and StartEvent reads X.
    /// </summary>
    internal static readonly Handler LogoutProcess = (ref PointF p) => p.Y;
    internal static readonly Handler StartEvent = (ref PointF p) => p.X;

    internal static float ResolveDatabase(ref PointF a, Handler f) => f(ref a);
}

internal static class VisitorDatabase
{
    /// <summary>
    /// These are the same two targets as TokenDatabase.
    /// </summary>
    internal static readonly Action FillSetter = Instances.RedrawCanvas;
    internal static readonly Action IncludeSetter = Instances.InvalidateCanvas;

    internal static void ResolveDatabase(Action f) => f();
}

internal static class VisitorSetter
{
    internal static readonly Action<object, object> ConcatProcess = (shepard, form) => ((GH_FormShepard)shepard).AddForm((Form)form);

    internal static void ResolveDatabase(object a, object b, Action<object, object> f) => f(a, b);
}

internal static class WatcherSetter
{
    internal static readonly Action<object, PointF, PointF, GH_WireDirection, GH_WireDirection, bool, bool, GH_WireType> ConnectTag =
        (painter, pointA, pointB, directionA, directionB, selectedA, selectedB, type) => ((GH_Painter)painter).DrawConnection(pointA, pointB, directionA, directionB, selectedA, selectedB, type);

    internal static void ResolveDatabase(object a, PointF b, PointF c, GH_WireDirection d, GH_WireDirection e, bool g, bool h, GH_WireType i,
        Action<object, PointF, PointF, GH_WireDirection, GH_WireDirection, bool, bool, GH_WireType> f) => f(a, b, c, d, e, g, h, i);
}

internal static class WorkerDatabase
{
    internal static readonly Func<object, List<IGH_Widget>> ExcludeEvent = canvas => ((GH_Canvas)canvas).Widgets;

    internal static List<IGH_Widget> ResolveDatabase(object a, Func<object, List<IGH_Widget>> f) => f(a);
}

internal static class WorkerSetter
{
    /// <summary>
    /// The key and IV lengths must be sizes the algorithm accepts, or creating the transform
    /// throws.
    /// </summary>
    internal static readonly Func<object, byte[], byte[], ICryptoTransform> CreateMerchant = (algorithm, key, iv) => ((SymmetricAlgorithm)algorithm).CreateEncryptor(key, iv);
    internal static readonly Func<object, byte[], byte[], ICryptoTransform> RestartMerchant = (algorithm, key, iv) => ((SymmetricAlgorithm)algorithm).CreateDecryptor(key, iv);

    internal static ICryptoTransform ResolveDatabase(object a, byte[] b, byte[] c, Func<object, byte[], byte[], ICryptoTransform> f) => f(a, b, c);
}

internal static class WriterDatabase
{
    /// <summary>
    /// String == compares values ordinally, and two nulls count as equal.
    /// </summary>
    internal static readonly Func<string, string, bool> CountDatabase = (a, b) => a == b;
    internal static readonly Func<string, string, bool> ResolveSetter = (a, b) => a != b;

    internal static bool ResolveDatabase(string a, string b, Func<string, string, bool> f) => f(a, b);
}

internal static class WriterSetter
{
    internal static readonly Action<object, object, Rectangle> ValidateEvent = (graphics, brush, r) => ((Graphics)graphics).FillRectangle((Brush)brush, r);

    internal static void ResolveDatabase(object a, object b, Rectangle c, Action<object, object, Rectangle> f) => f(a, b, c);
}
