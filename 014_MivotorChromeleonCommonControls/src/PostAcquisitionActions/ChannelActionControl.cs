/*
 * A base control for post-acquisition actions that write a result channel. It checks the channel
 * name typed in ResultChannelTextBox, shows any problem through the ErrorProvider and publishes
 * the outcome as IsValidResultName. Subclasses supply the text box, the original and second
 * channel names and the flags by overriding the virtual properties. For manual steps it also
 * checks the rules for signal names and the state of the injection or its sequence. It builds a
 * cached list of the channel names offered to the user from the instrument method and the
 * injection's signals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Helper;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.CommonControls.Properties;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    public partial class ChannelActionControl : ActionControl
    {
        public ChannelActionControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unlike the public constructor, this one does not call InitializeComponent. It only
        /// passes the action and the manual-step flag to the base.
        /// </summary>
        protected ChannelActionControl(IRCAction baseAction, bool isManualStep) : base(baseAction, isManualStep)
        {
        }

        /// <summary>
        /// Validation calls this without a null check, so it must be set whenever
        /// ResultChannelTextBox is set.
        /// </summary>
        protected virtual ErrorProvider ErrorProvider
        {
            get { return m_errorProvider; }
            set { m_errorProvider = value; }
        }

        /// <summary>
        /// While this is null, validation does nothing and reports success.
        /// </summary>
        protected virtual TextBox ResultChannelTextBox
        { get; set; }

        protected virtual string OriginalChannel
        { get; set; }

        protected virtual string SecondChannel
        { get; set; }

        /// <summary>
        /// Picks how the second-channel check compares names: against a full channel URL built from
        /// the injection URL, or against the plain text.
        /// </summary>
        protected virtual bool CheckAgainstUrl
        { get; set; }

        public virtual bool OverwriteChannel
        { get; set; }

        private bool m_IsValidResultName;
        /// <summary>
        /// The setter raises the event on every assignment, even with an unchanged value. Because
        /// validation first sets true and then may set false, subscribers can get two notifications
        /// per run.
        /// </summary>
        public bool IsValidResultName
        {
            get { return m_IsValidResultName; }
            set
            {
                m_IsValidResultName = value;
                OnIsValidResultNameChanged();
            }
        }

        public event EventHandler IsValidResultNameChanged;

        /// <summary>
        /// The handler is copied to a local before the null test, so a subscriber leaving in
        /// between cannot cause a null call.
        /// </summary>
        protected virtual void OnIsValidResultNameChanged()
        {
            var handler = IsValidResultNameChanged;
            if (handler != null)
                handler(this, new System.EventArgs());
        }

        /// <summary>
        /// When the handle is not yet created, validation runs at once.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // Load comes while the window is being made; under Mono an error icon shown then asks X11
            // about windows not yet made (BadMatch, at times a crash), so the name is validated once
            // the window is up.
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(() =>
                {
                    // The queued call may run after the control is closed, so a disposed control
                    // is skipped.
                    if (!IsDisposed)
                        ValidateResultChannelName();
                }));
            else
                ValidateResultChannelName();
        }

        /// <summary>
        /// Public entry so owners can re-run the protected validation. It is virtual so subclasses
        /// can add checks.
        /// </summary>
        public virtual bool CallValidateResultChannelName()
        {
            return ValidateResultChannelName();
        }

        /// <summary>
        /// The checks run in order: same as the original channel, clash with the second channel,
        /// manual-step rules, empty text. The first failure sets its message and returns false.
        /// Each step overwrites the previous error text, and the last step clears it. For example,
        /// text equal to OriginalChannel fails at the first step, so an empty text with an empty
        /// OriginalChannel is reported as a duplicate, not as empty.
        /// </summary>
        protected bool ValidateResultChannelName()
        {
            // Reset first so a run that finds nothing leaves the name valid.
            IsValidResultName = true;

            if (ResultChannelTextBox != null)
            {
                if (string.CompareOrdinal(ResultChannelTextBox.Text, OriginalChannel) == 0)
                {
                    var errorMessage = string.Format(Resources.ErrorDuplicateChannelName, OriginalChannel);
                    ErrorProvider.SetError(ResultChannelTextBox, errorMessage);
                    IsValidResultName = false;
                    return false;
                }

                if (SecondChannel != null)
                {
                    var errorMessage = CheckResultChannelAgainstSecondChannelName(ResultChannelTextBox.Text);
                    // An empty message clears any icon left by an earlier run.
                    ErrorProvider.SetError(ResultChannelTextBox, errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        IsValidResultName = false;
                        return false;
                    }
                }

                if (m_IsManualStep)
                {
                    var errorMessage = CheckResultChannelName(ResultChannelTextBox.Text);
                    ErrorProvider.SetError(ResultChannelTextBox, errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        IsValidResultName = false;
                        return false;
                    }
                }

                // For manual steps the empty case has usually been caught already. This step
                // mainly covers other steps.
                if (string.IsNullOrEmpty(ResultChannelTextBox.Text))
                {
                    ErrorProvider.SetError(ResultChannelTextBox, Resources.ErrorEmptyName);
                    IsValidResultName = false;
                    return false;
                }

                ErrorProvider.SetError(ResultChannelTextBox, string.Empty);
            }

            return true;
        }

        /// <summary>
        /// Returns an empty string when the name passes, otherwise the first message found. The
        /// name-syntax check runs before the empty check, so an empty name can get the
        /// invalid-signal-name message. The injection checks run only when an injection is present.
        /// </summary>
        private string CheckResultChannelName(string channelName)
        {
            var validation = DataItemArgumentTester.ValidateItemName(channelName, ItemTypeId.Signal);
            if (!validation.Successful)
                return String.Format(Resources.ErrorInvalidSignalName, validation.Message);


            if (string.IsNullOrEmpty(channelName))
                return Resources.ErrorEmptyName;

            var value = new StringValue(new TypeString(255, channelName, false, true, false));
            var result = value.Validate(channelName);
            if (!result.Success)
                return result.Message;

            if (Injection != null)
            {
                if (InjectionIsRunning(false))
                    return Resources.ErrorInjectionIsRunning;
                // Any scope other than ToCurrent checks every injection in the parent sequence,
                // not only the selected ones or those of one type.
                if (ApplyAction != ApplyInjectionResponse.ToCurrent && InjectionIsRunning(true))
                    return Resources.ErrorAnyInjectionIsRunning;

                // With OverwriteChannel set, both signal-existence checks are skipped.
                if (!OverwriteChannel && SignalAlreadyExists(channelName, false))
                    return String.Format(Resources.ErrorSignalAlreadyExistsInInjection, channelName);
                // This is a warning resource, but the caller treats any non-empty text as a
                // failure.
                if (!OverwriteChannel && ApplyAction != ApplyInjectionResponse.ToCurrent && SignalAlreadyExists(channelName, true))
                    return String.Format(Resources.WarningSignalAlreadyExistsInSequence, channelName);

                if (IsSingleInjectionLocked(false))
                    return String.Format(Resources.ErrorInjectionIsLocked, channelName);
                if (ApplyAction != ApplyInjectionResponse.ToCurrent && IsSingleInjectionLocked(true))
                    return Resources.WarningAnyInjectionIsLocked;
            }

            return string.Empty;
        }

        /// <summary>
        /// With the URL mode, an injection URL "u" and the name "A" give "u/A.channel", which is
        /// compared ordinally with SecondChannel. This mode reads Injection.Url without a null
        /// check.
        /// </summary>
        private string CheckResultChannelAgainstSecondChannelName(string channelName)
        {
            var errorString = string.Empty;
            if (CheckAgainstUrl)
            {
                var injUrl = Injection.Url.ToString();
                var resultUrl = string.Format("{0}/{1}.channel", injUrl, channelName);
                if (string.CompareOrdinal(resultUrl, SecondChannel) == 0)
                    errorString = string.Format(Resources.ErrorDuplicateChannelName, channelName);
            }
            else
            {
                // Reads the text box directly. In the only caller this holds the same value as
                // channelName.
                if (string.CompareOrdinal(ResultChannelTextBox.Text, SecondChannel) == 0)
                    errorString = string.Format(Resources.ErrorDuplicateChannelName, channelName);
            }
            return errorString;
        }

        /// <summary>
        /// This helper and the next two share one pattern. They give false with no injection. With
        /// checkAllInjections they scan every injection in the parent sequence, and they give false
        /// if the parent is not a sequence, even when the current injection would match.
        /// </summary>
        private bool InjectionIsRunning(bool checkAllInjections)
        {
            if (Injection == null)
                return false;
            if (checkAllInjections)
            {
                var sequence = Injection.Parent as ISequence;
                if (sequence != null)
                {
                    foreach (var injection in sequence.Injections)
                    {
                        // Preparing and Running both count as running. Status holds a double, so the
                        // enum is cast for the comparison.
                        if (injection.Status.Value == (double)InjectionStatus.Preparing || injection.Status.Value == (double)InjectionStatus.Running)
                            return true;
                    }
                }
                return false;
            }
            // Status holds a double, so the enum is cast for the comparison.
            return (Injection.Status.Value == (double)InjectionStatus.Preparing || Injection.Status.Value == (double)InjectionStatus.Running);
        }

        private bool SignalAlreadyExists(string newChannel, bool checkAllInjections)
        {
            if (Injection == null)
                return false;
            if (checkAllInjections)
            {
                var sequence = Injection.Parent as ISequence;
                if (sequence != null)
                {
                    foreach (var injection in sequence.Injections)
                    {
                        // The match follows whatever key comparison the Signals collection uses.
                        if (injection.Signals.ContainsKey(newChannel))
                            return true;
                    }
                }
                return false;
            }
            return Injection.Signals.ContainsKey(newChannel);
        }

        private bool IsSingleInjectionLocked(bool checkAllInjections)
        {
            if (Injection == null)
                return false;
            if (checkAllInjections)
            {
                var sequence = Injection.Parent as ISequence;
                if (sequence != null)
                {
                    foreach (var injection in sequence.Injections)
                    {
                        if (injection.SingleInjectionLocked)
                            return true;
                    }
                }
                return false;
            }
            return Injection.SingleInjectionLocked;
        }

        public virtual ApplyInjectionResponse ApplyAction
        {
            get;
            set;
        }

        public virtual SampleType InjectionType
        {
            get;
            set;
        }

        #region Helper Methods

        private IEnumerable<IDevice> m_InstrumentMethodChannels;
        /// <summary>
        /// Computed on first access and kept from then on. It stays null while no injection or
        /// instrument method is present, and is retried on the next access.
        /// </summary>
        private IEnumerable<IDevice> InstrumentMethodChannels
        {
            get
            {
                if (m_InstrumentMethodChannels == null && Injection != null && Injection.InstrumentMethod != null)
#pragma warning disable 612,618
                    m_InstrumentMethodChannels = DeviceHelper.GetAllChannels(Injection.InstrumentMethod.Method.SymbolTable).ToList();
#pragma warning restore 612,618

                return m_InstrumentMethodChannels;
            }
        }

        private List<string> m_ChannelNames;
        /// <summary>
        /// Built once and cached, so later changes to the method or signals are not seen. Callers
        /// get the cached list itself, so changing it changes the cache. Method channel names come
        /// first, then signal names not already listed, using case-sensitive equality. For example,
        /// channels UV and FLD with signals UV and Pressure give UV, FLD, Pressure.
        /// </summary>
        public List<string> GetChannelNames()
        {
            if (m_ChannelNames == null)
            {
                var channelList = new List<string>();

                // The Where filter reads channelList as it is filled, so duplicates within the
                // method channels are dropped too.
                if (InstrumentMethodChannels != null)
                    foreach (IDevice channel in InstrumentMethodChannels.Where(channel => !channelList.Contains(channel.Name)))
                        channelList.Add(channel.Name);

                if (Injection != null)
                    foreach (ISignal signal in Injection.Signals)
                        if (!channelList.Contains(signal.Name))
                            channelList.Add(signal.Name);

                m_ChannelNames = channelList;
            }

            return m_ChannelNames;
        }

        #endregion
    }
}
