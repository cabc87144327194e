namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// The messages the configuration program and the kernel send to the data thread over its dynamic pipe, and
    /// the data thread's answers.
    /// </summary>
    public static class InstrumentServerMessageTypes
    {
        public const string Ping = "Ping";
        public const string PingResponse = "PingResponse";
        public const string SetConfiguration = "SetConfiguration";
        public const string RenameInstrument = "RenameInstrument";
        public const string RemoveInstrument = "RemoveInstrument";
        public const string SaveConfigurationAuditTrail = "SaveConfigurationAuditTrail";
        public const string SaveConfigurationAuditTrailResult = "SaveConfigurationAuditTrailResult";
        public const string CreateItemCacheStatistics = "CreateItemCacheStatistics";
        public const string ClosePipe = "ClosePipe";
        public const string UnexpectedError = "UnexpectedError";
    }

    /// <summary>The parameters of the messages of InstrumentServerMessageTypes.</summary>
    public static class InstrumentServerMessageParameterNames
    {
        public const string ErrorMessage = "ErrorMessage";
        public const string Success = "Success";
        public const string Configuration = "Configuration";
        public const string NewName = "NewName";
        public const string Action = "Action";
        public const string ConfigurationFilePath = "ConfigurationFilePath";
        public const string Comment = "Comment";
        public const string AdditionalInformation = "AdditionalInformation";
        public const string UserId = "UserId";
        public const string UserName = "UserName";
        public const string ConfigurationComputer = "ConfigurationComputer";
        public const string ApplicationName = "ApplicationName";
        public const string ApplicationVersion = "ApplicationVersion";
    }

    /// <summary>Where the controller keeps its own state between runs (the number of queues that run).</summary>
    internal static class InstrumentServerProperties
    {
        public const string RunningQueuesTag = "RunningQueues";

        public static string ServerStatusFilePath
        {
            get
            {
                return System.IO.Path.Combine(InstrumentControllerUtilities.ExternalDataFolder, "InstrumentServerStatus.xml");
            }
        }
    }

    /// <summary>A message lacks a parameter it must have, or has one of the wrong form.</summary>
    [System.Serializable]
    public class InvalidMessageParameterException : InstrumentServerException
    {
        public InvalidMessageParameterException()
        {
        }

        public InvalidMessageParameterException(string message)
            : base(message)
        {
        }

        protected InvalidMessageParameterException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
