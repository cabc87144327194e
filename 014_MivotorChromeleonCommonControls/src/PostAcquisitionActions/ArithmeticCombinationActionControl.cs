/*
 * Edits an ArithmeticProcessingAction that combines an original channel (A) with a second channel
 * (B). B is either a named channel of the current sample or a fixed sample's channel picked by URL
 * in an object picker. The constructors run InitializeComponent and then SetUpControl, which
 * copies the action's values into the widgets. After that, each event handler writes the edit back
 * into Action and into the base-class fields OriginalChannel and SecondChannel, then reruns
 * NewChannelNameProposal and the validators. The result name is proposed automatically until a
 * change to it comes from somewhere other than the proposal itself. The current-sample combo gets
 * its items only through SetChannelList, and it raises GetActionChannelList when entered or
 * dropped down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

using Mivotor.Common;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    /// <summary>
    /// User control for editing an arithmetic processing action
    /// </summary>
    public sealed partial class ArithmeticCombinationActionControl : ChannelActionControl, IOriginalChannelHelper
    {
        /// <summary>
        /// Returns the underlying action
        /// </summary>
        public new ArithmeticProcessingAction Action
        { get { return m_Action as ArithmeticProcessingAction; } }

        /// <summary>
        /// Returns OriginalChannelControl
        /// </summary>
        public OriginalChannelControl OriginalChannelControl
        { get { return m_OriginalChannelControl; } }

        #region Fields

        /// <summary>
        /// True only while NewChannelNameProposal writes the result text box.
        /// OnResultChannelNameChanged reads it to tell that write apart from any other change to
        /// the box.
        /// </summary>
        private bool m_UpdatingChannelName = false;
        /// <summary>
        /// Set true by the first result-name change that the proposal did not make, and never
        /// cleared in this class. From then on NewChannelNameProposal does nothing for the life of
        /// the control.
        /// </summary>
        private bool m_CustomChannelName = false;

        #endregion


        #region public Properteys

        /// <summary>
        /// Returns the predecessor channel
        /// </summary>
        private string ConciseFixedSampleAndChannel
        {
            get
            {
                // Returning an empty string keeps null out of the text box and out of the name
                // proposal.
                if (Action.FixedSampleAndChannel == null)
                    return string.Empty;
                return ParseChannelName(Action.FixedSampleAndChannel);
            }
        }
        /// <summary>
        /// Turns a channel URL into a short "Parent_Name" label when ItemCache resolves it to an
        /// ISignal. For example, signal "S1" under parent "Run" gives "Run_S1", and under a parent
        /// with an empty name it gives "S1". In every other case the input comes back unchanged:
        /// empty input, an uncached item, a non-signal item or a malformed URI.
        /// </summary>
        private string ParseChannelName(string url)
        {
            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    // The Uri constructor throws UriFormatException for text that is not an
                    // absolute URI; the catch below returns such text unchanged.
                    Uri uri = new Uri(url);
                    if (ItemCache.Exists(uri))
                    {
                        object item = ItemCache.GetItem(uri);
                        ISignal isignal = item as ISignal;
                        if (null != isignal)
                        {
                            string destinationStr = string.Empty;
                            if (!string.IsNullOrEmpty(isignal.Parent.Name))
                                destinationStr = isignal.Parent.Name + "_";
                            destinationStr += isignal.Name;
                            return destinationStr;
                        }
                    }
                }
                return url;
            }
            catch (UriFormatException)
            { return url; }
        }

        /// <summary>
        /// Returns true, if the fixed channel name is valid
        /// </summary>
        public bool FixedChannelNameValid
        { get { return ValidateFixedSampleChannel(); } }

        #endregion

        #region Constructor + Init

        /// <summary>
        /// Constructs an instance of this controle
        /// </summary>
        public ArithmeticCombinationActionControl()
            : base(new ArithmeticProcessingAction(), true)
        {
            // InitializeComponent must come first, because SetUpControl writes into the controls
            // it creates.
            this.InitializeComponent();
            this.SetUpControl();
        }
        /// <summary>
        /// Constructs an instance of this control
        /// </summary>
        /// <param name="baseAction">Base action of the control</param>
        public ArithmeticCombinationActionControl(IRCAction baseAction)
            : base(baseAction, false)
        {
            this.InitializeComponent();
            this.SetUpControl();
        }

        /// <summary>
        /// Loads Action into the widgets. Many of these assignments raise change events wired in
        /// the designer. Those handlers compare against Action before acting, so loading an
        /// unchanged value does not write it back or trigger a proposal.
        /// </summary>
        private void SetUpControl()
        {
            // Assign super class fields
            ResultChannelTextBox = m_tbResultChannel;
            // The manual-step flag and the original channel come from the base class and the
            // action, and are passed down to the embedded channel control.
            m_OriginalChannelControl.IsManualStep = this.m_IsManualStep;
            m_OriginalChannelControl.OriginalChannel = Action.OriginalChannel;
            OriginalChannel = Action.OriginalChannel;
            // Assign control fields
            m_tbFactorA.Text = Action.FactorA.ToString(CultureInfo.InvariantCulture);

            // Assign checkbox field
            m_rbaCurrentSample.Checked = Action.CurrentSampleSelected;
            // Both radio buttons are set explicitly, so the checked state always matches
            // CurrentSampleSelected.
            m_rbaFixedSample.Checked = !Action.CurrentSampleSelected;
            m_cbaCurrentSampleChannel.Text = Action.CurrentSampleChannel;
            m_tbFixedSampleChannel.Text = ConciseFixedSampleAndChannel;
            m_btnBrowse.Enabled = !Action.CurrentSampleSelected;
            CheckAgainstUrl = !Action.CurrentSampleSelected;
            // SecondChannel holds the full URL in fixed-sample mode and a plain channel name in
            // current-sample mode; CheckAgainstUrl says which one it is.
            SecondChannel = (CheckAgainstUrl) ? Action.FixedSampleAndChannel : Action.CurrentSampleChannel;
            // The box shows the concise name, while the tooltip keeps the full URL visible.
            toolTip1.SetToolTip(m_tbFixedSampleChannel, Action.FixedSampleAndChannel);

            m_tbFactorB.Text = Action.FactorB.ToString(CultureInfo.InvariantCulture);

            // Assign combobox field
            if (m_cbaOperation.Items.Count == 0)
            {
                // The items are added only once. Their order must match the numeric values of
                // ArithmeticOperation, because the selected index is cast to and from that enum
                // here and in m_cbaOperation_SelectedIndexChanged.
                m_cbaOperation.Items.AddRange(new object[] { "A+B", "A-B", "A*B", "A/B", "B/A" });
            }
            m_cbaOperation.SelectedIndex = (int)Action.Operation;

            // Assign result field
            m_tbResultChannel.Text = Action.ResultChannel;

            // Forwards the embedded control's channel-list request as this control's
            // GetActionChannelList. SetUpControl runs only from the constructors, so each instance
            // subscribes once.
            m_OriginalChannelControl.GetChannelList += OnGetChannelList;
        }

        #endregion

        #region Event Handler

        private void OnOriginalChannelNameChanged(object sender, EventArgs e)
        {
            // An ordinal compare of the two values; only a real change updates the action, the
            // base field and the proposal.
            if (string.CompareOrdinal(Action.OriginalChannel.Value, m_OriginalChannelControl.OriginalChannel.Value) != 0)
            {
                Action.OriginalChannel = m_OriginalChannelControl.OriginalChannel;
                OriginalChannel = Action.OriginalChannel;
                NewChannelNameProposal();
            }
        }

        /// <summary>
        /// Called the result channel name is changed
        /// </summary>
        private void OnResultChannelNameChanged(object sender, EventArgs e)
        {
            // Validation runs on every change, including changes made by the proposal. Only the
            // custom flag depends on who made the change.
            ValidateResultChannelName();
            if (!m_UpdatingChannelName)
            {
                m_CustomChannelName = true;
            }
            // A fresh StringValue built from the box text replaces the action's result channel on
            // each keystroke.
            StringValue resultChannel = new StringValue();
            resultChannel.Value = m_tbResultChannel.Text;
            Action.ResultChannel = resultChannel;
        }

        /// <summary>
        /// Called if the current sample channel is changed
        /// </summary>
        private void OnCurrentSampleChannelChanged(object sender, EventArgs e)
        {
            // This guard makes the assignments in SetUpControl and on Load harmless when they
            // repeat the stored name. A real change reruns all three validators, because the mode
            // and the names bear on each one.
            if (string.Compare(Action.CurrentSampleChannel, m_cbaCurrentSampleChannel.Text) != 0)
            {
                StringValue currentSampleChannel = new StringValue();
                currentSampleChannel.Value = m_cbaCurrentSampleChannel.Text;
                Action.CurrentSampleChannel = currentSampleChannel;
                SecondChannel = Action.CurrentSampleChannel;
                NewChannelNameProposal();
                ValidateCurrentSampleChannel();
                ValidateFixedSampleChannel();
                ValidateResultChannelName();
            }
        }

        /// <summary>
        /// Called if the operation text is changed
        /// </summary>
        private void OnOperationChanged(object sender, EventArgs e)
        {
            // Runs on every text change of the operation box, without comparing against Action.
            // The proposal reads Action.Operation, which the SelectedIndexChanged handler updates.
            NewChannelNameProposal();
        }
        /// <summary>
        /// Called if one of the radio buttons is switched
        /// </summary>
        private void OnCurrentSampleCheckChanged(object sender, EventArgs e)
        {
            // Only the current-sample button is wired to this handler, so its Checked state alone
            // decides between the two modes.
            if (Action.CurrentSampleSelected != m_rbaCurrentSample.Checked)
            {
                Action.CurrentSampleSelected = m_rbaCurrentSample.Checked;
                CheckAgainstUrl = !Action.CurrentSampleSelected;

                // Only the input for the active mode is enabled, and SecondChannel switches
                // between a channel name and a URL to match.
                if (Action.CurrentSampleSelected)
                {
                    m_cbaCurrentSampleChannel.Enabled = true;
                    m_tbFixedSampleChannel.Enabled = false;
                    m_btnBrowse.Enabled = false;
                    SecondChannel = Action.CurrentSampleChannel;
                }
                else
                {
                    m_cbaCurrentSampleChannel.Enabled = false;
                    m_tbFixedSampleChannel.Enabled = true;
                    m_btnBrowse.Enabled = true;
                    SecondChannel = Action.FixedSampleAndChannel;
                }
                // Switching mode changes operand B, so the proposal is rebuilt and every validator
                // reruns.
                NewChannelNameProposal();
                ValidateCurrentSampleChannel();
                ValidateFixedSampleChannel();
                ValidateResultChannelName();
            }
        }
        /// <summary>
        /// Called if the channel A factor field is validated
        /// </summary>
        private void OnFactorAValidating(object sender, CancelEventArgs e)
        {
            try
            {
                // Parsing uses InvariantCulture, so "1.5" is accepted, while "1,5" or an empty box
                // throws. Any exception shows the error and cancels validation, which keeps focus
                // in the box.
                Action.FactorA = Convert.ToDouble(m_tbFactorA.Text, CultureInfo.InvariantCulture);
                m_errorProvider.SetError(m_tbFactorA, string.Empty);
            }
            catch (Exception)
            {
                m_errorProvider.SetError(m_tbFactorA, Properties.Resources.ErrorInvalidFactorValue);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Leave fires even when focus moves to a control whose CausesValidation is false, such as
        /// the fixed-sample box, so the factor is stored there too. A bad value only shows the
        /// error here; it does not block focus.
        /// </summary>
        private void OnFactorALeave(object sender, EventArgs e)
        {
            try
            {
                Action.FactorA = Convert.ToDouble(m_tbFactorA.Text, CultureInfo.InvariantCulture);
                m_errorProvider.SetError(m_tbFactorA, string.Empty);
            }
            catch (Exception)
            {
                m_errorProvider.SetError(m_tbFactorA, Properties.Resources.ErrorInvalidFactorValue);
            }
        }

        /// <summary>
        /// Called if the channel B factor field is validated
        /// </summary>
        private void OnFactorBValidating(object sender, CancelEventArgs e)
        {
            try
            {
                Action.FactorB = Convert.ToDouble(m_tbFactorB.Text, CultureInfo.InvariantCulture);
                m_errorProvider.SetError(m_tbFactorB, string.Empty);
            }
            catch (Exception)
            {
                m_errorProvider.SetError(m_tbFactorB, Properties.Resources.ErrorInvalidFactorValue);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Same as OnFactorALeave, for factor B.
        /// </summary>
        private void OnFactorBLeave(object sender, EventArgs e)
        {
            try
            {
                Action.FactorB = Convert.ToDouble(m_tbFactorB.Text, CultureInfo.InvariantCulture);
                m_errorProvider.SetError(m_tbFactorB, string.Empty);
            }
            catch (Exception)
            {
                m_errorProvider.SetError(m_tbFactorB, Properties.Resources.ErrorInvalidFactorValue);
            }
        }

        private void m_cbaOperation_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index is cast straight to ArithmeticOperation, so it relies on the item order
            // set in SetUpControl.
            if ((int)Action.Operation != m_cbaOperation.SelectedIndex)
            {
                Action.Operation = (ArithmeticOperation)m_cbaOperation.SelectedIndex;
                NewChannelNameProposal();
            }
        }

        /// <summary>
        /// Called if the browse button is clicked
        /// </summary>
        private void OnBrowseClick(object sender, EventArgs e)
        {
            try
            {
                // The using block disposes the picker. The filters limit picking to signals and
                // leave out MS raw items.
                using (ObjectPickerDialog opd = new ObjectPickerDialog())
                {
                    opd.InitialUrl = null;
                    opd.AddFilter(ItemTypeId.Signal); //to select something from the discovery data source
                    opd.AddExcludeFilter(ItemTypeId.MSRawItem);
                    opd.PickMode = PickMode.Signal; //only to select the item types specified above
                    opd.PickButtonText = Resources.SelectChannelButtonText;
                    opd.Title = Resources.SelectChannelCaption;

                    if (opd.ShowDialog() == DialogResult.OK)
                    {
                        StringValue fixedSampleAndChannel = new StringValue();
                        // Only the first selected URL is kept, stored in full as the fixed sample
                        // and channel.
                        fixedSampleAndChannel.Value = opd.SelectedUrls[0].ToString();
                        Action.FixedSampleAndChannel = fixedSampleAndChannel;

                        SecondChannel = Action.FixedSampleAndChannel;
                        // The action is updated before this text is set, so
                        // OnFixedSampleChannelTextChanged sees equal values and does nothing. That
                        // is why the proposal and the result check are called directly here.
                        m_tbFixedSampleChannel.Text = ConciseFixedSampleAndChannel;
                        toolTip1.SetToolTip(m_tbFixedSampleChannel, Action.FixedSampleAndChannel);
                        NewChannelNameProposal();
                        ValidateResultChannelName();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while picking is shown to the user instead of propagating out of the
                // click handler.
                MessageBox.Show(ex.Message);
            }
        }

        private void OnArithmeticCombinationActionControlLoad(object sender, EventArgs e)
        {
            // The combo text is applied again when the control loads; only a manual step gets a
            // fresh proposal here.
            m_cbaCurrentSampleChannel.Text = Action.CurrentSampleChannel;

            if (m_IsManualStep)
            {
                NewChannelNameProposal();
            }
        }

        private void OnCurrentSampleChannelValidating(object sender, CancelEventArgs e)
        {
            // A failed check cancels validation, so focus stays on the combo.
            if (!ValidateCurrentSampleChannel())
                e.Cancel = true;
        }

        private void OnFixedSampleChannelValidating(object sender, CancelEventArgs e)
        {
            if (!ValidateFixedSampleChannel())
                e.Cancel = true;
        }

        private void OnFixedSampleChannelTextChanged(object sender, EventArgs e)
        {
            // This reacts only when the box text differs from the concise form of the stored URL;
            // text written from that form is ignored.
            if (string.Compare(ConciseFixedSampleAndChannel, m_tbFixedSampleChannel.Text) != 0)
            {
                NewChannelNameProposal();
                ValidateCurrentSampleChannel();
                ValidateFixedSampleChannel();
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Called if the control is validating
        /// </summary>
        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            // ValidateChildren runs the child Validating handlers; any failure there also cancels
            // this control's own validation.
            if (!ValidateChildren())
                e.Cancel = true;
        }

        private void OnResultChannelNameValidating(object sender, CancelEventArgs e)
        {
            // For a manual step, an invalid result name is still checked but never blocks focus.
            if (!m_IsManualStep)
                e.Cancel = !ValidateResultChannelName();
        }

        #endregion

        #region IChannelControl Members

        /// <summary>
        /// For action channels we should include the original channel too
        /// </summary>
        public event EventHandler GetActionChannelList;
        /// <summary>
        /// Fires the GetActionChannelList event.
        /// </summary>
        public void OnGetChannelList(object sender, EventArgs e)
        {
            // The event is raised with this control as sender, not the embedded control that
            // asked.
            if (GetActionChannelList != null)
                GetActionChannelList(this, new EventArgs());
        }

        /// <summary>
        /// Returns the channels used by this control
        /// </summary>
        /// <returns></returns>
        public List<string> GetControlChannelList()
        {
            // Order is original channel, current-sample channel, result channel. The fixed-sample
            // channel is not included.
            List<string> result = new List<string>();
            result.Add(m_OriginalChannelControl.OriginalChannel);
            result.Add(m_cbaCurrentSampleChannel.Text);
            result.Add(m_tbResultChannel.Text);

            return result;
        }

        /// <summary>
        /// Sets the new channel list
        /// </summary>
        /// <param name="channelList">The new channel list</param>
        public void SetChannelList(List<string> channelList)
        {
            // The embedded control gets the list first. Below, a copy becomes the combo's
            // DataSource, so the combo does not share the caller's list.
            this.OriginalChannelControl.SetChannelList(channelList);

            // Create a new list with the channels
            List<string> eventList = new List<string>(channelList);

            // Remove until we are ready to reset
            m_cbaCurrentSampleChannel.TextChanged -= OnCurrentSampleChannelChanged;

            // Assigning a DataSource can change the combo text. The handler is detached and the
            // typed text saved, so that change never reaches Action, and the original text is then
            // put back.
            string currentValue = m_cbaCurrentSampleChannel.Text;

            // Set the list as new DataSource
            m_cbaCurrentSampleChannel.DataSource = eventList;

            // Assign the value which we temporarly stored
            m_cbaCurrentSampleChannel.Text = currentValue;

            // Assign new value
            m_cbaCurrentSampleChannel.TextChanged += OnCurrentSampleChannelChanged;
        }

        #endregion

        #region Names & Validation

        /// <summary>
        /// Proposes a new channel name
        /// </summary>
        private void NewChannelNameProposal()
        {
            // Nothing happens during a nested call made while a proposal is being written, or once
            // the user has typed a custom result name.
            if (!m_UpdatingChannelName && !m_CustomChannelName)
            {
                m_UpdatingChannelName = true;

                string op1, op2, conj, op;
                string fixedChannel;

                // The operation picks a verb and a conjunction. Both divisions share "DIV"/"BY";
                // their operand order is set below.
                switch (Action.Operation)
                {
                    case ArithmeticOperation.AddBtoA:
                        op1 = "ADD";
                        conj = "TO";
                        break;
                    case ArithmeticOperation.SubtractBfromA:
                        op1 = "SUB";
                        conj = "FROM";
                        break;
                    case ArithmeticOperation.MultiplyAbyB:
                        op1 = "MUL";
                        conj = "BY";
                        break;
                    case ArithmeticOperation.DivideBbyA:
                    case ArithmeticOperation.DivideAbyB:
                        op1 = "DIV";
                        conj = "BY";
                        break;
                    default:
                        op1 = string.Empty;
                        conj = string.Empty;
                        break;
                }

                // For subtract and B/A the operands are swapped, so the text reads verb, B,
                // conjunction, A. For example, subtract with A "A1" and B "B1" formats ("SUB",
                // "B1", "FROM", "A1"), while add formats ("ADD", "A1", "TO", "B1").
                if (Action.Operation == ArithmeticOperation.SubtractBfromA ||
                    Action.Operation == ArithmeticOperation.DivideBbyA)
                {
                    op2 = Action.OriginalChannel;
                    op = Action.CurrentSampleSelected ? Action.CurrentSampleChannel : ConciseFixedSampleAndChannel;
                } 
                else
                {
                    op = Action.OriginalChannel;
                    op2 = Action.CurrentSampleSelected ? Action.CurrentSampleChannel : ConciseFixedSampleAndChannel;
                }
                // If either operand is empty, the proposal is empty rather than a half-filled
                // template.
                if (string.IsNullOrEmpty(op) || string.IsNullOrEmpty(op2))
                    fixedChannel = string.Empty;
                else
                {
                    fixedChannel = string.Format(Resources.ArithmeticCombinationChannelNameProposal, op1, op, conj, op2);
                }

                // The proposal is wrapped as a StringValue with a 255-character limit and written
                // to both the action and the box. The box write happens while
                // m_UpdatingChannelName is true, so it is not counted as custom.
                m_tbResultChannel.Text = Action.ResultChannel = new StringValue(new TypeString(255, fixedChannel, false, true, false));
            }
            // The flag is cleared outside the if, so it is reset on every exit path.
            m_UpdatingChannelName = false;
        }

        /// <summary>
        /// Checks only in current-sample mode; otherwise it clears the error and returns true. The
        /// checks run in order: not empty, present in Injection for a manual step, a valid signal
        /// name, then the 255-character StringValue check. The first failure sets the error on the
        /// combo and returns false.
        /// </summary>
        private bool ValidateCurrentSampleChannel()
        {
            if (m_rbaCurrentSample.Checked)
            {
                string name = m_cbaCurrentSampleChannel.Text;
                if (string.IsNullOrEmpty(name))
                {
                    m_errorProvider.SetError(m_cbaCurrentSampleChannel, Properties.Resources.ErrorEmptyName);
                    return false;
                }

                if (m_IsManualStep && Functionality.DataItemUtilities.ChannelHelpers.TryGetChannel(Injection, name) == null)
                {
                    m_errorProvider.SetError(m_cbaCurrentSampleChannel, Properties.Resources.ErrorChannelNameNotExist);
                    return false;
                }

                ValidationResult result = DataItemArgumentTester.ValidateItemName(name, ItemTypeId.Signal);
                if (!result.Successful)
                {
                    m_errorProvider.SetError(m_cbaCurrentSampleChannel, string.Format(Resources.ErrorInvalidSignalName, result.Message));
                    return false;
                }

                StringValue checkValue =
                    new StringValue(new TypeString(255, m_cbaCurrentSampleChannel.Text, false, true, false));
                ParseResult parseResult = checkValue.Validate(name);
                if (!parseResult.Success)
                {
                    m_errorProvider.SetError(m_cbaCurrentSampleChannel, parseResult.Message);
                    return false;
                }
            }
            m_errorProvider.SetError(m_cbaCurrentSampleChannel, string.Empty);
            return true;
        }

        /// <summary>
        /// Checks only in fixed-sample mode. Errors go on the browse button, because the read-only
        /// box is filled through the picker.
        /// </summary>
        private bool ValidateFixedSampleChannel()
        {
            if (m_rbaFixedSample.Checked)
            {
                string name = m_tbFixedSampleChannel.Text;

                if (string.IsNullOrEmpty(name))
                {
                    m_errorProvider.SetError(m_btnBrowse, Properties.Resources.ErrorEmptyName);
                    return false;
                }
                StringValue checkValue =
                    new StringValue(new TypeString(255, m_tbFixedSampleChannel.Text, false, true, false));
                ParseResult parseResult = checkValue.Validate(name);
                if (!parseResult.Success)
                {
                    m_errorProvider.SetError(m_btnBrowse, parseResult.Message);
                    return false;
                }
            }
            m_errorProvider.SetError(m_btnBrowse, string.Empty);
            return true;
        }

        #endregion

        #region Validate CurSample 

        private void OnCurrentSampleChannelEnter(object sender, EventArgs e)
        {
            // Entering the combo asks the listeners for a fresh channel list.
            if (GetActionChannelList != null)
                GetActionChannelList(this, new EventArgs());
        }

        private void OnCurrentSampleChannelDropDown(object sender, EventArgs e)
        {
            // Opening the dropdown asks again, so the list is current even when focus was already
            // in the combo.
            if (GetActionChannelList != null)
                GetActionChannelList(this, new EventArgs());
        }

        #endregion

    }
}
