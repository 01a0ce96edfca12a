/*
 * Builds a user control that holds a filling panel with a left-docked tool strip of five
 * image-only buttons. Every property is set through static helper calls rather than by direct
 * assignment. Texts come from integer-keyed lookups, and button images come from the control's
 * resource manager. The static constructor runs two setup calls before any instance exists, and
 * each instance runs one more before building its controls.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace dorraVan
{
    public class ButtonPanels : UserControl
    {
        #region Window Form Designer generated code

        public ButtonPanels()
        {
            // Runs before any child control is created.
            InitializeRuntime();
            components = null;
            InitializeComponent();
        }

        //UserControl overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            bool e;
            // The component container is disposed only when disposing is true and the container
            // exists; base.Dispose runs in either case.
            e = disposing && (components != null);
            if (e)
            {
                EventDatabase.ResolveDatabase(components, EventDatabase.WriteSetter);
            }
            base.Dispose(disposing);
        }

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        private IContainer components;
        private Panel panel;
        private ToolStrip toolStrip;
        private ToolStripButton toolStripButton1;
        private ToolStripButton toolStripButton2;
        private ToolStripButton toolStripButton3;
        private ToolStripButton toolStripButton4;
        private ToolStripButton toolStripButton5;

     
        private void InitializeComponent()
        {
            ComponentResourceManager resources =
                new ComponentResourceManager(CustomerDatabase.ResolveDatabase(typeof(ButtonPanels).TypeHandle, CustomerDatabase.EnableDatabase));
            panel = new Panel();
            toolStrip = new ToolStrip();
            toolStripButton1 = new ToolStripButton();
            toolStripButton2 = new ToolStripButton();
            toolStripButton3 = new ToolStripButton();
            toolStripButton4 = new ToolStripButton();
            toolStripButton5 = new ToolStripButton();
            ReponseSetter.ResolveDatabase(panel, ReponseSetter.VisitMerchant);
            ReponseSetter.ResolveDatabase(toolStrip, ReponseSetter.VisitMerchant);
            ReponseSetter.ResolveDatabase(this, ReponseSetter.RemoveMerchant);
            ProxyDatabase.ResolveDatabase(GetControls(panel), toolStrip, ProxyDatabase.ReflectSetter);
            PolicyDatabase.ResolveDatabase(panel, DockStyle.Fill,
                PolicyDatabase.LoginDatabase);
            AttrDatabase.ResolveDatabase(panel, new Point(0, 0),AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(panel, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(14990),DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(panel, new Size(28, 296), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(panel, 1, GetterDatabase.ViewMerchant);
            PolicyDatabase.ResolveDatabase(toolStrip, DockStyle.Left,
                PolicyDatabase.LoginDatabase);
            InstanceDatabase.ResolveDatabase(toolStrip, new Size(24, 24),InstanceDatabase.SetupDatabase);
            SpecificationDatabase.ResolveDatabase(MerchantDatabase.ResolveDatabase(toolStrip,
                    MerchantDatabase.PatchDatabase), new ToolStripItem[]
                {
                    toolStripButton1,
                    toolStripButton2,
                    toolStripButton3,
                    toolStripButton4,
                    toolStripButton5
                },
                SpecificationDatabase.CancelDatabase);
            AttrDatabase.ResolveDatabase(toolStrip, new Point(0, 0),AttrDatabase.CreateSetter);
            DecoratorDatabase.ResolveDatabase(toolStrip, (string) GetString(15006),DecoratorDatabase.PrepareSetter);
            InstanceDatabase.ResolveDatabase(toolStrip, new Size(32, 296), InstanceDatabase.SortDatabase);
            GetterDatabase.ResolveDatabase(toolStrip, 0, GetterDatabase.ViewMerchant);
            DecoratorDatabase.ResolveDatabase(toolStrip, (string) GetString(15006),DecoratorDatabase.PrintProcess);
            ResolverAttr.ResolveDatabase(toolStripButton1, ToolStripItemDisplayStyle.Image,ResolverAttr.StopError);
            ReaderDatabase.ResolveDatabase(toolStripButton1,
                (Image) UtilsAttr.ResolveDatabase(resources, (string) GetString(15030),UtilsAttr.ForgotError), ReaderDatabase.InitSetter);
            RefDatabase.ResolveDatabase(toolStripButton1,
                AccountDatabase.ResolveDatabase(AccountDatabase.CallError), RefDatabase.RestartError);
            DecoratorDatabase.ResolveDatabase(toolStripButton1, (string) GetString(15078),DecoratorDatabase.TestDatabase);
            InstanceDatabase.ResolveDatabase(toolStripButton1, new Size(29, 28),InstanceDatabase.CreateError);
            DecoratorDatabase.ResolveDatabase(toolStripButton1, (string) GetString(15078),DecoratorDatabase.UpdateError);
            ResolverAttr.ResolveDatabase(toolStripButton2, ToolStripItemDisplayStyle.Image,ResolverAttr.StopError);
            ReaderDatabase.ResolveDatabase(toolStripButton2,
                (Image) UtilsAttr.ResolveDatabase(resources, (string) GetString(15114),UtilsAttr.ForgotError), ReaderDatabase.InitSetter);
            RefDatabase.ResolveDatabase(toolStripButton2,
                AccountDatabase.ResolveDatabase(AccountDatabase.CallError), RefDatabase.RestartError);
            DecoratorDatabase.ResolveDatabase(toolStripButton2, (string) GetString(15162),DecoratorDatabase.TestDatabase);
            InstanceDatabase.ResolveDatabase(toolStripButton2, new Size(29, 28),
                InstanceDatabase.CreateError);
            DecoratorDatabase.ResolveDatabase(toolStripButton2, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(15162),DecoratorDatabase.UpdateError);
            ResolverAttr.ResolveDatabase(toolStripButton3, ToolStripItemDisplayStyle.Image,ResolverAttr.StopError);
            ReaderDatabase.ResolveDatabase(toolStripButton3,
                (Image) UtilsAttr.ResolveDatabase(resources, (string) GetString(15198),UtilsAttr.ForgotError), ReaderDatabase.InitSetter);
            RefDatabase.ResolveDatabase(toolStripButton3,
                AccountDatabase.ResolveDatabase(AccountDatabase.CallError), RefDatabase.RestartError);
            DecoratorDatabase.ResolveDatabase(toolStripButton3, (string) GetString(15246),DecoratorDatabase.TestDatabase);
            InstanceDatabase.ResolveDatabase(toolStripButton3, new Size(29, 28),InstanceDatabase.CreateError);
            DecoratorDatabase.ResolveDatabase(toolStripButton3, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(15246), DecoratorDatabase.UpdateError);
            ResolverAttr.ResolveDatabase(toolStripButton4, ToolStripItemDisplayStyle.Image,ResolverAttr.StopError);
            ReaderDatabase.ResolveDatabase(toolStripButton4, (Image) UtilsAttr.ResolveDatabase(resources, (string) GetString(15282), UtilsAttr.ForgotError), ReaderDatabase.InitSetter);
            RefDatabase.ResolveDatabase(toolStripButton4,
                AccountDatabase.ResolveDatabase(AccountDatabase.CallError), RefDatabase.RestartError);
            DecoratorDatabase.ResolveDatabase(toolStripButton4, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(15330),DecoratorDatabase.TestDatabase);
            InstanceDatabase.ResolveDatabase(toolStripButton4, new Size(29, 28),
                InstanceDatabase.CreateError);
            DecoratorDatabase.ResolveDatabase(toolStripButton4, (string) GetString(15330),
                DecoratorDatabase.UpdateError);
            ResolverAttr.ResolveDatabase(toolStripButton5, ToolStripItemDisplayStyle.Image,
                ResolverAttr.StopError);
            ReaderDatabase.ResolveDatabase(toolStripButton5,(Image) UtilsAttr.ResolveDatabase(resources, (string) GetString(15366),UtilsAttr.ForgotError),
                ReaderDatabase.InitSetter);
            RefDatabase.ResolveDatabase(toolStripButton5,
                AccountDatabase.ResolveDatabase(AccountDatabase.CallError), RefDatabase.RestartError);
            DecoratorDatabase.ResolveDatabase(toolStripButton5, prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(15414),DecoratorDatabase.TestDatabase);
            InstanceDatabase.ResolveDatabase(toolStripButton5, new Size(29, 28),
                InstanceDatabase.CreateError);
            DecoratorDatabase.ResolveDatabase(toolStripButton5,
                prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(15414), DecoratorDatabase.UpdateError);
            ProcSetter.ResolveDatabase(this, new SizeF(6, 12), ProcSetter.PrintMerchant);
            AuthenticationAttr.ResolveDatabase(this, AutoScaleMode.Font,AuthenticationAttr.MoveMerchant);
            ProxyDatabase.ResolveDatabase(this.Controls, panel, ProxyDatabase.ReflectSetter);
            DecoratorDatabase.ResolveDatabase(this, (string) GetString(15450),DecoratorDatabase.IncludeMerchant);
            InstanceDatabase.ResolveDatabase(this, new Size(28, 296), InstanceDatabase.MapError);
            CallbackDatabase.ResolveDatabase(panel, false, CallbackDatabase.ComputeError);
            ReponseSetter.ResolveDatabase(panel, ReponseSetter.CompareError);
            CallbackDatabase.ResolveDatabase(toolStrip, false, CallbackDatabase.ComputeError);
            ReponseSetter.ResolveDatabase(toolStrip, ReponseSetter.CompareError);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.FlushMerchant);
        }

        #endregion

        static ButtonPanels()
        {
            InitializeStatic();
            RegisterStatic();
        }

        internal static void InitializeRuntime() => dorraVan.Items.PrinterWriterItem.CloneCallback();

        internal static bool HasNoInstance() => instance == null;

        static ButtonPanels instance;

        internal static ButtonPanels GetInstance() => instance;

        /// <summary>
        /// Casts to Control, so any other argument throws InvalidCastException.
        /// </summary>
        internal static object GetControls(object control) => ((Control) control).Controls;

        /// <summary>
        /// Returns the lookup result as object, and callers cast it to string.
        /// </summary>
        internal static object GetString(int resourceId)
        {
            return prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(resourceId);
        }

        internal static void InitializeStatic() => prisaTor.Serialization.WrapperAdapterDeSerializer.PopAuthentication();

        internal static void RegisterStatic() => dorraVan.Containers.MappingList.kLjw4iIsCLsZtxc4lksN0j();
    }
}
