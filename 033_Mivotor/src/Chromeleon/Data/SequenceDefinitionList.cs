namespace Mivotor.Chromeleon.Data {

	/// <summary>
	/// Represents a list of sequence definitions.
	/// </summary>
	public class SequenceDefinitionList : SortableItemList<ISequenceDefinition>, ISequenceDefinitionList {

		#region internal Constructors

		/// <summary>
		/// internal constructor to create a new sequence definition list.
		/// </summary>
		/// <param name="masterCollection">The child collection this list is an associated sub set for.</param>
		/// <param name="minCount">The minimum count of elements required in order to persist the list.</param>
		/// <param name="maxCount">The maximum count of elements in the list.</param>
		/// <param name="relationType">The type of relation between the list and the child collection.</param>
		internal SequenceDefinitionList(
			ChildCollection masterCollection,
			int minCount,
			int maxCount,
			ParentChildRelationType relationType)
			: base(masterCollection, minCount, maxCount, relationType) {
		}

		#endregion
	}
}
