using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Methods list
    /// </summary>
    public class InstrumentMethodList : SortableItemList<IInstrumentMethod>, IInstrumentMethodList
    {
        /// <summary>
        /// Creates a new method list with the specified parameters
        /// </summary>
        /// <param name="masterCollection">Parent collection</param>
        /// <param name="minCount">Minimum number of items in the list</param>
        /// <param name="maxCount">Maximum number of items in the list</param>
        /// <param name="relationType">Relation type between parent and children</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        internal InstrumentMethodList(ChildCollection masterCollection, int minCount, int maxCount, ParentChildRelationType relationType) :
            base(masterCollection, minCount, maxCount, relationType)
        {
        }
    }
}
