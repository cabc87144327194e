using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Interface to execute the query with the selected adapter.
    /// </summary>
    internal interface IInjectionQueryRun
    {
        /// <summary>
        /// Runs the query with the selected adapter and returns the matching items.
        /// </summary>
        IEnumerable<IDataItem> Execute(IInjectionQueryDataItem query);
    }
}
