using System.ServiceModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    /// <summary>
    /// Why modified items cannot be saved, whatever the single items hold: their data source, an
    /// electronic report they no longer fit, or the lock of their transaction; with the messages the frame
    /// shows for it.
    /// </summary>
    public class SaveableErrorInfo
    {
        /// <summary>Why the items cannot be saved.</summary>
        public enum Reason
        {
            /// <summary>The items come from a version 6 data source, which is read only.</summary>
            CM6Datasource,

            /// <summary>The changes do not fit an electronic report of the items.</summary>
            ElectronicReport,

            /// <summary>The items' transaction does not hold its lock.</summary>
            PessimisticLocking,
        }

        public SaveableErrorInfo(Reason reason)
        {
            ActualReason = reason;
        }

        /// <summary>The items' transaction does not hold its lock, as the status tells.</summary>
        public SaveableErrorInfo(ITransactionLockStatus lockStatus)
        {
            ActualReason = Reason.PessimisticLocking;
            LockStatus = lockStatus;
        }

        public Reason ActualReason { get; private set; }

        /// <summary>The lock status of the transaction (with <see cref="Reason.PessimisticLocking"/>).</summary>
        public ITransactionLockStatus LockStatus { get; private set; }

        /// <summary>The save button shows a warning for each of these reasons.</summary>
        public ButtonDisplayOptions ButtonDisplayOptions
        {
            get { return ButtonDisplayOptions.Warning; }
        }

        public string NotificationBarMessage
        {
            get
            {
                switch (ActualReason)
                {
                    case Reason.CM6Datasource:
                        return Resources.MSG_NOTIFICATION_BAR_LEGACY_DATAVAULT;
                    case Reason.ElectronicReport:
                        return Resources.MSG_NOTIFICATION_BAR_INCOMPATIBLE_CHANGE_EREPORT;
                }
                if (LockStatus == null)
                    return Resources.MSG_NOTIFICATION_BAR_NOT_LOCKED;
                switch (LockStatus.CurrentState)
                {
                    case TransactionLockStates.StaleData:
                        return string.Format(Resources.MSG_NOTIFICATION_BAR_STALE_DATA_LINK, DataTransactionContext.ReloadLinkId);
                    case TransactionLockStates.LockedByOtherInstance:
                        return LockStatus.OtherInstance != null
                            ? string.Format(Resources.MSG_NOTIFICATION_BAR_OPENED_OTHER_USER, LockStatus.OtherInstance.UserName, LockStatus.OtherInstance.HostName)
                            : Resources.MSG_NOTIFICATION_BAR_NOT_LOCKED;
                }
                if (LockStatus.LastException is CommunicationException)
                    return Resources.MSG_NOTIFICATION_BAR_NOT_LOCKED_COMMUNICATION_ERROR;
                if (LockStatus.LastException != null)
                    return string.Format(Resources.MSG_NOTIFICATION_BAR_NOT_LOCKED_DETAIL, LockStatus.LastException.Message);
                return Resources.MSG_NOTIFICATION_BAR_NOT_LOCKED;
            }
        }

        public string ToolTipMessage
        {
            get
            {
                switch (ActualReason)
                {
                    case Reason.CM6Datasource:
                        return Resources.MSG_TOOLTIP_LEGACY_DATAVAULT;
                    case Reason.ElectronicReport:
                        return Resources.MSG_TOOLTIP_INCOMPATIBLE_CHANGE_EREPORT;
                }
                if (LockStatus != null && LockStatus.CurrentState == TransactionLockStates.StaleData)
                    return Resources.MSG_TOOLTIP_STALE_DATA;
                if (LockStatus != null && LockStatus.CurrentState == TransactionLockStates.LockedByOtherInstance && LockStatus.OtherInstance != null)
                    return string.Format(Resources.MSG_TOOLTIP_OPENED_OTHER_USER, LockStatus.OtherInstance.UserName, LockStatus.OtherInstance.HostName);
                return Resources.MSG_TOOLTIP_NOT_LOCKED;
            }
        }
    }
}
