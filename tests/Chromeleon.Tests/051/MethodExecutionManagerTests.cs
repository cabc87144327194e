using Brimerel.TriPlusII.Definitions;
using Brimerel.TriPlusII.Managers;
using Xunit;

namespace Brimerel.TriPlusII.Managers.Tests
{
    public class MethodExecutionManagerTests
    {
        [Fact]
        public void CommandsReportFalseWhenNothingWasCarriedOut()
        {
            var manager = new MethodViewManager { ServerName = "127.0.0.1", IsUseNetService = false };
            manager.AppEnvironment.InstID = 9;
            manager.Initialize();

            // No instrument service answers: the sampler cannot be stopped.
            Assert.False(manager.ExecutionManager.ExecuteCommand(eMenuCommandID.StopASOperation));
            // A menu command the manager has no action for.
            Assert.False(manager.ExecutionManager.ExecuteCommand((uint)eMenuCommandID.GetFirmwareVersion));
        }
    }
}
