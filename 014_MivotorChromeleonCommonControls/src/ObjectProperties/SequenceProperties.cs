/*
 * Provides a Windows Forms panel that shows a sequence's comment, lock state, instrument,
 * preferred channel, report definition and view settings, and writes edited values back to that
 * sequence. The constructor copies the sequence values into the controls, looks up the instrument,
 * and enables each control according to lock, signature, privilege and licence state. Change
 * detection compares control text against the current sequence values, except for the instrument,
 * whose change is recorded as a flag by the text box's Validating handler. NeedsSaving,
 * GetSaveInfo and Save all rely on those same checks, so the host is expected to query them before
 * calling Save. Disposing releases any progress dialog and disconnects the instrument connection
 * the constructor started.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.Utilities;

#endregion

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    public class SequenceProperties : UserControl, ISavableControl
    {
        #region Private members

        /// <summary>
        /// Taken from the connection manager in the constructor and initialized there; every lookup
        /// of an instrument by name searches its Instruments list.
        /// </summary>
        private IInstrumentAccess m_InstrumentAccess;
        /// <summary>
        /// Set only when the constructor starts an asynchronous connection; FormDisposing
        /// unsubscribes and disconnects just this instrument, not instruments picked later.
        /// </summary>
        private IInstrument m_Instrument;
        private ILicenseClient m_LicenseClient;
        private IConsoleProxy m_ConsoleProxy;
        /// <summary>
        /// Kept alive between symbol table reads and replaced each time a new read is needed;
        /// disposed on cancel or when the control is disposed.
        /// </summary>
        private InstrumentConnectionProgressDialog m_InstrumentConnectionProgressDialog;
        /// <summary>
        /// Instrument text as shown once construction finishes; it is the baseline that
        /// OnInstrumentValidating compares against.
        /// </summary>
        private readonly string m_OriginalInstrumentName;
        /// <summary>
        /// Set by OnInstrumentValidating and cleared by Save after the instrument has been
        /// assigned.
        /// </summary>
        private bool m_IsInstrumentUriChanged;

        private IContainer components;
        private CheckBoxAdv m_Locked;
        private GradientPanel m_GradientPanel;
        private TextBox m_Comment;
        private Label m_LabelComment;
        private Label m_LabelInstrument;
        private Label m_LabelReportTemplate;
        private Label m_LabelViewSettings;
        private Label m_LabelChannel;
        private GroupBox m_GroupBoxDefaults;
        private ComboBoxAdv m_ChannelComboBox;
        private ComboBoxAdv m_ReportDefinition;
        private ComboBoxAdv m_DataFrameLayout;
        private GeneralProperties m_GeneralProperties;
        private InstrumentConnectionManager m_InstrumentConnectionManager;
        private TextBox m_TextBoxInstrument;
        private ButtonAdv m_ButtonSelectInstrument;
        private ToolTip m_ToolTip;
        private ButtonAdv m_ButtonSelectReportTemplate;
        private ButtonAdv m_ButtonSelectViewSettings;

        #endregion

        #region Public members

        /// <summary>
        /// Assigned once by the public constructor, which rejects null, so it is set for every
        /// instance built that way.
        /// </summary>
        [Browsable(false)]
        public ISequence Sequence { get; private set; }

        #endregion

        #region Private properties

        /// <summary>
        /// Resolved lazily from the service locator and reset to null in FormDisposing.
        /// </summary>
        private IConsoleProxy ConsoleProxy
        {
            get
            {
                if (m_ConsoleProxy == null)
                {
                    m_ConsoleProxy = ServiceLocator.GetService<IConsoleProxy>();
                }

                return m_ConsoleProxy;
            }
        }

        /// <summary>
        /// Resolved lazily from the service locator and reset to null in FormDisposing.
        /// </summary>
        private ILicenseClient LicenseClient
        {
            get
            {
                if (m_LicenseClient == null)
                {
                    m_LicenseClient = ServiceLocator.GetService<ILicenseClient>();
                }

                return m_LicenseClient;
            }
        }

        /// <summary>
        /// Asks the license client for the current logon's requested feature set and is true when
        /// the granted count for "InstrumentOperation" is above zero; a LicenseException is treated
        /// as not licensed. The query runs again on each SetControlsState call.
        /// </summary>
        private bool IsInstrumentOperation
        {
            get
            {
                try
                {
                    LicenseFlagAssignments requestedLicenses = LogonData.RequestedLicenses;
                    ILicenseInfo licenseInfo = this.LicenseClient.GetLicense(LogonData.LicenseUserIdentification,
                                                                             new FeatureSet(requestedLicenses));
                    return licenseInfo.GrantedLicense["InstrumentOperation"] > 0;
                }
                catch (Mivotor.Chromeleon.Common.LicenseManagement.LicenseException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Compares the stored title with the text box using a case-sensitive current-culture
        /// comparison.
        /// </summary>
        private bool IsCommentChanged
        {
            get
            {
                return Sequence != null
                       && !String.Equals(Sequence.Title, m_Comment.Text, StringComparison.CurrentCulture);
            }
        }

        private bool IsPreferredDataPresentationLayoutNameChanged
        {
            get
            {
                if (Sequence != null)
                {
                    Uri uri = UriHelper.ConvertToUri(Sequence.PreferredDataPresentationLayoutName, UriKind.Absolute);
                    string preferredDataPresentationLayoutName;
                    if (uri != null)
                    {
                        preferredDataPresentationLayoutName = Uri.UnescapeDataString(uri.AbsoluteUri);
                    }
                    else
                    {
                        preferredDataPresentationLayoutName = Sequence.PreferredDataPresentationLayoutName;
                    }

                    return !String.Equals(preferredDataPresentationLayoutName, m_DataFrameLayout.Text,
                                          StringComparison.CurrentCulture);
                }
                return false;
            }
        }

        /// <summary>
        /// Same normalisation as for the view settings: an absolute URI stored on the sequence is
        /// unescaped to the form the combo shows before the comparison.
        /// </summary>
        private bool IsPreferredReportDefinitionNameChanged
        {
            get
            {
                if (Sequence != null)
                {
                    Uri uri = UriHelper.ConvertToUri(Sequence.PreferredReportDefinitionName, UriKind.Absolute);
                    string preferredReportDefinitionName;
                    if (uri != null)
                    {
                        preferredReportDefinitionName = Uri.UnescapeDataString(uri.AbsoluteUri);
                    }
                    else
                    {
                        preferredReportDefinitionName = Sequence.PreferredReportDefinitionName;
                    }

                    return !String.Equals(preferredReportDefinitionName, m_ReportDefinition.Text,
                                          StringComparison.CurrentCulture);
                }
                return false;
            }
        }

        private bool IsPreferredChannelChanged
        {
            get
            {
                // This is intentional, even if there is no channel in the list 
                // m_ChannelComboBox.Text is the old preferred channel displayname.
                string channelName = ChannelHelpers.GetChannelName(m_ChannelComboBox.Text);
                return Sequence != null
                       && !String.Equals(Sequence.PreferredChannel, channelName, StringComparison.CurrentCulture);
            }
        }

        /// <summary>
        /// Compares the stored lock flag with the check box, so toggling the box twice yields no
        /// change.
        /// </summary>
        private bool IsLockedChanged
        {
            get { return Sequence != null && Sequence.Locked != m_Locked.Checked; }
        }

        #endregion

        #region Constructors/Destructor

        /// <summary>
        /// Builds the child controls only; the public constructor chains to it before filling them.
        /// </summary>
        private SequenceProperties()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters: controls are filled first, the instrument is resolved next, the original
        /// instrument name is captured after any fallback, and control enabling runs last so it
        /// sees the loaded values.
        /// </summary>
        public SequenceProperties(ISequence sequence)
            : this()
        {
            if (sequence == null)
            {
                throw new ArgumentNullException("sequence");
            }

            Sequence = sequence;
            m_GeneralProperties.DataItem = sequence;
            // Initialization must happen before the InitializationComplete check below, since
            // instrument lookups depend on it.
            m_InstrumentAccess = m_InstrumentConnectionManager.InstrumentAccess;
            m_InstrumentAccess.Initialize();
            m_Locked.Checked = sequence.Locked;
            m_Comment.Text = sequence.Title;
            if (sequence.DataPresentationLayouts.Count > 0)
            {
                m_DataFrameLayout.Items.AddRange(
                    sequence.DataPresentationLayouts.Select((IDataPresentationLayout item) => item.Name).ToArray());
            }

            // An external layout stored as an absolute URI is shown unescaped and added to the
            // items, because the combo does not accept free text outside its item list.
            Uri uri = UriHelper.ConvertToUri(sequence.PreferredDataPresentationLayoutName, UriKind.Absolute);
            if (uri != null)
            {
                string prefViewSettings = Uri.UnescapeDataString(uri.AbsoluteUri);
                m_DataFrameLayout.Items.Add(prefViewSettings);
                m_DataFrameLayout.Text = prefViewSettings;
            }
            else
            {
                m_DataFrameLayout.Text = sequence.PreferredDataPresentationLayoutName;
            }

            if (sequence.ReportDefinitions.Count > 0)
            {
                m_ReportDefinition.Items.AddRange(
                    sequence.ReportDefinitions.Select((IReportDefinition item) => item.Name).ToArray());
            }

            // Same handling as the view settings: an absolute URI is unescaped and added as an
            // extra item so it can be displayed.
            Uri uri1 = UriHelper.ConvertToUri(sequence.PreferredReportDefinitionName, UriKind.Absolute);
            if (uri1 != null)
            {
                string reportDefinisionName = Uri.UnescapeDataString(uri1.AbsoluteUri);
                m_ReportDefinition.Items.Add(reportDefinisionName);
                m_ReportDefinition.Text = reportDefinisionName;
            }
            else
            {
                m_ReportDefinition.Text = sequence.PreferredReportDefinitionName;
            }

            // The instrument lookup below runs only if the handler reports a notification by the
            // time it is checked; otherwise the instrument text box stays empty here and the
            // original name is captured as empty.
            using (SimpleNotificationHandler simpleNotificationHandler = new SimpleNotificationHandler())
            {
                m_InstrumentAccess.InitializationComplete += simpleNotificationHandler.OnEventRaised;
                if (simpleNotificationHandler.NotificationReceived)
                {
                    if (sequence.InstrumentUri != null)
                    {
                        IInstrument instrument = m_InstrumentAccess.GetInstrument(sequence.InstrumentUri);
                        m_TextBoxInstrument.Text = instrument != null ? instrument.UniqueName : null;
                        IRedirectInfo redirectInfo;
                        // Starts a background connection only for an instrument that is not
                        // connected while the sequence carries a redirect URL; the PropertyChanged
                        // subscription lets control state be recomputed when the connection
                        // changes.
                        if (instrument != null && instrument.Connection == Progress.None
                            && sequence.TryGetRedirectInfo(out redirectInfo)
                            && redirectInfo.RedirectUrl != null)
                        {
                            m_Instrument = instrument;
                            m_Instrument.PropertyChanged += OnInstrumentPropertyChanged;
                            m_Instrument.ConnectAsync(this);
                        }
                    }

                    // Falls back to the instrument name stored on the sequence when there is no
                    // URI or no matching instrument was found.
                    if (String.IsNullOrEmpty(m_TextBoxInstrument.Text))
                    {
                        m_TextBoxInstrument.Text = sequence.Instrument;
                    }
                }

                m_InstrumentAccess.InitializationComplete -= simpleNotificationHandler.OnEventRaised;
            }

            // Captured after the fallback, so validation reports a change only when the user edits
            // the text.
            m_OriginalInstrumentName = m_TextBoxInstrument.Text;
            // The sequence stores a channel name; the combo shows its display name as the only
            // item until the drop-down rebuilds the list.
            if (!String.IsNullOrEmpty(sequence.PreferredChannel))
            {
                string preferredChannel = ChannelHelpers.GetChannelDisplayName(sequence.PreferredChannel);
                m_ChannelComboBox.Items.Add(preferredChannel);
                m_ChannelComboBox.Text = preferredChannel;
            }

            // For an external server source every editor and the lock box are disabled, and the
            // early return skips SetLockControl with its privilege checks.
            if (sequence.DataSource.Type == DataSourceType.ExternalServer)
            {
                this.SetControlsState(false);
                m_Locked.Enabled = false;
                return;
            }
            // Editing is allowed only when the sequence is not locked, not signed and has no
            // modified electronic report; SetControlsState adds the privilege and licence checks.
            this.SetControlsState(!sequence.Locked && !sequence.IsSigned()
                                  && !sequence.ContainsModifiedElectronicReport());

            this.SetLockControl();
        }

        #endregion

        #region Implementation of ISavableControl

        /// <summary>
        /// True when any edited field or the lock state differs from the sequence; the instrument
        /// part is the flag recorded by validation.
        /// </summary>
        [Browsable(false)]
        public bool NeedsSaving
        {
            get
            {
                bool saveNeeded = IsCommentChanged
                                  || this.IsPreferredDataPresentationLayoutNameChanged
                                  || this.IsPreferredReportDefinitionNameChanged
                                  || this.IsPreferredChannelChanged
                                  || m_IsInstrumentUriChanged
                                  || this.IsLockedChanged;
                return saveNeeded;
            }
        }

        /// <summary>
        /// Returns the privileges the host must check before Save. Any non-lock change adds
        /// ModifySequence once; a lock change adds LockSequence or UnlockSequence depending on the
        /// new check box state. Example: comment edited and box cleared on a locked sequence gives
        /// ModifySequence plus UnlockSequence; nothing changed gives two empty lists.
        /// </summary>
        [Browsable(false)]
        public void GetSaveInfo(out IList<string> privilegeIds, out IList<string> privilegedActionIds)
        {
            privilegeIds = new List<string>();
            privilegedActionIds = new List<string>();

            if (IsCommentChanged || this.IsPreferredDataPresentationLayoutNameChanged
                || this.IsPreferredReportDefinitionNameChanged || this.IsPreferredChannelChanged
                || m_IsInstrumentUriChanged)
            {
                privilegeIds.Add("ModifySequence");
                privilegedActionIds.Add(PrivilegedActions.Sequence.Modify);
            }

            if (this.IsLockedChanged)
            {
                if (m_Locked.Checked)
                {
                    privilegeIds.Add("LockSequence");
                    privilegedActionIds.Add(PrivilegedActions.Sequence.ReadOnlyOn);
                }
                else
                {
                    privilegeIds.Add("UnlockSequence");
                    privilegedActionIds.Add(PrivilegedActions.Sequence.ReadOnlyOff);
                }
            }
        }

        /// <summary>
        /// Nulls the field after disposing, so repeated calls do nothing.
        /// </summary>
        private void DisposeInstrumentConnectionProgressDialog()
        {
            if (m_InstrumentConnectionProgressDialog != null)
            {
                m_InstrumentConnectionProgressDialog.Dispose();
                m_InstrumentConnectionProgressDialog = null;
            }
        }

        /// <summary>
        /// Undoes the constructor's subscription and connection for m_Instrument and drops the
        /// cached service references.
        /// </summary>
        private void FormDisposing()
        {
            DisposeInstrumentConnectionProgressDialog();
            if (m_Instrument != null)
            {
                m_Instrument.PropertyChanged -= OnInstrumentPropertyChanged;
                m_Instrument.DisconnectAsync(this);
            }

            m_ConsoleProxy = null;
            m_LicenseClient = null;
        }

        /// <summary>
        /// Managed cleanup runs only when disposing is true, before the base class releases the
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                FormDisposing();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// A locked parent always disables the box; so do a signed sequence or a modified
        /// electronic report. Otherwise the box is enabled only when the user holds the privilege
        /// for the direction it would toggle, UnlockSequence when checked and LockSequence when
        /// unchecked, and the console allows the Lock action, whose refusal reason becomes the
        /// tooltip.
        /// </summary>
        private void SetLockControl()
        {
            //if parent is locked, then locked control should be disabled
            if (Sequence.Parent != null && Sequence.Parent.Locked)
            {
                m_Locked.Enabled = false;
            }
            else
            {
                if (!Sequence.IsSigned() && !Sequence.ContainsModifiedElectronicReport())
                {
                    m_Locked.Enabled = (m_Locked.Checked && AccessCheck.HasPrivilege(Sequence,
                                                                                     "UnlockSequence")
                                        || !m_Locked.Checked && AccessCheck.HasPrivilege(Sequence,
                                                                                         "LockSequence"));
                    if (m_Locked.Enabled)
                    {
                        CanPerformResult canPerformResult =
                            this.ConsoleProxy.CanPerform(this.Sequence, DataItemAction.Lock);
                        m_Locked.Enabled = canPerformResult.Success;
                        if (!canPerformResult.Success)
                        {
                            m_ToolTip.SetToolTip(m_Locked, canPerformResult.Reason);
                        }
                    }
                }
                else
                {
                    m_Locked.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The state argument is the caller's editability; it is combined with the ModifySequence
        /// privilege and the console's read-only check. Instrument fields also need the licence and
        /// a sequence that is not imported, downloaded or signed; the channel needs the licence.
        /// Example: state and privilege true but unlicensed leaves comment, view settings and
        /// report editable, while instrument and channel are disabled.
        /// </summary>
        private void SetControlsState(bool state)
        {
            bool hasPrivilege = AccessCheck.HasPrivilege(Sequence, "ModifySequence")
                                && !this.ConsoleProxy.IsSequenceReadOnly(Sequence);
            bool isInstrumentLicensed = this.IsInstrumentOperation;
            m_Comment.Enabled = state && hasPrivilege;

            bool instrumentStateResult = state && hasPrivilege && isInstrumentLicensed
                                         && !Sequence.Imported && !Sequence.IsDownloaded()
                                         && !Sequence.IsSigned();

            m_TextBoxInstrument.Enabled = instrumentStateResult;
            m_ButtonSelectInstrument.Enabled = instrumentStateResult;

            m_ChannelComboBox.Enabled = state && hasPrivilege && isInstrumentLicensed;
            m_DataFrameLayout.Enabled = state && hasPrivilege;
            m_ButtonSelectViewSettings.Enabled = state && hasPrivilege;
            m_ReportDefinition.Enabled = state && hasPrivilege;
            m_ButtonSelectReportTemplate.Enabled = state && hasPrivilege;
        }

        /// <summary>
        /// Recomputes control state when the instrument's connection changes; events that arrive
        /// after disposal are ignored.
        /// </summary>
        private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed && e.PropertyName == InstrumentPropertyNames.Connection && Sequence != null)
            {
                this.SetControlsState(!Sequence.Locked && !Sequence.IsSigned()
                                      && !Sequence.ContainsModifiedElectronicReport());
            }
        }

        /// <summary>
        /// A disabled check box raises no mouse events and shows no tooltip, so the panel's mouse
        /// move finds the child under the pointer and shows the tip manually; Tag marks a tip as
        /// shown so it is not shown again on every move.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!m_Locked.Enabled)
            {
                Control control = m_GradientPanel.GetChildAtPoint(e.Location);

                if (m_ToolTip.Tag == null && control == m_Locked)
                {
                    string toolTipText = m_ToolTip.GetToolTip(m_Locked);
                    if (!string.IsNullOrEmpty(toolTipText))
                    {
                        // Places the tip one pixel right of and just below the check box.
                        m_ToolTip.Show(toolTipText, m_Locked, 1, m_Locked.Height + 1);
                        m_ToolTip.Tag = m_Locked;
                    }
                }
                else if (m_ToolTip.Tag != null && control != m_Locked)
                {
                    m_ToolTip.Hide(m_Locked);
                    m_ToolTip.Tag = null;
                }
            }
        }

        /// <summary>
        /// Hides a visible tip when the pointer leaves the panel.
        /// </summary>
        private void OnMouseLeave(object sender, EventArgs e)
        {
            if (m_ToolTip.Active)
            {
                m_ToolTip.Hide(m_Locked);
            }
        }

        /// <summary>
        /// Checking the lock box disables the editors; unchecking re-enables them, still subject to
        /// privilege and licence checks.
        /// </summary>
        private void OnLockStateChanged(object sender, EventArgs e)
        {
            this.SetControlsState(!m_Locked.Checked);
        }

        /// <summary>
        /// The picker preselects the instrument whose name matches the current text. Focus is
        /// returned to the text box in the finally block, so its Validating handler runs when focus
        /// leaves and records whether the instrument changed.
        /// </summary>
        private void OnSelectInstrument(object sender, EventArgs e)
        {
            try
            {
                using (InstrumentSelectorForm instrumentSelectorForm = new InstrumentSelectorForm())
                {
                    instrumentSelectorForm.InitialSelector.Match = MatchInstrumentName;
                    if (instrumentSelectorForm.ShowDialog(this) == DialogResult.OK)
                    {
                        IInstrument selectedInstrument = instrumentSelectorForm.SelectedInstrument;
                        // The symbol table is read, possibly behind a progress dialog, before the
                        // new name is shown; the text is set whatever the read returns.
                        this.TryReadInstrumentSymbolTable(selectedInstrument);
                        m_TextBoxInstrument.Text = selectedInstrument.UniqueName;
                    }
                }
            }
            finally
            {
                m_TextBoxInstrument.Focus();
            }
        }

        /// <summary>
        /// Trims the text and compares it with the original name, treating null and empty as equal;
        /// e.g. an original "LC1" and a typed " LC1 " trim to the same value, so no change is
        /// flagged.
        /// </summary>
        private void OnInstrumentValidating(object sender, CancelEventArgs e)
        {
            if (!String.IsNullOrEmpty(m_TextBoxInstrument.Text))
            {
                m_TextBoxInstrument.Text = m_TextBoxInstrument.Text.Trim();
            }

            m_IsInstrumentUriChanged = (m_OriginalInstrumentName ?? String.Empty) != (m_TextBoxInstrument.Text ?? String.Empty);
        }

        /// <summary>
        /// Rebuilds the list on each drop-down: used channels first, then unused ones, both as
        /// display names. The previous selection is restored, or kept as plain text when it is not
        /// in the new list.
        /// </summary>
        private void OnChannelDropDown(object sender, EventArgs e)
        {
            string preferredChannelDisplayName = m_ChannelComboBox.SelectedItem as string;
            m_ChannelComboBox.Items.Clear();

            IList<string> usedChannels;
            IList<string> unusedChannels;
            SequenceHelper.GetChannelNames(Sequence, true, out usedChannels, out unusedChannels);

            var usedChannelDisplayNames = ChannelHelpers.GetChannelDisplayNameList(usedChannels);
            var unusedChannelDisplayNames = ChannelHelpers.GetChannelDisplayNameList(unusedChannels);

            m_ChannelComboBox.Items.AddRange(usedChannelDisplayNames.ToArray());
            m_ChannelComboBox.Items.AddRange(unusedChannelDisplayNames.ToArray());

            if (!String.IsNullOrEmpty(preferredChannelDisplayName))
            {
                if (m_ChannelComboBox.Items.Contains(preferredChannelDisplayName))
                {
                    m_ChannelComboBox.SelectedItem = preferredChannelDisplayName;
                }
                else
                {
                    m_ChannelComboBox.Text = preferredChannelDisplayName;
                }
            }

            // Without channels from the sequence, offer the channel devices of the connected instrument (except 3DFIELD)
            IInstrument instrument = this.InstrumentFromName();
            // The fallback applies only when the sequence supplied no channels and the named
            // instrument is fully connected; duplicates and 3DFIELD are skipped.
            if (m_ChannelComboBox.Items.Count == 0 && instrument != null && instrument.Connection == Progress.Ready)
            {
                List<string> symbolNames =
                    instrument.Devices.Where(item => item is IChannel).Select(item => item.Name).ToList();

                if (symbolNames.Count > 0)
                {
                    foreach (string do3DField in symbolNames)
                    {
                        string do3DFieldDisplayName = ChannelHelpers.GetChannelDisplayName(do3DField);
                        if (!m_ChannelComboBox.Items.Contains(do3DFieldDisplayName) && do3DField != "3DFIELD")
                        {
                            m_ChannelComboBox.Items.Add(do3DFieldDisplayName);
                        }
                    }
                }
            }

            if (m_ChannelComboBox.Items.Count > 0)
            {
                // IndexOf returns -1 when the text is not an item, which clears the selection; the
                // list height is the item count times font height plus 2, e.g. 4 items with a
                // 13-pixel font give 60 pixels.
                this.m_ChannelComboBox.SelectedIndex = this.m_ChannelComboBox.Items.IndexOf(this.m_ChannelComboBox.Text);
                this.m_ChannelComboBox.ListControl.Height = this.m_ChannelComboBox.Items.Count * (this.m_ChannelComboBox.Font.Height + 2);
            }
        }

        /// <summary>
        /// Case-sensitive current-culture match against the instrument text box, used both by the
        /// picker and by name lookups.
        /// </summary>
        private bool MatchInstrumentName(IInstrument instrument)
        {
            return String.Equals(instrument.UniqueName, m_TextBoxInstrument.Text, StringComparison.CurrentCulture);
        }

        /// <summary>
        /// Returns the first known instrument whose unique name equals the text box, or null when
        /// none matches.
        /// </summary>
        private IInstrument InstrumentFromName()
        {
            IInstrument requestedInstrument =
                m_InstrumentAccess.Instruments.FirstOrDefault(this.MatchInstrumentName);
            return requestedInstrument;
        }

        /// <summary>
        /// Counts as read only when a symbol table exists and its online values are ready.
        /// </summary>
        private static bool IsInstrumentSymbolTableRead(IInstrument instrument)
        {
            return instrument.SymbolTable != null
                   && instrument.SymbolTable.OnlineValuesReady;
        }

        /// <summary>
        /// Returns true at once when the table is already read. Otherwise any previous dialog is
        /// replaced by a new one that allows offline work and asks for a symbol table read; only
        /// Cancel gives false and disposes the dialog, while any other result keeps it until the
        /// next call or disposal.
        /// </summary>
        private bool TryReadInstrumentSymbolTable(IInstrument instrument)
        {
            bool result = IsInstrumentSymbolTableRead(instrument);
            if (!result)
            {
                this.DisposeInstrumentConnectionProgressDialog();
                m_InstrumentConnectionProgressDialog = new InstrumentConnectionProgressDialog();
                m_InstrumentConnectionProgressDialog.AllowWorkOffline = true;
                result = m_InstrumentConnectionProgressDialog.Connect(this, instrument.ApplicationUri,
                                                                      ConnectionRequirements.SymbolTableRead)
                         != DialogResult.Cancel;
                if (!result)
                {
                    this.DisposeInstrumentConnectionProgressDialog();
                }
            }
            return result;
        }

        /// <summary>
        /// Builds and lays out the child controls and wires their handlers. The report and view
        /// settings combos have AllowNewText off, which is why values outside their item lists are
        /// added as items before being shown.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SequenceProperties));
            m_Locked = new CheckBoxAdv();
            m_GradientPanel = new GradientPanel();
            m_ButtonSelectInstrument = new ButtonAdv();
            m_TextBoxInstrument = new TextBox();
            m_GeneralProperties = new GeneralProperties();
            m_GroupBoxDefaults = new GroupBox();
            m_ButtonSelectReportTemplate = new ButtonAdv();
            m_ButtonSelectViewSettings = new ButtonAdv();
            m_ChannelComboBox = new ComboBoxAdv();
            m_ReportDefinition = new ComboBoxAdv();
            m_DataFrameLayout = new ComboBoxAdv();
            m_LabelChannel = new Label();
            m_LabelViewSettings = new Label();
            m_LabelReportTemplate = new Label();
            m_Comment = new TextBox();
            m_LabelInstrument = new Label();
            m_LabelComment = new Label();
            m_InstrumentConnectionManager = new InstrumentConnectionManager(components);
            m_ToolTip = new ToolTip(components);
            ((ISupportInitialize)m_Locked).BeginInit();
            ((ISupportInitialize)m_GradientPanel).BeginInit();
            m_GradientPanel.SuspendLayout();
            m_GroupBoxDefaults.SuspendLayout();
            ((ISupportInitialize)m_ChannelComboBox).BeginInit();
            ((ISupportInitialize)m_ReportDefinition).BeginInit();
            ((ISupportInitialize)m_DataFrameLayout).BeginInit();
            SuspendLayout();
            // 
            // m_Locked
            // 
            m_Locked.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(m_Locked, "m_Locked");
            m_Locked.MetroColor = System.Drawing.Color.Empty;
            m_Locked.Name = "m_Locked";
            m_Locked.Office2007ColorScheme = Office2007Theme.Default;
            m_Locked.Style = CheckBoxAdvStyle.Office2007;
            m_Locked.ThemesEnabled = false;
            m_Locked.CheckStateChanged += OnLockStateChanged;
            // 
            // m_GradientPanel
            // 
            resources.ApplyResources(m_GradientPanel, "m_GradientPanel");
            m_GradientPanel.BorderStyle = BorderStyle.None;
            m_GradientPanel.Controls.Add(m_ButtonSelectInstrument);
            m_GradientPanel.Controls.Add(m_TextBoxInstrument);
            m_GradientPanel.Controls.Add(m_GeneralProperties);
            m_GradientPanel.Controls.Add(m_GroupBoxDefaults);
            m_GradientPanel.Controls.Add(m_Locked);
            m_GradientPanel.Controls.Add(m_Comment);
            m_GradientPanel.Controls.Add(m_LabelInstrument);
            m_GradientPanel.Controls.Add(m_LabelComment);
            m_GradientPanel.Name = "m_GradientPanel";
            m_GradientPanel.MouseLeave += OnMouseLeave;
            m_GradientPanel.MouseMove += OnMouseMove;
            // 
            // m_ButtonSelectInstrument
            // 
            resources.ApplyResources(m_ButtonSelectInstrument, "m_ButtonSelectInstrument");
            m_ButtonSelectInstrument.Appearance = ButtonAppearance.Metro;
            m_ButtonSelectInstrument.Name = "m_ButtonSelectInstrument";
            m_ButtonSelectInstrument.Office2007ColorScheme = Office2007Theme.Default;
            m_ButtonSelectInstrument.UseVisualStyle = true;
            m_ButtonSelectInstrument.Click += OnSelectInstrument;
            // 
            // m_TextBoxInstrument
            // 
            resources.ApplyResources(m_TextBoxInstrument, "m_TextBoxInstrument");
            m_TextBoxInstrument.BackColor = System.Drawing.SystemColors.Window;
            m_TextBoxInstrument.Name = "m_TextBoxInstrument";
            m_TextBoxInstrument.Validating += OnInstrumentValidating;
            // 
            // m_GeneralProperties
            // 
            resources.ApplyResources(m_GeneralProperties, "m_GeneralProperties");
            m_GeneralProperties.BackColor = System.Drawing.Color.Transparent;
            m_GeneralProperties.Name = "m_GeneralProperties";
            // 
            // m_GroupBoxDefaults
            // 
            resources.ApplyResources(m_GroupBoxDefaults, "m_GroupBoxDefaults");
            m_GroupBoxDefaults.BackColor = System.Drawing.Color.Transparent;
            m_GroupBoxDefaults.Controls.Add(m_ButtonSelectReportTemplate);
            m_GroupBoxDefaults.Controls.Add(m_ButtonSelectViewSettings);
            m_GroupBoxDefaults.Controls.Add(m_ChannelComboBox);
            m_GroupBoxDefaults.Controls.Add(m_ReportDefinition);
            m_GroupBoxDefaults.Controls.Add(m_LabelChannel);
            m_GroupBoxDefaults.Controls.Add(m_LabelReportTemplate);
            m_GroupBoxDefaults.Controls.Add(m_DataFrameLayout);
            m_GroupBoxDefaults.Controls.Add(m_LabelViewSettings);
            m_GroupBoxDefaults.Name = "m_GroupBoxDefaults";
            m_GroupBoxDefaults.TabStop = false;
            // 
            // m_ButtonSelectReportTemplate
            // 
            resources.ApplyResources(m_ButtonSelectReportTemplate, "m_ButtonSelectReportTemplate");
            m_ButtonSelectReportTemplate.Appearance = ButtonAppearance.Metro;
            m_ButtonSelectReportTemplate.Name = "m_ButtonSelectReportTemplate";
            m_ButtonSelectReportTemplate.Office2007ColorScheme = Office2007Theme.Default;
            m_ButtonSelectReportTemplate.UseVisualStyle = true;
            m_ButtonSelectReportTemplate.Click += OnReportTemplateBrowseButtonClick;
            // 
            // m_ButtonSelectViewSettings
            // 
            resources.ApplyResources(m_ButtonSelectViewSettings, "m_ButtonSelectViewSettings");
            m_ButtonSelectViewSettings.Appearance = ButtonAppearance.Metro;
            m_ButtonSelectViewSettings.Name = "m_ButtonSelectViewSettings";
            m_ButtonSelectViewSettings.Office2007ColorScheme = Office2007Theme.Default;
            m_ButtonSelectViewSettings.UseVisualStyle = true;
            m_ButtonSelectViewSettings.Click += OnViewSettingsBrowseButtonClick;
            // 
            // m_ChannelComboBox
            // 
            resources.ApplyResources(m_ChannelComboBox, "m_ChannelComboBox");
            m_ChannelComboBox.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            m_ChannelComboBox.Name = "m_ChannelComboBox";
            m_ChannelComboBox.Office2007ColorTheme = Office2007Theme.Default;
            m_ChannelComboBox.Style = VisualStyle.Office2007;
            m_ChannelComboBox.DropDown += OnChannelDropDown;
            // 
            // m_ReportDefinition
            // 
            resources.ApplyResources(m_ReportDefinition, "m_ReportDefinition");
            m_ReportDefinition.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            m_ReportDefinition.Name = "m_ReportDefinition";
            m_ReportDefinition.Office2007ColorTheme = Office2007Theme.Default;
            m_ReportDefinition.Style = VisualStyle.Office2007;
            m_ReportDefinition.AllowNewText = false;
            // 
            // m_DataFrameLayout
            // 
            resources.ApplyResources(m_DataFrameLayout, "m_DataFrameLayout");
            m_DataFrameLayout.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            m_DataFrameLayout.Name = "m_DataFrameLayout";
            m_DataFrameLayout.Office2007ColorTheme = Office2007Theme.Default;
            m_DataFrameLayout.Style = VisualStyle.Office2007;
            m_DataFrameLayout.AllowNewText = false;
            // 
            // m_LabelChannel
            // 
            resources.ApplyResources(m_LabelChannel, "m_LabelChannel");
            m_LabelChannel.BackColor = System.Drawing.Color.Transparent;
            m_LabelChannel.Name = "m_LabelChannel";
            // 
            // m_LabelViewSettings
            // 
            resources.ApplyResources(m_LabelViewSettings, "m_LabelViewSettings");
            m_LabelViewSettings.BackColor = System.Drawing.Color.Transparent;
            m_LabelViewSettings.Name = "m_LabelViewSettings";
            // 
            // m_LabelReportTemplate
            // 
            resources.ApplyResources(m_LabelReportTemplate, "m_LabelReportTemplate");
            m_LabelReportTemplate.BackColor = System.Drawing.Color.Transparent;
            m_LabelReportTemplate.Name = "m_LabelReportTemplate";
            // 
            // m_Comment
            // 
            resources.ApplyResources(m_Comment, "m_Comment");
            m_Comment.BackColor = System.Drawing.SystemColors.Window;
            m_Comment.Name = "m_Comment";
            // 
            // m_LabelInstrument
            // 
            resources.ApplyResources(m_LabelInstrument, "m_LabelInstrument");
            m_LabelInstrument.BackColor = System.Drawing.Color.Transparent;
            m_LabelInstrument.Name = "m_LabelInstrument";
            // 
            // m_LabelComment
            // 
            resources.ApplyResources(m_LabelComment, "m_LabelComment");
            m_LabelComment.BackColor = System.Drawing.Color.Transparent;
            m_LabelComment.Name = "m_LabelComment";
            // 
            // m_InstrumentConnectionManager
            // 
            m_InstrumentConnectionManager.ConnectionDemands = ConnectionDemands.None;
            m_InstrumentConnectionManager.IgnoreInstrumentListChanges = false;
            m_InstrumentConnectionManager.Uri = null;
            // 
            // SequenceProperties
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.Transparent;
            Controls.Add(m_GradientPanel);
            Name = "SequenceProperties";
            ((ISupportInitialize)m_Locked).EndInit();
            ((ISupportInitialize)m_GradientPanel).EndInit();
            m_GradientPanel.ResumeLayout(false);
            m_GradientPanel.PerformLayout();
            m_GroupBoxDefaults.ResumeLayout(false);
            m_GroupBoxDefaults.PerformLayout();
            ((ISupportInitialize)m_ChannelComboBox).EndInit();
            ((ISupportInitialize)m_ReportDefinition).EndInit();
            ((ISupportInitialize)m_DataFrameLayout).EndInit();
            ResumeLayout(false);
        }

        #endregion

        #region Private event handlers

        /// <summary>
        /// The picker starts at the current text when it parses as an absolute URI, otherwise at
        /// the sequence's URL, and lists only report definitions. A pick that is a child of the
        /// sequence is shown by item name; any other pick is shown as its unescaped absolute URI
        /// and added as an item.
        /// </summary>
        private void OnReportTemplateBrowseButtonClick(object sender, EventArgs e)
        {
            using (ObjectPickerDialog objectPickerDialog = new ObjectPickerDialog())
            {
                Uri uri = UriHelper.ConvertToUri(m_ReportDefinition.Text, UriKind.Absolute);

                if (uri == null)
                {
                    uri = Sequence.Url;
                }

                objectPickerDialog.InitialUrl = uri;
                objectPickerDialog.PickButtonText = Resources.PickButtonText_SelectExternalObject;
                objectPickerDialog.AddFilter(ItemTypeId.ReportDefinition);

                string name;

                // Use Url to compare so we can differentiate two Url with same name e.g. different drive.
                if (objectPickerDialog.ShowDialog(this) == DialogResult.OK && objectPickerDialog.SelectedUrls.Any())
                {
                    Uri selectedUrl = objectPickerDialog.SelectedUrls[0];
                    if (Sequence.Children.Any(c => c.Url.Equals(selectedUrl)))
                    {
                        m_ReportDefinition.Text = selectedUrl.ItemName();
                    }
                    else
                    {
                        name = Uri.UnescapeDataString(selectedUrl.AbsoluteUri);
                        m_ReportDefinition.Items.Add(name);
                        m_ReportDefinition.Text = name;
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the report browse, filtered to view settings layouts; external picks become
        /// an unescaped absolute URI added to the items.
        /// </summary>
        private void OnViewSettingsBrowseButtonClick(object sender, EventArgs e)
        {
            using (ObjectPickerDialog objectPickerDialog = new ObjectPickerDialog())
            {
                Uri uri = UriHelper.ConvertToUri(m_DataFrameLayout.Text, UriKind.Absolute);

                if (uri == null)
                {
                    uri = Sequence.Url;
                }

                objectPickerDialog.InitialUrl = uri;
                objectPickerDialog.PickButtonText = Resources.PickButtonText_SelectExternalObject;
                objectPickerDialog.AddFilter(ItemTypeId.DataPresentationLayout);

                string name;

                // Use Url to compare so we can differentiate two Url with same name e.g. different drive.
                if (objectPickerDialog.ShowDialog(this) == DialogResult.OK && objectPickerDialog.SelectedUrls.Any())
                {
                    Uri selectedUrl = objectPickerDialog.SelectedUrls[0];
                    if (Sequence.Children.Any(c => c.Url.Equals(selectedUrl)))
                    {
                        m_DataFrameLayout.Text = selectedUrl.ItemName();
                    }
                    else
                    {
                        name = Uri.UnescapeDataString(selectedUrl.AbsoluteUri);
                        m_DataFrameLayout.Items.Add(name);
                        m_DataFrameLayout.Text = name;
                    }
                }
            }
        }

        #endregion

        #region Implementation of ISavableControl

        /// <summary>
        /// Order matters: an unlock is applied first, so the other changes are written while the
        /// sequence is unlocked, and a requested lock is applied last, after those writes.
        /// </summary>
        public void Save()
        {
            bool lockUnlockNeeded = this.IsLockedChanged;
            if (lockUnlockNeeded && Sequence.Locked)
            {
                Sequence.Locked = false;
                lockUnlockNeeded = false;
            }

            if (IsCommentChanged)
            {
                Sequence.Title = m_Comment.Text;
            }

            if (this.IsPreferredDataPresentationLayoutNameChanged)
            {
                Uri uri = UriHelper.ConvertToUri(m_DataFrameLayout.Text, UriKind.Absolute);
                if (uri != null)
                {
                    Sequence.PreferredDataPresentationLayoutName = uri.AbsoluteUri;
                }
                else
                {
                    Sequence.PreferredDataPresentationLayoutName = m_DataFrameLayout.Text;
                }
            }

            if (this.IsPreferredReportDefinitionNameChanged)
            {
                Uri uri = UriHelper.ConvertToUri(m_ReportDefinition.Text, UriKind.Absolute);
                if (uri != null)
                {
                    Sequence.PreferredReportDefinitionName = uri.AbsoluteUri;
                }
                else
                {
                    Sequence.PreferredReportDefinitionName = m_ReportDefinition.Text;
                }
            }

            if (this.IsPreferredChannelChanged)
            {
                // The display text is converted back to a channel name before it is stored.
                string channelName = ChannelHelpers.GetChannelName(m_ChannelComboBox.Text);
                Sequence.PreferredChannel = channelName;
            }

            if (m_IsInstrumentUriChanged)
            {
                // When no instrument matches the text, this throws; changes written above stay on
                // the sequence, and a requested lock is not applied.
                IInstrument requestedInstrument = this.InstrumentFromName();
                if (requestedInstrument == null)
                {
                    throw new InvalidOperationException(
                        String.Format(CultureInfo.InvariantCulture,
                                      Resources.CannotFindInstrument,
                                      m_TextBoxInstrument.Text));
                }

                // The assignment proceeds whatever the symbol table read returns; clearing the
                // flag stops a second Save from assigning again.
                this.TryReadInstrumentSymbolTable(requestedInstrument);
                ContainedObjectsHelper.AssignInstrument(requestedInstrument, Sequence);
                m_IsInstrumentUriChanged = false;
            }

            if (lockUnlockNeeded && !Sequence.Locked)
            {
                Sequence.Locked = true;
            }
        }

        #endregion
    }
}
