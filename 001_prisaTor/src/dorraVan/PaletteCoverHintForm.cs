/*
 * Shows a borderless form that displays a bitmap marker next to a target rectangle on a control.
 * The constructor registers PaletteCoverHintForm_Load with the form and then builds the layout.
 * SetupMarker works out the marker bounds and draws the resource bitmap into a 32bpp ARGB image
 * for the form. It then stores those bounds in markerBounds, which the Load handler reads.
 */
using dorraVan.Items;
using static prisaTor.Serialization.WrapperAdapterDeSerializer;

using System;
using System.Drawing;
using System.Windows.Forms;
using dorraVan.Containers;

namespace dorraVan
{
    public class PaletteCoverHintForm : Form
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds the bounds last computed by SetupMarker. The Load handler reads it, so it stays
        /// empty until SetupMarker has run.
        /// </summary>
        private Rectangle markerBounds;

        /// <summary>
        /// Runs these two calls once, before any instance is built.
        /// </summary>
        static PaletteCoverHintForm()
        {
            PopAuthentication();
            MappingList.kLjw4iIsCLsZtxc4lksN0j();
        }

        public PaletteCoverHintForm()
        {
            PrinterWriterItem.CloneCallback();
            components = null;

            // Hooks PaletteCoverHintForm_Load to this form before InitializeComponent runs.
            ProcessDatabase.ResolveDatabase(this, PaletteCoverHintForm_Load, ProcessDatabase.WriteError);

            InitializeComponent();
        }

        private void PaletteCoverHintForm_Load(object sender, EventArgs e)
        {
            // Passes the four values read from markerBounds to a call on the form.
            DispatcherAttr.ResolveDatabase(this, GlobalDatabase.ResolveDatabase(ref markerBounds,GlobalDatabase.SelectEvent), GlobalDatabase.ResolveDatabase(ref markerBounds,GlobalDatabase.RateEvent), GlobalDatabase.ResolveDatabase(ref markerBounds,GlobalDatabase.ForgotAttr), GlobalDatabase.ResolveDatabase(ref markerBounds,GlobalDatabase.UpdateAttr), DispatcherAttr.CollectManager);

            ExceptionAttr.ResolveDatabase(this, false, ExceptionAttr.ResetManager);
        }

        public void SetupMarker(Control control, Rectangle target)
        {
            Bitmap marker = null;
            Rectangle bounds = Rectangle.Empty;
            bool canShow = false;

            marker = (Bitmap) prisaTor_Res.prisaTor_About3;
            // The location is the first value of target plus half its third, and the second value
            // plus its fourth. With 10, 20, 40 and 8 that gives (30, 28). The size comes from the
            // marker bitmap.
            bounds = new Rectangle(new Point(GlobalDatabase.ResolveDatabase(ref target,GlobalDatabase.SelectEvent) + GlobalDatabase.ResolveDatabase(ref target,GlobalDatabase.ForgotAttr) / 2, GlobalDatabase.ResolveDatabase(ref target,GlobalDatabase.RateEvent) + GlobalDatabase.ResolveDatabase(ref target,GlobalDatabase.UpdateAttr)), SerializerAttr.ResolveDatabase(marker,SerializerAttr.SelectManager));

            // Draws only when the check on bounds fails and the marker bitmap exists.
            canShow = !QueueAttr.ResolveDatabase(ref bounds,QueueAttr.RateManager) && marker != null;

            if (canShow)
            {
                Bitmap image = null;
                // The 32bpp ARGB format keeps per-pixel alpha, so the marker's transparent areas
                // carry over.
                image = new Bitmap(GlobalDatabase.ResolveDatabase(ref bounds,GlobalDatabase.ForgotAttr), GlobalDatabase.ResolveDatabase(ref bounds,GlobalDatabase.UpdateAttr), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                var graphics = PublisherAttr.ResolveDatabase(image,PublisherAttr.RevertManager);
                FactoryAttr.ResolveDatabase(graphics, GlobalDatabase.ResolveDatabase(ref bounds,GlobalDatabase.SelectEvent), GlobalDatabase.ResolveDatabase(ref bounds,GlobalDatabase.RateEvent), 0, 0, GlobalAttr.ResolveDatabase(ref bounds,GlobalAttr.ReflectCustomer), FactoryAttr.ExcludeCustomer);
                InterceptorAttr.ResolveDatabase(graphics, marker, 0, 0, GlobalDatabase.ResolveDatabase(ref bounds,GlobalDatabase.ForgotAttr), GlobalDatabase.ResolveDatabase(ref bounds,GlobalDatabase.UpdateAttr), InterceptorAttr.DestroyCustomer);
                // The Graphics is released before the image is handed to the form.
                graphics.Dispose();
                ReaderDatabase.ResolveDatabase(this, image, ReaderDatabase.RunMerchant);

                // Stored before the next calls so the Load handler sees the new bounds.
                markerBounds = bounds;
                ExceptionAttr.ResolveDatabase(this, true, ExceptionAttr.CloneCustomer);
                ContainerSetter.ResolveDatabase(this, SingletonSetter.ResolveDatabase(control,SingletonSetter.SearchProcess), ContainerSetter.AwakeCustomer);
            }
        }

        protected override void Dispose(bool disposing)
        {
            bool disposeComponents = false;

            // Components are released only on explicit disposal and when they were created.
            if (disposing)
            {
                disposeComponents = components != null;
            }
            else
            {
                disposeComponents = false;
            }
            if (disposeComponents)
            {
                EventDatabase.ResolveDatabase(components, EventDatabase.WriteSetter);
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ReponseSetter.ResolveDatabase(this, ReponseSetter.RemoveMerchant);

            ProcSetter.ResolveDatabase(this, new SizeF(6F, 13F), ProcSetter.PrintMerchant);
            AuthenticationAttr.ResolveDatabase(this, AutoScaleMode.Font, AuthenticationAttr.MoveMerchant);
            MappingAttr.ResolveDatabase(this, AutoSizeMode.GrowAndShrink, MappingAttr.WriteCustomer);

            InstanceDatabase.ResolveDatabase(this, new Size(50, 50), InstanceDatabase.FindMerchant);
            ExceptionAttr.ResolveDatabase(this, false, ExceptionAttr.ComputeCustomer);
            ExceptionAttr.ResolveDatabase(this, true, ExceptionAttr.PopCustomer);
            DatabaseAttr.ResolveDatabase(this, FormBorderStyle.None, DatabaseAttr.ReadMerchant);

            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.DisableMerchant);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.ManageMerchant);

            DecoratorDatabase.ResolveDatabase(this, (string) VisitAuthentication(16638), DecoratorDatabase.IncludeMerchant);

            ExceptionAttr.ResolveDatabase(this, false, ExceptionAttr.StopCustomer);
            ExceptionAttr.ResolveDatabase(this, false, ExceptionAttr.ForgotCustomer);
            AdvisorAttr.ResolveDatabase(this, SizeGripStyle.Hide, AdvisorAttr.CallCustomer);

            SystemDatabase.ResolveDatabase(this, FormStartPosition.Manual, SystemDatabase.FillMerchant);
            CallbackDatabase.ResolveDatabase(this, false, CallbackDatabase.FlushMerchant);
        }
    }
}
