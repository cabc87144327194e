/*
 * Shows a fixed-size dialog that lists every template of a collection; a null collection gives an
 * empty list. The caller shows it, and after OK reads SelectedTemplate. OK stays disabled until an
 * item is selected, and Enter and Escape act as OK and Cancel through AcceptButton and
 * CancelButton. Both buttons close the dialog by setting DialogResult. Setting SelectedTemplate
 * beforehand preselects a template, which also enables OK through the selection handler.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting
{
    /// <summary>Lets the user pick one result charting template of a collection (by its name).</summary>
    public class ResultChartingTemplatesDialog : Form
    {
        private readonly ListBox m_Templates;

        public ResultChartingTemplatesDialog(ResultChartingTemplateCollection templates)
        {
            Text = "Result Chart Templates";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 240);

            // DisplayMember makes each row show the template's Name property, while the item
            // itself stays the template object.
            m_Templates = new ListBox { Location = new Point(8, 8), Size = new Size(284, 190), DisplayMember = "Name" };
            if (templates != null)
            {
                foreach (ResultChartingTemplate template in templates)
                {
                    m_Templates.Items.Add(template);
                }
            }
            var ok = new Button { Text = "OK", Location = new Point(136, 206), Size = new Size(75, 25), DialogResult = DialogResult.OK, Enabled = false };
            var cancel = new Button { Text = "Cancel", Location = new Point(217, 206), Size = new Size(75, 25), DialogResult = DialogResult.Cancel };
            m_Templates.SelectedIndexChanged += (sender, e) => ok.Enabled = m_Templates.SelectedItem != null;
            Controls.AddRange(new Control[] { m_Templates, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>The template selected; null while none is.</summary>
        public ResultChartingTemplate SelectedTemplate
        {
            get { return m_Templates.SelectedItem as ResultChartingTemplate; }
            set { m_Templates.SelectedItem = value; }
        }
    }
}
