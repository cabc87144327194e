/*
 * Collects what a load needs: id-and-type pairs to load, a version transaction number defaulting
 * to the current-version constant, recursion depth, included child types, excluded item ids and
 * options.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    public class LoadCommand
    {
        public LoadCommand()
        {
            ItemsAndTypes = new List<ItemAndType>();
            VersionTransactionNumber = TransactionConstants.CurrentVersionTransactionNumber;
            ExcludedItems = new List<Guid>();
        }

        public IList<ItemAndType> ItemsAndTypes { get; private set;}

        public long VersionTransactionNumber { get; set; }

        public int RecursionDepth { get; set; }

        /// <summary>
        /// Stays null unless assigned, unlike the two lists the constructor creates.
        /// </summary>
        public IEnumerable<ItemTypeId> IncludedChildTypes { get; set; }

        public IList<Guid> ExcludedItems { get; private set; }

        public LoadOptions Options { get; set; }
    }
}
