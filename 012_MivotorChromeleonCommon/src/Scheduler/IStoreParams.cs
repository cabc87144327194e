namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// Defines the interface of a store params.
    /// </summary>
    public interface IStoreParams
    {
        /// <summary>
        /// Which list the object belongs to.
        /// </summary>
        TaskEngineListTypes TaskEngineList { get; }
        /// <summary>
        /// The object that gets written.
        /// </summary>
        object ObjectToStore { get; }        
    }

    /// <summary>
    /// Defines the available task queues.
    /// </summary>
    public enum TaskEngineListTypes
    {
        /// <summary>
        /// The task instance infos.
        /// </summary>
        InstanceInfos, 
        /// <summary>
        /// The task definitions.
        /// </summary>
        Definitions 
    }

}
