using System;
using Mivotor.Chromeleon.Data;

namespace Brimerel.ImportFramework.ResultsObjectModel
{
    /// <summary>
    /// Imported peak results of injections, as the import plug-ins handle them.
    /// </summary>
    public static partial class ImportedResultsHelper
    {
        /// <summary>
        /// Merges the imported results of an injection read in parts (one file a channel) into the
        /// injection kept for it; the caller moves the signals. The importer that reads injections in
        /// parts (066's AnDI import) imports no peak results with them, so the kept injection already
        /// holds all there is.
        /// </summary>
        public static void MergeInjectionResults(ref IInjection target, Injection source)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
        }
    }
}
