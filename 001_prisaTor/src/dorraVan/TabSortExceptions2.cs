/*
 * A Windows Forms dialog that keeps named string lists in formModesValues and lets the user edit
 * the list for the current combo box selection in richTextBox1, one entry per line. Changing the
 * selection displays that key's list. Editing the text writes the split lines back under the same
 * key. The remove button deletes the selected key and moves the selection to a remaining entry.
 * The add button opens an AddNewOptionForm. The side pane is filled once, in the constructor, with
 * names read from the Grasshopper ribbon tabs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Grasshopper.Kernel;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using prisaTor.Serialization;
using dorraVan.Items;
using dorraVan.Containers;

namespace dorraVan
{
    public class TabSortExceptions2 : Form
    {
        private IContainer _DefinitionList;

        public string _text;
        public RichTextBox richTextBox1;
        /// <summary>
        /// Maps the value read from comboBox1 to the lines shown in richTextBox1; the selection
        /// handler returns early while this is null.
        /// </summary>
        public Dictionary<string, List<string>> formModesValues;
        private TableLayoutPanel _ItemList;
        private TableLayoutPanel m_ConfigurationList;
        private System.Windows.Forms.Label algoList;
        public ComboBox comboBox1;
        public Button button1;
        public Button button2;
        private RichTextBox m_InfoList;

        private static TabSortExceptions2 StartUtils;

        /// <summary>
        /// CancelUtils runs before the controls are built. m_InfoList then receives the ribbon tab
        /// names, combined using the value from VisitAuthentication(10940).
        /// </summary>
        public TabSortExceptions2()
        {
            CancelUtils();
            _DefinitionList = null;
            InitializeComponent();
            var def = WrapperAdapterDeSerializer.VisitAuthentication(10940);
            var ivk = GetRibbonTabNames();
            var first = ExceptionSetter.ResolveDatabase(def, ivk, ExceptionSetter.DefineProcess);

            DecoratorDatabase.ResolveDatabase(m_InfoList, first, DecoratorDatabase.PrintProcess);
        }

        /// <summary>
        /// Reads the ribbon, converts it into a sequence of tabs through SerializerSetter, and
        /// projects each tab into one string per tab.
        /// </summary>
        private List<string> GetRibbonTabNames()
        {
            var val = prisaTor.ZalveTor.TabFunctions.GetGHRibbon();

            var _Instance = SerializerSetter.ResolveDatabase(val, SerializerSetter.PopTag);

            var second = _Instance.Select(tab => UtilsDatabase.ResolveDatabase(tab,
                UtilsDatabase.StopTag)).ToList();

            return second;
        }

        /// <summary>
        /// Only keys already present are updated, so typing never adds a key; the text is split on
        /// '\n', giving one list element per line. _text is refreshed even when the key is missing.
        /// </summary>
        private void richTextBox1_TextChanged(object sender, EventArgs e)
        {
            string k = UtilsDatabase.ResolveDatabase(comboBox1, UtilsDatabase.ConnectMerchant);
            List<string> values;
            var exists = formModesValues.TryGetValue(k, out values);

            if (exists)
            {
                var info = UtilsDatabase.ResolveDatabase(richTextBox1, UtilsDatabase.ConnectMerchant);
                formModesValues[k] = SystemSetter.ResolveDatabase(info, new char[]{'\n'}
                    , SystemSetter.ReadProcess).ToList();
            }

            _text = UtilsDatabase.ResolveDatabase(richTextBox1, UtilsDatabase.ConnectMerchant);
        }

        private void TabSortExceptions2_FormClosed(object sender, FormClosedEventArgs e)
        {
            _text = UtilsDatabase.ResolveDatabase(richTextBox1, UtilsDatabase.ConnectMerchant);
        }

        /// <summary>
        /// The second IndexerDatabase read comes before computing y because the first result was
        /// passed by ref and may have been changed while computing x.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            var def = new AddNewOptionForm();

            SystemDatabase.ResolveDatabase(def, FormStartPosition.Manual, SystemDatabase.DefineSetter);

            var thisorigin = IndexerDatabase.ResolveDatabase(IndexerDatabase.ReadSetter);

            var x = SingletonDatabase.ResolveDatabase(ref thisorigin, SingletonDatabase.CalculateSetter);
            thisorigin = IndexerDatabase.ResolveDatabase(IndexerDatabase.ReadSetter);

            var y = SingletonDatabase.ResolveDatabase(ref thisorigin, SingletonDatabase.DisableSetter);

            var eventLocation = new System.Drawing.Point(x, y);

            AttrDatabase.ResolveDatabase(def, eventLocation, AttrDatabase.FlushDatabase);

            UtilsEvent.ResolveDatabase(def, this, UtilsEvent.AssetSchema);

            StructAttr.ResolveDatabase(def.textBox1, StructAttr.MapCustomer);
        }

        /// <summary>
        /// The dictionary must hold more than one entry, so the last entry can never be removed.
        /// After removal, the index is clamped to the new item count. For example, removing the
        /// entry at index 3 from four items leaves three, so index 3 becomes 3 - 1 = 2. The text
        /// shown afterwards is the list at that position in formModesValues.Values.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            var count = AlgoDatabase.ResolveDatabase(comboBox1, AlgoDatabase.FindProcess);

            if (formModesValues.Count > 1)
            {
                string k = UtilsDatabase.ResolveDatabase(comboBox1, UtilsDatabase.ConnectMerchant);
                var exists = formModesValues.ContainsKey(k);

                if (exists)
                {
                    formModesValues.Remove(k);

                    GetterDatabase.ResolveDatabase(CountUtils(comboBox1), count, GetterDatabase.ValidateSchema);

                    GetterDatabase.ResolveDatabase(comboBox1, count < AlgoDatabase.ResolveDatabase(CountUtils(comboBox1)
                        , AlgoDatabase.MoveProcess) ? count : AlgoDatabase.ResolveDatabase(CountUtils(comboBox1)
                        , AlgoDatabase.MoveProcess) - 1, GetterDatabase.ListProcess);

                    count = AlgoDatabase.ResolveDatabase(comboBox1, AlgoDatabase.FindProcess);

                    DecoratorDatabase.ResolveDatabase(richTextBox1, ExceptionSetter.ResolveDatabase(
                        WrapperAdapterDeSerializer.VisitAuthentication(10940), formModesValues.Values.ElementAt(count), ExceptionSetter.DefineProcess)
                        , DecoratorDatabase.PrintProcess);
                }
            }
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool def = formModesValues == null;
            if (def)
            {
                return;
            }

            var info = UtilsDatabase.ResolveDatabase(comboBox1, UtilsDatabase.ConnectMerchant);
            var cfg = new List<string>();
            var k = formModesValues.TryGetValue(info, out cfg);

            if (k)
            {
                DecoratorDatabase.ResolveDatabase(richTextBox1, ExceptionSetter.ResolveDatabase(
                    WrapperAdapterDeSerializer.VisitAuthentication(10940), cfg, ExceptionSetter.DefineProcess)
                    , DecoratorDatabase.PrintProcess);
            }
        }

        /// <summary>
        /// _DefinitionList is released only on an explicit dispose and only when it has been
        /// assigned.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            bool j = disposing && _DefinitionList != null;
            if (j)
            {
                EventDatabase.ResolveDatabase(_DefinitionList, EventDatabase.WriteSetter);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// _ItemList is a grid with two columns (220 px fixed, then the remainder) and three rows
        /// (32 px, the remainder, 40 px). The button bar m_ConfigurationList sits at the top left,
        /// the editor in the middle and the label at the bottom. The combo box fills the first
        /// column of the bar and the two buttons take the two 50 px columns.
        /// </summary>
        private void InitializeComponent()
        {
            richTextBox1 = new RichTextBox();
            _ItemList = new TableLayoutPanel();
            m_ConfigurationList = new TableLayoutPanel();
            comboBox1 = new ComboBox();
            button1 = new Button();
            button2 = new Button();
            algoList = new System.Windows.Forms.Label();
            m_InfoList = new RichTextBox();

            ReponseSetter.ResolveDatabase(_ItemList, ReponseSetter.VisitMerchant);
            ReponseSetter.ResolveDatabase(m_ConfigurationList, ReponseSetter.VisitMerchant);
            ReponseSetter.ResolveDatabase(this, ReponseSetter.RemoveMerchant);

            // // richTextBox1
            // //
            PolicyDatabase.ResolveDatabase(richTextBox1, System.Windows.Forms.DockStyle.Fill, PolicyDatabase.LoginDatabase);
            AttrDatabase.ResolveDatabase(richTextBox1, new System.Drawing.Point(5, 33), AttrDatabase.CreateSetter);
            ReponseDatabase.ResolveDatabase(richTextBox1, new Padding(5, 1, 5, 1), ReponseDatabase.TestSchema);
            DecoratorDatabase.ResolveDatabase(richTextBox1, WrapperAdapterDeSerializer.VisitAuthentication(18724), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(richTextBox1, new System.Drawing.Size(210, 147), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(richTextBox1, 1, GetterDatabase.ViewMerchant);
            DecoratorDatabase.ResolveDatabase(richTextBox1, "", DecoratorDatabase.PrintProcess);
            ProcessDatabase.ResolveDatabase(richTextBox1, new EventHandler(richTextBox1_TextChanged), ProcessDatabase.InitSchema);

            // // _ItemList
            // //
            GetterDatabase.ResolveDatabase(_ItemList, 2, GetterDatabase.CompareSchema);
            InfoAttr.ResolveDatabase(TokenizerAttr.ResolveDatabase(_ItemList, TokenizerAttr.VerifySchema), new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 220F),
                InfoAttr.LogoutSchema);
            InfoAttr.ResolveDatabase(TokenizerAttr.ResolveDatabase(_ItemList, TokenizerAttr.VerifySchema), new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F),
                InfoAttr.LogoutSchema);

            ConsumerAttr.ResolveDatabase(MockAttr.ResolveDatabase(_ItemList, MockAttr.InstantiateSchema), m_ConfigurationList, 0, 0, ConsumerAttr.RemoveSchema);
            ConsumerAttr.ResolveDatabase(MockAttr.ResolveDatabase(_ItemList, MockAttr.InstantiateSchema), richTextBox1, 0, 1, ConsumerAttr.RemoveSchema);
            ConsumerAttr.ResolveDatabase(MockAttr.ResolveDatabase(_ItemList, MockAttr.InstantiateSchema), algoList, 0, 2, ConsumerAttr.RemoveSchema);
            ConsumerAttr.ResolveDatabase(MockAttr.ResolveDatabase(_ItemList, MockAttr.InstantiateSchema), m_InfoList, 1, 0, ConsumerAttr.RemoveSchema);

            PolicyDatabase.ResolveDatabase(_ItemList, System.Windows.Forms.DockStyle.Fill, PolicyDatabase.LoginDatabase);
            AttrDatabase.ResolveDatabase(_ItemList, new System.Drawing.Point(5, 5), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(_ItemList, WrapperAdapterDeSerializer.VisitAuthentication(16894), DecoratorDatabase.PrepareSetter);

            GetterDatabase.ResolveDatabase(_ItemList, 3, GetterDatabase.AddSchema);
            ProcAttr.ResolveDatabase(ProducerAttr.ResolveDatabase(_ItemList, ProducerAttr.InsertSchema), new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F),
                ProcAttr.DeleteSchema);
            ProcAttr.ResolveDatabase(ProducerAttr.ResolveDatabase(_ItemList, ProducerAttr.InsertSchema), new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F),
                ProcAttr.DeleteSchema);
            ProcAttr.ResolveDatabase(ProducerAttr.ResolveDatabase(_ItemList, ProducerAttr.InsertSchema), new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F),
                ProcAttr.DeleteSchema);

            InstanceDatabase.ResolveDatabase(_ItemList, new System.Drawing.Size(374, 221), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(_ItemList, 3, GetterDatabase.ViewMerchant);

            // // m_ConfigurationList
            // //
            GetterDatabase.ResolveDatabase(m_ConfigurationList, 3, GetterDatabase.CompareSchema);
            InfoAttr.ResolveDatabase(TokenizerAttr.ResolveDatabase(m_ConfigurationList, TokenizerAttr.VerifySchema), new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F),
                InfoAttr.LogoutSchema);
            InfoAttr.ResolveDatabase(TokenizerAttr.ResolveDatabase(m_ConfigurationList, TokenizerAttr.VerifySchema), new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F),
                InfoAttr.LogoutSchema);
            InfoAttr.ResolveDatabase(TokenizerAttr.ResolveDatabase(m_ConfigurationList, TokenizerAttr.VerifySchema), new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F),
                InfoAttr.LogoutSchema);

            ConsumerAttr.ResolveDatabase(MockAttr.ResolveDatabase(m_ConfigurationList, MockAttr.InstantiateSchema), comboBox1, 0, 0, ConsumerAttr.RemoveSchema);
            ConsumerAttr.ResolveDatabase(MockAttr.ResolveDatabase(m_ConfigurationList, MockAttr.InstantiateSchema), button1, 1, 0, ConsumerAttr.RemoveSchema);
            ConsumerAttr.ResolveDatabase(MockAttr.ResolveDatabase(m_ConfigurationList, MockAttr.InstantiateSchema), button2, 2, 0, ConsumerAttr.RemoveSchema);

            PolicyDatabase.ResolveDatabase(m_ConfigurationList, System.Windows.Forms.DockStyle.Fill, PolicyDatabase.LoginDatabase);
            AttrDatabase.ResolveDatabase(m_ConfigurationList, new System.Drawing.Point(3, 3), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(m_ConfigurationList, WrapperAdapterDeSerializer.VisitAuthentication(18752),
                DecoratorDatabase.PrepareSetter);

            GetterDatabase.ResolveDatabase(m_ConfigurationList, 1, GetterDatabase.AddSchema);
            ProcAttr.ResolveDatabase(ProducerAttr.ResolveDatabase(m_ConfigurationList, ProducerAttr.InsertSchema), new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F),
                ProcAttr.DeleteSchema);

            InstanceDatabase.ResolveDatabase(m_ConfigurationList, new System.Drawing.Size(214, 26), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(m_ConfigurationList, 0, GetterDatabase.ViewMerchant);

            // // comboBox1
            // //
            PolicyDatabase.ResolveDatabase(comboBox1, System.Windows.Forms.DockStyle.Fill, PolicyDatabase.LoginDatabase);
            EventEvent.ResolveDatabase(comboBox1, ComboBoxStyle.DropDownList, EventEvent.PrintSchema);
            ExceptionAttr.ResolveDatabase(comboBox1, true, ExceptionAttr.MoveSchema);
            AttrDatabase.ResolveDatabase(comboBox1, new System.Drawing.Point(3, 3), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(comboBox1, WrapperAdapterDeSerializer.VisitAuthentication(16982), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(comboBox1, new System.Drawing.Size(108, 20), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(comboBox1, 0, GetterDatabase.ViewMerchant);
            ProcessDatabase.ResolveDatabase(comboBox1, new EventHandler(comboBox1_SelectedIndexChanged), ProcessDatabase.FindSchema);

            // // button1
            // //
            PolicyDatabase.ResolveDatabase(button1, System.Windows.Forms.DockStyle.Fill, PolicyDatabase.LoginDatabase);
            AttrDatabase.ResolveDatabase(button1, new System.Drawing.Point(117, 3), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(button1, WrapperAdapterDeSerializer.VisitAuthentication(13682), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(button1, new System.Drawing.Size(44, 20), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(button1, 1, GetterDatabase.ViewMerchant);
            DecoratorDatabase.ResolveDatabase(button1, WrapperAdapterDeSerializer.VisitAuthentication(18790), DecoratorDatabase.PrintProcess);
            CallbackDatabase.ResolveDatabase(button1, true, CallbackDatabase.CheckMerchant);
            ProcessDatabase.ResolveDatabase(button1, new EventHandler(button1_Click), ProcessDatabase.ListMerchant);

            // // button2
            // //
            PolicyDatabase.ResolveDatabase(button2, System.Windows.Forms.DockStyle.Fill, PolicyDatabase.LoginDatabase);
            AttrDatabase.ResolveDatabase(button2, new System.Drawing.Point(167, 3), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(button2, WrapperAdapterDeSerializer.VisitAuthentication(13708), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(button2, new System.Drawing.Size(44, 20), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(button2, 2, GetterDatabase.ViewMerchant);
            DecoratorDatabase.ResolveDatabase(button2, WrapperAdapterDeSerializer.VisitAuthentication(18796), DecoratorDatabase.PrintProcess);
            CallbackDatabase.ResolveDatabase(button2, true, CallbackDatabase.CheckMerchant);
            ProcessDatabase.ResolveDatabase(button2, new EventHandler(button2_Click), ProcessDatabase.ListMerchant);

            // 
            // algoList
            // 
            PolicyDatabase.ResolveDatabase(algoList, System.Windows.Forms.DockStyle.Fill, PolicyDatabase.LoginDatabase);
            AttrDatabase.ResolveDatabase(algoList, new System.Drawing.Point(3, 181), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(algoList, WrapperAdapterDeSerializer.VisitAuthentication(13546),
                DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(algoList, new System.Drawing.Size(214, 40), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(algoList, 0, GetterDatabase.ViewMerchant);
            DecoratorDatabase.ResolveDatabase(algoList, WrapperAdapterDeSerializer.VisitAuthentication(18802),
                DecoratorDatabase.PrintProcess);
            ConsumerSetter.ResolveDatabase(algoList, System.Drawing.ContentAlignment.MiddleCenter, ConsumerSetter.InitMerchant);

            // // m_InfoList
            // //
            PolicyDatabase.ResolveDatabase(m_InfoList, System.Windows.Forms.DockStyle.Fill, PolicyDatabase.LoginDatabase);
            AttrDatabase.ResolveDatabase(m_InfoList, new System.Drawing.Point(223, 3), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(m_InfoList, WrapperAdapterDeSerializer.VisitAuthentication(18926), DecoratorDatabase.PrepareSetter);
            ExceptionAttr.ResolveDatabase(m_InfoList, true, ExceptionAttr.CancelSchema);
            SetterEvent.ResolveDatabase(_ItemList, m_InfoList, 3, SetterEvent.PrepareSchema);
            InstanceDatabase.ResolveDatabase(m_InfoList, new System.Drawing.Size(148, 215), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(m_InfoList, 2, GetterDatabase.ViewMerchant);
            DecoratorDatabase.ResolveDatabase(m_InfoList, "", DecoratorDatabase.PrintProcess);

            // 
            // TabSortExceptions2
            // 
            ProcSetter.ResolveDatabase(this, new System.Drawing.SizeF(6F, 12F), ProcSetter.PrintMerchant);
            AuthenticationAttr.ResolveDatabase(this, System.Windows.Forms.AutoScaleMode.Font, AuthenticationAttr.MoveMerchant);
            InstanceDatabase.ResolveDatabase(this, new System.Drawing.Size(384, 231), InstanceDatabase.FindMerchant);
            ProxyDatabase.ResolveDatabase(CustomizeUtils(this), _ItemList, ProxyDatabase.ReflectSetter);
            SetterAttr.ResolveDatabase(this, (System.Drawing.Icon)GetUtils(), SetterAttr.CalculateMerchant);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.DisableMerchant);
            InstanceDatabase.ResolveDatabase(this, new System.Drawing.Size(400, 600), InstanceDatabase.PushMerchant);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.ManageMerchant);
            InstanceDatabase.ResolveDatabase(this, new System.Drawing.Size(400, 270), InstanceDatabase.ResolveMerchant);

            DecoratorDatabase.ResolveDatabase(this, WrapperAdapterDeSerializer.VisitAuthentication(18954), DecoratorDatabase.IncludeMerchant);

            ReponseDatabase.ResolveDatabase(this, new Padding(5), ReponseDatabase.StartSchema);

            DecoratorDatabase.ResolveDatabase(this, WrapperAdapterDeSerializer.VisitAuthentication(18994),
                DecoratorDatabase.PrintProcess);

            ExporterAttr.ResolveDatabase(this, new FormClosedEventHandler(TabSortExceptions2_FormClosed), ExporterAttr.RestartCustomer);
            CallbackDatabase.ResolveDatabase(_ItemList, false, CallbackDatabase.ComputeError);
            CallbackDatabase.ResolveDatabase(m_ConfigurationList, false, CallbackDatabase.ComputeError);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.FlushMerchant);
        }

        /// <summary>
        /// Runs SortUtils before LoginUtils, once, before the type is first used.
        /// </summary>
        static  TabSortExceptions2()
        {
            TabSortExceptions2.SortUtils();
            TabSortExceptions2.LoginUtils();
        }

        internal static void CancelUtils()
        {
            PrinterWriterItem.CloneCallback();
        }

        internal static bool AssetUtils() => TabSortExceptions2.StartUtils == null;

        internal static TabSortExceptions2 ValidateUtils() => TabSortExceptions2.StartUtils;

        /// <summary>
        /// Throws InvalidCastException unless b is a Dictionary&lt;string, List&lt;string&gt;&gt;.
        /// </summary>
        internal static int PrepareUtils(object b) => ((Dictionary<string, List<string>>) b).Count;

        internal static object CountUtils(object b) => ((ComboBox) b).Items;

        internal static object QueryUtils(int res_Ptr) => (object)WrapperAdapterDeSerializer.VisitAuthentication(res_Ptr);

        internal static object CustomizeUtils(object b) => ((Control) b).Controls;

        /// <summary>
        /// The result is cast to Icon when it is assigned as the form's icon in
        /// InitializeComponent.
        /// </summary>
        internal static object GetUtils() => (object)prisaTor_Res.prisaTorLOGO_CL;

        internal static void SortUtils() => WrapperAdapterDeSerializer.PopAuthentication();

        internal static void LoginUtils() => MappingList.kLjw4iIsCLsZtxc4lksN0j();
    }
}
