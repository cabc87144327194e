using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Data.Utilities;
using System;
namespace Mivotor.ObjectAuditTrail.Utilities
{
    class ChromatogramHelper
    {
        /// <summary>
        /// This method gets a name of inputted chromatogram.
        /// </summary>
        /// <param name="chromatogram">A chromatogram of which get a display name</param>
        /// <returns>A chromatogram display name</returns>
        /// <exception cref="System.ArgumentNullException">The System.ArgumentNullException is thrown
        /// when the inputted chromatogram is null.</exception>
        internal static string GetChromatogramDisplayName(IChromatogram chromatogram)
        {
            if (chromatogram == null)
            {
                throw new ArgumentNullException("chromatogram");
            }
            // Ordinary signals keep their own name; only component traces get a derived one.
            if (!ChannelHelpers.IsComponentTrace(chromatogram.Signal))
            {
                return chromatogram.Name;
            }
            IChannel channel = ChannelHelpers.GetChannel(chromatogram);
            // Both ids are needed to build the trace name; if the channel or either id is missing,
            // the plain chromatogram name is used.
            if (channel != null && channel.ComponentCopiedId != null && channel.TraceId != null)
            {
                return ItemAuditTrailMetaData.
                CreateComponentTraceName(chromatogram.Injection, channel.ComponentCopiedId.Value, 
                    channel.TraceId.Value);
            }
            return chromatogram.Name;
        }

        /// <summary>
        /// Check whether a chromatogram is from MS derived channel.
        /// </summary>
        /// <param name="chromatogram">A chromatogram to check.</param>
        /// <returns>True if the chromatogram is from MS derived channel, false otherwise.</returns>
        /// <exception cref="System.ArgumentNullException">The System.ArgumentNullException is thrown
        /// when the inputted chromatogram is null.</exception>
        internal static bool IsMSChannel(IChromatogram chromatogram)
        {
            if (chromatogram == null)
            {
                throw new ArgumentNullException("chromatogram");
            }
            // A parent that is not a signal counts as not MS.
            ISignal signal = chromatogram.Parent as ISignal;
            // A chromatogram counts as MS-derived when its parent signal carries MS extraction
            // parameters.
            if (signal != null && signal.Metadata.MSSignalExtractionParameters != null)
            {
                return true;
            }
            return false;
        }
    }
}
