/*
 * Declares the WCF service contract for license operations. Every operation takes a command
 * wrapped in XmlSerializationAdapter<T> and, except Unsubscribe, returns a result wrapped the same
 * way, so the command and result types travel as XML inside the adapter. Every request/reply
 * operation declares LicenseServiceFault as its fault contract. Unsubscribe is one-way, so the
 * caller never waits for a reply. The interface is internal, so only this assembly can build
 * clients or hosts against it.
 */
using System.ServiceModel;
using System.ServiceModel.Description;
using Mivotor.Chromeleon.Common.LicenseManagement.Commands;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{

    /// <summary>
    /// Client and service must use the same contract namespace, or WCF will not match their
    /// messages.
    /// </summary>
    [ServiceContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    internal interface ILicenseService
    {
        /// <summary>
        /// The fault contract lets the service send FaultException&lt;LicenseServiceFault&gt;,
        /// which callers can catch as a typed fault.
        /// </summary>
        [OperationContract, FaultContract(typeof(LicenseServiceFault))]
        XmlSerializationAdapter<RequestLicenseResult> RequestLicense(XmlSerializationAdapter<RequestLicenseCommand> command);

        [OperationContract, FaultContract(typeof(LicenseServiceFault))]
        XmlSerializationAdapter<BulkRequestLicenseResult> BulkRequestLicense(XmlSerializationAdapter<BulkRequestLicenseCommand> command);

        /// <summary>
        /// A one-way call returns as soon as the message is sent, so no result or fault comes back,
        /// and WCF does not allow a FaultContract on it.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Unsubscribe(XmlSerializationAdapter<UnsubscribeCommand> command);

        [OperationContract, FaultContract(typeof(LicenseServiceFault))]
        XmlSerializationAdapter<SetLicenseConfigurationResult> SetLicenseConfiguration(XmlSerializationAdapter<SetLicenseConfigurationCommand> command);

        [OperationContract, FaultContract(typeof(LicenseServiceFault))]
        XmlSerializationAdapter<RemoveLicenseConfigurationResult> RemoveLicenseConfiguration(XmlSerializationAdapter<RemoveLicenseConfigurationCommand> command);
        
        [OperationContract, FaultContract(typeof(LicenseServiceFault))]
        XmlSerializationAdapter<UpdateLicenseResult> UpdateLicense(XmlSerializationAdapter<UpdateLicenseCommand> command);
        
        [OperationContract, FaultContract(typeof(LicenseServiceFault))]
        XmlSerializationAdapter<ChangeServerConfigurationResult> ChangeServerConfiguration(XmlSerializationAdapter<ChangeServerConfigurationCommand> command);
        
        [OperationContract, FaultContract(typeof(LicenseServiceFault))]
        XmlSerializationAdapter<LicenseManagementInformation> GetInformation(XmlSerializationAdapter<LicenseManagementInformationRequest> command);
        
        [OperationContract, FaultContract(typeof(LicenseServiceFault))]
        XmlSerializationAdapter<GetLicenseFileContentResult> GetLicenseFileContent(XmlSerializationAdapter<GetLicenseFileContentCommand> command);

        [OperationContract, FaultContract(typeof(LicenseServiceFault))]
        XmlSerializationAdapter<GetDiagnosticsResult> GetDiagnostics(XmlSerializationAdapter<GetDiagnosticsCommand> command);
    }
}
