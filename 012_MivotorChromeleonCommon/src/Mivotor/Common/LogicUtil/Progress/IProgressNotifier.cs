namespace Mivotor.Common.LogicUtil.Progress
{
    /// <summary>
    /// Receives the progress of a long operation and tells it whether the user cancelled.
    /// </summary>
    public interface IProgressNotifier
    {
        bool IsCancelled { get; }

        /// <summary>
        /// Reports the percentage done and, where not null, a text for the current step.
        /// </summary>
        void UpdateProgress(double percent, string text);
    }
}
