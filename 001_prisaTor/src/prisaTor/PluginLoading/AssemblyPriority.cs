/*
 * Installs a row of prisaTor buttons in the Grasshopper editor, either added to the document
 * editor's own toolbar or hosted in a separate GH_Toolstrip docked to an edge of the canvas, as
 * chosen by stripLocation. PriorityLoad first reads or initialises the settings, which fixes
 * stripLocation, and then subscribes to canvas creation. ShowToolButtons removes whatever
 * placement already exists before building the chosen one. ChangeStripLocation positions the
 * floating strip and runs again whenever the canvas raises the resize handlers. ResortTabs finds
 * the tab-sorting button in whichever strip holds it and re-sorts the ribbon tabs. The static
 * fields toolstrip and stripLocation are shared by all of these methods.
 */
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using prisaTor.ZalveTor;
using dorraVan;
using dorraVan.Containers;
using dorraVan.Items;
using Rhino.Display;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace prisaTor.PluginLoading
{
    /// <summary>
    /// Grasshopper calls PriorityLoad on this subclass while loading the assembly, before any
    /// canvas exists, so the buttons are built later from canvas events.
    /// </summary>
    public class AssemblyPriority : GH_AssemblyPriority
    {
        public override GH_LoadingInstruction PriorityLoad()
        {
            // Loading proceeds unless setup throws a NullReferenceException; any other exception
            // is not caught here and propagates to Grasshopper.
            GH_LoadingInstruction result = GH_LoadingInstruction.Proceed;
            try
            {
                // This must run before the handlers are attached, because it sets stripLocation,
                // which ShowToolButtons reads when the first canvas appears.
                AppendButtonSettings();
                // OnFirstCanvasCreated removes itself after the first canvas, so the strip is built
                // only once, while HookTabSorting stays attached.
                Instances.CanvasCreated += this.OnFirstCanvasCreated;
                Instances.CanvasCreated += this.HookTabSorting;
            }
            catch (NullReferenceException)
            {
                // Abort tells Grasshopper not to continue loading this assembly.
                result = GH_LoadingInstruction.Abort;
            }

            return result;
        }

        private void OnFirstCanvasCreated(GH_Canvas res)
        {
            // Unsubscribing comes first, so the handler has already detached itself by the time
            // the buttons are built.
            Instances.CanvasCreated -= this.OnFirstCanvasCreated;
            ShowToolButtons(res);
        }

        /// <summary>
        /// Null while the buttons sit on the editor's toolbar and set once a floating strip is
        /// created; ResortTabs uses this to decide which strip to search.
        /// </summary>
        public static GH_Toolstrip toolstrip;
        /// <summary>
        /// Toolbar item names that mark prisaTor items; a match means the buttons are already
        /// installed, or that an item must be removed when switching to a floating strip.
        /// </summary>
        public static List<string> defaultpOdToolstripsNames = new List<string> { "prisaTor", "prisaTor | Rename", "prisaTor | VisGroup", "prisaTor | Points", "prisaTor | Geometry", "prisaTor | Threads", "prisaTor | Waffle", "prisaTor | Komora", "prisaTor | Shaper", "prisaTor | Attractors", "prisaTor | Formfinding", "prisaTor | Genome", "prisaTor | Plugins", "prisaTor | Zenith", "prisaTor | Prim" };
        public static void ShowToolButtons(GH_Canvas canvas)
        {
            // A null canvas leaves every strip unchanged.
            if (canvas == null)
            {
                return;
            }

            if (stripLocation == prisaTorStripLocation.OnToolBar)
            {
                // Switching from a floating strip to the toolbar: the viewport and cluster buttons
                // get their cleanup calls before the strip reference is dropped.
                if (toolstrip != null)
                {
                    // Find searches child items too (second argument true) and returns an array,
                    // so FirstOrDefault yields null when no item has that name.
                    ToolStripItem viewportItem = toolstrip.Items.Find(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(250), true).FirstOrDefault();
                    if (viewportItem != null)
                    {
                        RhinoView view = ((CustomViewportButton)viewportItem)?.vv;
                        if (view != null)
                        {
                            ManagerDatabase.ResolveDatabase(view, ManagerDatabase.RunDatabase);
                        }
                    }

                    ToolStripItem clustersItem = toolstrip.Items.Find(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(290), true).FirstOrDefault();
                    if (clustersItem != null)
                    {
                        ((DisentangleClusters)clustersItem)?.RunCommand(false);
                    }

                    // Both EventDatabase calls run on the old strip before toolstrip is cleared,
                    // because after the assignment below nothing refers to it.
                    EventDatabase.ResolveDatabase(toolstrip, EventDatabase.RegisterDatabase);
                    EventDatabase.ResolveDatabase(toolstrip, EventDatabase.NewDatabase);
                    toolstrip = null;
                }

                Type ghuistuff = typeof(GH_DocumentEditor);
                // Reads the editor's private m_toolbar field by name through reflection, so this
                // depends on that internal Grasshopper field keeping its name and holding a
                // ToolStrip.
                FieldInfo toolbar = ghuistuff.GetField("m_toolbar", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField);
                object ghtoolbar = toolbar.GetValue(Instances.DocumentEditor);
                ToolStrip strip = ghtoolbar as ToolStrip;
                ToolStripSeparator separator = new ToolStripSeparator();
                separator.Name = prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(372);
                // If any toolbar item's name is in defaultpOdToolstripsNames, the buttons are
                // taken to be installed already and the method returns, so repeated calls add no
                // duplicates.
                for (int i = strip.Items.Count - 1; i >= 0; i--)
                {
                    ToolStripItem item = strip.Items[i];
                    if (defaultpOdToolstripsNames.Contains(item.Name))
                    {
                        return;
                    }
                }

                // The separator goes first, followed by the same 14 buttons that the floating
                // strip uses.
                strip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                    separator,
                    new ZalveTor.About(),
                    new ZalveTor.ReloadAssemblies(),
                    new ZalveTor.CustomViewportButton(),
                    new ZalveTor.ProfilerSortButton(),
                    new ZalveTor.DisentangleClusters(),
                    new ZalveTor.HideReferenceObject(),
                    new ZalveTor.DefaultWireButton(),
                    new ZalveTor.DeleteWireButton(),
                    new ZalveTor.EasyWireButton(),
                    new ZalveTor.HideWireButton(),
                    new ZalveTor.AutoBackupButton(),
                    new ZalveTor.NormalPalette(),
                    new ZalveTor.SortRibbonTabs(),
                    new ZalveTor.ManagePlugins(),
                });
                EventDatabase.ResolveDatabase(strip, EventDatabase.PrepareDatabase);
                return;
            }

            // Every other location uses a floating strip, so any prisaTor items left on the
            // editor's toolbar are removed first.
            Type ghuistuff_Updated = typeof(GH_DocumentEditor);
            FieldInfo toolbar_Updated = ghuistuff_Updated.GetField("m_toolbar", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField);
            object ghtoolbar_Updated = toolbar_Updated.GetValue(Instances.DocumentEditor);
            ToolStrip strip_Updated = ghtoolbar_Updated as ToolStrip;
            // The loop runs backwards so that RemoveAt(i) only shifts items already visited;
            // removing index 3 of 5 leaves indices 0 to 2 unchanged.
            for (int i = strip_Updated.Items.Count - 1; i >= 0; i--)
            {
                ToolStripItem item = strip_Updated.Items[i];
                if (!defaultpOdToolstripsNames.Contains(item.Name))
                {
                    continue;
                }

                // This matches with Contains on the name, whereas the toolbar branch uses Find,
                // which matches the whole name.
                if (item.Name.Contains(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(250)))
                {
                    RhinoView view = ((CustomViewportButton)item)?.vv;
                    if (view != null)
                    {
                        ManagerDatabase.ResolveDatabase(view, ManagerDatabase.RunDatabase);
                    }
                }

                if (item.Name.Contains(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(290)))
                {
                    ((DisentangleClusters)item)?.RunCommand(false);
                }

                strip_Updated.Items.RemoveAt(i);
            }
            EventDatabase.ResolveDatabase(strip_Updated, EventDatabase.PrepareDatabase);

            // An existing floating strip is reused, and only repositioned, when the
            // ManagerDatabase check returns false; otherwise a new strip is built below.
            if (toolstrip != null && !ManagerDatabase.ResolveDatabase(toolstrip, ManagerDatabase.CustomizeDatabase))
            {
                CallbackDatabase.ResolveDatabase(toolstrip, true, CallbackDatabase.GetDatabase);
                ChangeStripLocation(canvas);
                return;
            }

            // The new strip is assigned before ChangeStripLocation runs, because that method
            // returns early while toolstrip is null.
            toolstrip = new GH_Toolstrip();
            ChangeStripLocation(canvas);
            InstanceDatabase.ResolveDatabase(toolstrip, new Size(40, 40), InstanceDatabase.SortDatabase);
            // Dock is None, so the position set in ChangeStripLocation takes effect; CanOverflow
            // is false, so the strip has no overflow menu.
            toolstrip.Dock = DockStyle.None;
            toolstrip.CanOverflow = false;
            InstanceDatabase.ResolveDatabase(toolstrip, new Size(RecordDatabase.ResolveDatabase(24, RecordDatabase.InterruptDatabase), RecordDatabase.ResolveDatabase(24, RecordDatabase.InterruptDatabase)), InstanceDatabase.SetupDatabase);
            toolstrip.GripStyle = ToolStripGripStyle.Hidden;
            CallbackDatabase.ResolveDatabase(toolstrip, true, CallbackDatabase.ResetDatabase);
            RefDatabase.ResolveDatabase(toolstrip, AccountDatabase.ResolveDatabase(AccountDatabase.SelectDatabase), RefDatabase.RateDatabase);
            // The custom renderer draws the strip without its border.
            toolstrip.Renderer = new CustomRenderer();
            // The strip becomes a child control of the canvas, so it is drawn over the canvas.
            canvas.Controls.Add(toolstrip);

            // Exactly 14 buttons, the count ChangeStripLocation assumes when centring the strip.
            toolstrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                new ZalveTor.About(),
                new ZalveTor.ReloadAssemblies(),
                new ZalveTor.CustomViewportButton(),
                new ZalveTor.ProfilerSortButton(),
                new ZalveTor.DisentangleClusters(),
                new ZalveTor.HideReferenceObject(),
                new ZalveTor.DefaultWireButton(),
                new ZalveTor.DeleteWireButton(),
                new ZalveTor.EasyWireButton(),
                new ZalveTor.HideWireButton(),
                new ZalveTor.AutoBackupButton(),
                new ZalveTor.NormalPalette(),
                new ZalveTor.SortRibbonTabs(),
                new ZalveTor.ManagePlugins(),
            });

            foreach (ToolStripItem button in toolstrip.Items)
            {
                // Every button gets zero padding, so spacing comes only from the size settings
                // above.
                ReponseDatabase.ResolveDatabase(button, new Padding(0), ReponseDatabase.CloneSetter);
            }

            // Both registrations use OnCanvasResize, so the strip is repositioned whenever either
            // of those canvas events fires.
            ProcessDatabase.ResolveDatabase(canvas, new EventHandler(OnCanvasResize), ProcessDatabase.ComputeSetter);
            ProcessDatabase.ResolveDatabase(canvas, new EventHandler(OnCanvasResize), ProcessDatabase.PopSetter);
        }

        /// <summary>
        /// The sender is cast directly, so this handler must only be attached to a GH_Canvas.
        /// </summary>
        static void OnCanvasResize(object res, object reg)
        {
            GH_Canvas canvas = (GH_Canvas)res;
            ChangeStripLocation(canvas);
        }

        public enum prisaTorStripLocation { Left, Top, Right, Bottom, OnToolBar };
        /// <summary>
        /// Defaults to OnToolBar in the static constructor until AppendButtonSettings overwrites it
        /// from the stored setting.
        /// </summary>
        public static prisaTorStripLocation stripLocation;
        public static void ChangeStripLocation(GH_Canvas canvas)
        {
            int x = 0;
            int y = 0;
            // Each button is taken as 30 pixels along the strip. Centring uses half of 30 * 14 =
            // 420: with 800 from the AlgoDatabase call, the offset is 800 / 2 - 210 = 190.
            int numberOfButtons = 14;

            // With no floating strip, for example in OnToolBar mode, there is nothing to position.
            if (toolstrip == null)
            {
                return;
            }

            switch (stripLocation)
            {
                // This puts the strip to the most left of the screen.
                case prisaTorStripLocation.Left:
                    x = 0;
                    y = ClientDatabase.ResolveDatabase(AlgoDatabase.ResolveDatabase(canvas, AlgoDatabase.StopSetter) / 2d - (30 * numberOfButtons) / 2, ClientDatabase.ForgotSetter);
                    InvocationDatabase.ResolveDatabase(toolstrip, ToolStripLayoutStyle.VerticalStackWithOverflow, InvocationDatabase.CallSetter);
                    break;

                // This puts the strip to the most top of the screen
                case prisaTorStripLocation.Top:
                    x = ClientDatabase.ResolveDatabase(AlgoDatabase.ResolveDatabase(canvas, AlgoDatabase.RestartSetter) / 2d - (30 * numberOfButtons) / 2, ClientDatabase.ForgotSetter);
                    y = 0;
                    InvocationDatabase.ResolveDatabase(toolstrip, ToolStripLayoutStyle.HorizontalStackWithOverflow, InvocationDatabase.CallSetter);
                    break;

                // This puts the strip to the most right of the screen.
                case prisaTorStripLocation.Right:
                    // Starting the strip 32 pixels in from the far edge keeps it at the right side
                    // of the canvas.
                    x = ClientDatabase.ResolveDatabase(AlgoDatabase.ResolveDatabase(canvas, AlgoDatabase.RestartSetter) - 32d, ClientDatabase.ForgotSetter);
                    y = ClientDatabase.ResolveDatabase(AlgoDatabase.ResolveDatabase(canvas, AlgoDatabase.StopSetter) / 2d - (30 * numberOfButtons) / 2, ClientDatabase.ForgotSetter);
                    InvocationDatabase.ResolveDatabase(toolstrip, ToolStripLayoutStyle.VerticalStackWithOverflow, InvocationDatabase.CallSetter);
                    break;

                // This puts the strip to the bottom of the screen.
                case prisaTorStripLocation.Bottom:
                    x = ClientDatabase.ResolveDatabase(AlgoDatabase.ResolveDatabase(canvas, AlgoDatabase.RestartSetter) / 2d - (30 * numberOfButtons) / 2, ClientDatabase.ForgotSetter);
                    y = ClientDatabase.ResolveDatabase(AlgoDatabase.ResolveDatabase(canvas, AlgoDatabase.StopSetter) - 32d, ClientDatabase.ForgotSetter);
                    InvocationDatabase.ResolveDatabase(toolstrip, ToolStripLayoutStyle.HorizontalStackWithOverflow, InvocationDatabase.CallSetter);
                    break;

                // OnToolBar leaves x and y at zero; this case is reached only if a floating strip
                // still exists while OnToolBar is selected.
                case prisaTorStripLocation.OnToolBar:
                    break;
            }

            // The position is applied after the layout style has been chosen, and then the same
            // EventDatabase step runs as after building the strip.
            AttrDatabase.ResolveDatabase(toolstrip, new Point(x, y), AttrDatabase.CreateSetter);
            EventDatabase.ResolveDatabase(toolstrip, EventDatabase.PrepareDatabase);
        }

        /// <summary>
        /// A system-style renderer whose border drawing is overridden with an empty method, so no
        /// border is painted.
        /// </summary>
        public class CustomRenderer : ToolStripSystemRenderer
        {
            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
            {
                // Remove the border
            }
        }

        /// <summary>
        /// This handler stays subscribed, so it runs for every canvas that is created and registers
        /// ResortTabs on both the document editor and the ribbon each time.
        /// </summary>
        private void HookTabSorting(GH_Canvas res)
        {
            ProcessDatabase.ResolveDatabase(Instances.DocumentEditor, new EventHandler(ResortTabs), ProcessDatabase.UpdateSetter);
            ProcessDatabase.ResolveDatabase(TabFunctions.GetGHRibbon(), new EventHandler(ResortTabs), ProcessDatabase.MapSetter);
        }

        void ResortTabs(object key, EventArgs result)
        {
            SortRibbonTabs tabs;
            // With no floating strip, the sort button can only be on the editor's toolbar, which
            // is reached through the same private-field reflection as in ShowToolButtons.
            if (toolstrip == null)
            {
                Type ghuistuff_Updated = typeof(GH_DocumentEditor);
                FieldInfo toolbar_Updated = ghuistuff_Updated.GetField("m_toolbar", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField);
                object ghtoolbar_Updated = toolbar_Updated.GetValue(Instances.DocumentEditor);
                ToolStrip strip_Updated = ghtoolbar_Updated as ToolStrip;
                // Find here searches only top-level items (second argument false).
                ToolStripItem item = strip_Updated.Items.Find(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(404), false).FirstOrDefault();
                tabs = item as SortRibbonTabs;
            }
            else
            {
                tabs = toolstrip.Items.Find(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(404), false).FirstOrDefault() as SortRibbonTabs;
            }

            // tabs is null when no item has that name or the item is not a SortRibbonTabs, because
            // the as cast returns null; in either case nothing is sorted.
            if (tabs != null)
            {
                // The mode is picked by position from modesValues.Values, so selectIndex must be a
                // valid index into that collection, or ElementAt throws.
                TabFunctions.SortTabs(tabs.modesValues.Values.ElementAt(tabs.selectIndex));
            }
        }

        public AssemblyPriority()
        {
        }

        /// <summary>
        /// Sets the default location before any instance exists; AppendButtonSettings replaces it
        /// during PriorityLoad.
        /// </summary>
        static AssemblyPriority()
        {
            stripLocation = prisaTorStripLocation.OnToolBar;
        }

        /// <summary>
        /// Writes default values for missing entries and loads stripLocation from the stored
        /// setting.
        /// </summary>
        public void AppendButtonSettings()
        {
            var settings = ExpressionDatabase.ResolveDatabase(ExpressionDatabase.CompareSetter);

            // Missing entries are given a default, and existing values are left as the user set
            // them.
            bool is_prisaTor_PaletteLocation_Missing = !settings.ConstainsEntry(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(444));
            if (is_prisaTor_PaletteLocation_Missing)
            {
                settings.SetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(444), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(478));
            }

            bool is_prisaTor_Palette_Missing = !settings.ConstainsEntry(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(492));
            if (is_prisaTor_Palette_Missing)
            {
                settings.SetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(492), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(478));
            }

            // On every load, this value is copied to a second key, defaulting to false when the
            // source entry is absent.
            bool value_prisaTor_LoadTabsLast = settings.GetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(522), false);
            settings.SetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(556), value_prisaTor_LoadTabsLast);

            // Holds the default location string, used both to create the missing entry and as the
            // fallback when reading it.
            string value_prisaTor_StripLocation = prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(586);
            bool is_prisaTor_StripLocation_Missing = !settings.ConstainsEntry(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(608));
            if (is_prisaTor_StripLocation_Missing)
            {
                settings.SetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(608), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(586));
            }
            else
            {
                value_prisaTor_StripLocation = settings.GetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(608), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(586));
            }

            // Enum.Parse is case-sensitive and throws ArgumentException when the stored text names
            // no location; PriorityLoad does not catch that exception.
            stripLocation = (prisaTorStripLocation)Enum.Parse(typeof(prisaTorStripLocation), value_prisaTor_StripLocation);
        }
    }
}
