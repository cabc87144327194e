/*
 * A small editor for picking a mass spectrum value: a drop-down chooses intensity or mass index,
 * and a number box gives the 1-based ordinal. Both properties that expose the choice read and
 * write the same drop-down index, and any edit, whether by the user or through a setter, raises
 * ValueChanged.
 */
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum
{
    /// <summary>
    /// Edits how a mass spectrum value is picked: by intensity or by mass index, and the ordinal (1 = first).
    /// </summary>
    internal class ComputeValuePropertiesControl : UserControl
    {
        private readonly ComboBox m_TypeComboBox;
        private readonly NumericUpDown m_OrdinalUpDown;

        public ComputeValuePropertiesControl()
        {
            var typeLabel = new Label { Text = MassSpectrumResources.PARAMETER_VALUE_TYPE, AutoSize = true, Left = 0, Top = 4 };
            m_TypeComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 120, Top = 0, Width = 150 };
            m_TypeComboBox.Items.Add(MassSpectrumResources.CHOICE_VALUE_TYPE_INTENSITY);
            m_TypeComboBox.Items.Add(MassSpectrumResources.CHOICE_VALUE_TYPE_MASS_INDEX);
            // Item order is the mapping the properties rely on: index 0 is intensity, index 1 is
            // mass index.
            m_TypeComboBox.SelectedIndex = 0;
            var ordinalLabel = new Label { Text = MassSpectrumResources.PARAMETER_NUMBER, AutoSize = true, Left = 0, Top = 32 };
            // The ordinal cannot go below 1, so it is always a valid 1-based position.
            m_OrdinalUpDown = new NumericUpDown { Minimum = 1, Maximum = int.MaxValue, Value = 1, Left = 120, Top = 28, Width = 80 };
            Controls.Add(typeLabel);
            Controls.Add(m_TypeComboBox);
            Controls.Add(ordinalLabel);
            Controls.Add(m_OrdinalUpDown);
            Height = 56;
            Width = 280;
            // Setting a property in code also raises ValueChanged whenever the control's value
            // actually changes.
            m_TypeComboBox.SelectedIndexChanged += (sender, e) => OnValueChanged();
            m_OrdinalUpDown.ValueChanged += (sender, e) => OnValueChanged();
        }

        /// <summary>Raised when the type or the ordinal changed.</summary>
        public event EventHandler ValueChanged;

        /// <summary>The value type: <see cref="ComputeValueType.Intensity"/> or <see cref="ComputeValueType.MassIndex"/>.</summary>
        public ComputeValueType ValueType
        {
            // Any index other than 1 reads as Intensity.
            get { return m_TypeComboBox.SelectedIndex == 1 ? ComputeValueType.MassIndex : ComputeValueType.Intensity; }
            set { m_TypeComboBox.SelectedIndex = value == ComputeValueType.MassIndex ? 1 : 0; }
        }

        /// <summary>The same choice, for the mass variables.</summary>
        public MassComputeValueType MassComputeValueType
        {
            get { return m_TypeComboBox.SelectedIndex == 1 ? MassComputeValueType.MassIndex : MassComputeValueType.Intensity; }
            set { m_TypeComboBox.SelectedIndex = value == MassComputeValueType.MassIndex ? 1 : 0; }
        }

        /// <summary>The ordinal, starting at 1.</summary>
        public int ValueOrdinal
        {
            get { return (int)m_OrdinalUpDown.Value; }
            // The value is clamped into 1..int.MaxValue so that out-of-range input does not throw;
            // for example 0 becomes 1.
            set { m_OrdinalUpDown.Value = Math.Max(m_OrdinalUpDown.Minimum, Math.Min(m_OrdinalUpDown.Maximum, value)); }
        }

        private void OnValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
