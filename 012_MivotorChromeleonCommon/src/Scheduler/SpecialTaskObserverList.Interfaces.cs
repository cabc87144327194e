using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// defines the interface of the special task status object list
    /// </summary>
    interface ISpecialTaskObserverList
    {
        /// <summary>
        /// add special task status object 
        /// </summary>
        void Add(SpecialTaskObserver specialTaskObserver);

        /// <summary>
        /// removes the special task status object
        /// </summary>
        void Remove(SpecialTaskObserverType taskObserverType);

        /// <summary>
        /// indexer 
        /// </summary>
        SpecialTaskObserver this[SpecialTaskObserverType taskObserverType] { get; }

        /// <summary>
        /// check if the object type already exists within the list
        /// </summary>
        bool Contains(SpecialTaskObserverType specialTaskObserverType);

        /// <summary>
        /// gets the list as readonly 
        /// </summary>
        /// <returns>readonly enumeration of special task status types</returns>
        IEnumerable<SpecialTaskObserver> ToList();
    }

    /// <summary>
    /// defines the supported special task observer
    /// </summary>
    internal enum SpecialTaskObserverType
    {
        /// <summary>
        /// the special task status is a networkshare none xVault cache cleanup.
        /// </summary>
        CachedNetworkSequencesCleanupAlgorithm
    }

    /// <summary>
    /// Arguments that fire a special task observer.
    /// </summary>
    interface ITriggerArgs
    {
        /// <summary>
        /// Which observer is fired.
        /// </summary>
        SpecialTaskObserverType TaskObserverType { get; }

        /// <summary>
        /// Task that fires the observer.
        /// </summary>
        string TaskIdentifier { get; }

        /// <summary>
        /// Instance count at the last trigger.
        /// </summary>
        long LastInstanceCount { get; }
    }
}
