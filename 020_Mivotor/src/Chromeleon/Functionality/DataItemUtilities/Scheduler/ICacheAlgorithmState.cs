/*
 * Describes a state with a CacheAlgorithm context, a CacheAlgorithmState name and Transform.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    internal interface ICacheAlgorithmState
    {
        CacheAlgorithm Context { get; }
        CacheAlgorithmState Name { get; }

        void Transform();
    }
}
