/*
 * SmartX step that reads the startup base method's location from the source procedure, loads that
 * item through the item cache and stores it as SmartXStartupBaseMethod, then calls
 * Workflow.Transform. Any failure while finding or loading the method becomes a
 * NoSmartXStartupBaseMethodFoundException that names the source item.
 */
using System;
using System.Globalization;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync.SmartXSettings
{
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
            // Only the lookup and load are wrapped; an exception from a later step, reached
            // through Workflow.Transform, passes through unchanged.
            try
            {
                var smartStartupBaseMethodUri = GetSmartStartupBaseMethodUri();
                var loadedSmartXBaseMethod = Machine.ItemCacheAdapter.GetItem(smartStartupBaseMethodUri);
                Machine.SmartXStartupBaseMethod = loadedSmartXBaseMethod;
            }
            catch (Exception)
            {
                // The caught exception is not attached as an inner exception, so its details stop
                // here.
                throw new NoSmartXStartupBaseMethodFoundException(string.Format(CultureInfo.CurrentCulture,
                                                                                Resources.ErrorNoSmartXBaseMethodFound,
                                                                                Machine.SourceItem));
            }

            Workflow.Transform(this);
        }

        private Uri GetSmartStartupBaseMethodUri()
        {
            // A source item that is not an IProcedure makes the cast yield null. The call below
            // then throws, and the failure is reported as no base method found.
            var procedure = Machine.SourceItem as IProcedure;
            var smartStartupBaseMethodUri = procedure.GetSmartStartupBaseMethod();
            return smartStartupBaseMethodUri;
        }

        #endregion
    }
}
