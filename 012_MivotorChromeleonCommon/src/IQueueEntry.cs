namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    /// An entry of a queue of things concretely defined at a later point in time.
    /// </summary>
    public interface IQueueEntry
    {
        /// <summary>
        /// Executes the queue entry.
        /// </summary>
        void Execute();
    }
}
