using System;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
    /// <summary>
    /// Gets the requested settings from TaskInstance xml.
    /// </summary>
    internal interface ISmartXMethodUrlProvider
    {
        /// <summary>
        /// Gets the system base method that needs to be loaded to enable the customized sync.
        /// </summary>
        /// <remarks>
        /// <para>
        /// A defined original system basemethod is just needed if the customized sync functionality is enabled.
        /// If a SmartXVault is needed but the customized sync functionality is disabled, a xVault is created from
        /// the synchronization item which can cause time consuming data item transfer.
        /// </para>
        /// <para>
        /// Null is returned if the basemethod should not be loaded to have the smartXTarget the same as 
        /// the basemethod setting on the smartStartupSource after the synchronize action loaded the method.
        /// </para>
        /// </remarks>
        Uri OriginalBasemethodUrl { get; }

        /// <summary>
        /// Gets url of the sequence xVault that contains the needed redirected items for the task.
        /// Null if no sequence xVault should be loaded.
        /// </summary>
        Uri XVaultUrl { get; }
    }
}
