/*
 * Scans injections, visits each processing method once by its Id, and collects the method's active
 * library references with an absolute URL. CheckForExternalSpectralLibraries reports all such
 * references. CheckForNewerExternalSpectralLibraries keeps only those changed since the times
 * recorded in an ElectronicReport. Both return a LibraryReferenceStatus holding one
 * LibraryReferenceInfo per processing method with matches, and the ISequence overloads pass on the
 * sequence's injections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using log4net;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities
{
    /// <summary>
    /// Checks processing methods for active references to external spectral libraries.
    /// </summary>
    public static class ExternalReferenceHelper
    {
        #region helper class

        public static LibraryReferenceStatus CheckForExternalSpectralLibraries(this ISequence sequence)
        {
            return CheckForExternalSpectralLibraries(sequence.Injections);
        }

        /// <summary>
        /// Empty input, or no method with external references, yields a status built from an empty
        /// list. Injections without a processing method are skipped.
        /// </summary>
        public static LibraryReferenceStatus CheckForExternalSpectralLibraries(this IEnumerable<IInjection> injections)
        {
            LibraryReferenceStatus refStatus = null;

            List<LibraryReferenceInfo> info = new List<LibraryReferenceInfo>();

            // Keyed by processing method Id, so a method shared by many injections is checked and
            // reported only once.
            HashSet<System.Guid> usedProcessingMethods = new HashSet<System.Guid>();

            foreach (IInjection injection in injections)
            {
                if (injection.ProcessingMethod != null && !usedProcessingMethods.Contains(injection.ProcessingMethod.Id))
                {
                    usedProcessingMethods.Add(injection.ProcessingMethod.Id);
                    // An absolute URL is what counts as external here; relative references are
                    // ignored, and so are inactive ones.
                    List<IScreeningLibraryReference> externalLibReferences =
                        injection.ProcessingMethod.SpectraLibraryScreening.LibraryReferences.Where(
                            libRef => libRef.IsActive && libRef.Url.IsAbsoluteUri).ToList();

                    if (externalLibReferences.Any())
                    {
                        LibraryReferenceInfo externalLibraryReferences = new LibraryReferenceInfo(injection.ProcessingMethod.Url,
                            externalLibReferences.Select(item => item.Url));
                        info.Add(externalLibraryReferences);
                    }
                }
            }

            refStatus = new LibraryReferenceStatus(info);
            return refStatus;
        }

        public static LibraryReferenceStatus CheckForNewerExternalSpectralLibraries(this ISequence sequence, ElectronicReport reportImpl)
        {
            return CheckForNewerExternalSpectralLibraries(sequence.Injections, reportImpl);
        }

        /// <summary>
        /// A reference is considered only if the report holds a timestamp for its URL string.
        /// References missing from the report, or recorded without a time, are never flagged.
        /// </summary>
        public static LibraryReferenceStatus CheckForNewerExternalSpectralLibraries(this IEnumerable<IInjection> injections, ElectronicReport reportImpl)
        {
            LibraryReferenceStatus refStatus = null;

            List<LibraryReferenceInfo> info = new List<LibraryReferenceInfo>();

            HashSet<System.Guid> usedProcessingMethods = new HashSet<System.Guid>();

            foreach (IInjection injection in injections)
            {
                if (injection.ProcessingMethod != null && !usedProcessingMethods.Contains(injection.ProcessingMethod.Id))
                {
                    usedProcessingMethods.Add(injection.ProcessingMethod.Id);
                    List<IScreeningLibraryReference> externalLibReferences =
                        injection.ProcessingMethod.SpectraLibraryScreening.LibraryReferences.Where(
                            libRef => libRef.IsActive && libRef.Url.IsAbsoluteUri).ToList();

                    if (externalLibReferences.Any())
                    {
                        // Check against timestamps in report sent
                        List<Uri> updatedLibraryTimestamps = new List<Uri>();
                        foreach (IScreeningLibraryReference libRef in externalLibReferences)
                        {
                            if (reportImpl.UsedExternalSpectralLibraries.TryGetValue(libRef.Url.ToString(), out System.DateTimeOffset? refTime) && refTime.HasValue)
                            {
                                try
                                {
                                    if (ItemCache.TryGetItem(libRef.Url, out IDataItem dataItem))
                                    {
                                        if (dataItem.LastUpdateLogEntry != null)
                                        {
                                            // Example: with a recorded time of 10:00, a last
                                            // update starting at 10:05 is flagged. A start at or
                                            // before 10:00 is not flagged, and neither is an item
                                            // with no update log entry.
                                            if (dataItem.LastUpdateLogEntry.StartTime > refTime)
                                                updatedLibraryTimestamps.Add(libRef.Url);
                                        }
                                    }
                                    else
                                    {
                                        // Reference was deleted or no longer exists
                                        updatedLibraryTimestamps.Add(libRef.Url);
                                    }
                                }
                                catch (Mivotor.Chromeleon.Data.Exceptions.DataException e)
                                {
                                    // A DataException while looking up the item is logged, and the
                                    // reference is treated as changed so it still gets reported.
                                    s_Logger.Error(e);
                                    updatedLibraryTimestamps.Add(libRef.Url);
                                }
                            }
                        }

                        if (updatedLibraryTimestamps.Count > 0)
                        {
                            // Only the changed URLs are reported for this method, not all of its
                            // external references.
                            LibraryReferenceInfo externalLibraryReferences = new LibraryReferenceInfo(injection.ProcessingMethod.Url, updatedLibraryTimestamps);
                            info.Add(externalLibraryReferences);
                        }
                    }
                }
            }

            refStatus = new LibraryReferenceStatus(info);
            return refStatus;
        }
        #endregion

        #region Instance Data
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(ExternalReferenceHelper));
        #endregion
    }
}
