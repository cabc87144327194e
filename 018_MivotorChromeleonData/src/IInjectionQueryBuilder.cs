namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Interface to combine a single injection query to the total.
    /// </summary>
    internal interface IInjectionQueryBuilder
    {
        /// <summary>
        /// Returns the query part for one injection query item, to be combined into the total
        /// query.
        /// </summary>
        string GetQuery(IInjectionQueryDataItem dataItem);
    }
}
