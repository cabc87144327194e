namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
	using System;
	using System.Collections.Generic;
	using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
	using Mivotor.Common.Serialization;

	[CmDataContract]
	public class DownloadParams : ICmExtensibleDataObject, ICmSerializable, ICloneable
	{
		[CmDataMember(MemberName = "DownloadType", IsRequired = true)]
		private readonly DownloadType m_DownloadType;

        private List<string> m_InstrumentDriverIdList;

        public DownloadParams()
        {
            // The constructor creates the DownloadType wrapper, and Mode reads and writes through
            // it, so this must run before Mode is used.
            m_DownloadType = new DownloadType();
            RemoteItem = null;
            ControllerVaultItem = null;
            InstrumentName = null;
            IsWanImprovedChromeleonClient = false;
            // The list starts empty rather than null, so Clone can walk it without a check; a
            // caller that sets it to null makes Clone throw.
            InstrumentDriverIdList = new List<string>();
        }

        // Chains to the default constructor so the mode wrapper and the empty driver list exist
        // before the two URIs are set.
        public DownloadParams(Uri remoteItem, Uri controllerVaultItem)
            : this()
        {
              RemoteItem = remoteItem;
              ControllerVaultItem = controllerVaultItem;
        }

		// Mode has no member of its own; it is stored and serialized through the private
		// DownloadType field named "DownloadType".
		public DownloadMode Mode
		{
			get
			{
				return m_DownloadType.Value;
			}

			set
			{
				m_DownloadType.Value = value;
			}
		}

		[CmDataMember]
		public Uri RemoteItem { get; set; }


		[CmDataMember]
		public Uri ControllerVaultItem { get; set; }


        [CmDataMember]
        public string InstrumentName { get; set; }

        [CmDataMember]
        public List<string> InstrumentDriverIdList
        {
            get { return m_InstrumentDriverIdList; }
            set {m_InstrumentDriverIdList = value;}
        }


        [CmDataMember]
        public bool IsWanImprovedChromeleonClient { get; set; }

		/// <summary>
		/// Additional data that will be serialized. (Used for version roundtripping)
		/// </summary>
		public CmExtensionDataObject ExtensionData { get; set; }


		#region ICmSerializable Members

		/// <summary>
		/// Performs the serialization of the object to binary.
		/// </summary>
		/// <param name="target">Serialization target.</param>
		public void WriteTo(ICmSerializationTarget target)
		{
		}


		/// <summary>
		/// Performs the serialization of the data from binary.
		/// </summary>
		/// <param name="source">Serialization source.</param>
		public void ReadFrom(ICmSerializationSource source)
		{
		}


		#endregion


		#region Implementation of ICloneable

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new object that is a copy of this instance.
		/// </returns>
		/// <filterpriority>2</filterpriority>
		public object Clone()
		{
			// The URIs and strings are shared with the source, while the driver list gets a new
			// instance so later edits to either copy's list stay separate.
			var params_ = new DownloadParams
			{
				ControllerVaultItem = ControllerVaultItem,
				RemoteItem = RemoteItem,
                InstrumentName = InstrumentName,
                IsWanImprovedChromeleonClient = IsWanImprovedChromeleonClient,
                Mode = Mode,
                InstrumentDriverIdList = new List<string>()
			};

            foreach (var id in InstrumentDriverIdList)
            {
                params_.InstrumentDriverIdList.Add(id);
            }

			return params_;
		}

		#endregion
	}
}
