/*
 * Edits an item's notification settings in a working settings object and writes them back to the
 * item on save. The constructor builds the working settings from the item's settings, or from
 * defaults when it has none, and loads them into the check boxes and recipient fields. After that,
 * the change handlers copy each edit back into the working settings and recompute which controls
 * are enabled. NeedsSaving compares the working settings field by field with the item's current
 * ones. Save validates the recipients when notifications are enabled and then assigns new settings
 * to the item.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.Notifications;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    public partial class NotificationProperties : UserControl, ISavableControl
    {
        /// <summary>
        /// True only inside the constructor; while it is set, every change handler returns without
        /// touching m_Settings.
        /// </summary>
        readonly bool m_Initialising = false;
        readonly INotificationItem m_NotificationItem = null;
        /// <summary>
        /// Working settings that the controls read from and write to; the item itself is changed
        /// only in Save.
        /// </summary>
        readonly NotificationSettings m_Settings = null;

        public NotificationProperties(INotificationItem notificationItem)
        {
            // Must be set before InitializeComponent and InitialiseControls, because assigning
            // Checked or Text fires the handlers. Without it, loading m_EnableNotifications first
            // would copy the other boxes' still-unloaded states into m_Settings.
            m_Initialising = true;
            InitializeComponent();

            m_NotificationItem = notificationItem;
            // A null setting on the item is treated as defaults, both here and in NeedsSaving, so
            // an item without settings and an untouched control compare as unchanged.
            m_Settings = new NotificationSettings(m_NotificationItem.NotificationSettings ?? new NotificationSettings());

            InitialiseControls();

            // The master switch is shown only for sequences, though EnableControls still reads its
            // Checked state when it is hidden.
            m_EnableNotifications.Visible = m_NotificationItem is ISequence;

            m_Initialising = false;
        }

        private void InitialiseControls()
        {
            m_EnableNotifications.Checked = m_Settings.NotificationsEnabled;
            m_NotifyFinished.Checked = m_Settings.NotifySequenceFinished;
            m_NotifyAborted.Checked = m_Settings.NotifySequenceAborted;
            m_NotifyCancelled.Checked = m_Settings.NotifySequenceCancelled;
            m_RecipientFinished.Text = m_Settings.NotifyFinishedRecipient;
            m_RecipientAborted.Text = m_Settings.NotifyAbortedRecipient;
            m_RecipientCancelled.Text = m_Settings.NotifyCancelledRecipient;
            m_IncludeQueueUser.Checked = m_Settings.IncludeQueueStarter;
            m_IncludeCancelUser.Checked = m_Settings.IncludeCanceller;
            m_IncludeCreatorUser.Checked = m_Settings.IncludeCreator;
            // Called explicitly because the handlers that normally recompute enabling are
            // suppressed while the controls are loaded.
            EnableControls();
        }

        /// <summary>
        /// Enabling cascades from permission, to the master switch, to each event box. For example,
        /// with permission, notifications on and only Cancelled checked, the cancelled recipient,
        /// the include-cancel box, and the include-queue and include-creator boxes are enabled,
        /// while the finished and aborted recipients are not.
        /// </summary>
        private void EnableControls()
        {
            bool canModify = CanModifyNotificationSettings();

            m_EnableNotifications.Enabled = canModify;

            bool enabled = canModify && m_EnableNotifications.Checked;

            m_NotifyFinished.Enabled = enabled;
            m_NotifyAborted.Enabled = enabled;
            m_NotifyCancelled.Enabled = enabled;

            m_RecipientFinished.Enabled = enabled && m_NotifyFinished.Checked;
            m_RecipientAborted.Enabled = enabled && m_NotifyAborted.Checked;
            m_RecipientCancelled.Enabled = enabled && m_NotifyCancelled.Checked;

            m_IncludeCancelUser.Enabled = enabled && m_NotifyCancelled.Checked;

            m_IncludeQueueUser.Enabled = enabled && (m_NotifyFinished.Checked || m_NotifyAborted.Checked || m_NotifyCancelled.Checked);
            m_IncludeCreatorUser.Enabled = enabled && (m_NotifyFinished.Checked || m_NotifyAborted.Checked || m_NotifyCancelled.Checked);
        }

        /// <summary>
        /// Requires the privilege and an item that is neither locked nor signed. For sequences, the
        /// console proxy must also not report the sequence as read-only; a missing proxy or a
        /// non-sequence item skips that last check.
        /// </summary>
        bool CanModifyNotificationSettings()
        {
            bool ret = Common.UserManagement.Logon.LogonData.HasPrivilege("ModifySequenceNotificationSettings") && (m_NotificationItem == null || (!m_NotificationItem.Locked && !m_NotificationItem.IsSigned()));

            if (ret)
            {
                // determine if the sequence is read-only for the active user
                IConsoleProxy proxy = Common.ServiceLocator.GetService<IConsoleProxy>();
                ISequence sequence = m_NotificationItem as ISequence;
                ret = sequence == null || proxy == null || !proxy.IsSequenceReadOnly(sequence);
            }
            return ret;
        }

        /// <summary>
        /// Shared by all six check boxes: instead of tracking which box changed, it copies every
        /// box state into m_Settings and re-runs the enabling rules.
        /// </summary>
        private void OnCheckBoxControlsChanged(object sender, EventArgs e)
        {
            if (!m_Initialising)
            {
                m_Settings.NotificationsEnabled = m_EnableNotifications.Checked;
                m_Settings.NotifySequenceFinished = m_NotifyFinished.Checked;
                m_Settings.NotifySequenceAborted = m_NotifyAborted.Checked;
                m_Settings.NotifySequenceCancelled = m_NotifyCancelled.Checked;

                m_Settings.IncludeQueueStarter = m_IncludeQueueUser.Checked;
                m_Settings.IncludeCanceller = m_IncludeCancelUser.Checked;
                m_Settings.IncludeCreator = m_IncludeCreatorUser.Checked;

                EnableControls();
            }
        }

        private void m_RecipientFinished_EmailChanged(object sender, EventArgs e)
        {
            if (!m_Initialising)
            {
                // A null or empty field is stored as an empty string; otherwise surrounding
                // whitespace is trimmed, so a field of only spaces also ends up empty.
                m_Settings.NotifyFinishedRecipient = string.IsNullOrEmpty(m_RecipientFinished.Text) ? string.Empty : m_RecipientFinished.Text.Trim();
            }
        }

        private void m_RecipientAborted_EmailChanged(object sender, EventArgs e)
        {
            if (!m_Initialising)
            {
                m_Settings.NotifyAbortedRecipient = string.IsNullOrEmpty(m_RecipientAborted.Text) ? string.Empty : m_RecipientAborted.Text.Trim();
            }
        }

        private void m_RecipientCancelled_EmailChanged(object sender, EventArgs e)
        {
            if (!m_Initialising)
            {
                m_Settings.NotifyCancelledRecipient = string.IsNullOrEmpty(m_RecipientCancelled.Text) ? string.Empty : m_RecipientCancelled.Text.Trim();
            }
        }

        #region ISavableControl Members

        /// <summary>
        /// Does nothing when there are no changes or the item is locked. A failed check throws
        /// InvalidOperationException carrying the message and leaves the item's settings unchanged.
        /// </summary>
        public void Save()
        {
            if (NeedsSaving && m_NotificationItem != null && !m_NotificationItem.Locked)
            {
                if (m_Settings.NotificationsEnabled) // exception only if enabled
                {
                    // Each recipient field is checked as a ';'-separated list, and the first error
                    // found stops the save.
                    string error = Common.Notifications.EmailNotificationHelper.ValidateEmailOrUserList(m_Settings.NotifyFinishedRecipient, true, ';');
                    if (!string.IsNullOrEmpty(error)) throw new InvalidOperationException(error);
                    error = Common.Notifications.EmailNotificationHelper.ValidateEmailOrUserList(m_Settings.NotifyAbortedRecipient, true, ';');
                    if (!string.IsNullOrEmpty(error)) throw new InvalidOperationException(error);
                    error = Common.Notifications.EmailNotificationHelper.ValidateEmailOrUserList(m_Settings.NotifyCancelledRecipient, true, ';');
                    if (!string.IsNullOrEmpty(error)) throw new InvalidOperationException(error);
                    // An empty recipient field is an error only when neither the queue starter nor
                    // the creator is added, and the canceller covers only the cancelled event. For
                    // example, Cancelled checked with an empty recipient passes if the
                    // include-cancel box is set, but Finished checked with an empty recipient
                    // throws.
                    if (!m_Settings.IncludeQueueStarter && !m_Settings.IncludeCreator)
                    {
                        if (m_Settings.NotifySequenceFinished && string.IsNullOrEmpty(m_Settings.NotifyFinishedRecipient)) 
                            throw new InvalidOperationException(Properties.Resources.NotificationErrNoRecipientFinished);
                        if (m_Settings.NotifySequenceAborted && string.IsNullOrEmpty(m_Settings.NotifyAbortedRecipient))
                            throw new InvalidOperationException(Properties.Resources.NotificationErrNoRecipientAborted);
                        if (m_Settings.NotifySequenceCancelled && string.IsNullOrEmpty(m_Settings.NotifyCancelledRecipient) && !m_Settings.IncludeCanceller)
                            throw new InvalidOperationException(Properties.Resources.NotificationErrNoRecipientCancelled);
                    }
                }
                // The item gets a new settings object built from the working settings; NeedsSaving
                // then compares against that object.
                m_NotificationItem.NotificationSettings = new NotificationSettings(m_Settings);
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool NeedsSaving
        {
            get
            {
                // Recomputed on every read rather than tracked with a flag, so undoing an edit by
                // hand also clears it.
                return NotificationSettingsChanged(m_NotificationItem.NotificationSettings ?? new NotificationSettings());
            }
        }

        bool NotificationSettingsChanged(NotificationSettings settings)
        {
            // Recipient strings compare by value, so a change in case or inner spacing counts as a
            // change.
            return m_Settings.NotificationsEnabled != settings.NotificationsEnabled ||
                    m_Settings.NotifySequenceFinished != settings.NotifySequenceFinished ||
                    m_Settings.NotifySequenceAborted != settings.NotifySequenceAborted ||
                    m_Settings.NotifySequenceCancelled != settings.NotifySequenceCancelled ||
                    m_Settings.NotifyFinishedRecipient != settings.NotifyFinishedRecipient ||
                    m_Settings.NotifyAbortedRecipient != settings.NotifyAbortedRecipient ||
                    m_Settings.NotifyCancelledRecipient != settings.NotifyCancelledRecipient ||
                    m_Settings.IncludeQueueStarter != settings.IncludeQueueStarter ||
                    m_Settings.IncludeCanceller != settings.IncludeCanceller ||
                    m_Settings.IncludeCreator != settings.IncludeCreator;
        }

        [System.ComponentModel.Browsable(false)]
        public void GetSaveInfo(out IList<string> privilegeIds, out IList<string> privilegedActionIds)
        {
            // Both lists are always returned non-null. The privilege is requested only when there
            // are unsaved changes, and its id matches the one CanModifyNotificationSettings
            // checks.
            privilegeIds = new List<string>();
            privilegedActionIds = new List<string>();

            if (NeedsSaving)
                privilegeIds.Add("ModifySequenceNotificationSettings");
        }

        #endregion
    }
}
