using System.Xml;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Settings
{
	/// <summary>
	/// This settings are used for the new raw file server integration
	/// The characters required a size like this. The values here are each
	/// derived from tests like this
	/// 1) start the program
	/// 2) write a file to dui
	/// 3) wait until it fails (event viewer, ...)
	/// 4) rm the bin folder and rebuild.
	/// The parameters are configured in a way that it should work with unicode encoding for
	/// file, run and sequence names.
	/// this results in a parameter setup as it is!
	/// </summary>
	internal sealed class RawFileServerExtServiceBindingSettings:IServiceBindingSettings
	{

		#region private attributes
		/// <summary>
		/// <see cref="System.ServiceModel.Description.ServiceDebugBehavior.HttpHelpPageUrl"/>
		/// <see cref="System.ServiceModel.Description.ServiceMetadataBehavior.HttpGetUrl"/>
		/// </summary>
		private readonly string m_ContractNamespace = "http://www.instrumentvendor.example/namespaces/chromeleon";

        /// <summary>
        /// 1048576 bytes = 1 MB, the size of one data chunk.
        /// </summary>
        public const int MAX_DATA_SIZE = 1048576;

        private readonly int m_MaxBufferSize;
        private readonly System.ServiceModel.NetNamedPipeSecurityMode m_NetNamePipeSecurityMode;

        /// <summary>
        /// Never assigned, so this is always false.
        /// </summary>
        private readonly bool m_UsePureNetTcpBinding;

        private readonly TransportSecurityCertificateVersion m_TransportSecurityCertificateVersion;



        private readonly XmlDictionaryReaderQuotas m_BindingReaderQuotas = XmlDictionaryReaderQuotas.Max;

        /// <summary>
        /// 10485760 bytes = 10 MB, room for a 1 MB chunk together with its name, checksum and abort
        /// data.
        /// </summary>
        private readonly long m_MaxReceivedMessageSize = 10 * 1024 * 1024; 
		#endregion
        /// <summary>
        /// maxBufferSize is stored unchecked; the factory passes -1.
        /// </summary>
        public RawFileServerExtServiceBindingSettings(TransportSecurityCertificateVersion v1, System.ServiceModel.NetNamedPipeSecurityMode transport, int maxBufferSize)
        {
            m_TransportSecurityCertificateVersion = v1;
            m_NetNamePipeSecurityMode = transport;
            m_MaxBufferSize = maxBufferSize;
        }

        public TransportSecurityCertificateVersion TransportSecurityCertificateVersion
        {
            get
            {
                return m_TransportSecurityCertificateVersion;
            }
        }

        public XmlDictionaryReaderQuotas BindingReaderQuotas { get { return m_BindingReaderQuotas; } }

        /// <summary>
        /// This value was derived by pure trial and error.
        /// the message must be large enough to keep one chunk containing 1Mb data and configuration messages like
        /// file name and checksums and abortion information. This was what we came up with but isn't essential.
        /// The important thing is that it is supported by any OS.
        /// </summary>
        public long MaxReceivedMessageSize { get { return m_MaxReceivedMessageSize; } }
        public int MaxBufferSize { get { return m_MaxBufferSize; } }

        public System.ServiceModel.NetNamedPipeSecurityMode NetNamePipeSecurityMode { get { return m_NetNamePipeSecurityMode; } }

        /// <summary>
        /// the namespace of the service's interface(s).
        /// </summary>
        public string ContractNamespace { get { return m_ContractNamespace; } }


        public bool UsePureNetTcpBinding { get { return m_UsePureNetTcpBinding; } }
    }
}
