using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
	/// <summary>
	/// Represents an instance of a <c>LibrarySpectrum</c> item.
	/// This class is the equivalent of NUIT type <c>LibrarySpectrumData</c>.
	/// </summary>
	/// <version Format="U(2.1.3.C)"/>
	[ProtoContract]
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	[ProtoInclude(1, typeof (DateTimeOffsetEx))]
	public class LibrarySpectrumTransferData : SpectrumTransferData
	{
		/// <summary>
		/// Gets or sets the title of the spectrum.
		/// </summary>
		[ProtoMember(2)]
		[CmDataMember]
		public string Title { get; set; }

		/// <summary>
		/// Gets, sets the extremum count of the spectrum data.
		/// </summary>
		[ProtoMember(3)]
		[CmDataMember]
		public int? ExtremumCount { get; set; }

		/// <summary>
		/// Gets or sets the date, the spectra was acquired.
		/// </summary>
		[ProtoMember(4)]
		[CmDataMember]
		public DateTimeOffsetEx AcquisitionDate { get; set; }

		/// <summary>
		/// Gets or sets the date, the spectra was extracted
		/// from the injection containing it.
		/// </summary>
		[CmDataMember]
		[ProtoMember(5)]
		public DateTimeOffsetEx ExtractDate { get; set; }

		/// <summary>
		/// Gets or sets the user, who extracted this spectrum
		/// from its original injection.
		/// </summary>
		[CmDataMember]
		[ProtoMember(6)]
		public string ExtractUser { get; set; }

		/// <summary>
		/// Gets or set the original injection url from which
		/// this spectrum was extracted.
		/// </summary>
		[ProtoMember(7)]
		[CmDataMember]
		public Uri OriginalInjectionUrl { get; set; }

		/// <summary>
		/// Kovats index assigned to LC peak from which spectra was extracted.
		/// </summary>
		[CmDataMember]
		[ProtoMember(8)]
		public double? KovatsIndex { get; set; }

		/// <summary>
		/// Retention index assigned to LC peak from which spectra was extracted.
		/// </summary>
		[CmDataMember]
		[ProtoMember(9)]
		public double? RetentionIndex { get; set; }

		/// <summary>
		/// Serial number of PDAMSDevice from which spectper spectra was recorded.
		/// </summary>
		[CmDataMember]
		[ProtoMember(10)]
		public string DetectorSerialNumber { get; set;}

		/// <summary>
		/// Protobuf field numbers identify members on the wire and must not be changed or reused.
		/// Number 1 on this class is taken by the ProtoInclude attribute, so members use 2 upward.
		/// </summary>
		[ProtoMember(11)]
		[CmDataMember]
		public string Instrument { get; set; }

		[CmDataMember]
		[ProtoMember(12)]
		public string InstrumentMethodName { get; set; }

		[ProtoMember(13)]
		[CmDataMember]
		public string SolventComposition { get; set; }

		/// <summary>
		/// Holds the list handed out by GetKnownTypes; it stays null until the first call.
		/// </summary>
		private static List<System.Type> s_KnownTypeList;

		/// <summary>
		/// The contract attribute names this method by the string "GetKnownTypes", so renaming it
		/// breaks the lookup. It reports DateTimeOffsetEx, the type of AcquisitionDate and
		/// ExtractDate.
		/// </summary>
		private static IEnumerable<System.Type> GetKnownTypes()
		{
			// The list is built on the first call and the same instance is returned afterwards.
			if (s_KnownTypeList == null)
			{
				s_KnownTypeList = new List<System.Type>
				{
					typeof(DateTimeOffsetEx)
				};
			}

			return (s_KnownTypeList);
		}
	}
}
