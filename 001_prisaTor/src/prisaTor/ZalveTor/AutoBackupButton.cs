/*
 * Adds a toolbar button that switches timed backups of open Grasshopper documents on and off and
 * keeps its state and settings in the Grasshopper settings store. Left-clicking toggles the state
 * through SetBackupState, which swaps the icon and tooltip, starts or stops the timer and writes
 * the state back. Right-clicking opens a dialog for three numeric settings and restarts the
 * running timer when they are accepted. Each timer tick marshals Backup onto the editor thread,
 * where every saved document has its oldest matching copies pruned, is saved, and is then copied
 * beside itself under a timestamped name.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Timers;
using System.Diagnostics;
namespace prisaTor.ZalveTor
{
    /// <summary>
    /// Backup control button.
    /// </summary>
    public class AutoBackupButton : System.Windows.Forms.ToolStripButton
    {
        #region Field

        /// <summary>
        /// Backup interval time.
        /// </summary>
        public int m_interval = 0;

        /// <summary>
        /// Shared by StartTimer and EndTimer; its Elapsed handler is attached on start and detached
        /// on stop, so the two must stay paired to keep a single handler.
        /// </summary>
        System.Timers.Timer m_Timer = new System.Timers.Timer();
        Stopwatch m_Watch = new Stopwatch();

        #endregion
        #region AddonProperty

        /// <summary>
        /// Save the document before it is copied.
        /// </summary>
        /// <param name="reference">Document to save.</param>
        private static void SaveDocument(object reference)
        {
            if (reference == null)
            {
                return;
            }
            // A document with an owner is only reported as modified and passed to the database
            // resolves, and the method returns before writing anything; only ownerless documents
            // are written to disk here.
            IGH_DocumentOwner owner = ((GH_Document)reference).Owner;
            if (owner != null)
            {
                owner.DocumentModified((GH_Document)reference);
                GH_Document m_Document = owner.OwnerDocument();
                if (m_Document != null)
                {
                    StrategyDatabase.ResolveDatabase(Grasshopper.Instances.DocumentServer, m_Document, StrategyDatabase.SetupAttr);
                }
                StrategyDatabase.ResolveDatabase(Grasshopper.Instances.DocumentServer, (GH_Document)reference, StrategyDatabase.CollectAttr);
                return;
            }
            EventDatabase.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), EventDatabase.ResetAttr);
            GH_DocumentIO documentIO = new GH_DocumentIO((GH_Document)reference);
            // A failed save still lets Backup go on to copy whatever file is already on disk.
            if (documentIO.Save())
            {
                EventDatabase.ResolveDatabase(FieldDatabase.ResolveDatabase(documentIO, FieldDatabase.RateAttr), EventDatabase.RevertAttr);
                Grasshopper.Instances.DocumentEditor.SetStatusBarEvent(new GH_RuntimeMessage(GetString(5554), GH_RuntimeMessageLevel.Blank, GetString(5614)));
            }
            else
            {
                Grasshopper.Instances.DocumentEditor.SetStatusBarEvent(new GH_RuntimeMessage(GetString(5630), GH_RuntimeMessageLevel.Error, GetString(5614)));
            }
        }
        /// <summary>
        /// Back up all open documents that have a file path.
        /// </summary>
        private static void Backup()
        {
            GH_DocumentServer documentServer = Grasshopper.Instances.DocumentServer;
            // Count() is the LINQ extension over the server's document enumeration, so an empty
            // server returns before any file work.
            bool flag = documentServer == null || documentServer.Count() == 0;
            if (flag)
            {
                return;
            }
            foreach (GH_Document document in documentServer)
            {
                if (document.FilePath == null)
                {
                    continue;
                }
                string text = document.FilePath;
                string text2 = "";
                bool flag2 = text == "";
                if (flag2)
                {
                    continue;
                }
                FileInfo fileInfo = new FileInfo(text);
                // Earlier backups are found by a search pattern built from the document's base
                // name, in its own directory only.
                FileInfo[] array = (from fi in Directory.GetFiles(fileInfo.DirectoryName, Path.GetFileNameWithoutExtension(text) + GetString(5462), SearchOption.TopDirectoryOnly)
                                    select new FileInfo(fi)).ToArray();
                long[] array2 = (from bi in array
                                 select bi.LastWriteTimeUtc.Ticks).ToArray();
                // Array.Sort with keys sorts the FileInfo array by last write time, oldest first,
                // so the deletion loop below removes the oldest copies.
                System.Array.Sort(array2, array);
                int num = Grasshopper.Instances.Settings.GetValue(GetString(5422), 3);
                // Deletes Length - limit + 1 files so that, once the new copy is made, exactly the
                // limit remains; with the default limit 3 and five existing copies, indexes 0 to 2
                // go, two stay, and the new one makes three.
                bool flag3 = array.Length >= num;
                if (flag3)
                {
                    for (int i = 0; i <= array.Length - num; i++)
                    {
                        array[i].Delete();
                    }
                }
                // The backup name joins the document's directory, base name and the current local
                // time formatted by a resource string, so each tick produces a distinct name.
                text2 = Path.GetDirectoryName(text) + GetString(5482) + Path.GetFileNameWithoutExtension(text) + GetString(5488) + DateTime.Now.ToString(GetString(5494)) + GetString(5536);
                bool flag4 = text2 != "";
                if (flag4)
                {
                    SaveDocument(document);
                    // Overwrite is allowed, so two ticks yielding the same timestamp text replace
                    // the earlier copy.
                    File.Copy(document.FilePath, text2, true);
                }
            }
        }
        #endregion
        #region Binding

        private void Load()
        {
        }
        /// <summary>
        /// Initialize the button and restore the saved backup state.
        /// </summary>
        private void InitializeButton()
        {
            Name = GetString(920);
            ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.SizeToFit;
            Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            // The stored state is compared with the same resource string that SetBackupState
            // writes for "on"; anything else, including the default, starts the button off.
            bool flag = Grasshopper.Instances.Settings.GetValue(GetString(444), GetString(478)) == GetString(3736);
            SetBackupState(flag);
        }
        #endregion
        #region Support methods
        /// <summary>
        /// Switch the backup on or off, update the icon and store the state.
        /// </summary>
        /// <param name="active">Whether the backup is on.</param>
        private void SetBackupState(bool active)
        {
            if (active)
            {
                Image = dorraVan.prisaTor_Res.prisaTor_AutoBackupOn;
                ToolTipText = GetString(4798);
                StartTimer();
                Checked = true;
                // Persisting here means the initial call from InitializeButton also writes the
                // state it just read.
                Grasshopper.Instances.Settings.SetValue(GetString(444), GetString(3736));
            }
            else
            {
                Image = dorraVan.prisaTor_Res.prisaTor_AutoBackupOff;
                ToolTipText = GetString(5074);
                EndTimer();
                Checked = false;
                Grasshopper.Instances.Settings.SetValue(GetString(444), GetString(478));
            }
        }
        /// <summary>
        /// Toggle the backup, or edit and save backup set information.
        /// </summary>
        /// <param name="v">Object sent. </param>
        /// <param name="cust">Parameters.</param>
        private void OnButtonMouseDown(object v, System.Windows.Forms.MouseEventArgs cust)
        {
            bool flag = cust.Button == System.Windows.Forms.MouseButtons.Left;
            if (flag)
            {
                // Checked is flipped by hand and then handed back to SetBackupState, which sets it
                // again and starts or stops the timer to match.
                Checked = !Checked;
                SetBackupState(Checked);
            }

            bool flag2 = cust.Button == System.Windows.Forms.MouseButtons.Right;
            // Middle and other buttons fall through both branches and do nothing.
            if (!flag2)
            {
                return;
            }
            calviVel.BackupSetting m_BackupSetting = new calviVel.BackupSetting();
            // The dialog starts from the stored values with the same defaults StartTimer uses, so
            // an untouched dialog shows the effective interval and copy limit.
            m_BackupSetting.numericUpDown1.Value = Grasshopper.Instances.Settings.GetValue(GetString(5350), 0);
            m_BackupSetting.numericUpDown2.Value = Grasshopper.Instances.Settings.GetValue(GetString(5384), 30);
            m_BackupSetting.numericUpDown3.Value = Grasshopper.Instances.Settings.GetValue(GetString(5422), 3);
            m_BackupSetting.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            m_BackupSetting.Location = new System.Drawing.Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
            m_BackupSetting.ShowDialog();
            // Settings are stored only when the dialog reports acceptance through this flag;
            // otherwise all edits are dropped.
            bool flag3 = m_BackupSetting.inject;
            if (flag3)
            {
                Grasshopper.Instances.Settings.SetValue(GetString(5350), (int)m_BackupSetting.numericUpDown1.Value);
                Grasshopper.Instances.Settings.SetValue(GetString(5384), (int)m_BackupSetting.numericUpDown2.Value);
                Grasshopper.Instances.Settings.SetValue(GetString(5422), (int)m_BackupSetting.numericUpDown3.Value);
                bool flag5 = Checked;
                if (flag5)
                {
                    // Stopping before starting detaches the old Elapsed handler and resets the
                    // stopwatch, so the new interval takes effect without a second handler being
                    // attached.
                    EndTimer();
                    StartTimer();
                }
            }
        }

        /// <summary>
        /// Start timer.
        /// </summary>
        public void StartTimer()
        {
            // The first setting is multiplied by 60 and added to the second, giving minutes; the
            // defaults 0 and 30 give 30 minutes.
            m_interval = Grasshopper.Instances.Settings.GetValue(GetString(5350), 0) * 60 + Grasshopper.Instances.Settings.GetValue(GetString(5384), 30);
            this.m_Watch.Start();
            this.m_Timer.Enabled = true;
            // Minutes are turned into milliseconds for the timer: 30 gives 1,800,000 ms.
            this.m_Timer.Interval = this.m_interval * 60.0 * 1000.0;
            this.m_Timer.Elapsed += new System.Timers.ElapsedEventHandler(TimerActive);
        }
        /// <summary>
        /// End timer.
        /// </summary>
        public void EndTimer()
        {
            this.m_Watch.Stop();
            this.m_Watch.Reset();
            this.m_Timer.Enabled = false;
            this.m_Timer.Elapsed -= new System.Timers.ElapsedEventHandler(TimerActive);
        }
        /// <summary>
        /// Periodic backup.
        /// </summary>
        public static void TimerActive(object sender, System.Timers.ElapsedEventArgs e)
        {
            // A System.Timers.Timer without a synchronizing object raises Elapsed on a thread-pool
            // thread, so Backup is handed to the editor's UI thread, where the documents and the
            // status bar live.
            Grasshopper.Instances.DocumentEditor.Invoke(new Action(Backup));
        }
        #endregion
        #region PublicOverrides
        /// <summary>
        /// Runs once before the type is first used, so PopAuthentication has been called before any
        /// GetString call in the instance constructor.
        /// </summary>
        static AutoBackupButton()
        {
            prisaTor.Serialization.WrapperAdapterDeSerializer.PopAuthentication();
        }
        /// <summary>
        /// initialization method.
        /// </summary>
        public AutoBackupButton()
        {
            InitializeButton();
            Load();
            MouseDown += new System.Windows.Forms.MouseEventHandler(OnButtonMouseDown);
        }
        #endregion

        #region Strings
        /// <summary>
        /// Every user-visible text and settings key in this class comes from this lookup by integer
        /// id.
        /// </summary>
        internal static string GetString(int res_Ptr) => prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(res_Ptr);

        #endregion
    }
}
