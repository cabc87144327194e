namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// The state machine that interprets a task; its states reach it through
    /// <see cref="ITaskInterpreterStatus.Machine"/>.
    /// </summary>
    public interface IInterpreterMachine
    {
    }
}
