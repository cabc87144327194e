/*
 * Data item that can be moved to an index under a given parent.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    public interface IOrderedItem : IDataItem
    {
        int RelativeId { get; }
        void MoveTo( int index, IParentItem parent, bool skipTypeChecks = false );
    }
}
