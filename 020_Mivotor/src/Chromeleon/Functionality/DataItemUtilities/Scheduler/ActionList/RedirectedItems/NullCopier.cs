/*
 * Implements ICopier with no effect: Copy always returns null, Complete and Revert do nothing,
 * errors are not treated as warnings, and handlers added to AuditTrailMessageChanged are
 * discarded, so no audit message ever reaches them.
 */
using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
    class NullCopier : ICopier
    {
        public event EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged
        {
            add { }
            remove { }
        }

        public IDataItem Copy(string getTargetUrl)
        {
            return null;
        }

        public void Complete()
        {
        }

        public void Revert()
        {
        }

        public bool TreatErrorsAsWarnings
        {
            get { return false; }
        }

        public IItemCacheAdapter ItemCacheAdapter { get; set; }
    }
}
