using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Transactions;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Interfaces that have a parent/child relationship implement this interface. Every object implementing IParentItem must have a children collection which is defined by the IChildCollection interface.
    /// </summary>
    
    
    public interface IParentItem : IDataItem
    {
        /// <summary>
        /// Returns the children bound to this parent. Children are publically readable in order to simplify lookup operations. To ensure data security children have to be changeable only by calling the method resurrectChild. 
        /// </summary>
        [Browsable ( false )]
        IChildCollection Children { get; }

        /// <summary>
        /// all child types, could be different from returned by Children.Type like databaseFolder etc.
        /// </summary>
        [Browsable ( false )]
        IEnumerable<Type> ChildTypes { get; }

        /// <summary>
        /// to see if the full lazy-loading children is loaded.
        /// </summary>
        [Browsable ( false )]
        bool ChildrenLoaded { get; }

        /// <summary>
        /// Adds a child to the children collection (by replacing it with its transacted version). The child is transacted in case of a required automatic implicit transaction. Transaction recoveries will always be done by applying the child's transacted version to the children collection. IDataItem provides a new version number whenever actual data contents change. 
        /// </summary>
        /// <param name="oldChildVersion">The original version of the child item that resurrects. Can be null if child has not been initially contained.</param>
        /// <returns>The transacted instance of oldChildVersion. If oldChildVersion is null the transacted version of the new child item is returned.</returns>
        IDataItem ResurrectChildItem ( IDataItem oldChildVersion );

        /// <summary>
        /// Adds a child to the children collection (by replacing it with its transacted version). The child is transacted in case of a required automatic implicit transaction. Transaction recoveries will always be done by applying the child's transacted version to the children collection. IDataItem provides a new version number whenever actual data contents change. 
        /// </summary>
        /// <param name="oldChildVersion">The original version of the child item that resurrects. Can be null if child has not been initially contained.</param>
        /// <param name="revertChild">A deletage that can compare two children and return true if they are equal</param> Since persistent transactions could be deserialized we can't use item identities to compare them, so we use a custom rule
        /// <returns>The transacted instance of oldChildVersion. If oldChildVersion is null the transacted version of the new child item is returned.</returns>
        IDataItem ResurrectChildItem ( IDataItem oldChildVersion, PairPredicate<IDataItem> revertChild );

        /// <summary>
        /// Occurs before the children are to be disposed. The instance must not be changed by the event handler
        /// </summary>
        event EventHandler<DisposeEventArgs> ChildrenDisposing;

        /// <summary>
        /// Occurs after children have been disposed. The instance must not be changed by the event handler.
        /// </summary>
        event EventHandler<DisposeEventArgs> ChildrenDisposed;
    }
}
