namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Custom implementation of the Library data list
    /// </summary>
    public class LibrarySpectraList : SortableItemList<ILibrarySpectrum>, ILibrarySpectraList
    {
        
        /// <summary>
        /// Creates a new library spectra list with the specified parameters
        /// </summary>
        /// <param name="masterCollection">Parent collection</param>
        /// <param name="minCount">Minimum number of items in the list</param>
        /// <param name="maxCount">Maximum number of items in the list</param>
        /// <param name="relationType">Relation type between parent and children</param>
        internal LibrarySpectraList(ChildCollection masterCollection, int minCount, int maxCount, ParentChildRelationType relationType) :
            base(masterCollection, minCount, maxCount, relationType)
        {
        }

    }
}
