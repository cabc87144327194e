using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections
{
    /// <summary>
    /// Interface for a collection of ISheetDescriptions
    /// </summary>
    public interface ISheetDescriptionCollection 
        : IEnumerable<ISheetDescription>
    {
        /// <summary>
        /// Gets the number of ISheetDescriptions.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Determines whether the collection contains a specific ISheetDescription.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        /// <returns>
        /// 	<c>true</c> if the collection contains the specified sheet; otherwise, <c>false</c>.
        /// </returns>
        bool Contains(ISheetDescription sheet);

        /// <summary>
        /// Determines whether the collection contains a sheet with a specific name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        /// 	<c>true</c> if the collection contains the specified sheet; otherwise, <c>false</c>.
        /// </returns>
        bool ContainsKey(string name);

        /// <summary>
        /// Gets the <see cref="ISheetDescription"/> with the specified name.
        /// </summary>
        /// <value>The sheet or null, if the name is not a valid name.</value>
        ISheetDescription this[string name] { get; }

        /// <summary>
        /// Gets the <see cref="ISheetDescription"/> with the specified index.
        /// </summary>
        /// <value>The sheet at the specified index position. If the index is not valid
        /// null is returned</value>
        ISheetDescription this[int index] { get; }

        /// <summary>
        /// Determines the index of a specific item in the collection.
        /// </summary>
        /// <param name="sheet">The sheet to locate in the collection.</param>
        /// <returns>The index of item if found in the collection; otherwise, -1;</returns>
        int IndexOf(ISheetDescription sheet);
    }
}
