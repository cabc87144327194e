using System.Diagnostics.CodeAnalysis;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Collections
{
    /// <summary>
    /// Simple collection of <see cref="IMSRawItem"/>s. 
    /// </summary>      
    internal class MSRawItemList : SortableItemList<IMSRawItem>, IMSRawItemList
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MSRawItemList"/> class.
        /// </summary>
        /// <param name="masterCollection">The master collection.</param>
        internal MSRawItemList(ChildCollection masterCollection, int minCount, int maxCount, ParentChildRelationType relationType) : base(masterCollection, minCount, maxCount, relationType)
        {            
        }
    }
}
