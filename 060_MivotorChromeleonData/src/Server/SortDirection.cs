// ReSharper disable once CheckNamespace
namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Direction in which data is to be sorted.
    /// </summary>
    public enum SortDirection
    {
        /// <summary>
        /// Sort from lowest to highest.
        /// </summary>
        Ascending,

        /// <summary>
        /// Sort from highest to lowest.
        /// </summary>
        Descending
    }
}
