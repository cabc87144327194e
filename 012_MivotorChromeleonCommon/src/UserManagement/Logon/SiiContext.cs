using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Common.UserManagement.Logon
{
	/// <summary>
	/// System User mode context for LogonUserDataTransferObject
	/// </summary>
	[ProtoBuf.ProtoContract(UseProtoMembersOnly = true)]
	[CmDataContract]
	public class SiiContext
	{
		/// <summary>
		/// Configured SII key
		/// </summary>
		[CmDataMember(MemberName = "Key")]
		[ProtoBuf.ProtoMember(1)]
		private string m_Key;

		/// <summary>
		/// User mode communication mode
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		[CmDataMember(MemberName = "CommunicationMode")]
		private SiiCommunicationMode m_CommunicationMode;

		/// <summary>
		/// User mode discovery mode
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		[CmDataMember(MemberName = "DiscoveryMode")]
		private SiiDiscoveryMode m_DiscoveryMode;

		/// <summary>
		/// Whether manual injections are denied
		/// </summary>
		[ProtoBuf.ProtoMember(4)]
		[CmDataMember(MemberName = "DenyManualInject")]
		private bool m_DenyManualInject;

		/// <summary>
		/// Creates a default instance.
		/// </summary>
		public SiiContext()
		{
			// The parameterless constructor sets the defaults, and the other constructors chain to
			// it. Protobuf may build the object through it before applying the received members.
			m_CommunicationMode = SiiCommunicationMode.Wcf;
			m_DiscoveryMode = SiiDiscoveryMode.UseDiscoveryService;
		}


		/// <summary>
		/// Creates a default instance with a given key.
		/// </summary>
		/// <param name="key">User mode key</param>
		public SiiContext(string key) : this()
		{
			// The key is kept exactly as passed, including null.
			m_Key = key;
		}


		/// <summary>
		/// Creates a context with fixed key and communication mode.
		/// </summary>
		/// <param name="key">User mode key.</param>
		/// <param name="communicationMode">User mode communication mode.</param>
		public SiiContext(string key, SiiCommunicationMode communicationMode)
			: this(key)
		{
			m_CommunicationMode = communicationMode;
		}


		/// <summary>
		/// Gets or sets the SII key.
		/// </summary>
		public virtual string Key
		{
			get
			{
				return m_Key;
			}
			set
			{
                m_Key = value;
            }
		}


		/// <summary>
		/// Get the user mode communication mode.
		/// </summary>
		public SiiCommunicationMode CommunicationMode
		{
            get
            {
                return m_CommunicationMode;
            }
            set
            {
                m_CommunicationMode = value;
            }
		}


		/// <summary>
		/// Get the user mode discovery mode.
		/// </summary>
		public SiiDiscoveryMode DiscoveryMode
		{
            get
            {
                return m_DiscoveryMode;
            }
            set
            {
                m_DiscoveryMode = value;
            }
		}

		/// <summary>
		/// Disables the UI for manual injections and acquisition
		/// </summary>
		public bool DenyManualInject
		{
            get
            {
                return m_DenyManualInject;
            }
            set
            {
                m_DenyManualInject = value;
            }
        }
    }
}
