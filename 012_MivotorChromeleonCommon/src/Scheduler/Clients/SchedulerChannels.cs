namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    using System.ServiceModel;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Services;

    /// <summary>
    /// Channel of the scheduler's administration contract.
    /// </summary>
    public interface IAdminSchedulerChannel : IAdministration, IClientChannel
    {
    }

    /// <summary>
    /// Channel of the scheduler's console contract.
    /// </summary>
    public interface IConsoleSchedulerChannel : IConsole, IClientChannel
    {
    }

    /// <summary>
    /// Channel of the scheduler's instruments contract.
    /// </summary>
    public interface IInstrumentsSchedulerChannel : IInstruments, IClientChannel
    {
    }
}
