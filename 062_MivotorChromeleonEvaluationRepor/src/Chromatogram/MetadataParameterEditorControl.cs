/*
 * Edits the Name of MetadataParameters with an editable combo box. FillControls puts the stored
 * name into the box, GetValues writes the box text back, and OnContextChanged refills the choices
 * from the chromatogram of the current context.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    /// <summary>
    /// Editor of the metadata item of <see cref="MetadataParameters"/>: the short names of the metadata items of the
    /// chromatogram of the context to choose from; a name can also be typed.
    /// </summary>
    internal class MetadataParameterEditorControl : BaseParameterEditorControl
    {
        private readonly ComboBox m_NameComboBox;

        public MetadataParameterEditorControl()
        {
            var label = new Label { Text = "Metadata item", AutoSize = true, Location = new Point(0, 3) };
            m_NameComboBox = new ComboBox { Location = new Point(100, 0), Width = 200, DropDownStyle = ComboBoxStyle.DropDown };
            Controls.AddRange(new Control[] { label, m_NameComboBox });
            Size = new Size(310, 24);
            // This call comes after the controls are added, so the combo box already exists when
            // handlers are attached.
            AttachEventHandlerToControls();
        }

        protected override void FillControls(IParameterContainer parameters)
        {
            // The cast expects MetadataParameters, and any other container type throws
            // InvalidCastException.
            m_NameComboBox.Text = ((MetadataParameters) parameters).Name;
        }

        protected override void GetValues(IParameterContainer parameters)
        {
            ((MetadataParameters) parameters).Name = m_NameComboBox.Text;
        }

        protected override void OnContextChanged()
        {
            // The text is saved before Clear and restored after the refill, so a typed or stored
            // name survives even when the new chromatogram lacks it. Without a chromatogram,
            // signal reader or metadata, the list stays empty.
            string name = m_NameComboBox.Text;
            m_NameComboBox.Items.Clear();
            var chromatogram = ParameterEditorControlUtilities.TryGetChromatogram(Context);
            if (chromatogram != null && chromatogram.SignalReader != null && chromatogram.SignalReader.Metadata != null)
            {
                m_NameComboBox.Items.AddRange(chromatogram.SignalReader.Metadata.MetadataItems.Select(i => (object) i.ShortName).ToArray());
            }
            m_NameComboBox.Text = name;
        }
    }
}
