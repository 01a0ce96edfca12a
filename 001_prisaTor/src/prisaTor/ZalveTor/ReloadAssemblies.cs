/*
 * A toolbar button for the Grasshopper editor that reloads one plugin assembly on left click and
 * trims the editor's toolbar and menu on right click. A left click checks a setting, asks the
 * adapter form for a plugin name, and then calls IncludeTokenizer. IncludeTokenizer uses
 * reflection on private members of GH_ComponentServer to drop the matching assembly and its
 * proxies, load the assembly again from its bytes, and refresh the ribbon. A right click asks for
 * confirmation, then NewTokenizer removes toolstrip and menu items whose names are not in fixed
 * lists. The static constructor runs two setup calls before any of this code runs.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.GUI.Ribbon;
using Grasshopper.GUI;
using System.Windows.Forms;
using prisaTor_GH;
using System.Drawing;

namespace prisaTor.ZalveTor
{
    public class ReloadAssemblies : ToolStripButton
    {
        /// <summary>
        /// Created once in the constructor and reused on every click, so its pluginName and active
        /// values persist between presses.
        /// </summary>
        PluginNameGetForm _Adapter;
        public ReloadAssemblies()
        {
            InitializeButton();
            _Adapter = new PluginNameGetForm();
            // Load has an empty body, so this call has no effect on the button.
            Load();
            MouseDown += OnButtonMouseDown;
        }
        void InitializeButton()
        {
            DecoratorDatabase.ResolveDatabase(this, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(668), DecoratorDatabase.DeleteSetter);
            this.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            this.Image = dorraVan.prisaTor_Res.prisaTor_ReloadGHA2;

            // Strings from VisitAuthentication are fetched by integer offset here and throughout
            // the class, and are never written inline.
            DecoratorDatabase.ResolveDatabase(this, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1458), DecoratorDatabase.OrderSetter);
            ReponseDatabase.ResolveDatabase(this, new Padding(1, 1, 1, 1), ReponseDatabase.InvokeSetter);
        }
        void Load()
        {

        }
        void OnButtonMouseDown(object reference, MouseEventArgs attr)
        {
            if (attr.Button == MouseButtons.Left)
            {
                bool enabled;
                // The left-click path stops here with an error dialog unless this lookup returns
                // true; false is passed as the third argument.
                enabled = ParserDatabase.ResolveDatabase(ExpressionDatabase.ResolveDatabase(ExpressionDatabase.CompareSetter), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(556), false, ParserDatabase.InstantiateSetter);

                string text;
                text = prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1582);
                string caption;
                caption = prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1954);

                if (!enabled)
                {
                    MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                // The adapter form is run before its fields are read, so pluginName and active
                // reflect the user's latest input.
                RegistryDatabase.ResolveDatabase(_Adapter, RegistryDatabase.PrintSetter);

                string key;
                key = _Adapter.pluginName;
                // Reloading happens only when the form reports active and the WriterDatabase check
                // on the key against an empty string passes.
                if (_Adapter.active && WriterDatabase.ResolveDatabase(key, "", WriterDatabase.ResolveSetter))
                    IncludeTokenizer(key);
            }
            else if (attr.Button == MouseButtons.Right)
            {
                DialogResult result;
                result = MessageBox.Show(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1994), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2074), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                // Cancel or closing the dialog leaves the toolbar and menu untouched.
                if (result != DialogResult.OK) return;

                NewTokenizer();
                // The two VisitorDatabase calls run only after NewTokenizer has removed its items,
                // and in this order.
                VisitorDatabase.ResolveDatabase(VisitorDatabase.IncludeSetter);
                VisitorDatabase.ResolveDatabase(VisitorDatabase.FillSetter);
            }
        }
        void IncludeTokenizer(string key)
        {
            GH_ComponentServer server;
            server = Instances.ComponentServer;

            List<GH_AssemblyInfo> assBlacklist;
            assBlacklist = new List<GH_AssemblyInfo>();

            HashSet<Guid> assPatch;
            assPatch = new HashSet<Guid>();

            Type type;
            type = typeof(GH_ComponentServer);

            BindingFlags flags;
            flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField;

            FieldInfo f;
            // Reads a private list field of the live component server, so the edits below change
            // the server's own collection rather than a copy.
            f = type.GetField(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2114), flags);

            object o;
            o = f.GetValue(server);
            List<GH_AssemblyInfo> assemblies;
            assemblies = (List<GH_AssemblyInfo>)o;

            // The loop runs from the end so that RemoveAt(index) cannot shift elements that have
            // not been visited yet.
            for (int index = assemblies.Count - 1; index >= 0; index--)
            {
                GH_AssemblyInfo ass;
                ass = assemblies[index];

                bool found;
                // A match needs loading mechanism value 1 and a case-insensitive comparison of the
                // key with a value taken from the assembly info.
                found = ass.LoadingMechanism == (GH_LoadingMechanism)1
                    && InterpreterDatabase.ResolveDatabase(UtilsDatabase.ResolveDatabase(ass, UtilsDatabase.ConcatSetter), key, StringComparison.CurrentCultureIgnoreCase, InterpreterDatabase.ConnectSetter);

                if (found)
                {
                    assBlacklist.Add(ass);
                    assPatch.Add(FilterDatabase.ResolveDatabase(ass, FilterDatabase.SetSetter));
                    assemblies.RemoveAt(index);
                    // Only the first match found from the end is handled. For example, if entries
                    // 4 and 2 both match, only entry 4 is removed and reloaded.
                    break;
                }

                // This point is reached with index 0 only when nothing matched, because a match at
                // index 0 breaks first. An empty list skips the loop, so no message is posted.
                if (index == 0)
                    ModelDatabase.ResolveDatabase(ListenerDatabase.ResolveDatabase(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2140), key, ListenerDatabase.PatchSetter), ModelDatabase.PostSetter);
            }


            FieldInfo fpatch;
            fpatch = type.GetField(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2210), flags);

            object opatch;
            opatch = fpatch.GetValue(server);
            SortedList<Guid, IGH_ObjectProxy> patches;
            // Reads the server's private proxy table keyed by Guid; matching proxies are removed
            // so that the reloaded assembly can register them again.
            patches = (SortedList<Guid, IGH_ObjectProxy>)opatch;


            FieldInfo fupg;
            fupg = type.GetField(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2230), flags);

            object oupg;
            oupg = fupg.GetValue(server);
            SortedList<Guid, IGH_UpgradeObject> upgraders;
            upgraders = (SortedList<Guid, IGH_UpgradeObject>)oupg;


            HashSet<Guid> remove;
            remove = new HashSet<Guid>();

            // Keys are collected first because removing entries from a SortedList while
            // enumerating it throws InvalidOperationException.
            foreach (KeyValuePair<Guid, IGH_ObjectProxy> kvp in patches)
            {
                // A proxy is dropped when the Guid that FilterDatabase reads from it is one of the
                // Guids recorded for the removed assembly.
                if (assPatch.Contains(FilterDatabase.ResolveDatabase(kvp.Value, FilterDatabase.RunSetter)))
                    remove.Add(kvp.Key);
            }

            foreach (Guid rem in remove)
            {
                patches.Remove(rem);
                // Upgraders are removed by the same keys as the proxies. For a key that upgraders
                // lacks, Remove just returns false.
                upgraders.Remove(rem);
            }


            GH_DocumentEditor editor;
            editor = Instances.DocumentEditor;

            // reload
            foreach (GH_AssemblyInfo ass in assBlacklist)
            {
                byte[] data;
                // The path taken from the assembly info is read into a byte array, and the new
                // assembly is loaded from those bytes rather than from the path.
                data = PrinterDatabase.ResolveDatabase(UtilsDatabase.ResolveDatabase(ass, UtilsDatabase.RegisterSetter), PrinterDatabase.NewSetter);

                Assembly assembly;
                assembly = Assembly.Load(data);

                Type serverType;
                serverType = typeof(GH_ComponentServer);

                MethodInfo method;

                {
                    BindingFlags finfo;
                    finfo = BindingFlags.Instance | BindingFlags.NonPublic;

                    // Looks up a private server method by name and by the exact parameter types
                    // (Assembly, string, GH_LoadingMechanism), so an overload with another
                    // signature is not picked.
                    method = serverType.GetMethod(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2254), finfo, null, CallingConventions.Any, new Type[] { typeof(Assembly), typeof(string), typeof(GH_LoadingMechanism) }, null);
                }

                object result;
                // Passes the original path string and loading mechanism 1, the same value the
                // search used, so the reloaded entry would match the same filter on a later press.
                result = method.Invoke(server, new object[] { assembly, UtilsDatabase.ResolveDatabase(ass, UtilsDatabase.RegisterSetter), (GH_LoadingMechanism)1 });

                GH_AssemblyInfo last_assembly;
                last_assembly = (GH_AssemblyInfo)result;

                bool loaded;
                // When there is no document editor or the server returned null, a message is
                // posted and the ribbon refresh is skipped for this assembly.
                loaded = editor != null && last_assembly != null;
                if (!loaded)
                {
                    ModelDatabase.ResolveDatabase(ListenerDatabase.ResolveDatabase(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2352), key, ListenerDatabase.PatchSetter), ModelDatabase.PostSetter);
                    continue;
                }

                Type editType;
                editType = typeof(GH_DocumentEditor);

                PropertyInfo p;

                {
                    BindingFlags finfo;
                    finfo = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty;

                    // Reads a private ribbon property of the document editor; the three
                    // EventDatabase calls then act on that ribbon in a fixed order.
                    p = editType.GetProperty(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2274), finfo);
                }

                object ol2;
                ol2 = p.GetValue(editor);
                GH_Ribbon orig_ribbon;
                orig_ribbon = (GH_Ribbon)ol2;

                EventDatabase.ResolveDatabase(orig_ribbon, EventDatabase.TestSetter);
                EventDatabase.ResolveDatabase(orig_ribbon, EventDatabase.StartSetter);
                EventDatabase.ResolveDatabase(orig_ribbon, EventDatabase.PrepareDatabase);

                // A message built from the key is posted after the ribbon calls; it is reached
                // only on the loaded path.
                ModelDatabase.ResolveDatabase(ListenerDatabase.ResolveDatabase(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2290), key, ListenerDatabase.PatchSetter), ModelDatabase.PostSetter);
            }
        }

        /// <summary>
        /// Keeps only whitelisted items, first on the editor's toolstrip and then on its menu
        /// strip, and removes everything else.
        /// </summary>
        void NewTokenizer()
        {
            GH_DocumentEditor doc;
            doc = Instances.DocumentEditor;

            Type typed;
            typed = typeof(GH_DocumentEditor);

            PropertyInfo prop;

            {
                BindingFlags flags;
                flags = BindingFlags.Instance | BindingFlags.NonPublic;

                prop = null;
                // GetProperty with NonPublic does not return private members declared on base
                // types, so the search climbs BaseType until the property is found.
                while (typed != null)
                {
                    prop = typed.GetProperty(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2442), flags);
                    if (prop != null) break;
                    typed = typed.BaseType;
                }
            }

            object editor;
            editor = prop.GetValue(doc);
            GH_Toolstrip toolstrip;
            toolstrip = (GH_Toolstrip)editor;

            List<string> filtered_libraries;
            // The 15 names of toolstrip items to keep; any item whose
            // UtilsDatabase.ValidateDatabase value is not in this list is removed.
            filtered_libraries = new List<string>() {
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2472),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2496),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2520),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2564),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2592),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2630),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2666),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2694),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2732),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2776),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2822),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2868),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2912),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2940),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(2974)
            };

            // Items are gathered first and removed afterwards, because removing from
            // toolstrip.Items during the foreach would invalidate the enumerator.
            List<ToolStripItem> ritems;
            ritems = new List<ToolStripItem>();
            foreach (ToolStripItem item in toolstrip.Items)
            {
                bool cond;
                cond = !filtered_libraries.Contains(UtilsDatabase.ResolveDatabase(item, UtilsDatabase.ValidateDatabase));
                if (cond) { ritems.Add(item); }
            }
            foreach (ToolStripItem item in ritems)
            {
                toolstrip.Items.Remove(item);
            }


            Type tipe;
            tipe = typeof(GH_DocumentEditor);

            PropertyInfo pinfo;

            {
                BindingFlags finfo;
                finfo = BindingFlags.Instance | BindingFlags.NonPublic;

                pinfo = null;
                while (tipe != null)
                {
                    // Same base-type climb as above, this time for the property that returns the
                    // editor's menu strip.
                    pinfo = tipe.GetProperty(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(3010), finfo);
                    if (pinfo != null) break;
                    tipe = tipe.BaseType;
                }
            }

            object o;
            o = pinfo.GetValue(doc);
            GH_MenuStrip tools;
            tools = (GH_MenuStrip)o;

            List<string> mitems;
            // The 6 names of menu entries to keep; all other top-level menu items are removed.
            mitems = new List<string>(){
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(3030),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(3048),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(3066),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(3084),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(3108),
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(3134)
            };

            List<ToolStripItem> remitems;
            remitems = new List<ToolStripItem>();

            foreach (ToolStripItem item in tools.Items)
            {
                bool cond;
                cond = !mitems.Contains(UtilsDatabase.ResolveDatabase(item, UtilsDatabase.ValidateDatabase));
                if (cond) { remitems.Add(item); }
            }

            // As with the toolstrip, removal happens in a second pass after the enumeration has
            // finished.
            foreach (ToolStripItem item in remitems)
            {
                tools.Items.Remove(item);
            }
        }



        /// <summary>
        /// Runs once before the type is first used, so the PopAuthentication call and the
        /// MappingList call complete before any VisitAuthentication lookup in the instance code.
        /// </summary>
        static ReloadAssemblies()
        {
            prisaTor.Serialization.WrapperAdapterDeSerializer.PopAuthentication();
            dorraVan.Containers.MappingList.kLjw4iIsCLsZtxc4lksN0j();
        }
    }
}
