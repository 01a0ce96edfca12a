using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using dorraVan;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using GrasshopperHost;
using prisaTor.PluginLoading;
using prisaTor.ZalveTor;
using Xunit;

/// <summary>Part 001: loading it into the start program, and the rules the loading rests on. Settings keys are the ids of
/// the part's hidden strings, which read as their digits.</summary>
public class PrisaTorTests
{
    /// <summary>Missing entries get their defaults, the tabs flag is copied on every load, and the placement is read back.</summary>
    [Fact]
    public void SettingsDefaults()
    {
        string[] keys = { "444", "492", "522", "556", "608" };
        var saved = keys.ToDictionary(k => k, k => Instances.Settings.ConstainsEntry(k) ? Instances.Settings.GetValue(k, "") : null);
        var placement = AssemblyPriority.stripLocation;
        try
        {
            foreach (string k in keys) Instances.Settings.DeleteValue(k);
            new AssemblyPriority().AppendButtonSettings();
            Assert.Equal("478", Instances.Settings.GetValue("444", ""));
            Assert.Equal("478", Instances.Settings.GetValue("492", ""));
            Assert.Equal("586", Instances.Settings.GetValue("608", ""));
            Assert.False(Instances.Settings.GetValue("556", true));

            Instances.Settings.SetValue("522", true);
            Instances.Settings.SetValue("444", "3736");
            new AssemblyPriority().AppendButtonSettings();
            Assert.True(Instances.Settings.GetValue("556", false));
            Assert.Equal("3736", Instances.Settings.GetValue("444", ""));
        }
        finally
        {
            foreach (var kv in saved)
                if (kv.Value == null) Instances.Settings.DeleteValue(kv.Key); else Instances.Settings.SetValue(kv.Key, kv.Value);
            AssemblyPriority.stripLocation = placement;
        }
    }

