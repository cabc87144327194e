using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
    /// <summary>
    ///     Encapsulates a changeable state machine to handle a data structure recursively.
    /// </summary>
    internal class Instance
    {
        #region Private Fields

        private readonly CustomizedSyncParameters m_CustomizedSyncParameters;
        private readonly List<Exception> m_Exceptions;
        private readonly Dictionary<Guid, Object> m_CopyErrorItemList;
        private Exception m_DataVaultUnavailabilityException;

        #endregion

        #region Public

        #region Construction

        /// <summary>
        ///     Initializes a new instance of the <see cref="Instance"/> class with the given parameters.
        /// </summary>
        public Instance(CustomizedSyncParameters customizedSyncParameters)
        {
            // The exception and error lists are created once and exposed without setters, so
            // callers add to them but never replace them.
            m_Exceptions = new List<Exception>();
            m_CopyErrorItemList = new Dictionary<Guid, Object>();
            m_CustomizedSyncParameters = customizedSyncParameters;
            m_DataVaultUnavailabilityException = null;
            // Set the machine status to the initialized state.
            Status = new Initialized();
            // Set the machine to itself.
            Status.Machine = this;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets an instance of <see cref="ICustomizedSyncStatus"/> that represents current status of the automaton.
        /// </summary>
        public ICustomizedSyncStatus Status { get; private set; }

        /// <summary>
        ///     Gets an instance of <see cref="CustomizedSyncParameters"/> that contains parameters for
        ///     customized synchronization workflow.
        /// </summary>
        public CustomizedSyncParameters CustomizedSyncParameters => m_CustomizedSyncParameters;

        /// <summary>
        ///     Gets or sets an instance of <see cref="ItemTypeId"/> that represents type of the automaton.
        /// </summary>
        public ItemTypeId ItemTypeId { get; set; }

        /// <summary>
        ///     Gets or sets an instance of <see cref="IParentItem"/> that represents a source item.
        /// </summary>
        public IParentItem SourceItem { get; set; }

        /// <summary>
        ///     Gets or sets a dictionary of <see cref="IDataItem"/> that represents a source item list.
        /// </summary>
        public Dictionary<Guid, IDataItem> SourceItemList { get; set; }

        /// <summary>
        ///     Gets or sets an instance of <see cref="IParentItem"/> that represents a target item.
        /// </summary>
        public IParentItem TargetItem { get; set; }

        /// <summary>
        ///     Gets or sets a dictionary of <see cref="IDataItem"/> that represents a target item list.
        /// </summary>
        public Dictionary<Guid, IDataItem> TargetItemList { get; set; }

        /// <summary>
        ///     Gets or sets a list of <see cref="IDataItem"/> that represents a copy item list.
        /// </summary>
        public List<IDataItem> CopyItemList { get; set; }

        /// <summary>
        ///     Gets or sets a list of <see cref="IDataItem"/> that represents a backup or an old item list.
        /// </summary>
        public IList<IDataItem> OldSourceItemList { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating that backup limit is used or not.
        /// </summary>
        public bool UseBackupLimit { get; set; }

        /// <summary>
        ///     Gets a list of <see cref="Exception"/> that occurred during the run of the state machine.
        /// </summary>
        public List<Exception> Exceptions => m_Exceptions;

        /// <summary>
        ///     Gets a dictionary of Exceptions that map <see cref="Guid"/> keys to Target Item Copy Id errors.
        /// </summary>
        public Dictionary<Guid, Object> CopyErrorItemList => m_CopyErrorItemList;

        /// <summary>
        ///     Gets or sets an instance of <see cref="IItemCacheAdapter"/> that represents item cache adapter.
        /// </summary>
        public IItemCacheAdapter ItemCacheAdapter { get; set; }

        /// <summary>
        ///     Gets a value indicating that the running error has been caused of active downtime.
        /// </summary>
        public bool ErrorCausedOfActiveDowntime
            => !(m_DataVaultUnavailabilityException == null);

        /// <summary>
        ///     Use this property to set the exception which caused of active downtime.
        /// </summary>
        public Exception DataVaultUnavailabilityException
        {
            get { return m_DataVaultUnavailabilityException; }
            set
            {
                // Only the first exception is kept; later assignments, including null, are
                // ignored, so ErrorCausedOfActiveDowntime stays true once set.
                if (m_DataVaultUnavailabilityException == null)
                {
                    m_DataVaultUnavailabilityException = value;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Initiates the state machine.  
        /// </summary>
        public void Start()
        {
            // Each state's Transform calls ChangeStatus for the next one, so the whole run
            // completes on this call stack.
            Status.Transform();
        }

        #endregion

        #endregion

        #region Internal Events

        /// <summary>
        ///     Notifies any listener of a status change. Current status is sent as part of <see cref="AuditTrailEventArgs"/>.
        /// </summary>
        public event EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

        #endregion

        #region Internal Methods

        /// <summary>
        ///     Changes the state to current.  
        /// </summary>
        /// <param name="newStatus">New current status of <see cref="Instance"/>"/></param>
        public void ChangeStatus(ICustomizedSyncStatus newStatus)
        {
            // A null state leaves the current state in place and ends the chain of transforms.
            if (newStatus == null)
            {
                return;
            }
            Status = newStatus;
            // Machine is set before Transform because the state reads it to reach the instance.
            Status.Machine = this;
            Status.Transform();
        }

        /// <summary>
        ///     Notifies the listeners that the status of the automaton has changed.
        /// </summary>
        public void InvokeAuditTrailMessageChanged(AuditTrailEventArgs e)
        {
            // The handler is copied to a local so a concurrent unsubscribe cannot cause a
            // NullReferenceException between check and call.
            EventHandler<AuditTrailEventArgs> handler = AuditTrailMessageChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        ///     Calculates the value of <see cref="ItemTypeId"/> property of related data item.
        /// </summary>
        /// <param name="dataItem">
        ///     It is <see cref="IDataItem"/>. <see cref="ItemTypeId"/> derived from its type.
        /// </param>
        /// <returns>
        ///     Returns the value of <see cref="ItemTypeId"/> property.
        /// </returns>
        internal ItemTypeId GetChildItemTypeId(IDataItem dataItem)
            => ItemTypeCollection.KnownTypes[dataItem.GetType()].ItemTypeId;

        #endregion
    }
}
