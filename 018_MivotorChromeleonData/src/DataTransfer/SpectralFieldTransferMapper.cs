/*
 * Converts a spectral field item into SpectralFieldTransferData. The base mapper fills the common
 * version fields into the empty object this class supplies. When full data is requested, this
 * class adds the raw-data file reference, two XML forms of the metadata, the three axes and the
 * detector and scan details. The type always reports that it has raw data, and its type version is
 * read through GetTypeVersionWhenDataNotLoaded.
 */
namespace Mivotor.Chromeleon.Data.DataTransfer
{
	using System;
	using System.Collections.Generic;
	using Mivotor.Chromeleon.Common;
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.Data.Common;
	using Mivotor.Chromeleon.RawData;
	using Mivotor.Common.Serialization;

	internal class SpectralFieldTransferMapper : ItemTransferMapper
	{
		public SpectralFieldTransferMapper()
			: base(ItemTypeId.SpectralField)
		{
		}

		/// <summary>
		/// Create version transfer object to copy single spectral field. Either as Metadata-only or with differentials.
		/// </summary>
		public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo, bool fullData)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			var dataItem = item as DataItem;
			// The as-cast keeps the base result only if it is a SpectralFieldTransferData, which
			// is the type CreateEmptyVersionTransferData below supplies.
			var spectralVersionTransferData = base.CreateVersionTransferData(item, versionInfo, fullData) as SpectralFieldTransferData;

			// Partial versions will not have any raw data references
			if (fullData)
			{
				var rawData = dataItem.BaseData as SpectralFieldData;
				var axisMapper = new AxisDataMapper();
				// Without raw data, the transfer carries an empty file id and a null hash rather
				// than leaving these fields unset.
				string rawFileId = String.Empty;
				byte[] rawFileHash = null;

				if (HasRawData(item))
				{
					var rawDataItem = item as IRawDataItem;
					rawFileId = rawDataItem.FileId;
					rawFileHash = rawDataItem.RawFileHash;
				}

				spectralVersionTransferData.RawFileId = rawFileId;
				spectralVersionTransferData.RawFileHash = rawFileHash;
				// Two metadata forms are stored. Metadata is the full metadata object written as
				// XML with the SerializeForDatabase define. Metadata70 holds only the hold periods
				// as XML.
				spectralVersionTransferData.Metadata = SerializeMetadata71(rawData);
				spectralVersionTransferData.Metadata70 = SerializeMetadata70(rawData);

				// ItemMetadata includes axis info, done when checking "HasRawData"
				spectralVersionTransferData.TimeAxis = axisMapper.ObjectToTransfer(rawData.Metadata.TimeAxis);
				spectralVersionTransferData.ScanAxis = axisMapper.ObjectToTransfer(rawData.Metadata.ScanAxis);
				spectralVersionTransferData.SignalAxis = axisMapper.ObjectToTransfer(rawData.Metadata.SignalAxis);
				// StepMin and StepMax, the spectra kind (stored as its int value) and the detector
				// fields are copied from the metadata as they are.
				spectralVersionTransferData.StepMin = rawData.Metadata.StepMin;
				spectralVersionTransferData.StepMax = rawData.Metadata.StepMax;
				spectralVersionTransferData.RawSpectraKind = (int)rawData.Metadata.RawSpectraKind;
				spectralVersionTransferData.DetectorDevice = rawData.Metadata.DetectorDevice;
				spectralVersionTransferData.DetectorType = rawData.Metadata.DetectorType;
				spectralVersionTransferData.DriverId = rawData.Metadata.DriverId;
				spectralVersionTransferData.IsFinished = rawData.Metadata.IsFinished;
				spectralVersionTransferData.IsTimeContinuous = rawData.Metadata.IsTimeContinuous;
				spectralVersionTransferData.DetectorSerialNumber = rawData.Metadata.DetectorSerialNumber;
			}

			return spectralVersionTransferData;
		}

		protected override VersionTransferData CreateEmptyVersionTransferData()
		{
			return new SpectralFieldTransferData();
		}

		protected override Version SafeGetTypeVersion(DataItem item)
		{
			return GetTypeVersionWhenDataNotLoaded(item);
		}

		/// <summary>
		/// Returning true marks every spectral field as a type with raw data for the base mapper.
		/// </summary>
		protected override bool TypeHasRawData
		{
			get
			{
				return true;
			}
		}

		private string SerializeMetadata71(SpectralFieldData data)
		{
			var transager = new CmDataWriter();
			transager.Target.Conditions.AddDefine("SerializeForDatabase", "SerializeForDatabase"); // to remove informations needed only for MFC binary compatibility
			transager.Target.WriteObject(@"Metadata", data.Metadata);
			var xml = transager.XmlDocument;
			var metadataString = xml.OuterXml;
			return metadataString;
		}

		private string SerializeMetadata70(SpectralFieldData data)
		{
			// The hold periods are copied into a List so that they are written as one list under
			// the HoldPeriods tag.
			var holdPeriods = new List<HoldPeriod>(data.Metadata.HoldPeriods);
			var transager = new CmDataWriter();
			transager.Target.WriteObject(@"HoldPeriods", holdPeriods);
			var metadataString = transager.XmlDocument.OuterXml;
			return metadataString;
		}
	}
}
