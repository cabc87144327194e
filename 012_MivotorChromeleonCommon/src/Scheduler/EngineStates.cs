namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// defines the states of a task engine
    /// </summary>
    public enum EngineStates
    {
        /// <summary>
        /// Engine state before start.
        /// </summary>
        Created = 0,
        /// <summary>
        /// Engine state once started.
        /// </summary>
        Running = 1
    }
}
