/*
 * Sync step that gives the machine a fresh, empty OldSourceItemList, then hands itself to
 * Workflow.Transform.
 */
using System.Collections.Generic;

using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
    internal class EmptyOldSourceItemListCreated : ICustomizedSyncStatus
    {
        #region ICustomizedSyncStatus Members

        public Instance Machine { get; set; }

        public CustomizedSyncStatus Name
        {
            get { return CustomizedSyncStatus.EmptyOldSourceItemListCreated; }
        }

        
        public void Transform()
        {
            // The new list replaces whatever the property held before, so earlier contents are
            // discarded rather than cleared.
            var oldSourceItemList = new List<IDataItem>();
            Machine.OldSourceItemList = oldSourceItemList;
            Workflow.Transform(this);
        }

        #endregion
    }
}
