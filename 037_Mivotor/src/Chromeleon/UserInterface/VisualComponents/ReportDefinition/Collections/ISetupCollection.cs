using System.Collections.Generic;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections
{
    /// <summary>
    /// Interface for collection of setups
    /// </summary>
    /// <typeparam name="T">Type of setups stored in this collection</typeparam>
    public interface ISetupCollection<T> 
        : IEnumerable<T>
        where T : ISetup
    {
        /// <summary>
        /// Gets the setup with the given name.
        /// </summary>
        /// <value>The setup.</value>
        T this[string name] { get; }

        /// <summary>
        /// Gets the number of setups in the collection
        /// </summary>
        /// <value>The number of setups.</value>
        int Count { get; }

        /// <summary>
        /// Determines whether the collection contains a setup with a certain Id.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        /// 	<c>true</c> if the collection contains a setup with the specified Id; otherwise, <c>false</c>.
        /// </returns>
        bool Contains(string name);

        /// <summary>
        /// Gets enumerable over setups.
        /// </summary>
        /// <value>The setups.</value>
        IEnumerable<T> Values { get; }
    }
}
