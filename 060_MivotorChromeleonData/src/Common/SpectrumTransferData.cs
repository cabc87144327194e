using System.Collections.Generic;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
	/// <summary>
	/// Represents an instance of a Spectrum item.
	/// This class is the equivalent of NUIT type <c>SpectrumData</c>.
	/// </summary>
	/// <version Format="U(2.1.3.C)"/>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	[ProtoContract]
	[ProtoInclude(3, typeof (ReferenceSpectrumTransferData))]
	[ProtoInclude(1, typeof (LibrarySpectrumTransferData))]
	[ProtoInclude(2, typeof (AxisTransferData))]
	public abstract class SpectrumTransferData : VersionTransferData
	{
		/// <summary>
		/// Spectra data.
		/// </summary>
		[ProtoMember(5)]
		[CmDataMember]
		public byte[] SpectrumData { get; set; }

		/// <summary>
		/// The Retention Time (RT) of the spectrum.
		/// </summary>
		[ProtoMember(6)]
		[CmDataMember]
		public double RetentionTime { get; set; }

		/// <summary>
		/// The retention time unit.
		/// </summary>
		[CmDataMember]
		[ProtoMember(7)]
		public string TimeUnit { get; set; }

		/// <summary>
		/// Gets,sets the scan (X) axis of the spectrum.
		/// </summary>
		[ProtoMember(8)]
		[CmDataMember]
		public AxisTransferData ScanAxis { get; set; }

		/// <summary>
		/// Gets or sets the signal (Y) axis of the spectrum.
		/// </summary>
		[CmDataMember]
		[ProtoMember(9)]
		public AxisTransferData SignalAxis { get; set; }

		/// <summary>
		/// Gets or sets the minimum step, the TIC of the Spectra has.
		/// </summary>
		[CmDataMember]
		[ProtoMember(10)]
		public double StepMin { get; set; }

		/// <summary>
		/// Gets or sets the maximum step, the TIC of the Spectra has.
		/// Note: This property does NOT refer to the maximum intensity of a spectrum.
		/// Instead, it is used for identification by the spectra viewer.
		/// </summary>
		[CmDataMember]
		[ProtoMember(11)]
		public double StepMax { get; set; }

		/// <summary>
		/// Gets or sets the diode array detector device name.
		/// </summary>
		[ProtoMember(12)]
		[CmDataMember]
		public string DetectorDevice { get; set; }

		/// <summary>
		/// Gets the time of integration in min for a scan that forms the spectrum.
		/// </summary>
		[CmDataMember]
		[ProtoMember(13)]
		public double? IntegrationTime { get; set; }

		/// <summary>
		/// Gets the value of the X-Axis value of the reference scan at which the reference spectrum
        /// was acquired.
		/// A value of  <c>null</c> indicates that the reference spectrum has been created for an exact value.
		/// </summary>
		[CmDataMember]
		[ProtoMember(14)]
		public double? ReferenceScanAxisValue { get; set; }

		/// <summary>
		/// Gets an absolute value in nm of the maximum deviation from the ReferenceScanAxisValue for which this spectrum is representative.
		/// A value of  &lt;c&gt;null&lt;/c&gt; indicates that the reference spectrum has been created for an exact value.
		/// </summary>
		[CmDataMember]
		[ProtoMember(15)]
		public double? ReferenceBandwidth { get; set; }

		/// <summary>
		/// Numbers 1 to 3 on this type are taken by the ProtoInclude subtype markers, which tell
		/// protobuf-net which concrete subclass a stream holds. Members therefore use 5 upward. A
		/// new member needs a number not used here or by those includes, and existing numbers must
		/// stay fixed.
		/// </summary>
		[CmDataMember]
		[ProtoMember(16)]
		public string AdditionalMetadata { get; set; }

		/// <summary>
		/// Cached result of GetKnownTypes; it stays null until the first call.
		/// </summary>
		private static List<System.Type> s_KnownTypeList;

		/// <summary>
		/// Referenced by name from the CmDataContract attribute, so the name must match that
		/// string. It supplies AxisTransferData, the type of ScanAxis and SignalAxis, to the
		/// contract serializer.
		/// </summary>
		private static IEnumerable<System.Type> GetKnownTypes()
		{
			// The list is built once on the first call, and later calls return the same instance.
			if (s_KnownTypeList == null)
			{
				s_KnownTypeList = new List<System.Type>
				{
					typeof(AxisTransferData)
                };
			}

			return (s_KnownTypeList);
		}
	}
}
