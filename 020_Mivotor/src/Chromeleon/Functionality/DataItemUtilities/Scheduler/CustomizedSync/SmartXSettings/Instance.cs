/*
 * Holds the SmartX sync run: the parameters, the source and target items, the loaded startup base
 * method, the collected exceptions and the current state. The constructor sets Initialized, Start
 * runs that state's Transform, and ChangeStatus swaps in a new state, points it back at this
 * instance and runs it at once. States report progress through the AuditTrailMessageChanged event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync.SmartXSettings
{
    internal class Instance
    {
        private readonly CustomizedSyncParameters m_CustomizedSyncParameters;
        private readonly List<Exception> m_Exceptions;

        public Instance(CustomizedSyncParameters customizedSyncParameters)
        {
            m_Exceptions = new List<Exception>();
            m_CustomizedSyncParameters = customizedSyncParameters;
            Status = new Initialized {Machine = this};
        }
        public ICustomizedSyncStatus Status { get; private set; }
        public CustomizedSyncParameters CustomizedSyncParameters
        {
            get { return m_CustomizedSyncParameters; }
        }
        public ItemTypeId ItemTypeId { get; set; }
        public IParentItem SourceItem { get; set; }
        public IParentItem TargetItem { get; set; }
        public Dictionary<Guid, IDataItem> TargetItemList { get; set; }
        public List<Exception> Exceptions
        {
            get { return m_Exceptions; }
        }
        public IDataItem SmartXStartupBaseMethod { get; set; }
        public string UniqueSmartXStartupBaseMethodName { get; set; }
        public IItemCacheAdapter ItemCacheAdapter { get; set; }

        public void Start()
        {
            Status.Transform();
        }

        /// <summary>
        /// A null state leaves the current one in place and runs nothing. Because the new state
        /// runs inside this call, chained transitions nest, and each returns only after the later
        /// ones finish.
        /// </summary>
        public void ChangeStatus(ICustomizedSyncStatus newStatus)
        {
            if (newStatus == null)
            {
                return;
            }

            Status = newStatus;
            Status.Machine = this;
            Status.Transform();
        }

        internal ItemTypeId GetChildItemTypeId(IDataItem dataItem)
        {
            // The lookup uses the item's runtime type, not its declared type.
            return ItemTypeCollection.KnownTypes[dataItem.GetType()].ItemTypeId;
        }

        #region AuditTrailMessageChanged

        public event EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

        public void InvokeAuditTrailMessageChanged(AuditTrailEventArgs e)
        {
            // Copying the delegate first means a subscriber removed between the check and the call
            // cannot cause a call on null.
            var handler = AuditTrailMessageChanged;
            if (handler != null) handler(this, e);
        }

        #endregion
    }
}
