/*
 * Adds a Grasshopper ribbon toolbar button that turns tab sorting on and off and lets the user
 * edit named tab orderings. The constructor creates the dictionary, loads the saved orderings from
 * Grasshopper settings, and applies the saved on/off state before it hooks the mouse handler. A
 * left click toggles sorting. A right click opens TabSortExceptions2 with the current modes, then
 * takes back the dialog's dictionary and selection. It serializes them to GH_LooseChunk XML,
 * encrypts the XML and stores it in settings. modesValues, selectIndex and count are shared by
 * every method, and selectIndex is a position in the dictionary's enumeration, not a key.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper;
using prisaTor.Serialization;
using dorraVan;
using dorraVan.Rules;

namespace prisaTor.ZalveTor
{
    public class SortRibbonTabs : ToolStripButton
    {
        /// <summary>
        /// Number of modes that SaveOptions writes and LoadOptions loops over. It is set from the
        /// chunk, from the dialog's combo item count, or to 1 when a single default mode is
        /// created.
        /// </summary>
        public int count;
        /// <summary>
        /// Index passed to ElementAt on modesValues.Values and used as the combo box's
        /// SelectedIndex. It must lie within 0..modesValues.Count-1, or ElementAt throws.
        /// </summary>
        public int selectIndex;

        /// <summary>
        /// Maps a mode name to an ordered list of ribbon tab names, which is handed to
        /// TabFunctions.SortTabs.
        /// </summary>
        public Dictionary<string, List<string>> modesValues;

        /// <summary>
        /// The dictionary must exist before InitializeButton runs, because GetTabList's fallback
        /// branches call Clear and Add on it.
        /// </summary>
        public SortRibbonTabs()
        {
            modesValues = new Dictionary<string, List<string>>();
            InitializeButton();
            Load();
            MouseDown += new MouseEventHandler(OnButtonMouseDown);
        }

        private void InitializeButton()
        {
            Name = WrapperAdapterDeSerializer.VisitAuthentication(404);
            ImageScaling = ToolStripItemImageScaling.SizeToFit;
            Margin = new Padding(1);
            // readv is true only when the stored value equals the one SetActive(true) writes. A
            // missing entry falls back to the value SetActive(false) writes, so sorting starts
            // off.
            bool readv = Instances.Settings.GetValue(WrapperAdapterDeSerializer.VisitAuthentication(10308), WrapperAdapterDeSerializer.VisitAuthentication(478)) == WrapperAdapterDeSerializer.VisitAuthentication(3736);
            // The orderings must be loaded before SetActive, because turning sorting on reads
            // modesValues at selectIndex.
            GetTabList();
            SetActive(readv);
        }

        private void Load()
        {
        }

        /// <summary>
        /// Swaps the image and tooltip, applies the selected ordering or restores the default
        /// order, and saves the state under the entry that InitializeButton reads on the next
        /// start.
        /// </summary>
        private void SetActive(bool active)
        {
            if (active)
            {
                Image = prisaTor_Res.prisaTor_SortRibbonTabsOn;
                ToolTipText = WrapperAdapterDeSerializer.VisitAuthentication(10338);
                TabFunctions.SortTabs(modesValues.Values.ElementAt(selectIndex));
                Checked = true;
                Instances.Settings.SetValue(WrapperAdapterDeSerializer.VisitAuthentication(10308), WrapperAdapterDeSerializer.VisitAuthentication(3736));
            }
            else
            {
                Image = prisaTor_Res.prisaTor_SortRibbonTabsOff;
                ToolTipText = WrapperAdapterDeSerializer.VisitAuthentication(10626);
                TabFunctions.RestoreTabs();
                Checked = false;
                Instances.Settings.SetValue(WrapperAdapterDeSerializer.VisitAuthentication(10308), WrapperAdapterDeSerializer.VisitAuthentication(478));
            }
        }

        private void OnButtonMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Checked is flipped first so SetActive receives the new state. SetActive then
                // assigns that same value again.
                Checked = !Checked;
                SetActive(Checked);
            }
            else if (e.Button == MouseButtons.Right)
            {
                // The dialog receives the same dictionary reference. Because ShowDialog is modal,
                // the lines after it run only when the dialog has closed, and whatever dictionary
                // the form then holds replaces the button's.
                TabSortExceptions2 tabSortExceptions2 = new TabSortExceptions2();
                ComboBox comboBox1 = tabSortExceptions2.comboBox1;
                RichTextBox richTextBox1 = tabSortExceptions2.richTextBox1;
                comboBox1.Items.AddRange(modesValues.Keys.ToArray());
                comboBox1.SelectedIndex = selectIndex;
                // Joins the selected mode's tabs with a separator for editing. For example,
                // ["Params", "Maths"] becomes "Params", the separator, then "Maths".
                string tabOrderStr = string.Join(WrapperAdapterDeSerializer.VisitAuthentication(10940), modesValues.Values.ElementAt(selectIndex));
                richTextBox1.Text = tabOrderStr;
                tabSortExceptions2.formModesValues = modesValues;
                tabSortExceptions2.StartPosition = FormStartPosition.Manual;
                tabSortExceptions2.Location = new Point(Cursor.Position.X, Cursor.Position.Y);
                tabSortExceptions2.ShowDialog();
                // count comes from the combo's item count, not from modesValues.Count. This is the
                // number SaveOptions stores.
                count = comboBox1.Items.Count;
                modesValues = tabSortExceptions2.formModesValues;
                selectIndex = comboBox1.SelectedIndex;
                string optionStr = SaveOptions();
                // GetTabList reverses this with Cipher.Decrypt, using the same key argument.
                Instances.Settings.SetValue(WrapperAdapterDeSerializer.VisitAuthentication(10946), Cipher.Encrypt(optionStr, WrapperAdapterDeSerializer.VisitAuthentication(10986)));
                // Re-sorting happens only while sorting is on, so the restored order stays in
                // place when it is off.
                if (Checked)
                {
                    TabFunctions.SortTabs(modesValues.Values.ElementAt(selectIndex));
                }
            }
        }

        /// <summary>
        /// Has three outcomes. Stored options are decrypted and parsed. If decryption or parsing
        /// throws, the dictionary is reset to one empty default mode. If nothing is stored, one
        /// default mode is seeded from another settings entry that holds tab names separated by
        /// '|'.
        /// </summary>
        public void GetTabList()
        {
            string optionStr = Instances.Settings.GetValue(WrapperAdapterDeSerializer.VisitAuthentication(10946), "");
            if (optionStr != null && optionStr != "")
            {
                try
                {
                    string decodedStr = Cipher.Decrypt(optionStr, WrapperAdapterDeSerializer.VisitAuthentication(10986));
                    LoadOptions(decodedStr);
                }
                catch
                {
                    modesValues.Clear();
                    modesValues.Add(WrapperAdapterDeSerializer.VisitAuthentication(11012), new List<string>());
                    selectIndex = 0;
                    count = 1;
                }
            }
            else
            {
                List<string> tabNames = new List<string>();
                if (Instances.Settings.ConstainsEntry(WrapperAdapterDeSerializer.VisitAuthentication(11030)))
                {
                    string tabOrderStr = Instances.Settings.GetValue(WrapperAdapterDeSerializer.VisitAuthentication(11030), "");
                    if (tabOrderStr != "")
                    {
                        // For example, "Params|Maths|Sets" becomes three tab names in that order.
                        tabNames = tabOrderStr.Split(new char[] { '|' }).ToList();
                    }
                }

                modesValues.Clear();
                modesValues.Add(WrapperAdapterDeSerializer.VisitAuthentication(11012), tabNames);
                selectIndex = 0;
                count = 1;
            }
        }

        /// <summary>
        /// Reads an integer mode count, an integer selected index and indexed mode names. For each
        /// mode it reads an integer keyed by the mode name plus a suffix, then that many indexed
        /// strings keyed by the mode name itself. Missing integers leave 0. For example, count 2,
        /// names "A" and "B", and an "A" count of 3 read A[0], A[1] and A[2]. A duplicate mode name
        /// makes Add throw, which GetTabList's catch handles.
        /// </summary>
        public void LoadOptions(string optionStr)
        {
            GH_LooseChunk ghLooseChunk = new GH_LooseChunk(WrapperAdapterDeSerializer.VisitAuthentication(11068));
            ghLooseChunk.Deserialize_Xml(optionStr);
            int allCount = 0;
            ghLooseChunk.TryGetInt32(WrapperAdapterDeSerializer.VisitAuthentication(11106), ref allCount);
            count = allCount;
            int index = 0;
            ghLooseChunk.TryGetInt32(WrapperAdapterDeSerializer.VisitAuthentication(11128), ref index);
            selectIndex = index;
            modesValues = new Dictionary<string, List<string>>();
            for (int i = 0; i < allCount; i++)
            {
                string modeName = "";
                ghLooseChunk.TryGetString(WrapperAdapterDeSerializer.VisitAuthentication(11152), i, ref modeName);
                int modeCount = 0;
                ghLooseChunk.TryGetInt32(modeName + WrapperAdapterDeSerializer.VisitAuthentication(11166), ref modeCount);
                List<string> tabNames = new List<string>();
                for (int j = 0; j < modeCount; j++)
                {
                    string tabName = "";
                    ghLooseChunk.TryGetString(modeName, j, ref tabName);
                    tabNames.Add(tabName);
                }

                modesValues.Add(modeName, tabNames);
            }
        }

        /// <summary>
        /// Writes the same layout that LoadOptions reads, so the two must change together.
        /// </summary>
        public string SaveOptions()
        {
            GH_LooseChunk ghLooseChunk = new GH_LooseChunk(WrapperAdapterDeSerializer.VisitAuthentication(11068));
            ghLooseChunk.SetInt32(WrapperAdapterDeSerializer.VisitAuthentication(11106), count);
            // Keys are written by index so LoadOptions can read them back in the same order.
            for (int i = 0; i < modesValues.Keys.Count; i++)
            {
                string modeName = modesValues.Keys.ToList()[i];
                ghLooseChunk.SetString(WrapperAdapterDeSerializer.VisitAuthentication(11152), i, modeName);
                // The lookup always succeeds, because modeName comes from the dictionary's own
                // keys.
                modesValues.TryGetValue(modeName, out var tabNames);
                ghLooseChunk.SetInt32(modeName + WrapperAdapterDeSerializer.VisitAuthentication(11166), tabNames.Count);
                for (int j = 0; j < tabNames.Count; j++)
                {
                    ghLooseChunk.SetString(modeName, j, tabNames[j]);
                }
            }

            ghLooseChunk.SetInt32(WrapperAdapterDeSerializer.VisitAuthentication(11128), selectIndex);
            string res = ghLooseChunk.Serialize_Xml();
            return res;
        }
    }
}
