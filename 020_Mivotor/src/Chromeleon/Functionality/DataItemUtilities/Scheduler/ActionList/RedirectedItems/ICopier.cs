using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts;
using log4net;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Properties;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
    /// <summary>
    /// Copies one item, then either saves it with Complete or undoes that save with Revert.
    /// </summary>
    internal interface ICopier
    {
        /// <summary>
        /// Occurs when auditing messages should be written into audit trail.
        /// </summary>
        event EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

        /// <summary>
        /// Defines the start of a copy process.
        /// </summary>
        /// <param name="getTargetUrl"></param>
        /// <returns></returns>
        IDataItem Copy(string getTargetUrl);

        /// <summary>
        /// Saves the history or datasource.
        /// </summary>
        void Complete();

        /// <summary>
        /// Cancels the saving mechanism that has been started with Complete method.
        /// </summary>
        void Revert();

        /// <summary>
        /// Gets a indicator whether the errors should be written as warning messages only.
        /// </summary>
        bool TreatErrorsAsWarnings { get; }

        /// <remarks>For mockup purpose only.</remarks>
        IItemCacheAdapter ItemCacheAdapter { get; set; }
    }
}
