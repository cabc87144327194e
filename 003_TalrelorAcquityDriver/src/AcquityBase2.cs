using System;
using System.Xml;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Talrelor.Acquity.Common;

namespace Talrelor.Acquity.Driver
{
    /// <summary>
    /// Enumeration of commands supported by Acquity driver.
    /// </summary>
    public enum Cmd
    {
        /// <summary>
        /// Members after this one take consecutive values from zero, so inserting or reordering
        /// entries shifts the numeric value of every later command.
        /// </summary>
        GetState = 0,
        GetErrors,
        SwitchLamp,
        SwitchMotor,
        Reset,
        FullReset,
        Run,
        Stop,
        StartSampleList,
        EndSampleList,
        GetData,
        StatusDetail,
        GetConfiguration,
        StopCommThread,
        LaunchConsole,
        GetChannels,
        PrintMethod,
        MethodDifferences,
        SetupMethod,
        SupportedPlates,
        GetPlateSetup,
        SetPlateSetup,
        GetInstruments,
    }

    /// <summary>
    /// Interface of a Acquity device.
    /// </summary>
    interface IAcquityDevice
    {
        // Chromeleon Device
        IDevice CmDevice { get; }

        // Chromeleon DDK
        IDDK CmDdk { get; }

        // Preflight event handler registration
        event PreflightEventHandler AcquityOnPreflightEnd;
        /// <summary>
        /// Each event uses PreflightEventHandler except the per-sample one, which uses
        /// SamplePreflightEventHandler.
        /// </summary>
        event PreflightEventHandler AcquityOnTansferPfToRun;
        event PreflightEventHandler AcquityOnExecuteSemanticCheck;
        event SamplePreflightEventHandler AcquityOnBatchPreflightSample;        
    }

    /// <summary>
    /// Interface of a Acquity detector channel.
    /// </summary>
    interface IAcquityChannel
    {
	    /// <summary>
	    /// Creates the channel under parentDevice; ActivateAndUpdateChannelId then takes the
	    /// ChannelInfo for it.
	    /// </summary>
	    void CreateChannel(string channelName, IDevice parentDevice);
        void ActivateAndUpdateChannelId(ChannelInfo info);
        void UpdateChannelProperties(ChannelProperties propertyUpdate);
        void UpdateChannelPropertiesByDemoHeaderData(DemoModeChannelHeader header);
        void UpdateChannelDetailedStatus(XmlNode detailedStatus);

        /// <summary>
        /// Builds the request for channel data; OnGetDataCallback has the same shape as
        /// AcquityCallBack, so it can serve as the handler for the reply.
        /// </summary>
        AcquityRequest CreateGetChannelDataRequest();
        CmdResponse OnGetDataCallback(AcquityResponse response);

        string Name { get; }

        /// <summary>
        /// Tells whether the channel is acquiring in demo mode, where properties come from
        /// DemoModeChannelHeader instead of ChannelProperties.
        /// </summary>
        bool IsChannelAcquiringDemoMode { get; }

        void SendNoMoreData();
    } // interface IAcquityChannel

    /// <summary>
    /// Delegate of call back function.
    /// </summary>
    /// <param name="response">The response message to process.</param>
    delegate CmdResponse AcquityCallBack(AcquityResponse response);

    /// <summary>
    /// Outcome of an operation. FailedErrorHandled separates a failure whose error was already
    /// dealt with from a plain Failed.
    /// </summary>
    public enum Result
    {
        /// <summary>
        /// Zero is the default value of the enum, so an unassigned Result reads as Success.
        /// </summary>
        Success = 0,
        Failed,
        FailedErrorHandled
    };

    /// <summary>
    /// Interface of a Acquity comm.
    /// </summary>
    public interface IAcquityComm
    {
        /// <summary>
        /// Close the connection to an ACQUITY system.
        /// </summary>
        void CloseComm();

        /// <summary>
        /// Initialize connection to an ACQUITY system. Thows exeption if failed.
        /// </summary>
        /// <param name="connectInfo">The connection string.</param>
        void InitComm( string connectInfo );

        /// <summary>
        /// Indicates that the communication framework is still good or not.
        /// </summary>
        /// <returns>True if the communication framework is good.</returns>
        bool IsCommGood();

        /// <summary>
        /// Force to execute a specific command on calller thread synchronously.
        /// </summary>
        /// <param name="cmd">Enum of comand.</param>
        /// <param name="parameters">Parameters list, separated by comma.</param>
        /// <returns>Returns the response to your command.</returns>
        CmdResponse ExceuteCmd( Cmd cmd, params object[] parameters );
    }
}
