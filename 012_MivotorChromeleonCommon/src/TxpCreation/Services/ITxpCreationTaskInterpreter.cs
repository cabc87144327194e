using Mivotor.Chromeleon.Common.TxpCreation.Data.Commands;

namespace Mivotor.Chromeleon.Common.TxpCreation.Services
{
    /// <summary>
    /// Runs the commands of the transaction package creation service (020's
    /// TxpCreationTaskInterpreter implements it; 008's TxpCreationService finds it through the
    /// service locator).
    /// </summary>
    public interface ITxpCreationTaskInterpreter
    {
        TxpCreationServiceResult ExecuteCommand(TxpCreationServiceCommand command);
    }
}
