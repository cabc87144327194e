/*
 * Builds the label shown to the user for a chromatogram. For a component trace of a component with
 * mass trace settings, it names the quantitation peak or numbers a confirmation peak; otherwise it
 * returns the chromatogram's own name. The component is found in the processing method by the
 * channel's ComponentCopiedId, and the trace is matched by the channel's TraceId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
    /// <summary>
    /// Extension methods for chromatograms.
    /// </summary>
    public static class ChromatogramExtensions
    {
        public const string Chromeleon6ImportType = "Chromeleon 6";

        /// <summary>
        /// Creates name that should be displayed to user according to chromatogram type.
        /// </summary>
        public static string DisplayName(this IChromatogram chromatogram)
        {
            if (chromatogram == null)
                throw new ArgumentNullException("chromatogram");

            if (ChannelHelpers.IsComponentTrace(chromatogram.Signal))
            {
                IChannel chmChannel = chromatogram.Channel;
                // Only the first component with a matching copied id is used; when there is none,
                // the chromatogram name is returned.
                IEnumerable<IComponent> mcomps = chromatogram.ProcessingMethod.Components.Where(c => c.CopiedId == chmChannel.ComponentCopiedId);
                IComponent searchedMComp = mcomps.FirstOrDefault();

                // ReSharper disable PossibleNullReferenceException
                // ReSharper disable ReplaceWithSingleAssignment.False
                if (searchedMComp != null)
                {
                    IMassTraceExtractionSettings mtsList = searchedMComp.MassTraceExtractionSettings;
                    IMassTraceSettings qualPeak = mtsList.QuanPeak;

                    if (qualPeak != null &&
                        chmChannel.TraceId != null && chmChannel.TraceId == qualPeak.Id)
                    {
                        return Properties.Resources.MsQuantificationPeak;
                    }
                    else
                    {
                        // ctr is the 1-based position of the trace among the non-quantitation
                        // entries. For entries [Q, A, B] with Q as the quantitation peak and a
                        // TraceId of B, Q is skipped, A gives 1, and B gives 2 and stops the loop,
                        // so the confirmation label is formatted with 2.
                        int ctr = 0;
                        foreach (IMassTraceSettings mtSetting in mtsList.MassTraceSettingsList)
                        {
                            if (qualPeak == null || qualPeak.Id != mtSetting.Id)
                            {
                                ctr++;
                                if (chmChannel.TraceId != null && chmChannel.TraceId == mtSetting.Id)
                                    break;
                            }
                        }

                        if (ctr > 0)
                            return string.Format(Properties.Resources.MsConfirmationPeak, ctr);
                    }
                }
            }

            return chromatogram.Name;
        }
    }
}
