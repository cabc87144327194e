using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    /// <summary>
    /// Provides methods for querying the injections.
    /// </summary>
    public interface IInjectionQuery
    {
        /// <summary> 
        /// Executes the injection query and returns a list of instances represents the injections.
        /// </summary> 
        /// <param name="queryItem">Data item containing the sequence and query definition.</param>
        /// <param name="datasource">Datasourece where the sequence can be find.</param>
        /// <returns>List of injection that matches with the given query definition.</returns>
        IEnumerable<IInjection> Execute(IInjectionQueryDataItem queryItem, IDataSource datasource);
    }
}
