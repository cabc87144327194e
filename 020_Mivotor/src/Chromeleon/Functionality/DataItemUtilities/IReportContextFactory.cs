using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
    /// <summary>
    /// Provides methods for accessing the IDS report context types.
    /// </summary>
    public interface IReportContextFactory
    {
        /// <summary>
        /// Gets the IDS report context types.
        /// </summary>
        /// <returns></returns>
        Type[] GetTypes();
    }
}
