using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Access to a collection of imported groups.
    /// </summary>
    public interface IImportedGroups
    {
        /// <summary>
        /// Gets the collection of groups.
        /// </summary>
        IEnumerable<IImportedGroup> Groups { get; }

        /// <summary>
        /// Adds a group.
        /// </summary>
        /// <param name="result">The group to add.</param>
        void AddGroup(IImportedGroup result);
    }
}
