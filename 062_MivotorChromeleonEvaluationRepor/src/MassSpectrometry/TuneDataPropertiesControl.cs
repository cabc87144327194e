/*
 * Edits the tune-data parameters of a report formula. A numeric box picks a data set number, and a
 * combo box picks a field label taken from the header items of the injection's first MS raw item.
 * GetValues keeps the parameter object, FillControls loads it into the controls, and the change
 * handlers write each edit back to it, with the field name stored quoted. UpdateFields shows the
 * field list only while tune data is known and the data set number does not exceed its entry
 * count.
 */
using System.Windows.Forms;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Editor;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
    public partial class TuneDataPropertiesControl : BaseParameterEditorControl
    {
        public TuneDataPropertiesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stripped from both ends of each header label, so a label "Voltage:" is listed as
        /// "Voltage".
        /// </summary>
        readonly char[] m_TrimChars = new[] { ' ', ':' };

        TuneDataParameters m_Parameters;

        ITuneData m_TuneData;

        protected override void GetValues(Mivotor.Common.ReportFormula.Categories.IParameterContainer parameters)
        {
            m_Parameters = (TuneDataParameters)parameters;
        }


        protected override void FillControls(Mivotor.Common.ReportFormula.Categories.IParameterContainer parameters)
        {
            UpdateFields();
            var param = (TuneDataParameters)parameters;
            // A value of zero or less is not copied, because the box accepts nothing below 1.
            if (param.DataSetNumber > 0)
                numericUpDown_DataSetNumber.Value = param.DataSetNumber;

            this.comboBoxAdv_AvailableFields.Text = StringHelper.Unquote(param.TuneDataField);
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            var injection = ParameterEditorControlUtilities.TryGetInjection(Context);
            // Emptying the list makes the next UpdateFields rebuild it from the new tune data;
            // without an injection, the earlier tune data is kept.
            if (injection != null && injection.MSRawItems.Count > 0)
            {
                m_TuneData = injection.MSRawItems[0].GetTuneData();
                comboBoxAdv_AvailableFields.Items.Clear();
            }
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            // When no field is stored yet, the current combo box text is saved as the field when
            // the control is validated.
            if (m_Parameters != null && string.IsNullOrEmpty(StringHelper.Unquote(m_Parameters.TuneDataField)))
            {
                m_Parameters.TuneDataField = StringHelper.Quote(this.comboBoxAdv_AvailableFields.Text);
            }
        }

        void OnNumericUpDown_DataSetNumber_ValueChanged(object sender, System.EventArgs e)
        {
            UpdateFields();
            if (m_Parameters != null)
            {
                m_Parameters.DataSetNumber = (int)numericUpDown_DataSetNumber.Value;
            }
        }
        void OnComboBox_AvailableFields_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_Parameters != null)
            {
                m_Parameters.TuneDataField = StringHelper.Quote(comboBoxAdv_AvailableFields.Text);
            }
        }


        void UpdateFields()
        {
            // Clearing or refilling the items can change Text, so the loaded or typed text is
            // restored on every path out.
            var oldText = comboBoxAdv_AvailableFields.Text;
            if (m_TuneData == null ||
                numericUpDown_DataSetNumber.Value > m_TuneData.Entries.Count())
            {
                comboBoxAdv_AvailableFields.Items.Clear();
                comboBoxAdv_AvailableFields.Text = oldText;
                return;
            }
            // The list is built once per tune data, from the header items rather than the selected
            // entry. Labels that occur more than once are left out entirely, so labels A, B, A
            // give only B.
            if (comboBoxAdv_AvailableFields.Items.Count == 0)
            {
                var strings = new List<string>();
                for (int i = 0; i < m_TuneData.HeaderItems.Length; i++)
                {
                    if (m_TuneData.HeaderItems[i] != null && m_TuneData.HeaderItems.Count(item => (item != null && item.Label == m_TuneData.HeaderItems[i].Label)) == 1)
                    {
                        var str = m_TuneData.HeaderItems[i].Label.Trim(m_TrimChars);
                        strings.Add(str);
                    }
                }
                strings.Sort();
                comboBoxAdv_AvailableFields.Items.AddRange(strings.ToArray());
            }
            comboBoxAdv_AvailableFields.Text = oldText;
        }
    }
}
