/*
 * A fixed-size dialog with three numeric inputs and two buttons. Each button records its choice in
 * the public inject flag and then passes the form to ReponseSetter.ResolveDatabase with
 * VerifyMerchant, so callers can read inject and the numeric controls afterward.
 * InitializeComponent builds every control through helper calls that take a target, a value and a
 * delegate. The static constructor runs string and runtime setup before the first instance is
 * built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel;

using Grasshopper.GUI.Gradient;
using System.IO.Pipes;
using System.Windows.Forms.Design;

using dorraVan.Items;
using dorraVan;


namespace calviVel
{
    public class BackupSetting : Form
    {

        /// <summary>
        /// Set true by button1 and false by button2; the constructor resets it to false.
        /// </summary>
        public bool inject = false;

        private System.ComponentModel.IContainer components = null;

        private Label label1;
        private Label label2;
        public NumericUpDown numericUpDown1;
        public NumericUpDown numericUpDown2;
        public Button button1;
        public Button button2;
        private Label label3;
        public NumericUpDown numericUpDown3;


        public BackupSetting()
        {
            // Runs before InitializeComponent, so before any control exists.
            PrinterWriterItem.CloneCallback();
            InitializeComponent();

            inject = false;
        }

        private void button1_Click(object sender, EventArgs e)
        {

            inject = true; 
            // inject is assigned first so its value is in place when this call runs.
            ReponseSetter.ResolveDatabase(this, ReponseSetter.VerifyMerchant);
        }

        private void button2_Click(object sender, EventArgs e)
        {

            inject = false;
            ReponseSetter.ResolveDatabase(this, ReponseSetter.VerifyMerchant);
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Runs only when disposing and the designer container exists; base disposal runs
                // in every case.
                EventDatabase.ResolveDatabase(components, EventDatabase.WriteSetter);
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            label1 = new Label();
            label2 = new Label();
            numericUpDown1 = new NumericUpDown();
            numericUpDown2 = new NumericUpDown();
            button1 = new Button();
            button2 = new Button();
            label3 = new Label();
            numericUpDown3 = new NumericUpDown();
            ReponseSetter.ResolveDatabase(numericUpDown1, ReponseSetter.InstantiateMerchant);
            ReponseSetter.ResolveDatabase(numericUpDown2, ReponseSetter.InstantiateMerchant);
            ReponseSetter.ResolveDatabase(numericUpDown3, ReponseSetter.InstantiateMerchant);
            ReponseSetter.ResolveDatabase(this, ReponseSetter.RemoveMerchant);
            // 
            // label1
            // 
            InfoSetter.ResolveDatabase(label1, AnchorStyles.Top, InfoSetter.AddMerchant);
            CallbackDatabase.ResolveDatabase(label1, true, CallbackDatabase.InsertMerchant);
            MockSetter.ResolveDatabase(label1, new Font(((string)(GetString(13052))), 12F, FontStyle.Regular, GraphicsUnit.Point, 0), MockSetter.DeleteMerchant);
            AttrDatabase.ResolveDatabase(label1, new Point(48, 16), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(label1, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(13546), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(label1, new Size(57, 18), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(label1, 1, GetterDatabase.ViewMerchant);
            DecoratorDatabase.ResolveDatabase(label1, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(13562), DecoratorDatabase.PrintProcess);
            ConsumerSetter.ResolveDatabase(label1, ContentAlignment.MiddleRight, ConsumerSetter.InitMerchant);
            // 
            // label2
            // 
            InfoSetter.ResolveDatabase(label2, AnchorStyles.Top, InfoSetter.AddMerchant);
            CallbackDatabase.ResolveDatabase(label2, true, CallbackDatabase.InsertMerchant);
            MockSetter.ResolveDatabase(label2, new Font(((string)(GetString(13052))), 12F, FontStyle.Regular, GraphicsUnit.Point, 0), MockSetter.DeleteMerchant);
            AttrDatabase.ResolveDatabase(label2, new Point(35, 52), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(label2, ((string)(GetString(13580))), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(label2, new Size(70, 18), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(label2, 3, GetterDatabase.ViewMerchant);
            DecoratorDatabase.ResolveDatabase(label2, ((string)(GetString(13596))), DecoratorDatabase.PrintProcess);
            ConsumerSetter.ResolveDatabase(label2, ContentAlignment.MiddleRight, ConsumerSetter.InitMerchant);
            // 
            // numericUpDown1
            // 
            MockSetter.ResolveDatabase(numericUpDown1, new Font(((string)(GetString(13052))), 12F, FontStyle.Regular, GraphicsUnit.Point, 134), MockSetter.DeleteMerchant);
            AttrDatabase.ResolveDatabase(numericUpDown1, new Point(113, 12), AttrDatabase.CreateSetter);
            ParamsDatabase.ResolveDatabase(numericUpDown1, new decimal(new int[] {
            24,
            0,
            0,
            0}), ParamsDatabase.OrderMerchant);
            DecoratorDatabase.ResolveDatabase(numericUpDown1, ((string)(GetString(13618))), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(numericUpDown1, new Size(143, 26), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(numericUpDown1, 4, GetterDatabase.ViewMerchant);
            ProducerSetter.ResolveDatabase(numericUpDown1, HorizontalAlignment.Center, ProducerSetter.InvokeMerchant);
            // 
            // numericUpDown2
            // 
            MockSetter.ResolveDatabase(numericUpDown2, new Font(((string)(GetString(13052))), 12F, FontStyle.Regular, GraphicsUnit.Point, 134), MockSetter.DeleteMerchant);
            AttrDatabase.ResolveDatabase(numericUpDown2, new Point(113, 48), AttrDatabase.CreateSetter);
            ParamsDatabase.ResolveDatabase(numericUpDown2, new decimal(new int[] {
            60,
            0,
            0,
            0}), ParamsDatabase.OrderMerchant);
            DecoratorDatabase.ResolveDatabase(numericUpDown2, ((string)(GetString(13650))), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(numericUpDown2, new Size(143, 26), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(numericUpDown2, 5, GetterDatabase.ViewMerchant);
            ProducerSetter.ResolveDatabase(numericUpDown2, HorizontalAlignment.Center, ProducerSetter.InvokeMerchant);
            ParamsDatabase.ResolveDatabase(numericUpDown2, new decimal(new int[] {
            15,
            0,
            0,
            0}), ParamsDatabase.ConcatAttr);
            // 
            // button1
            // 
            InfoSetter.ResolveDatabase(button1, AnchorStyles.Bottom | AnchorStyles.Left, InfoSetter.AddMerchant);
            MockSetter.ResolveDatabase(button1, new Font(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(13052), 12F, FontStyle.Regular, GraphicsUnit.Point, 134), MockSetter.DeleteMerchant);
            AttrDatabase.ResolveDatabase(button1, new Point(12, 132), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(button1, ((string)(GetString(13682))), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(button1, new Size(117, 30), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(button1, 6, GetterDatabase.ViewMerchant);
            DecoratorDatabase.ResolveDatabase(button1, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(13700), DecoratorDatabase.PrintProcess);
            CallbackDatabase.ResolveDatabase(button1, true, CallbackDatabase.CheckMerchant);
            ProcessDatabase.ResolveDatabase(button1, new EventHandler(button1_Click), ProcessDatabase.ListMerchant);
            // 
            // button2
            // 
            InfoSetter.ResolveDatabase(button2, AnchorStyles.Bottom | AnchorStyles.Left, InfoSetter.AddMerchant);
            MockSetter.ResolveDatabase(button2, new Font(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(13052), 12F, FontStyle.Regular, GraphicsUnit.Point, 134), MockSetter.DeleteMerchant);
            AttrDatabase.ResolveDatabase(button2, new Point(136, 132), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(button2, ((string)(GetString(13708))), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(button2, new Size(120, 30), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(button2, 7, GetterDatabase.ViewMerchant);
            DecoratorDatabase.ResolveDatabase(button2, ((string)(GetString(13726))), DecoratorDatabase.PrintProcess);
            CallbackDatabase.ResolveDatabase(button2, true, CallbackDatabase.CheckMerchant);
            ProcessDatabase.ResolveDatabase(button2, new EventHandler(button2_Click), ProcessDatabase.ListMerchant);
            // 
            // label3
            // 
            InfoSetter.ResolveDatabase(label3, AnchorStyles.Top, InfoSetter.AddMerchant);
            CallbackDatabase.ResolveDatabase(label3, true, CallbackDatabase.InsertMerchant);
            MockSetter.ResolveDatabase(label3, new Font(((string)(GetString(13052))), 12F, FontStyle.Regular, GraphicsUnit.Point, 0), MockSetter.DeleteMerchant);
            AttrDatabase.ResolveDatabase(label3, new Point(19, 88), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(label3, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(13742), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(label3, new Size(86, 18), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(label3, 8, GetterDatabase.ViewMerchant);
            DecoratorDatabase.ResolveDatabase(label3, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(13758), DecoratorDatabase.PrintProcess);
            ConsumerSetter.ResolveDatabase(label3, ContentAlignment.MiddleRight, ConsumerSetter.InitMerchant);
            // 
            // numericUpDown3
            // 
            MockSetter.ResolveDatabase(numericUpDown3, new Font(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(13052), 12F, FontStyle.Regular, GraphicsUnit.Point, 134), MockSetter.DeleteMerchant);
            AttrDatabase.ResolveDatabase(numericUpDown3, new Point(113, 84), AttrDatabase.CreateSetter);
            ParamsDatabase.ResolveDatabase(numericUpDown3, new decimal(new int[] {
            15,
            0,
            0,
            0}), ParamsDatabase.OrderMerchant);
            ParamsDatabase.ResolveDatabase(numericUpDown3, new decimal(new int[] {
            1,
            0,
            0,
            0}), ParamsDatabase.DefineMerchant);
            DecoratorDatabase.ResolveDatabase(numericUpDown3, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(13782), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(numericUpDown3, new Size(143, 26), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(numericUpDown3, 9, GetterDatabase.ViewMerchant);
            ProducerSetter.ResolveDatabase(numericUpDown3, HorizontalAlignment.Center, ProducerSetter.InvokeMerchant);
            ParamsDatabase.ResolveDatabase(numericUpDown3, new decimal(new int[] {
            3,
            0,
            0,
            0}), ParamsDatabase.ConcatAttr);
            // 
            // BackupSetting
            // 
            ProcSetter.ResolveDatabase(this, new SizeF(7F, 15F), ProcSetter.PrintMerchant);
            AuthenticationAttr.ResolveDatabase(this, AutoScaleMode.Font, AuthenticationAttr.MoveMerchant);
            InstanceDatabase.ResolveDatabase(this, new Size(268, 171), InstanceDatabase.FindMerchant);
            ProxyDatabase.ResolveDatabase(((Control)(this)).Controls, numericUpDown3, ProxyDatabase.ReflectSetter);
            ProxyDatabase.ResolveDatabase(((Control)(this)).Controls, label3, ProxyDatabase.ReflectSetter);
            ProxyDatabase.ResolveDatabase(((Control)(this)).Controls, button2, ProxyDatabase.ReflectSetter);
            ProxyDatabase.ResolveDatabase(((Control)(this)).Controls, button1, ProxyDatabase.ReflectSetter);
            ProxyDatabase.ResolveDatabase(((Control)(this)).Controls, numericUpDown2, ProxyDatabase.ReflectSetter);
            ProxyDatabase.ResolveDatabase(((Control)(this)).Controls, numericUpDown1, ProxyDatabase.ReflectSetter);
            ProxyDatabase.ResolveDatabase(((Control)(this)).Controls, label2, ProxyDatabase.ReflectSetter);
            ProxyDatabase.ResolveDatabase(((Control)(this)).Controls, label1, ProxyDatabase.ReflectSetter);
            MockSetter.ResolveDatabase(this, new Font(((string)(GetString(13814))), 9F, FontStyle.Regular, GraphicsUnit.Point, 134), MockSetter.DeleteMerchant);
            DatabaseAttr.ResolveDatabase(this, FormBorderStyle.FixedSingle, DatabaseAttr.ReadMerchant);
            SetterAttr.ResolveDatabase(this, (Icon)GetLogo(), SetterAttr.CalculateMerchant);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.DisableMerchant);
            InstanceDatabase.ResolveDatabase(this, new Size(284, 250), InstanceDatabase.PushMerchant);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.ManageMerchant);
            InstanceDatabase.ResolveDatabase(this, new Size(284, 164), InstanceDatabase.ResolveMerchant);
            DecoratorDatabase.ResolveDatabase(this, (string)GetString(13858), DecoratorDatabase.IncludeMerchant);
            SystemDatabase.ResolveDatabase(this, FormStartPosition.Manual, SystemDatabase.FillMerchant);
            DecoratorDatabase.ResolveDatabase(this, (string)GetString(13858), DecoratorDatabase.PrintProcess);
            ReponseSetter.ResolveDatabase(numericUpDown1, ReponseSetter.SearchMerchant);
            ReponseSetter.ResolveDatabase(numericUpDown2, ReponseSetter.SearchMerchant);
            ReponseSetter.ResolveDatabase(numericUpDown3, ReponseSetter.SearchMerchant);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.FlushMerchant);
            ReponseSetter.ResolveDatabase(this, ReponseSetter.ConcatMerchant);
        }
        internal static BackupSetting Instance;

        internal static bool HasNoInstance() => Instance == null;

        internal static BackupSetting GetInstance() => Instance;

        /// <summary>
        /// Returns object, so the Font and text calls cast the result to string.
        /// </summary>
        internal static object GetString(int id)
        {
            return prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(id);
        }

        internal static object GetControls(object control) => ((System.Windows.Forms.Control)control).Controls;

        internal static object GetLogo()
        {
            return prisaTor_Res.prisaTorLOGO_CL;
        }

        /// <summary>
        /// Runs once before the first instance is created, so string setup precedes the GetString
        /// calls in InitializeComponent.
        /// </summary>
        static BackupSetting()
        {
            InitializeStrings();
            InitializeRuntime();
        }

        internal static void InitializeStrings()
        {
            prisaTor.Serialization.WrapperAdapterDeSerializer.PopAuthentication();
        }

        internal static void InitializeRuntime()
        {
            dorraVan.Containers.MappingList.kLjw4iIsCLsZtxc4lksN0j();
        }
        #endregion
    }
}
