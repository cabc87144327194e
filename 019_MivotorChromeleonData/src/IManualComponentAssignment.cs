using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// the interface upon single manual component assignment
    /// </summary>
    public interface IManualComponentAssignment
    {
        /// <summary>
        /// the reference time defined by this manual component assignment
        /// </summary>
        double ReferenceTime { get; }

        /// <summary>
        /// whether this assignment points to a component.
        /// </summary>
        bool HasComponent { get; }
        /// <summary>
        /// the assigned component, empty guid if none is assigned.
        /// </summary>
        Guid AssignedComponentCopiedId { get; }
        /// <summary>
        /// the arbitrary name after manual assignment, could be empty.
        /// </summary>
        string ArbitraryName { get; }
    }
}
