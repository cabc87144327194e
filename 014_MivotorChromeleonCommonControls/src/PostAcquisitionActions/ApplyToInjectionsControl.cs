/*
 * A panel where the user picks which injections an action applies to (current, selected, all, or
 * all of one sample type), an injection type and whether an existing channel is overwritten. On
 * Load it resets every choice to a default and fills the type list. The combo box is enabled only
 * while the Type button is checked. The getters read the inner controls live, and the two events
 * pass subscriptions straight through to those controls.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.CommonControls;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    public partial class ApplyToInjectionsControl : UserControl
    {
        public ApplyToInjectionsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The buttons are checked in a fixed order and the first checked one wins. If none is
        /// checked, as can happen before Load has run SetUpControl, the result falls back to
        /// ToCurrent.
        /// </summary>
        public Mivotor.Chromeleon.Data.Common.ApplyInjectionResponse ApplyAction
        {
            get
            {
                if (m_rbaCurrent.Checked)
                    return Mivotor.Chromeleon.Data.Common.ApplyInjectionResponse.ToCurrent;

                if (m_rbaSelected.Checked)
                    return Mivotor.Chromeleon.Data.Common.ApplyInjectionResponse.ToSelected;

                if (m_rbaAll.Checked)
                    return Mivotor.Chromeleon.Data.Common.ApplyInjectionResponse.ToAll;
                
                if (m_rbaType.Checked)
                    return Mivotor.Chromeleon.Data.Common.ApplyInjectionResponse.ToType;

                return Mivotor.Chromeleon.Data.Common.ApplyInjectionResponse.ToCurrent;
            }
        }

        public SampleType InjectionType
        {
            get
            {
                var converter = TypeDescriptor.GetConverter(typeof(SampleType));
                var text = m_cbaInjType.SelectedItem as string;
                // The list text is turned back into an enum through the same TypeDescriptor
                // converter that SetUpControl used to fill the list, so both sides must keep using
                // it. With no selection, the result is Unknown.
                var value = text == null ? null : converter.ConvertFromString(text);
                if (value != null)
                    return (SampleType)value;

                return SampleType.Unknown;
            }
        }
        
        public bool OverwriteChannel
        {
            get { return m_cbOverwriteChannel.Checked; }
        }

        /// <summary>
        /// Subscriptions are forwarded to the inner checkbox, so handlers receive the checkbox as
        /// sender, not this control.
        /// </summary>
        public event EventHandler OverwriteChannelCheckedChanged
        {
            add { m_cbOverwriteChannel.CheckedChanged += value; }
            remove { m_cbOverwriteChannel.CheckedChanged -= value; }
        }

        /// <summary>
        /// One handler is attached to all four buttons and the sender is the button that changed.
        /// The remove accessor must mirror add exactly, or some buttons keep the handler.
        /// </summary>
        public event EventHandler ApplyToInjectionCheckedChanged
        {
            add
            {
                m_rbaAll.CheckChanged += value;
                m_rbaCurrent.CheckChanged += value;
                m_rbaSelected.CheckChanged += value;
                m_rbaType.CheckChanged += value;
            }
            remove
            {
                m_rbaAll.CheckChanged -= value;
                m_rbaCurrent.CheckChanged -= value;
                m_rbaSelected.CheckChanged -= value;
                m_rbaType.CheckChanged -= value;
            }
        }

        #region Event Handlers
        private void OnApplyToInjectionsLoad(object sender, EventArgs e)
        {
            SetUpControl();
        }

        private void OnTypeButtonCheckChanged(object sender, EventArgs e)
        {
            // Wired to the Type button's CheckChanged in the designer.
            m_cbaInjType.Enabled = m_rbaType.Checked;
        }

        private void SetUpControl()
        {
            m_rbaCurrent.Checked = true;
            m_cbaInjType.Enabled = false;
            var converter = TypeDescriptor.GetConverter(typeof(SampleType));
            // Unknown is left out of the list, so InjectionType returns Unknown only when nothing
            // is selected or the text fails to convert.
            foreach (var val in Enum.GetValues(typeof(SampleType)).Cast<Enum>().Where(value => (SampleType) value != SampleType.Unknown))
                m_cbaInjType.Items.Add(converter.ConvertToString(val));

            // Sample is the default pick. This matches a list entry because its string comes from
            // the same converter.
            m_cbaInjType.SelectedItem = converter.ConvertToString(SampleType.Sample);

            m_cbOverwriteChannel.Checked = false;
        }
        #endregion
    }
}
