using System;
using System.Globalization;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync.SmartXSettings
{
    /// <summary>
    /// Resolves the startup base method from the source procedure and loads it through the item
    /// cache.
    /// </summary>
    internal class SmartStartupBaseMethodLoaded : ICustomizedSyncStatus
    {
        #region ICustomizedSyncStatus Members

        public Instance Machine { get; set; }

        public SmartXSyncStatus Name
        {
            get { return SmartXSyncStatus.SmartStartupBaseMethodLoaded; }
        }

        
        public void Transform()
        {
            // The try also wraps Workflow.Transform, so an exception from any later step is
            // rethrown as NoSmartXStartupBaseMethodFoundException and its original type and stack
            // are lost.
            try
            {
                var smartStartupBaseMethodUri = GetSmartStartupBaseMethodUri();
                var loadedSmartXBaseMethod = Machine.ItemCacheAdapter.GetItem(smartStartupBaseMethodUri);
                Machine.SmartXStartupBaseMethod = loadedSmartXBaseMethod;

                Workflow.Transform(this);
            }
            catch (Exception)
            {
                throw new NoSmartXStartupBaseMethodFoundException(string.Format(CultureInfo.CurrentCulture,
                                                                                Resources.ErrorNoSmartXBaseMethodFound,
                                                                                Machine.SourceItem));
            }
        }

        private Uri GetSmartStartupBaseMethodUri()
        {
            // A source that is not an IProcedure gives null here, and the resulting exception is
            // turned into NoSmartXStartupBaseMethodFoundException by the caller.
            var procedure = Machine.SourceItem as IProcedure;
            var smartStartupBaseMethodUri = procedure.GetSmartStartupBaseMethod();
            return smartStartupBaseMethodUri;
        }

        #endregion
    }
}
