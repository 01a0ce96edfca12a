using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace dorraVan
{
    /// <summary>
    /// Modal-style text prompt: a caption label sits above a rich text box, and the last typed text
    /// is kept in _text so the caller can read it after the window closes.
    /// </summary>
    public class TabSortExceptions : Form
    {
        private System.ComponentModel.IContainer pageList;
        public string _text;
        public RichTextBox richTextBox1;
        private SplitContainer _RequestList;
        private Label proxyList;
        internal static TabSortExceptions VisitUtils;

        /// <summary>
        /// CollectUtils runs before the controls are built, so its startup work is done before any
        /// control is created.
        /// </summary>
        public TabSortExceptions()
        {
            CollectUtils();
            // This stays null and is never assigned a container, so the container branch in
            // Dispose is skipped unless the field is set elsewhere.
            pageList = null;
            InitializeComponent();
        }

        /// <summary>
        /// The component container is released only on an explicit dispose. The base disposal runs
        /// on every path, including finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (pageList != null))
                EventDatabase.ResolveDatabase(pageList, EventDatabase.WriteSetter);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs on every text change, so _text always matches the box while the form is open.
        /// </summary>
        private void richTextBox1_TextChanged(object sender, EventArgs e)
        {
            _text = UtilsDatabase.ResolveDatabase(richTextBox1, UtilsDatabase.ConnectMerchant);
        }

        /// <summary>
        /// Reads the box again on close, so _text holds the final text even if no change event
        /// fired.
        /// </summary>
        private void TabSortExceptions_FormClosed(object sender, FormClosedEventArgs e)
        {
            _text = UtilsDatabase.ResolveDatabase(richTextBox1, UtilsDatabase.ConnectMerchant);
        }

        /// <summary>
        /// Layout order matters. The split container and this form are suspended first and resumed
        /// last, so the docking, sizes and splitter distance below are applied in one layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            richTextBox1 = new RichTextBox();
            _RequestList = new SplitContainer();
            proxyList = new Label();
            ReponseSetter.ResolveDatabase(_RequestList, ReponseSetter.InstantiateMerchant);
            ReponseSetter.ResolveDatabase(MessageAttr.ResolveDatabase(_RequestList, MessageAttr.LoginMerchant), ReponseSetter.VisitMerchant);
            ReponseSetter.ResolveDatabase(MessageAttr.ResolveDatabase(_RequestList, MessageAttr.InterruptMerchant), ReponseSetter.VisitMerchant);
            ReponseSetter.ResolveDatabase(_RequestList, ReponseSetter.VisitMerchant);
            ReponseSetter.ResolveDatabase(this, ReponseSetter.RemoveMerchant);

            PolicyDatabase.ResolveDatabase(richTextBox1, DockStyle.Fill, PolicyDatabase.LoginDatabase);
            AttrDatabase.ResolveDatabase(richTextBox1, new Point(0, 0), AttrDatabase.CreateSetter);
            // The 20 px bottom padding leaves a gap under the text box inside its panel.
            ReponseDatabase.ResolveDatabase(richTextBox1, new Padding(3, 3, 3, 20), ReponseDatabase.TestSchema);
            DecoratorDatabase.ResolveDatabase(richTextBox1, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(18724), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(richTextBox1, new Size(244, 185), InstanceDatabase.SortDatabase);
            // The tab order is text box 1, split container 2, label 0.
            GetterDatabase.ResolveDatabase(richTextBox1, 1, GetterDatabase.ViewMerchant);
            DecoratorDatabase.ResolveDatabase(richTextBox1, "", DecoratorDatabase.PrintProcess);
            ProcessDatabase.ResolveDatabase(richTextBox1, new EventHandler(richTextBox1_TextChanged), ProcessDatabase.InitSchema);

            PolicyDatabase.ResolveDatabase(_RequestList, DockStyle.Fill, PolicyDatabase.SetupMerchant);
            // Panel2 is fixed, so when the form resizes only Panel1 changes height.
            PrototypeAttr.ResolveDatabase(_RequestList, FixedPanel.Panel2, PrototypeAttr.CollectMerchant);
            AttrDatabase.ResolveDatabase(_RequestList, new Point(5, 5), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(_RequestList, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(14868), DecoratorDatabase.PrepareSetter);
            DecoratorAttr.ResolveDatabase(_RequestList, Orientation.Horizontal, DecoratorAttr.SelectMerchant);
            // The text box goes in the first panel and the caption label goes in the second.
            ProxyDatabase.ResolveDatabase(ResetUtils(MessageAttr.ResolveDatabase(_RequestList, MessageAttr.LoginMerchant)), richTextBox1, ProxyDatabase.ReflectSetter);
            ProxyDatabase.ResolveDatabase(MessageAttr.ResolveDatabase(_RequestList, MessageAttr.InterruptMerchant).Controls, proxyList, ProxyDatabase.ReflectSetter);
            InstanceDatabase.ResolveDatabase(_RequestList, new Size(244, 221), InstanceDatabase.SortDatabase);
            // A splitter distance of 185 matches the text box height (244x185). The remaining 221
            // - 185 = 36 px holds the 32 px label plus the splitter.
            GetterDatabase.ResolveDatabase(_RequestList, 185, GetterDatabase.RateMerchant);
            GetterDatabase.ResolveDatabase(_RequestList, 2, GetterDatabase.ViewMerchant);

            PolicyDatabase.ResolveDatabase(proxyList, DockStyle.Fill, PolicyDatabase.LoginDatabase);
            AttrDatabase.ResolveDatabase(proxyList, new Point(0, 0), AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(proxyList, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(13546), DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(proxyList, new Size(244, 32), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(proxyList, 0, GetterDatabase.ViewMerchant);
            DecoratorDatabase.ResolveDatabase(proxyList, (string)SelectUtils(19028), DecoratorDatabase.PrintProcess);
            ConsumerSetter.ResolveDatabase(proxyList, ContentAlignment.MiddleCenter, ConsumerSetter.InitMerchant);

            // The autoscale base is 6x12 with font scaling, so the sizes below scale with the
            // system font.
            ProcSetter.ResolveDatabase(this, new SizeF(6f, 12f), ProcSetter.PrintMerchant);
            AuthenticationAttr.ResolveDatabase(this, AutoScaleMode.Font, AuthenticationAttr.MoveMerchant);
            // The 254x231 client area is the 244x221 split container plus 5 px form padding on
            // each side.
            InstanceDatabase.ResolveDatabase(this, new Size(254, 231), InstanceDatabase.FindMerchant);
            ProxyDatabase.ResolveDatabase(
                RateUtils(this), 
                _RequestList, 
                ProxyDatabase.ReflectSetter
            );
            SetterAttr.ResolveDatabase(this, prisaTor_Res.prisaTorLOGO_CL, SetterAttr.CalculateMerchant);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.DisableMerchant);
            // The width is pinned at 270 while the height can range from 270 to 600.
            InstanceDatabase.ResolveDatabase(this, new Size(270, 600), InstanceDatabase.PushMerchant);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.ManageMerchant);
            InstanceDatabase.ResolveDatabase(this, new Size(270, 270), InstanceDatabase.ResolveMerchant);
            DecoratorDatabase.ResolveDatabase(this, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(19162), DecoratorDatabase.IncludeMerchant);
            ReponseDatabase.ResolveDatabase(this, new Padding(5), ReponseDatabase.StartSchema);
            DecoratorDatabase.ResolveDatabase(this, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(18994), DecoratorDatabase.PrintProcess);
            ExporterAttr.ResolveDatabase(this, new FormClosedEventHandler(TabSortExceptions_FormClosed), ExporterAttr.RestartCustomer);

            CallbackDatabase.ResolveDatabase(MessageAttr.ResolveDatabase(_RequestList, MessageAttr.LoginMerchant), false, CallbackDatabase.ComputeError);
            CallbackDatabase.ResolveDatabase(MessageAttr.ResolveDatabase(_RequestList, MessageAttr.InterruptMerchant), false, CallbackDatabase.ComputeError);
            ReponseSetter.ResolveDatabase(_RequestList, ReponseSetter.SearchMerchant);
            CallbackDatabase.ResolveDatabase(_RequestList, false, CallbackDatabase.ComputeError);
            // The resumes run in reverse of the suspends, with the panels before the container and
            // the form last.
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.FlushMerchant);
        }
        /// <summary>
        /// The static setup runs once before the first use of this type.
        /// </summary>
        static TabSortExceptions()
        {
            RevertUtils();
            dorraVan.Containers.MappingList.kLjw4iIsCLsZtxc4lksN0j();
        }
        internal static void CollectUtils()
        {
            dorraVan.Items.PrinterWriterItem.CloneCallback();
        }
        internal static bool InterruptUtils()
        {
            // True until VisitUtils has been assigned.
            return VisitUtils == null;
        }
        internal static TabSortExceptions SetupUtils()
        {
            return VisitUtils;
        }
        /// <summary>
        /// Takes object so it can be called with any value, but it throws InvalidCastException if b
        /// is not a Control.
        /// </summary>
        internal static object ResetUtils(object b)
        {
            return ((Control)b).Controls;
        }
        internal static object SelectUtils(int res_Ptr)
        {
            return prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(
                    res_Ptr
            );
        }
        internal static object RateUtils(object b)
        {
            return ((Control)b).Controls;
        }
        internal static void RevertUtils()
        {
            prisaTor.Serialization.WrapperAdapterDeSerializer.PopAuthentication();
        }
    }
}
