namespace Mivotor.Chromeleon.Data {

	/// <summary>
	/// Represents a list of procedure child items owned by one <see cref="SampleBase"/>.
	/// </summary>
	public class ProcedureList : SortableItemList<IProcedure>, IProcedureList {

		#region internal Constructors

		/// <summary>
		/// internal constructor to create a new procedure list.
		/// </summary>
		/// <param name="masterCollection">The child collection this list is an associated sub set for.</param>
		/// <param name="minCount">The minimum count of elements required in order to persist the list.</param>
		/// <param name="maxCount">The maximum count of elements in the list.</param>
		/// <param name="relationType">The type of relation between the list and the child collection.</param>
		internal ProcedureList(
			ChildCollection masterCollection,
			int minCount,
			int maxCount,
			ParentChildRelationType relationType)
			: base(masterCollection, minCount, maxCount, relationType) {
		}

		#endregion
	}
}
