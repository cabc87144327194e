using System;
using System.ServiceModel;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Services
{
    /// <summary>
    /// The WCF <see cref="ServiceContractAttribute">ServiceContract</see> for the Scheduler Console.
    /// </summary>
    [ServiceContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon/2010/02/ConsoleScheduler", Name = "ConsoleScheduler")]
    public interface IConsole : ICommon
    {
        /// <summary>
        /// Sends a file or a directory structure to the Data Vault.
        /// </summary>
        /// <param name="sourceUri">URL to the file or the top of the directory structure.</param>
        /// <param name="targetUri">URL to the target in the Data Vault.</param>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2010/07/Scheduler/Copy", IsOneWay = true, Name = "Copy")]
        void Copy(Uri sourceUri, Uri targetUri);

        /// <summary>
        /// Sends a file or a directory structure to many Data Vaults.
        /// </summary>
        /// <param name="sourceUri">URL to the file or the top of the directory structure.</param>
        /// <param name="targetUris">URLs to the targets in the Data Vaults.</param>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2010/07/Scheduler/CopyToMany", IsOneWay = true, Name = "CopyToMany")]
        void Copy(Uri sourceUri, Uri[] targetUris);
    }
}
