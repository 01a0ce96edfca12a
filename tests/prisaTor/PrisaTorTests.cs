using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using GrasshopperHost;
using prisaTor.PluginLoading;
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
}
