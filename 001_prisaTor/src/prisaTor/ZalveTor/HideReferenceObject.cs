/*
 * Grasshopper toolbar button whose constructor sets its text, tooltip and image and attaches a
 * mouse-down handler. Text and tooltip are fetched by integer key through EnablePrototype, and the
 * image comes from PublishPrototype. The static constructor runs the serializer's
 * PopAuthentication and then ChangePrototype once before any instance exists.
 */
using Grasshopper.GUI;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using prisaTor.Serialization;
using dorraVan;

// ReSharper disable ObjectCreationAsStatement

namespace prisaTor.ZalveTor
{
    public partial class HideReferenceObject : ToolStripButton
    {
        internal static HideReferenceObject PostPrototype;

        public HideReferenceObject()
        {
            // Called before InitializeButton, in the same order DefaultWireButton uses.
            NewPrototype();
            InitializeButton();
            Load();
            MouseDown += OnButtonMouseDown;
        }

        private void InitializeButton()
        {
            this.Text = (string) EnablePrototype(748);
            this.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            Image = (Image) PublishPrototype();
            this.ToolTipText = (string) EnablePrototype(4486);
            this.Margin = new Padding(1, 1, 1, 1);
        }

        private void Load()
        {
        }

        static HideReferenceObject()
        {
            WrapperAdapterDeSerializer.PopAuthentication();
            ChangePrototype();
        }

        internal static void NewPrototype()
        {
            dorraVan.Items.PrinterWriterItem.CloneCallback();
        }

        /// <summary>
        /// True while PostPrototype is null; RegisterPrototype returns that field itself.
        /// </summary>
        internal static bool RunPrototype() => PostPrototype == null;

        internal static HideReferenceObject RegisterPrototype() => PostPrototype;

        /// <summary>
        /// Returns object, so callers must cast; InitializeButton casts to string, which throws if
        /// the key yields another type.
        /// </summary>
        internal static object EnablePrototype(int res_Ptr)
        {
            return WrapperAdapterDeSerializer.VisitAuthentication(res_Ptr);
        }

        /// <summary>
        /// Returns the image resource as an object, and InitializeButton casts it to Image.
        /// </summary>
        internal static object PublishPrototype()
        {
            return prisaTor_Res.prisaTor_HideReferenceObject2;
        }

        internal static void ChangePrototype()
        {
            dorraVan.Containers.MappingList.kLjw4iIsCLsZtxc4lksN0j();
        }
    }
}
