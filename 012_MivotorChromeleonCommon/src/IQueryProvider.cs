using System.Collections.Generic;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    /// Provides query execution service.
    /// </summary>
    public interface IQueryProvider
    {
        /// <summary>
        /// Executes the specified query model.
        /// </summary>
        /// <typeparam name="T">Type of the result objects.</typeparam>
        /// <param name="queryModel">Query model to execute.</param>
        /// <param name="reportContext">Report context. Optional.</param>
        /// <param name="queryables">Queryable objects on which to perform this query.</param>
        /// <returns>Result enumeration.</returns>
        IEnumerable<T> ExecuteQuery<T>(string queryModel, IReportObject reportContext, IEnumerable<T> queryables);

        /// <summary>
        /// Takes a query blob and returns the component query rules derived from it as a string.
        /// </summary>
        string GetIpdComponentQueryRules(string queryBlob);
    }
}
