/*
 * Extends PreFetchedData with a typed title value and a settable title event forwarder for
 * pre-fetched processing method data.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Specific <see cref="ProcessingMethodMapper"/>-defined structure for pre-fetching processing method data.
    /// </summary>
    class ProcessingMethodPreFetchedData: PreFetchedData
    {
        public StringValue TypedTitle { get { return m_TypedTitle; } }
        public NestedEventForwarder TitleEventForwarder { get; set; }

        /// <summary>
        /// Created once per instance; its type takes the database schema's version comment column
        /// maximum length.
        /// </summary>
        private StringValue m_TypedTitle = new StringValue(new TypeString(DatabaseSchema.VersionCommentColumn.MaxLength, string.Empty, false, false, true));
    }
}
