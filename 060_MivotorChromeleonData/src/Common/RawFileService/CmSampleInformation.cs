using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
	/// <summary>
	/// To transfer information via WCF use the Enumerable.ToArray() of this class instead.
	/// </summary>
	[DataContract(Namespace = @"http://www.mivotor.com/namespaces/chromeleon")]
	public class CmSampleInformation
	{
		/// <summary>
		/// Ctor
		/// </summary>
		public CmSampleInformation()
		{ }

		/// <summary>
		/// Gets or sets comment of the sample.
		/// </summary>
		[DataMember]
		public string Comment { get; set; }

		/// <summary>
		/// Gets or sets the guid of the sample.
		/// </summary>
		[DataMember]
		public string SampleId { get; set; }

		/// <summary>
		/// Gets or sets the name of the sample.
		/// </summary>
		[DataMember]
		public string SampleName { get; set; }

		/// <summary>
		/// Gets or sets the vial of the sample.
		/// </summary>
		[DataMember]
		public string Vial { get; set; }

		/// <summary>
		/// Gets or sets the injection volume of the sample.
		/// </summary>
		[DataMember]
		public double InjectionVolume { get; set; }

		/// <summary>
		/// Gets or sets the barcode of the sample.
		/// </summary>
		[DataMember]
		public string Barcode { get; set; }

		/// <summary>
		/// Gets or sets the barcode status of the sample.
		/// </summary>
		[DataMember]
		public int BarcodeStatus { get; set; }

		/// <summary>
		/// Gets or sets the calibration level of the sample.
		/// </summary>
		[DataMember]
		public string CalibrationLevel { get; set; }

		/// <summary>
		/// Gets or sets the dilution factor of the sample.
		/// </summary>
		[DataMember]
		public double DilutionFactor { get; set; }

		/// <summary>
		/// Gets or sets the instrument method of the sample.
		/// </summary>
		[DataMember]
		public string InstrumentMethodFile { get; set; }

		/// <summary>
		/// Gets or sets the raw file name of the sample.
		/// </summary>
		[DataMember]
		public string RawFileName { get; set; }

		/// <summary>
		/// Gets or sets the calibration file name of the sample.
		/// </summary>
		[DataMember]
		public string CalibrationFile { get; set; }

		/// <summary>
		/// Gets or sets the istd amount of the sample.
		/// </summary> 
		[DataMember]
		public double IstdAmount { get; set; }

		/// <summary>
		/// Gets or sets the row number of the sample in the acquisition sequence.
		/// </summary>
		[DataMember]
		public int RowNumber { get; set; }

		/// <summary>
		/// Gets or sets the path of the file name
		/// </summary>
		[DataMember]
		public string Path { get; set; }

		/// <summary>
		/// Gets or sets the processing method file name
		/// </summary>
		[DataMember]
		public string ProcessingMethodFile { get; set; }

		/// <summary>
		/// Gets or sets the sample type.
		/// </summary>
		[DataMember]
		public int SampleType { get; set; }

		/// <summary>
		/// Gets or sets the sample volume.
		/// </summary>
		[DataMember]
		public double SampleVolume { get; set; }

		/// <summary>
		/// Gets or sets the sample weight.
		/// </summary>
		[DataMember]
		public double SampleWeight { get; set; }

		/// <summary>
		/// Gets or sets the user text array.
		/// </summary>
		[DataMember]
		public List<string> UserText { get; set; }

		/// <summary>
		/// Gets or sets the number of reinjections
		/// </summary>
		[DataMember]
		public double NumberOfReinjections { get; set; }
	}

}
