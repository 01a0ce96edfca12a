// Stand-in for the Grasshopper host: the tool windows the editor keeps with it.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Grasshopper.GUI
{
    public partial class GH_DocumentEditor
    {
        GH_FormShepard m_formShepard;

        public GH_FormShepard FormShepard => m_formShepard ?? (m_formShepard = new GH_FormShepard());
    }

    /// <summary>The tool windows open over the editor; a window leaves when it closes.</summary>
    public class GH_FormShepard
    {
        readonly List<Form> m_forms = new List<Form>();

        public void AddForm(Form form)
        {
            if (m_forms.Contains(form)) return;
            m_forms.Add(form);
            form.FormClosed += (s, e) => m_forms.Remove(form);
        }
    }
}
