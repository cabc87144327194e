/*
 * Internal view of a parent item's children. It covers the child collection, flags for whether the
 * children are loaded or may be outdated, and the transaction numbers of the last change and the
 * last reload. It also declares enumerations of loaded or all descendants, along with reload,
 * release and disposal operations.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
	internal interface IParentItemInternal: IParentItem
	{
		ChildCollection ChildrenInternal { get; }
		bool ChildrenLoadedNoRenew { get; }
		bool ChildrenMayBeLoaded { get; set; }

		IEnumerable<IDataItem> GetLoadedChildren();
		IEnumerable<ValuePair<IDataItem>> GetRevertingChildrenRecursively(IDataItem oldVersion, PairPredicate<IDataItem> revertChild);
		IEnumerable<IDataItem> GetLoadedChildrenRecursively();
		IEnumerable<IDataItem> GetFoldersAndLoadedChildrenRecursively();
		IEnumerable<IDataItem> GetChildrenRecursively();

		void ReloadChildren();
		void ReloadChildrenImplementation(bool forceDispose);


		bool ChildrenMayBeOutdated { get; set; }
		long ChildrenLastTransactionNumber { get; set; }
		long ChildrenLastReloadTransactionNumber { get; set; }
		void DisposeChildCollection();

		void ReleaseChildren();
		ReferenceStrength ChildReferenceStrength { get; }
		/// <summary>
		/// Returns an IChildCollection, whereas ChildrenInternal is typed as ChildCollection.
		/// </summary>
		IChildCollection ForceLoadChildren();
		void CreateChildCollection(IEnumerable<DataItemInfo> childInfos);

		IEnumerable<DataItem> ChildrenOrderedForCopy { get; }
	}

}
