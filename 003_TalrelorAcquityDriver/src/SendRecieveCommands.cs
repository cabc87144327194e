/*
 * Names each request kind as an enum member without explicit values, so members are numbered from
 * zero in the order written, and inserting or reordering one changes the number of every member
 * after it.
 */
namespace Talrelor.Acquity.Driver
{
    /// <summary>The requests the configuration plug-in sends the driver (IDriverSendReceive).</summary>
    public enum SendRecieveCommands
    {
        GetDemoFilenames,
        SupportedPlates,
        SupportedPlatesND,
        AvailableDevices,
        BuildConfiguration,
        GetPlateSetup,
        GetMachineName,
        StatusDetail,
        VerifyAcquityFrameworkInstalation,
        CheckConnectToInstruments,
        CreateDemoComandInstance,
        CreateRealCommunicationInstanceFromConfig
    }
}
