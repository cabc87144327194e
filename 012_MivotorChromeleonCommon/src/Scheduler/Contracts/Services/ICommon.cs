using System;
using System.ServiceModel;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Fault;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Services
{
    /// <summary>
    /// The WCF <see cref="ServiceContractAttribute">ServiceContract</see> for the Scheduler Services.
    /// Those operations are needed by the Console- and the Instruments-Service.    
    /// It will be used for a good design instead of fat interfaces.    
    /// </summary>
    [ServiceContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon/2010/02/Scheduler", Name = "Scheduler")]
    public interface ICommon
    {
        /// <summary>
        /// Get the .NET class 'SupportedTaskVersion' which can be
        /// used to obtain a supported task version.
        /// </summary>
        /// <returns>SupportedTaskVersion containing the supported version of a task.</returns>           
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/GetHighestSupportedTaskVersion", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/GetHighestSupportedTaskVersionResponse", Name = "GetHighestSupportedTaskVersion", IsOneWay=false)]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<SupportedTaskVersion> GetHighestSupportedTaskVersion();

        /// <summary>
        /// Gets the server's version.
        /// </summary>
        /// <returns>information about the server.</returns>           
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2010/02/Scheduler/GetServerInfo", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2010/02/Scheduler/GetServerInfoResponse", Name = "GetServerInfo", IsOneWay = false)]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<ServerInfo> GetServerInfo();

        /// <summary>
        /// Checks whether the service has completely started.
        /// </summary>
        /// <returns>information about the start-up state of the service.</returns>           
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2010/10/Scheduler/IsServiceCompletelyStarted", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2010/10/Scheduler/IsServiceCompletelyStarted", Name = "IsServiceCompletelyStarted", IsOneWay = false)]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<StartUpInfo> IsServiceCompletelyStarted();
    }
}
