using System;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    /// <summary>
    /// Control used to configure a re-injection action.
    /// </summary>
    public partial class ReInjectActionControl : ActionControl
    {
        /// <summary>
        /// The re-injection action edited by this control.
        /// </summary>
        private ReInjectAction Action
        {
            // This is null when the base holds an action that is not a ReInjectAction, and every
            // handler below would then throw.
            get { return m_Action as ReInjectAction; }
        }

        /// <summary>
        /// Creates a control for a new re-injection action.
        /// </summary>
        public ReInjectActionControl()
            : base(new ReInjectAction(), true)
        {
            InitializeComponent();
            SetUpControl();
        }

        /// <summary>
        /// Creates a control for an existing action.
        /// </summary>
        /// <param name="baseAction">The action to edit.</param>
        public ReInjectActionControl(IRCAction baseAction)
            : base(baseAction, false)
        {
            InitializeComponent();
            SetUpControl();
        }

        /// <summary>
        /// Initializes the controls from the current action.
        /// </summary>
        private void SetUpControl()
        {
            m_rbaSingleInjection.Checked = Action.ReinjectionType == IRCReinjectionType.RepeatCurrentInjection;
            m_rbaEntireSequence.Checked = Action.ReinjectionType == IRCReinjectionType.RepeatCompletedInjections;
            // Index 0 of the previous list means the previous block, and 1 means the previous
            // injection; the handlers use the same mapping.
            m_cbaPrevious.SelectedIndex = Action.ReinjectionType == IRCReinjectionType.RepeatFromMostRecentInjection ? 1 : 0;
            m_rbaFirstPrev.Checked = Action.ReinjectionType == IRCReinjectionType.RepeatFromMostRecentBlock || Action.ReinjectionType == IRCReinjectionType.RepeatFromMostRecentInjection;
            m_cbaPrevious.Enabled = m_cbaInjectionType.Enabled = m_rbaFirstPrev.Checked;

            TypeConverter converter = TypeDescriptor.GetConverter(typeof(SampleType));
            // Unassigned is left out of the list, so the item indices follow the enum order only
            // if Unassigned is not ahead of the listed values.
            foreach (Enum value in Enum.GetValues(typeof(SampleType)).Cast<Enum>().Where(value => (SampleType)value != SampleType.UnknownEnumValue))
            {
                m_cbaInjectionType.Items.Add(converter.ConvertToString(value));
            }
            // The enum value is used directly as the list index, so it must line up with the
            // filtered item order; a value past the end of the list would throw.
            m_cbaInjectionType.SelectedIndex = (int)Action.SampleType;
            // The spinner only accepts 1 to 9999, so a stored count outside that range makes this
            // assignment throw.
            m_nudInjections.Value = Action.NumberOfReInjections;
        }

        /// <summary>
        /// All three radio buttons share this handler, and the first checked one in this order sets
        /// the type.
        /// </summary>
        private void m_rba_CheckChanged(object sender, EventArgs e)
        {
            if (m_rbaSingleInjection.Checked)
            {
                Action.ReinjectionType = IRCReinjectionType.RepeatCurrentInjection;
                m_cbaPrevious.Enabled = m_cbaInjectionType.Enabled = false;
                return;
            }
            if (m_rbaEntireSequence.Checked)
            {
                Action.ReinjectionType = IRCReinjectionType.RepeatCompletedInjections;
                m_cbaPrevious.Enabled = m_cbaInjectionType.Enabled = false;
                return;
            }
            if (m_rbaFirstPrev.Checked)
            {
                Action.ReinjectionType = m_cbaPrevious.SelectedIndex == 0 ? IRCReinjectionType.RepeatFromMostRecentBlock : IRCReinjectionType.RepeatFromMostRecentInjection;
                m_cbaPrevious.Enabled = m_cbaInjectionType.Enabled = true;
            }
        }

        private void m_cbaPrevious_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This also runs when the index is set in SetUpControl, so the block or injection type
            // is written only while the previous radio button is selected.
            if (m_rbaFirstPrev.Checked)
            {
                Action.ReinjectionType = m_cbaPrevious.SelectedIndex == 0 ? IRCReinjectionType.RepeatFromMostRecentBlock : IRCReinjectionType.RepeatFromMostRecentInjection;
            }
        }

        private void m_cbaInjectionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(SampleType));
            // The combo's display string is converted back to the enum, so the text shown must
            // round-trip through the same converter.
            object value = converter.ConvertFromString(m_cbaInjectionType.SelectedItem as string);
            if (value != null)
            {
                Action.SampleType = (SampleType)value;
            }
        }

        private void m_nudInjections_ValueChanged(object sender, EventArgs e)
        {
            Action.NumberOfReInjections = (int)m_nudInjections.Value;
        }

        /// <summary>
        /// Cancels validation if any child control fails to validate.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            // Validation is cancelled when any child control fails to validate, regardless of what
            // the base set.
            e.Cancel = !ValidateChildren();
        }
    }
}
