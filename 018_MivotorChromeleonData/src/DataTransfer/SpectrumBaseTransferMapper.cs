/*
 * Shared base for spectrum item mappers. It reports the type version without loading item data.
 * With full data, it copies the spectrum points, retention time, axes, step range, detector and
 * reference values into a SpectrumTransferData, plus any additional metadata as an XML string.
 * Subclasses call its CreateVersionTransferData first and then add their own fields. The item
 * comment is read from the spectrum data.
 */
using System;
using System.Xml;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
	internal abstract class SpectrumBaseTransferMapper : ItemTransferMapper
	{
		private const string AdditionalMetadataKey = "AdditionalMetadata";

		protected SpectrumBaseTransferMapper(ItemTypeId itemType) : base (itemType)
		{
		}
		
		/// <summary>
		/// Delegates to GetTypeVersionWhenDataNotLoaded for every spectrum item type.
		/// </summary>
		protected override Version SafeGetTypeVersion(DataItem item)
		{
			return GetTypeVersionWhenDataNotLoaded(item);
		}
		
		public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo, bool fullData)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			DataItem concreteItem = item as DataItem;
			SpectrumTransferData versionData = base.CreateVersionTransferData(item, versionInfo, fullData) as SpectrumTransferData;
			if (fullData)
			{
				SpectrumData data = concreteItem.BaseData as SpectrumData;
				AxisDataMapper axisMapper = new AxisDataMapper();
				// WriteToStream takes the retention time along with the points, and its result is
				// turned into the byte array stored as SpectrumData.
				byte[] points = data.Points.WriteToStream(data.RetentionTime).ToArray();
				versionData.SpectrumData = points;
				versionData.RetentionTime = data.RetentionTime;
				versionData.TimeUnit = data.TimeUnit;
				// The same AxisDataMapper instance converts both the scan axis and the signal
				// axis.
				versionData.ScanAxis = axisMapper.ObjectToTransfer(data.ScanAxis);
				versionData.SignalAxis = axisMapper.ObjectToTransfer(data.SignalAxis);
				versionData.StepMin = data.StepMin;
				versionData.StepMax = data.StepMax;
				versionData.DetectorDevice = data.DetectorDevice;
				versionData.IntegrationTime = data.IntegrationTime;
				versionData.ReferenceScanAxisValue = data.ReferenceScanAxisValue;
				versionData.ReferenceBandwidth = data.ReferenceBandwidth;
				string additionalMetadataInXmlString = SerializeAdditionalMetadata(data);
				versionData.AdditionalMetadata = additionalMetadataInXmlString;
			}
			return versionData;
		}

		/// <summary>
		/// This reads Comment straight from BaseData with no null checks and no full-data
		/// condition, so the item must be a DataItem whose BaseData is SpectrumData.
		/// </summary>
		protected override string GetItemComment(IDataItem item)
		{
			DataItem concreteItem = item as DataItem;
			SpectrumData data = concreteItem.BaseData as SpectrumData;
			return data.Comment;
		}

		// Can't use serializer with IXmlSerializable due to limited versioning suppoert that breaks backward compatibility
		private string SerializeAdditionalMetadata(SpectrumData data)
		{
			// Null or empty AdditionalMetadata yields an empty string. Otherwise the collection is
			// written under the AdditionalMetadata key, and the full XML document text is
			// returned.
			string serializedAdditionalMetadata = string.Empty;
			if (data.AdditionalMetadata != null && data.AdditionalMetadata.Count > 0)
			{
				CmDataWriter serializer = new CmDataWriter();
				serializer.Target.WriteObject(AdditionalMetadataKey, data.AdditionalMetadata);
				serializedAdditionalMetadata = serializer.XmlDocument.OuterXml;
			}
			return serializedAdditionalMetadata;
		}
	}
}
