using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Interface implemented by an adapter that adapts one specific type of <see cref="DataItem"/>.
    /// </summary>
    internal interface IItemAdapter
    {
        /// <summary>
        /// Get the adapted <see cref="DataItem"/> type.
        /// </summary>
        Type DataItemType { get; }

        /// <summary>
        /// Enumerates the children of a given item.
        /// </summary>
        /// <param name="item">The given adapted <see cref="DataItem"/> instance which is a <see cref="IParentItem"/>.</param>
        /// <returns>Enumeration of the children of <paramref name="item"/>.</returns>
        IEnumerable<DataItemInfo> LoadChildren(IParentItem item);

        /// <summary>
        /// Load data of a given item.
        /// </summary>
        /// <param name="item">The given adapted <see cref="DataItem"/> instance.</param>
        void LoadData(IDataItem item);
    }
}
