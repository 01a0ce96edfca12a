/*
 * A toolbar button for the Grasshopper canvas that switches the component palette and wire colours
 * to a single grey scheme and back again. On the first run, the current skin colours are written
 * as colour names under a current-user registry key. Turning the scheme off reads those names back
 * and assigns them to GH_Skin again. The on/off choice is kept separately in Grasshopper's
 * settings, read during construction, and flipped through SetActive by a left mouse press. Key
 * names, setting names and button texts all come from the integer-indexed VisitAuthentication
 * lookup, mostly reached through SortPrototype.
 */
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Widgets;
using Microsoft.Win32;
using dorraVan;
using dorraVan.Containers;
using dorraVan.Items;
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace prisaTor.ZalveTor
{
    /// <summary>
    /// The colours it changes are static GH_Skin fields, so every instance applies and restores the
    /// same global scheme.
    /// </summary>
    public class NormalPalette : ToolStripButton
    {
        private PaletteCoverHintForm coverHintForm;
        /// <summary>
        /// These five styles and the two wire colours below are assigned only by ReadSetting, and
        /// they hold what RestorePalette puts back; before ReadSetting finds the key they keep
        /// their field defaults.
        /// </summary>
        private GH_PaletteStyle savedNormal;
        private GH_PaletteStyle savedHidden;
        private GH_PaletteStyle savedLocked;
        private GH_PaletteStyle savedWarning;
        private GH_PaletteStyle savedError;
        private Color savedWireDefault;
        private Color savedWireEmpty;
        /// <summary>
        /// Runs once, before the first NormalPalette is built and before any string lookup through
        /// SortPrototype; SetupPrototype is called before CollectPrototype.
        /// </summary>
        static NormalPalette()
        {
            NormalPalette.SetupPrototype();
            NormalPalette.CollectPrototype();
        }
        /// <summary>
        /// The order here matters. GetPrototype runs before anything that resolves strings, and the
        /// first SetActive call applies the saved state before the click handler is
        /// attached.
        /// </summary>
        public NormalPalette()
        {
            NormalPalette.GetPrototype();
            this.coverHintForm = new PaletteCoverHintForm();
            this.InitializeButton();
            this.Load();
            base.MouseDown += new MouseEventHandler(this.OnButtonMouseDown);
        }
        private void InitializeButton()
        {
            // This must run before SetActive. Otherwise, when the saved state is on, the
            // grey scheme would be applied first and could be captured as the "original" colours
            // on a first run.
            this.WriteSetting();
            base.ToolTipText = ((string)NormalPalette.SortPrototype(952));
            base.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            base.Margin = new Padding(1, 1, 1, 1);
            // The default passed to GetValue is the same string that SetActive(false) writes, so a
            // missing setting reads as off and the button starts unchecked.
            bool enabled = Instances.Settings.GetValue((string)NormalPalette.SortPrototype(492), (string)NormalPalette.SortPrototype(478)) == (string)prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(3736);
            this.SetActive(enabled);
        }
        private void Load()
        {
        }
        private void SetActive(bool active)
        {
            // FirstOrDefault yields null when no widget has the resolved name, and both branches
            // check for null before using it; the widget is hidden while the grey scheme is on and
            // shown again when it is off.
            IGH_Widget iGH_Widget = Instances.ActiveCanvas.Widgets.Where(w => w.Name == (string)NormalPalette.SortPrototype(19200)).FirstOrDefault<IGH_Widget>();
            if (active)
            {
                base.Image = (Image)NormalPalette.LoginPrototype();
                base.Text = (string)NormalPalette.SortPrototype(5658);
                // A redraw below happens only when the widget's visibility actually changes, while
                // the Refresh at the end of the method runs in every case.
                this.ApplyGreyPalette();
                base.Checked = true;
                // The state is saved in the host settings, and InitializeButton reads it back on the
                // next load. The value written here must match the one compared there for the
                // toggle to come back on.
                Instances.Settings.SetValue((string)NormalPalette.SortPrototype(492), (string)NormalPalette.SortPrototype(3736));
                if (iGH_Widget != null && iGH_Widget.Visible)
                {
                    iGH_Widget.Visible = false;
                    Instances.RedrawCanvas();
                }
            }
            else
            {
                base.Image = (Image)NormalPalette.VisitPrototype();
                base.Text = (string)prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(5888);
                // RestorePalette reads the registry again on every switch-off, so changes to the
                // stored values take effect the next time the scheme is turned off.
                this.RestorePalette();
                base.Checked = false;
                Instances.Settings.SetValue((string)NormalPalette.SortPrototype(492), (string)NormalPalette.SortPrototype(478));
                if (iGH_Widget != null && !iGH_Widget.Visible)
                {
                    iGH_Widget.Visible = true;
                    Instances.RedrawCanvas();
                }
            }
            Instances.ActiveCanvas.Refresh();
        }
        private void OnButtonMouseDown(object task, MouseEventArgs cfg)
        {
            // Only the left button toggles; right or middle presses leave the state and colours
            // unchanged, and the toggle fires on press rather than on release.
            if (cfg.Button == MouseButtons.Left)
            {
                // Checked is flipped here and then set again inside SetActive to the same
                // value, so the button state and the applied scheme never disagree.
                base.Checked = !base.Checked;
                this.SetActive(base.Checked);
            }
        }
        private void ApplyGreyPalette()
        {
            // The scheme is fill grey 200, edge grey 50 and text black, with both wires also
            // black; the argument order fill, edge, text matches how ReadSetting rebuilds styles
            // from values stored from Fill, Edge and Text.
            Color color = Color.FromArgb(255, 200, 200, 200);
            Color color2 = Color.FromArgb(255, 50, 50, 50);
            Color color3 = Color.FromArgb(255, 0, 0, 0);
            Color color4 = Color.FromArgb(255, 0, 0, 0);
            // One style object is shared by all five states, so normal, hidden, locked, warning
            // and error components are drawn alike while the scheme is on.
            GH_PaletteStyle gH_PaletteStyle = new GH_PaletteStyle(color, color2, color3);
            GH_Skin.palette_normal_standard = gH_PaletteStyle;
            GH_Skin.palette_hidden_standard = gH_PaletteStyle;
            GH_Skin.palette_locked_standard = gH_PaletteStyle;
            GH_Skin.palette_warning_standard = gH_PaletteStyle;
            GH_Skin.palette_error_standard = gH_PaletteStyle;
            GH_Skin.wire_default = color4;
            GH_Skin.wire_empty = color4;
        }
        private void RestorePalette()
        {
            this.ReadSetting();
            GH_Skin.palette_normal_standard = this.savedNormal;
            GH_Skin.palette_hidden_standard = this.savedHidden;
            GH_Skin.palette_locked_standard = this.savedLocked;
            GH_Skin.palette_warning_standard = this.savedWarning;
            GH_Skin.palette_error_standard = this.savedError;
            GH_Skin.wire_default = this.savedWireDefault;
            GH_Skin.wire_empty = this.savedWireEmpty;
        }
        private static Color ToColor(string name)
        {
            int argb;
            // WriteSetting stores Color.Name, which for an unnamed colour is its ARGB value in
            // hex; for example "ff323232" parses to 0xFF323232, giving alpha 255 and RGB 50,50,50.
            // Values above 0x7FFFFFFF become negative ints, and FromArgb reads them as the same
            // bits.
            if (int.TryParse(name, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
            {
                return Color.FromArgb(argb);
            }
            // Known colour names such as "Black" contain letters that are not hex digits, so they
            // fall through to this lookup by name.
            return Color.FromName(name);
        }
        /// <summary>
        /// If the key is absent, nothing is loaded and the backup fields keep whatever values they
        /// already hold. RestorePalette then applies those values as they are.
        /// </summary>
        public void ReadSetting()
        {
            // The key is opened read-only, and its path index is the same one WriteSetting uses,
            // so both methods address one key.
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6134).ToString());
            if (registryKey != null)
            {
                // Each GetValue has its own fallback, used when that single value is missing, so a
                // partly filled key still yields all seventeen colours; the value-name indices
                // match the ones WriteSetting writes.
                string normalFill = registryKey.GetValue(NormalPalette.SortPrototype(6226).ToString(), NormalPalette.SortPrototype(6250).ToString()).ToString();
                string normalEdge = registryKey.GetValue(NormalPalette.SortPrototype(6268).ToString(), NormalPalette.SortPrototype(6292).ToString()).ToString();
                string normalText = registryKey.GetValue(NormalPalette.SortPrototype(6310).ToString(), NormalPalette.SortPrototype(6334).ToString()).ToString();
                string hiddenFill = registryKey.GetValue(NormalPalette.SortPrototype(6352).ToString(), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6376).ToString()).ToString();
                string hiddenEdge = registryKey.GetValue(NormalPalette.SortPrototype(6394).ToString(), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6418).ToString()).ToString();
                string hiddenText = registryKey.GetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6436).ToString(), NormalPalette.SortPrototype(6334).ToString()).ToString();
                string lockedFill = registryKey.GetValue(NormalPalette.SortPrototype(6460).ToString(), NormalPalette.SortPrototype(6484).ToString()).ToString();
                string lockedEdge = registryKey.GetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6502).ToString(), NormalPalette.SortPrototype(6526).ToString()).ToString();
                string lockedText = registryKey.GetValue(NormalPalette.SortPrototype(6544).ToString(), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6568).ToString()).ToString();
                string warningFill = registryKey.GetValue(NormalPalette.SortPrototype(6586).ToString(), NormalPalette.SortPrototype(6612).ToString()).ToString();
                string warningEdge = registryKey.GetValue(NormalPalette.SortPrototype(6630).ToString(), NormalPalette.SortPrototype(6656).ToString()).ToString();
                string warningText = registryKey.GetValue(NormalPalette.SortPrototype(6674).ToString(), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6334).ToString()).ToString();
                string errorFill = registryKey.GetValue(NormalPalette.SortPrototype(6700).ToString(), NormalPalette.SortPrototype(6484).ToString()).ToString();
                string errorEdge = registryKey.GetValue(NormalPalette.SortPrototype(6722).ToString(), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6744).ToString()).ToString();
                string errorText = registryKey.GetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6762).ToString(), NormalPalette.SortPrototype(6334).ToString()).ToString();
                string wireDefault = registryKey.GetValue(NormalPalette.SortPrototype(6784).ToString(), NormalPalette.SortPrototype(6334).ToString()).ToString();
                string wireEmpty = registryKey.GetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6808).ToString(), prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6830).ToString()).ToString();
                // The key is closed before parsing, because ToColor needs only the strings already
                // read.
                registryKey.Close();
                // Each style is rebuilt from three strings in the order fill, edge, text, the same
                // order in which WriteSetting stores Fill, Edge and Text.
                this.savedNormal = new GH_PaletteStyle(NormalPalette.ToColor(normalFill), NormalPalette.ToColor(normalEdge), NormalPalette.ToColor(normalText));
                this.savedHidden = new GH_PaletteStyle(NormalPalette.ToColor(hiddenFill), NormalPalette.ToColor(hiddenEdge), NormalPalette.ToColor(hiddenText));
                this.savedLocked = new GH_PaletteStyle(NormalPalette.ToColor(lockedFill), NormalPalette.ToColor(lockedEdge), NormalPalette.ToColor(lockedText));
                this.savedWarning = new GH_PaletteStyle(NormalPalette.ToColor(warningFill), NormalPalette.ToColor(warningEdge), NormalPalette.ToColor(warningText));
                this.savedError = new GH_PaletteStyle(NormalPalette.ToColor(errorFill), NormalPalette.ToColor(errorEdge), NormalPalette.ToColor(errorText));
                this.savedWireDefault = NormalPalette.ToColor(wireDefault);
                this.savedWireEmpty = NormalPalette.ToColor(wireEmpty);
            }
        }
        public void WriteSetting()
        {
            // Colours are written only when the key does not exist yet, so the first run captures
            // the skin as it then is, and later runs leave the stored set untouched even if the
            // skin has since changed.
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(NormalPalette.SortPrototype(6134).ToString());
            if (registryKey == null)
            {
                registryKey = Registry.CurrentUser.CreateSubKey(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6134).ToString());
                // Colours are stored as their Name strings, which ToColor later turns back into
                // colours by hex or by name.
                registryKey.SetValue(NormalPalette.SortPrototype(6226).ToString(), GH_Skin.palette_normal_standard.Fill.Name, RegistryValueKind.String);
                registryKey.SetValue(NormalPalette.SortPrototype(6268).ToString(), GH_Skin.palette_normal_standard.Edge.Name, RegistryValueKind.String);
                registryKey.SetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6310).ToString(), GH_Skin.palette_normal_standard.Text.Name, RegistryValueKind.String);
                registryKey.SetValue(NormalPalette.SortPrototype(6352).ToString(), GH_Skin.palette_hidden_standard.Fill.Name, RegistryValueKind.String);
                registryKey.SetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6394).ToString(), GH_Skin.palette_hidden_standard.Edge.Name, RegistryValueKind.String);
                registryKey.SetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6436).ToString(), GH_Skin.palette_hidden_standard.Text.Name, RegistryValueKind.String);
                registryKey.SetValue(NormalPalette.SortPrototype(6460).ToString(), GH_Skin.palette_locked_standard.Fill.Name, RegistryValueKind.String);
                registryKey.SetValue(NormalPalette.SortPrototype(6502).ToString(), GH_Skin.palette_locked_standard.Edge.Name, RegistryValueKind.String);
                registryKey.SetValue(NormalPalette.SortPrototype(6544).ToString(), GH_Skin.palette_locked_standard.Text.Name, RegistryValueKind.String);
                registryKey.SetValue(NormalPalette.SortPrototype(6586).ToString(), GH_Skin.palette_warning_standard.Fill.Name, RegistryValueKind.String);
                registryKey.SetValue(NormalPalette.SortPrototype(6630).ToString(), GH_Skin.palette_warning_standard.Edge.Name, RegistryValueKind.String);
                registryKey.SetValue(NormalPalette.SortPrototype(6674).ToString(), GH_Skin.palette_warning_standard.Text.Name, RegistryValueKind.String);
                registryKey.SetValue(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(6700).ToString(), GH_Skin.palette_error_standard.Fill.Name, RegistryValueKind.String);
                registryKey.SetValue(NormalPalette.SortPrototype(6722).ToString(), GH_Skin.palette_error_standard.Edge.Name, RegistryValueKind.String);
                registryKey.SetValue(NormalPalette.SortPrototype(6762).ToString(), GH_Skin.palette_error_standard.Text.Name, RegistryValueKind.String);
                registryKey.SetValue(NormalPalette.SortPrototype(6784).ToString(), GH_Skin.wire_default.Name, RegistryValueKind.String);
                registryKey.SetValue(NormalPalette.SortPrototype(6808).ToString(), GH_Skin.wire_empty.Name, RegistryValueKind.String);
            }
            // This closes either the existing key opened above or the one just created.
            registryKey.Close();
        }
        /// <summary>
        /// Called first in the constructor, ahead of every string lookup the instance makes.
        /// </summary>
        internal static void GetPrototype()
        {
            PrinterWriterItem.CloneCallback();
        }
        /// <summary>
        /// The index is passed unchanged to VisitAuthentication, so going through here or calling
        /// VisitAuthentication directly with the same index gives the same lookup.
        /// </summary>
        internal static object SortPrototype(int res_Ptr)
        {
            return global::prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(res_Ptr);
        }
        /// <summary>
        /// Returns the resource image SetActive shows while the grey scheme is on.
        /// </summary>
        internal static object LoginPrototype()
        {
            return prisaTor_Res.prisaTor_WhitePaletteOn;
        }
        /// <summary>
        /// Returns the resource image SetActive shows while the grey scheme is off.
        /// </summary>
        internal static object VisitPrototype()
        {
            return prisaTor_Res.prisaTor_WhitePaletteOff;
        }
        internal static void SetupPrototype()
        {
            // Called first from the static constructor, and it uses the same deserializer class
            // whose VisitAuthentication supplies every string used here.
            global::prisaTor.Serialization.WrapperAdapterDeSerializer.PopAuthentication();
        }
        internal static void CollectPrototype()
        {
            // Called second from the static constructor, after SetupPrototype.
            MappingList.kLjw4iIsCLsZtxc4lksN0j();
        }
    }
}
