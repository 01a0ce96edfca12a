/*
 * A small dialog with one text box over two buttons in a two-by-two table layout. Confirming with
 * a name adds an entry for it to the owner form's formModesValues and to that owner's comboBox1.
 * Both buttons then run the same two closing calls on the form. The static constructor prepares
 * string lookup once, before any instance is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using prisaTor.Serialization;


namespace dorraVan
{
    public class AddNewOptionForm : Form
    {
        private IContainer components;
        public string _text;
        private TableLayoutPanel tableLayoutPanel1;
        public TextBox textBox1;
        public Button button1; 
        public Button button2;

       
        public AddNewOptionForm()
        {
            InitializeRuntime();
            this.components = (IContainer)null;
            this.InitializeComponent();
        }


        private void button1_Click(object sender, EventArgs e)
        {
            bool hasName = WriterDatabase.ResolveDatabase(UtilsDatabase.ResolveDatabase(this.textBox1, UtilsDatabase.ConnectMerchant), "", WriterDatabase.ResolveSetter);
            if (hasName)
            {
                // The cast yields null when the resolved owner is not a TabSortExceptions2, which
                // skips the update below.
                TabSortExceptions2 owner = (object)SingletonSetter.ResolveDatabase(this, SingletonSetter.PublishSchema) as TabSortExceptions2;
                if (owner != null)
                {
                    owner.formModesValues.Add(UtilsDatabase.ResolveDatabase(this.textBox1, UtilsDatabase.ConnectMerchant), new List<string>());
                    ResolverEvent.ResolveDatabase(GetComboBoxItems(owner.comboBox1), UtilsDatabase.ResolveDatabase(this.textBox1, UtilsDatabase.ConnectMerchant), ResolverEvent.ChangeSchema);
                    // Passes the index of the last combo item, the one just added: with three
                    // items, 3 - 1 = 2.
                    GetterDatabase.ResolveDatabase(owner.comboBox1, AlgoDatabase.ResolveDatabase(GetComboBoxItems(owner.comboBox1), AlgoDatabase.MoveProcess) - 1, GetterDatabase.ListProcess);
                }
            }

            // Runs whether or not the name check passed, so the dialog closes either way.
            ReponseSetter.ResolveDatabase(this, ReponseSetter.VerifyMerchant);
            StructAttr.ResolveDatabase(this, StructAttr.CalcSchema);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            ReponseSetter.ResolveDatabase(this, ReponseSetter.VerifyMerchant);
            StructAttr.ResolveDatabase(this, StructAttr.CalcSchema);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                EventDatabase.ResolveDatabase(this.components, EventDatabase.WriteSetter);
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.textBox1 = new TextBox();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.button1 = new Button();
            this.button2 = new Button();
            ReponseSetter.ResolveDatabase(this.tableLayoutPanel1, ReponseSetter.VisitMerchant);
            ReponseSetter.ResolveDatabase(this, ReponseSetter.RemoveMerchant);

            SetterEvent.ResolveDatabase(this.tableLayoutPanel1, this.textBox1, 2, SetterEvent.ListSchema);
            PolicyDatabase.ResolveDatabase(this.textBox1, DockStyle.Fill, PolicyDatabase.LoginDatabase);
            AttrDatabase.ResolveDatabase(this.textBox1, new Point(3, 3), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(this.textBox1, (string)GetString(17304), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(this.textBox1, new Size(148, 21), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(this.textBox1, 0, GetterDatabase.ViewMerchant);

            GetterDatabase.ResolveDatabase(this.tableLayoutPanel1, 2, GetterDatabase.CompareSchema);
            InfoAttr.ResolveDatabase(TokenizerAttr.ResolveDatabase(this.tableLayoutPanel1, TokenizerAttr.VerifySchema), new ColumnStyle(SizeType.Percent, 50f), InfoAttr.LogoutSchema);
            InfoAttr.ResolveDatabase(TokenizerAttr.ResolveDatabase(this.tableLayoutPanel1, TokenizerAttr.VerifySchema), new ColumnStyle(SizeType.Percent, 50f), InfoAttr.LogoutSchema);
            ConsumerAttr.ResolveDatabase(MockAttr.ResolveDatabase(this.tableLayoutPanel1, MockAttr.InstantiateSchema), this.textBox1, 0, 0, ConsumerAttr.RemoveSchema);
            ConsumerAttr.ResolveDatabase(MockAttr.ResolveDatabase(this.tableLayoutPanel1, MockAttr.InstantiateSchema), this.button1, 0, 1, ConsumerAttr.RemoveSchema);
            ConsumerAttr.ResolveDatabase(MockAttr.ResolveDatabase(this.tableLayoutPanel1, MockAttr.InstantiateSchema), this.button2, 1, 1, ConsumerAttr.RemoveSchema);
            PolicyDatabase.ResolveDatabase(this.tableLayoutPanel1, DockStyle.Fill, PolicyDatabase.LoginDatabase);
            AttrDatabase.ResolveDatabase(this.tableLayoutPanel1, new Point(5, 5), AttrDatabase.CreateSetter);
            ReponseDatabase.ResolveDatabase(this.tableLayoutPanel1, new Padding(0), ReponseDatabase.TestSchema);
            DecoratorDatabase.ResolveDatabase(this.tableLayoutPanel1, (string)GetString(16894), DecoratorDatabase.PrepareSetter);
            GetterDatabase.ResolveDatabase(this.tableLayoutPanel1, 2, GetterDatabase.AddSchema);
            ProcAttr.ResolveDatabase(ProducerAttr.ResolveDatabase(this.tableLayoutPanel1, ProducerAttr.InsertSchema), new RowStyle(SizeType.Percent, 50f), ProcAttr.DeleteSchema);
            ProcAttr.ResolveDatabase(ProducerAttr.ResolveDatabase(this.tableLayoutPanel1, ProducerAttr.InsertSchema), new RowStyle(SizeType.Percent, 50f), ProcAttr.DeleteSchema);
            InstanceDatabase.ResolveDatabase(this.tableLayoutPanel1, new Size(154, 51), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(this.tableLayoutPanel1, 1, GetterDatabase.ViewMerchant);

            PolicyDatabase.ResolveDatabase(this.button1, DockStyle.Fill, PolicyDatabase.LoginDatabase);
            AttrDatabase.ResolveDatabase(this.button1, new Point(3, 28), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(this.button1, WrapperAdapterDeSerializer.VisitAuthentication(13682), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(this.button1, new Size(71, 20), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(this.button1, 1, GetterDatabase.ViewMerchant);
            DecoratorDatabase.ResolveDatabase(this.button1, (string)GetString(13700), DecoratorDatabase.PrintProcess);
            CallbackDatabase.ResolveDatabase(this.button1, true, CallbackDatabase.CheckMerchant);
            ProcessDatabase.ResolveDatabase(this.button1, new EventHandler(button1_Click), ProcessDatabase.ListMerchant);

            PolicyDatabase.ResolveDatabase(this.button2, DockStyle.Fill, PolicyDatabase.LoginDatabase);
            AttrDatabase.ResolveDatabase(this.button2, new Point(80, 28), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(this.button2, WrapperAdapterDeSerializer.VisitAuthentication(13708), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(this.button2, new Size(71, 20), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(this.button2, 2, GetterDatabase.ViewMerchant);
            DecoratorDatabase.ResolveDatabase(this.button2, (string)GetString(13726), DecoratorDatabase.PrintProcess);
            CallbackDatabase.ResolveDatabase(this.button2, true, CallbackDatabase.CheckMerchant);
            ProcessDatabase.ResolveDatabase(this.button2, new EventHandler(button2_Click), ProcessDatabase.ListMerchant);

            ProcSetter.ResolveDatabase(this, new SizeF(6f, 12f), ProcSetter.PrintMerchant);
            AuthenticationAttr.ResolveDatabase(this, AutoScaleMode.Font, AuthenticationAttr.MoveMerchant);
            InstanceDatabase.ResolveDatabase(this, new Size(164, 61), InstanceDatabase.FindMerchant);
            ProxyDatabase.ResolveDatabase(GetControls(this), this.tableLayoutPanel1, ProxyDatabase.ReflectSetter);
            SetterAttr.ResolveDatabase(this, prisaTor_Res.prisaTorLOGO_CL, SetterAttr.CalculateMerchant);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.DisableMerchant);
            InstanceDatabase.ResolveDatabase(this, new Size(180, 100), InstanceDatabase.PushMerchant);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.ManageMerchant);
            InstanceDatabase.ResolveDatabase(this, new Size(180, 100), InstanceDatabase.ResolveMerchant);
            DecoratorDatabase.ResolveDatabase(this, (string)GetString(18664), DecoratorDatabase.IncludeMerchant);
            ReponseDatabase.ResolveDatabase(this, new Padding(5), ReponseDatabase.StartSchema);
            DecoratorDatabase.ResolveDatabase(this, WrapperAdapterDeSerializer.VisitAuthentication(18700), DecoratorDatabase.PrintProcess);

            CallbackDatabase.ResolveDatabase(this.tableLayoutPanel1, false, CallbackDatabase.ComputeError);
            ReponseSetter.ResolveDatabase(this.tableLayoutPanel1, ReponseSetter.CompareError);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.FlushMerchant);
        }

        /// <summary>
        /// Runs once, before the first instance, so string lookups work during InitializeComponent.
        /// </summary>
        static AddNewOptionForm()
        {
            InitializeStrings();
            dorraVan.Containers.MappingList.kLjw4iIsCLsZtxc4lksN0j();
        }

        internal static void InitializeRuntime()
        {
            dorraVan.Items.PrinterWriterItem.CloneCallback();
        }

        /// <summary>
        /// Throws InvalidCastException if given anything but a ComboBox.
        /// </summary>
        internal static object GetComboBoxItems(object b) => ((ComboBox)b).Items;
        /// <summary>
        /// Each integer key is resolved to its text by WrapperAdapterDeSerializer.
        /// </summary>
        internal static object GetString(int res_Ptr)
        {
            return WrapperAdapterDeSerializer.VisitAuthentication(res_Ptr);
        }

        internal static object GetControls(object b) => ((Control)b).Controls;
        internal static void InitializeStrings()
        {
            WrapperAdapterDeSerializer.PopAuthentication();
        }
    }
}
