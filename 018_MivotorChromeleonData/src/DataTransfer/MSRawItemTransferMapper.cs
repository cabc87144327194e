/*
 * Builds transfer records for MS raw file items. The base mapper creates the record. With full
 * data, this class adds the raw file id and hash when the item has raw data. It also serializes
 * the database part of the item's metadata to an XML string and copies selected fields of that
 * same part into flat properties. TypeHasRawData reports true for this item type.
 */
using System;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
	internal class MSRawItemTransferMapper : ItemTransferMapper
	{
		public MSRawItemTransferMapper() : base(ItemTypeId.MSRawFile)
		{ }

		public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo, bool fullData)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			DataItem concreteItem = item as DataItem;
			// As with the other mappers, the cast relies on CreateEmptyVersionTransferData
			// returning an MSRawItemTransferData.
			MSRawItemTransferData versionData = base.CreateVersionTransferData(item, versionInfo, fullData) as MSRawItemTransferData;
			if (fullData)
			{
				MSRawItemData data = concreteItem.BaseData as MSRawItemData;

				// These defaults are stored when HasRawData is false: an empty file id and a null
				// hash.
				string fileId = string.Empty;
				byte[] rawFileHash = null;
				if (HasRawData(item))
				{
					// This cast only runs after HasRawData succeeds, and the file id and hash are
					// read from the item's IRawDataItem view.
					IRawDataItem concreteRawDataItem = item as IRawDataItem;
					fileId = concreteRawDataItem.FileId;
					rawFileHash = concreteRawDataItem.RawFileHash;
				}
				versionData.RawFileId = fileId;
				versionData.RawFileHash = rawFileHash;
				versionData.Metadata = SerializeMetadata(data);
				// RawSpectraKind is stored as its integer value rather than as the enum.
				versionData.RawSpectraKind = (int)data.MetadataWrapper.DatabasePart.RawSpectraKind;
				versionData.DetectorDevice = data.MetadataWrapper.DatabasePart.DetectorDevice;
				versionData.DetectorType = data.MetadataWrapper.DatabasePart.DetectorType;
				versionData.DriverId = data.MetadataWrapper.DatabasePart.DriverId;
				versionData.IsFinished = data.MetadataWrapper.DatabasePart.IsFinished;
				versionData.IsTimeContinuous = data.MetadataWrapper.DatabasePart.IsTimeContinuous;
			}
			return versionData;
		}
		
		protected override VersionTransferData CreateEmptyVersionTransferData()
		{
			return new MSRawItemTransferData();
		}

		protected override bool TypeHasRawData
		{
			get { return true; }
		}
		
		private string SerializeMetadata(MSRawItemData data)
		{
			CmDataWriter serializer = new CmDataWriter();
			// The SerializeForDatabase define is registered on the writer before WriteObject, so
			// DatabasePart is written with that condition defined.
			serializer.Target.Conditions.AddDefine("SerializeForDatabase", "SerializeForDatabase");
			serializer.Target.WriteObject(MetadataName, data.MetadataWrapper.DatabasePart);
			// The writer's whole XML document, holding DatabasePart under the name Metadata, is
			// returned as one string.
			string sampleInformation = serializer.XmlDocument.OuterXml;
			return sampleInformation;
		}

		private const String MetadataName = "Metadata";
	}
}
