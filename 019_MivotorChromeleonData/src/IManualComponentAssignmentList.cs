using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// the interface of manual component assignment list.
    /// </summary>
    public interface IManualComponentAssignmentList : IReadOnlyList<IManualComponentAssignment>
    {
        /// <summary>
        /// return the assignment for the given retention time
        /// </summary>
        IManualComponentAssignment FindAssignmentForTime( double retentionTime );
    }
}
