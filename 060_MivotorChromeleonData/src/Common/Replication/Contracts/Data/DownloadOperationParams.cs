/*
 * Holds the parameters for a download request: the remote item URI, the controller vault item URI,
 * the instrument name, a download mode and a flag for mass spectrometry devices. The mode lives in
 * a private readonly DownloadOperationType object, and Mode reads and writes that object's Value.
 * The object is created in the parameterless constructor, which both other constructors chain to.
 * Clone copies every value except ExtensionData into a new instance that has its own mode object.
 */
using System;
using Mivotor.Common.Serialization;
using ProtoBuf;


namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
    /// <summary>
    /// Encapsulates the download parameters that the dispatcher is 
    /// executing (double synchronous) download operations with.
    /// </summary>
    [CmDataContract,ProtoContract]
    public class DownloadOperationParams : ICmExtensibleDataObject, ICmSerializable, ICloneable
    {
       #region Private instance variables

        /// <summary>
        /// Contains the download type information for the service containing the files to be downloaded 
        /// </summary>
        [ProtoMember(4, IsRequired = true, Name = "DownloadOperationType")]
        [CmDataMember(MemberName = "DownloadOperationType", IsRequired = true)]
        private readonly DownloadOperationType m_DownloadType;

        #endregion Private instance variables

        #region Constructors

        public DownloadOperationParams()
        {
            // The new type object starts in Url mode, so every constructor leaves Mode at Url
            // until it is set.
            m_DownloadType = new DownloadOperationType();
            RemoteItem = null;
            ControllerVaultItem = null;
            InstrumentName = null;
            UsesMSDevice = false;
        }
        public DownloadOperationParams(Uri remoteItem, Uri controllerVaultItem)
            : this()
        {
            RemoteItem = remoteItem;
            ControllerVaultItem = controllerVaultItem;
        }

        /// <summary>
        /// Works like the two-URI form and also sets the device flag; InstrumentName stays null
        /// from the chained constructor.
        /// </summary>
        public DownloadOperationParams(Uri remoteItem, Uri controllerVaultItem, bool usesMSDevice)
            : this()
        {
            RemoteItem = remoteItem;
            ControllerVaultItem = controllerVaultItem;
            UsesMSDevice = usesMSDevice;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Gets or sets the download type for the replication server operation.
        /// </summary>
        public DownloadOperationMode Mode
        {
            // The readonly field is never replaced, so Mode only changes the object's Value. On
            // the wire the mode is protobuf field 4 and the Cm member DownloadOperationType.
            get { return m_DownloadType.Value; }
            set { m_DownloadType.Value = value; }
        }

        #endregion Public Methods

        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Protobuf field numbers 1 to 5 identify the members on the wire, so renumbering them
        /// breaks exchange with existing peers.
        /// </summary>
        [ProtoMember(1)]
        [CmDataMember]
        public Uri RemoteItem { get; set; }

        [ProtoMember(2)]
        [CmDataMember]
        public Uri ControllerVaultItem { get; set; }

        [ProtoMember(3)]
        [CmDataMember]
        public string InstrumentName { get; set; }

        /// <summary>
        /// Used in Server to distinguish between RAW/CMD and mass spectrometry data
        /// </summary>
        [ProtoMember(5)]
        [CmDataMember]
        public bool UsesMSDevice { get; set; }

        #endregion ICmExtensibleDataObject Members

        #region ICmSerializable Members

        public void WriteTo(ICmSerializationTarget target)
        {
 
        }

        public void ReadFrom(ICmSerializationSource source)
        {
 
        }

        #endregion ICmSerializable Members

        #region ICloneable

        public object Clone()
        {
            // Mode = Mode copies the enum value into the clone's own DownloadOperationType, so
            // changing the clone's mode later leaves this instance unchanged. The Uri references
            // are shared.
            return new DownloadOperationParams
            {
                ControllerVaultItem = ControllerVaultItem,
                RemoteItem = RemoteItem,
                InstrumentName = InstrumentName,
                Mode = Mode,
                UsesMSDevice = UsesMSDevice
            };
        }

        #endregion
    }
}
