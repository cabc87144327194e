using System;
using CM6SDKLib;
using Mivotor.Chromeleon.Common.Scheduler;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    /// <summary>
    /// Sample information object
    /// </summary>
    internal class Cm6SampleInfo
    {
        #region C'Tor

        /// <summary>
        /// Stores only the URL of the sequence that holds the sample.
        /// </summary>
        public Cm6SampleInfo(ICmSample cm6Sample)
        {
            // Follows the sample's directory container moniker to build the sequence URL.
            SequenceUrl = cm6Sample.Directory.Container.Moniker.SequenceMonikerToUri();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the sequence URL.
        /// </summary>
        /// <value>
        /// The sequence URL.
        /// </value>
        public Uri SequenceUrl { get; private set; }

        #endregion
    }
}