    /// <summary>
    /// The stored placement names a member of the enumeration; the stored default "586" names none, which the toolbar test
    /// treats as an edge, and which places the strip at the canvas origin. The edges centre 14 buttons of 30 pixels.
    /// </summary>
    [Theory]
    [InlineData("Left", 0, 190)]
    [InlineData("Top", 190, 0)]
    [InlineData("Right", 768, 190)]
    [InlineData("Bottom", 190, 768)]
    [InlineData("586", 0, 0)]
    public void StoredPlacement(string stored, int x, int y)
    {
        string saved = Instances.Settings.GetValue("608", (string)null);
        var placement = AssemblyPriority.stripLocation;
        try
        {
            Instances.Settings.SetValue("608", stored);
            new AssemblyPriority().AppendButtonSettings();
            Assert.Equal(stored, AssemblyPriority.stripLocation.ToString());
            Assert.NotEqual(AssemblyPriority.prisaTorStripLocation.OnToolBar, AssemblyPriority.stripLocation);

            AssemblyPriority.toolstrip = new GH_Toolstrip();
            AssemblyPriority.ChangeStripLocation(new GH_Canvas { Size = new System.Drawing.Size(800, 800) });
            Assert.Equal(new System.Drawing.Point(x, y), AssemblyPriority.toolstrip.Location);
        }
        finally
        {
            if (saved == null) Instances.Settings.DeleteValue("608"); else Instances.Settings.SetValue("608", saved);
            AssemblyPriority.stripLocation = placement;
            AssemblyPriority.toolstrip = null;
        }
    }

    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    static MouseEventArgs Left => new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);

    /// <summary>The handlers of an event of the object, by its backing field.</summary>
    static Delegate[] Handlers(object target, string name) =>
        ((Delegate)target.GetType().GetField(name, Private).GetValue(target))?.GetInvocationList() ?? new Delegate[0];

    /// <summary>The profiler list opens with no canvas (an empty list), and a click with a hover row past a list rebuilt shorter selects nothing.</summary>
    [Fact]
    public void ProfilerListWithoutCanvasOrRow()
    {
        var canvas = Instances.ActiveCanvas;
        try
        {
            Instances.ActiveCanvas = null;
            using (var form = new ProfilerSortForm())
            {
                form.SelectedItem = 2;
                typeof(ProfilerSortForm).GetMethod("Panel_MouseClick", Private).Invoke(form, new object[] { null, Left });
                Assert.Null(form.Canvas);
            }
        }
        finally { Instances.ActiveCanvas = canvas; }
    }

    /// <summary>A closed profiler no longer listens to the canvas's document changes or the document's solutions.</summary>
    [Fact]
    public void ClosedProfilerStopsListening()
    {
        var canvas = Instances.ActiveCanvas;
        var document = new GH_Document();
        try
        {
            Instances.ActiveCanvas = new GH_Canvas { Document = document };
            var form = new ProfilerSortForm();
            typeof(ProfilerSortForm).GetMethod("AttachDocument", Private).Invoke(form, null);
            form.Show();
            form.Close();
            Assert.DoesNotContain(Handlers(Instances.ActiveCanvas, "DocumentChanged"), h => h.Target == form);
            Assert.DoesNotContain(Handlers(document, "SolutionEnd"), h => h.Target == form);
        }
        finally
        {
            Instances.DocumentServer.RemoveDocument(document);
            Instances.ActiveCanvas = canvas;
        }
    }

    class OwnerOnThread : IGH_DocumentOwner
    {
        public int Thread;
        public void DocumentModified(GH_Document document) => Thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
        public GH_Document OwnerDocument() => null;
    }

    /// <summary>The backup timer fires on a pool thread; the documents are saved on the editor's thread.</summary>
    [Fact]
    public void BackupOnEditorThread()
    {
        var editor = Instances.DocumentEditor;
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        var owner = new OwnerOnThread();
        var document = new GH_Document { FilePath = Path.Combine(dir, "a.gh"), Owner = owner };
        File.WriteAllText(document.FilePath, "");
        try
        {
            Instances.DocumentServer.AddDocument(document);
            Instances.DocumentEditor = new GH_DocumentEditor();
            Assert.NotEqual(IntPtr.Zero, Instances.DocumentEditor.Handle);
            Task tick = Task.Run(() => AutoBackupButton.TimerActive(null, null));
            while (!tick.IsCompleted) Application.DoEvents();
            Assert.Null(tick.Exception);
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, owner.Thread);
        }
        finally
        {
            Instances.DocumentServer.RemoveDocument(document);
            Instances.DocumentEditor.Dispose();
            Instances.DocumentEditor = editor;
            Directory.Delete(dir, true);
            foreach (string copy in Directory.GetFiles(Path.GetTempPath(), Path.GetFileName(dir) + "*")) File.Delete(copy);
        }
    }

    /// <summary>A wire dragged from an output and released over no parameter keeps the drag alive.</summary>
    [Fact]
    public void WireReleasedOverNothing()
    {
        IGH_Param output = TestHost.Run("D = Design Space").Get<GH_Component>("D").Params.Output[0];
        var canvas = new GH_Canvas();
        var e = new GH_CanvasMouseEvent(canvas.Viewport, Left);
        Assert.Equal(GH_ObjectResponse.Ignore, new GH_WireInteraction2(canvas, e, output).RespondToMouseUp(canvas, e));
        Assert.Equal(GH_ObjectResponse.Ignore, new GH_WireInteraction3(canvas, e, output).RespondToMouseUp(canvas, e));
    }

    /// <summary>A left click on the hide-wire button turns the tool on as it shows it checked, and stores that.</summary>
    [Fact]
    public void HideWireClickTurnsOn()
    {
        var canvas = Instances.ActiveCanvas;
        string saved = Instances.Settings.GetValue("8612", (string)null);
        try
        {
            Instances.ActiveCanvas = new GH_Canvas();
            Instances.Settings.SetValue("8612", "478");
            var button = new HideWireButton();
            typeof(HideWireButton).GetMethod("OnButtonMouseDown", Private).Invoke(button, new object[] { button, Left });
            Assert.True(button.Checked);
            Assert.Equal("3736", Instances.Settings.GetValue("8612", ""));
        }
        finally
        {
            if (saved == null) Instances.Settings.DeleteValue("8612"); else Instances.Settings.SetValue("8612", saved);
            Instances.ActiveCanvas = canvas;
        }
    }
}
