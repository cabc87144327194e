using System;
using System.ServiceModel;

namespace Mivotor.Chromeleon.Common.WcfHosts
{
    /// <summary>
    /// Wcf's Host class was left untampered, because it cannot perform the  security 
    /// related requirements mentioned in the Certificate Pinning documents.  
    /// </summary>
    internal interface IWcfHostStarter
    {
        /// <summary>
        /// An event that will be triggered before opening the wcf host.
        /// </summary>
        EventHandler OnOpening { set; }
        
        /// <summary>
        /// An event that will be triggered before closing the wcf host.
        /// </summary>
        EventHandler OnClosing { set; }
        
        /// <summary>
        /// A flag indicating that the server is up and running.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Starts the Wcf Server instance at the given address, if the address's host 
        /// supports this instance. Else, it places a NullHost to the WcfHosts.
        /// </summary>
        /// <param name="address">Client connection adress.</param>
        void Startup(string address);
        /// <summary>
        /// Closes the server instance.
        /// </summary>
        void ShutDown();
    }
}
