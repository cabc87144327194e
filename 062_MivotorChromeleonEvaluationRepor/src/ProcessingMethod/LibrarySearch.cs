using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    /// <summary>
    /// Finds the spectral libraries a processing method refers to for its library screening.
    /// </summary>
    internal static class LibrarySearch
    {
        /// <summary>
        /// Resolves a library reference of the processing method: an absolute URL as it is, a relative one
        /// below the sequence of the processing method.
        /// </summary>
        /// <returns>The spectral library; null when the reference does not lead to one.</returns>
        public static ISpectraLibrary TryResolveSpectraLibrary(IProcessingMethod processingMethod, IScreeningLibraryReference reference)
        {
            if (reference == null || reference.Url == null)
            {
                return null;
            }

            Uri url = reference.Url;
            if (!url.IsAbsoluteUri)
            {
                ISequence sequence = ReportUtilities.GetSequence(processingMethod);
                if (sequence == null || sequence.Url == null)
                {
                    return null;
                }
                url = new Uri(sequence.Url.OriginalString + System.IO.Path.AltDirectorySeparatorChar + url.OriginalString);
            }

            IDataItem item;
            return ItemCache.TryGetItem(url, out item) ? item as ISpectraLibrary : null;
        }
    }
}
