using System.Collections.Generic;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections
{
    /// <summary>
    /// Interface for a collection of <see cref="ISheetObject"/>
    /// </summary>
    public interface ISheetObjectCollection 
        : IEnumerable<ISheetObject>
    {
        /// <summary>
        /// Determines whether the specified sheet object is contained in the collection.
        /// </summary>
        /// <param name="sheetObject">The sheet object.</param>
        /// <returns>True, if the sheet object is king in the colleciton.</returns>
        bool Contains(ISheetObject sheetObject);

        /// <summary>
        /// Determines whether the specified key is in the collection.
        /// </summary>
        /// <param name="key">The name of the sheet object.</param>
        /// <returns>True, if the given key is in the collection.</returns>
        bool Contains(string key);

        /// <summary>
        /// Gets the <see cref="ISheetObject"/> with the specified name.
        /// </summary>
        /// <value>The sheet object.</value>
        ISheetObject this[string name] { get; }

        /// <summary>
        /// Determines the <see cref="ICellObject"/>s in the specified range.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <returns><see cref="ICellObject"/>s, which are inside the given range.</returns>
        ICellObject Find(CellRange range);

        /// <summary>
        /// Gets the number of objects per type.
        /// </summary>
        /// <param name="objType">Type of the obj.</param>
        /// <returns>the number of these objects in the sheet</returns>
        int GetNumberOfObjectsPerType(string objType);

        /// <summary>
        /// Gets the number of objects in the collection.
        /// </summary>
        int Count { get; }
    }
}
