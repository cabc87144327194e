namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging
{
    using System;


    /// <summary>
    /// Base class for information about a problem encountered during an import operation.
    /// Some LogEntry may be generated in binding, and not throw the exception further.  In this case we need to
    /// store the exception information so that it can be written to log4net by ImportLog.
    /// </summary>
    public class LogEntry
    {
        /// <summary>
        /// Initialize instance
        /// </summary>
        /// <param name="issue">The issue to set.</param>
        /// <param name="severity">Issue severity.</param>
        public LogEntry(ImportIssue issue, Severity severity)
        {
            Issue = issue;
            // The current item is captured at construction, so setting ImportLog.CurrentItem later
            // does not change an existing entry.
            Item = ImportLog.CurrentItem;
            Severity = severity;
        }

        public ImportIssue Issue { get; private set; }

        public IDataItem Item { get; set; }

        /// <summary>
        /// This is currently the location where the issue occurred, not necessarily where
        /// it happened in file or sequence.
        /// </summary>
        public string Location { get; set; }

        public Severity Severity { get; private set; }

        public string Message { get; set; }

        public string Details { get; set; }

        public Exception Exception { get; set; }

        /// <summary>
        /// Get a string representation of the item's location.  If the optional base URL is provided, the
        /// item location will be relative to the base URL.
        /// </summary>
        /// <param name="baseUrl">Optional base URL</param>
        /// <returns>String representation of the item location.</returns>
        public string GetLocationString(Uri baseUrl = null)
        {
            if (Item != null)
            {
                Uri itemUrl = Item.Url;
                // Uri.MakeRelativeUri requires an absolute baseUrl. When both share a prefix, the
                // result is only the remaining path, such as "seq1/inj2" under the base folder.
                Uri relativeUrl = baseUrl == null ? itemUrl : baseUrl.MakeRelativeUri(itemUrl);

                // prettify: unescape since that's how it natively/mostly works in Chromeleon
                string locationString = Uri.UnescapeDataString(relativeUrl.ToString());

                if (!string.IsNullOrEmpty(Location))
                {
                    locationString += "/" + Location;
                }

                return locationString;
            }

            // Without an item this returns only Location, which may be null.
            return this.Location;
        }
    }
}
