using System.Windows.Forms;

namespace prisaTor.ZalveTor
{
    public partial class HideReferenceObject
    {
        /// <summary>
        /// A left click toggles the button; any other button is ignored.
        /// </summary>
        private void OnButtonMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.Checked = !this.Checked;
            }
        }
    }
}
