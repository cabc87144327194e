using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
	/// <summary>	
	/// This is the transfer class of mass spectrometry raw data items.
	/// It derives from <see cref="RawDataItemTransferData"/>.
	/// </summary>
	///<version Format="U(2.1.3.C)"/>
	[ProtoContract]
	[CmDataContract]
	public class MSRawItemTransferData : RawDataItemTransferData
	{
		/// <summary>
		/// Metadata of the raw data item.
		/// </summary>
		[CmDataMember]
		[ProtoMember(2)]
		public string Metadata { get; set; }

		/// <summary>
		/// Gets or sets the raw spectra kind.
		/// </summary>
		[CmDataMember]
		[ProtoMember(3)]
		public int RawSpectraKind { get; set; }

		/// <summary>	
		/// The logical device as device address number.
		/// </summary>
		/// <value>Device address number as they are defined in ChCatalog.chromDevices.</value>
		[CmDataMember]
		[ProtoMember(4)]
		public string DetectorDevice { get; set; }

		#region Detectortype and Serialization

		/// <summary>
		/// Backing field of the <see cref="DetectorType"/> property. This private
		/// field exists to prevent <see cref="CmDataMemberAttribute"/> decorating a property.  Assigning
		/// <see cref="CmDataMemberAttribute"/> to a property defines an explicit reliance on the property
		/// name. Property name cannot be changed without breaking serialization change.  While fields allow
		/// quick modifications without affecting serialization.
		/// </summary>
		[CmDataMember(MemberName = "DetectorType")]
		[ProtoMember(5, Name = "DetectorType")]
		private readonly EnumSerializationAdapter<DetectorType> m_DetectorTypeAdapter = new EnumSerializationAdapter<DetectorType>();

		/// <summary>
		/// Detector type.
		/// </summary>
		public DetectorType DetectorType
		{
			// The value lives in the adapter field, which both serializers store under the name
			// "DetectorType" with protobuf field 5. The property can be renamed freely; renaming
			// MemberName or Name, or changing the field number, changes the stored format.
			get { return m_DetectorTypeAdapter.Value; }
			set { m_DetectorTypeAdapter.Value = value; }
		}

		#endregion

		/// <summary>
		/// Data capture driver identifier.
		/// </summary>
		/// <remarks>
		/// Used by data capture as part of AttachToData.
		/// </remarks>
		[CmDataMember]
		[ProtoMember(6)]
		public string DriverId { get; set; }

		/// <summary>
		/// True if the data stream is finished, false if it is incomplete or unfinished.
		/// </summary>
		[CmDataMember]
		[ProtoMember(7)]
		public bool IsFinished { get; set; }

		/// <summary>
		/// True if the data stream is time continuous.
		/// </summary>
		[CmDataMember]
		[ProtoMember(8)]
		public bool IsTimeContinuous { get; set; }
	}
}
