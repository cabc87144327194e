using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;
using DataInterfaces = Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    /// <summary>
    /// Contains logic to serialize and deserialize a Signal.
    /// </summary>
    internal class SignalTransferMapper : ItemTransferMapper
    {
        #region construction

        /// <summary>
        /// Initializes a new instance of the SignalTransferMapper class.
        /// </summary>
        public SignalTransferMapper()
            : base(ItemTypeId.Signal) 
        { }

        #endregion

        #region private constants

        /// <summary>
        /// The additional XML container id for serializing/deserializing
        /// signal data.
        /// </summary>
        private const string AdditionalDataId = "AdditionalData";

        #endregion

        #region protected overrides

        /// <summary>
        /// Gets the current type version.
        /// </summary>
        /// <param name="item">The item to get the version from.</param>
        /// <returns>The current type version.</returns>
        protected override Version SafeGetTypeVersion(DataItem item)
        {
            return GetTypeVersionWhenDataNotLoaded(item);
        }

        #endregion

        #region public overrides

        /// <summary>
        /// Creates and initializes a VersionTransferData object given an ItemData object.
        /// </summary>
        /// <param name="item">The ObjectDataItem we want to transfer.</param>
        /// <param name="versionInfo">The DataItemVersionInfo. (ignored)</param>
        /// <param name="fullData">True if all data should be transfered.</param>
        /// <returns>The VersionTransferData object.</returns>
        public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo, bool fullData)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            DataItem dataItem = item as DataItem;
            SignalTransferData data = base.CreateVersionTransferData(item, versionInfo, fullData) as SignalTransferData;

            if(fullData)
            {
            	SignalData signalData = dataItem.BaseData as SignalData;

                // The stream and metadata are loaded only when the parent sequence is signed, so
                // that the hash-relevant data is present.
                if (item.Sequence != null &&
                    item.Sequence.ElectronicSignature.Status != SignatureStatus.Undefined)
                {
                    // ensure stream and metadata are loaded, otherwise the signal will have no signature, but a signed DP will.
                    signalData.LoadStreamAndMetadataForHash();
                }

                // GetMetadata can return null when the signal has no MetaData, writer or reader;
                // the reads below are then skipped.
                ISignalMetadata metadata = this.GetMetadata(signalData);
                AxisDataMapper axisDataMapper = new AxisDataMapper();

                string rawFileId = string.Empty;
                byte[] rawFileHash = null;
                // Without raw data the file id stays empty, the hash stays null and HasNoRawData
                // is set.
                if(HasRawData(item))
                {
                    IRawDataItem rawDataItem = item as IRawDataItem;
                    rawFileId = rawDataItem.FileId;
                    rawFileHash = rawDataItem.RawFileHash;
                    data.HasNoRawData = false;
                }
                else 
                {
                    data.HasNoRawData = true;
                }

                data.RawFileId = rawFileId;
                data.RawFileHash = rawFileHash;

                if (metadata != null)
                {
                    // Hold periods travel together with StepMin and StepMax as one XML string in
                    // Metadata.
                    string holdPeriods = this.SerializeHoldPeriods(metadata);
                    data.Metadata = holdPeriods;
                    data.DataPointCount = metadata.DataPointCount;
                    data.TimeAxis = axisDataMapper.ObjectToTransfer(metadata.TimeAxis);
                    data.SignalAxis = axisDataMapper.ObjectToTransfer(metadata.SignalAxis);
                    data.Label = metadata.Label;
                    data.IsEvaluated = metadata.IsEvaluated;
                    data.IsContinuous = metadata.IsContinuous;
                    data.IsFinished = metadata.IsFinished;
                    data.DetectorDevice = metadata.DetectorDevice;
                    data.DriverId = metadata.DriverId;
                    data.User = metadata.User;
                    data.LegacyDetectorRangeMax = metadata.LegacyDetectorRangeMax;
                    data.LegacyFactor = metadata.LegacyFactor;
                }

                // if this is Chromeleon 7.3 or higher, transfer additional data (will be null in versions before)
                if (signalData.Item.CurrentTypeVersion >= Signal.TypeVersionWithAdditionalData)
                {
                    if (metadata != null)
                    {
                        this.AssignAdditionalDataFromMetadata(signalData.AdditionalData, metadata);
                    }
                    byte[] additionalData = this.CompressAdditionalData(signalData.AdditionalData);
                    data.AdditionalData = additionalData;
                }
                else
                {
                    data.AdditionalData = null;
                }
            }

            return data;
        }

        /// <summary>
        /// Creates an empty VersionTransferData object.
        /// </summary>
        /// <returns>The empty VersionTransferData.</returns>
        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new SignalTransferData();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Gets a value indicating whether the type stores raw data.
        /// </summary>
        protected override bool TypeHasRawData
        {
            get { return true; }
        }
        
        /// <summary>
        /// Returns whether the item has raw data or not.
        /// </summary>
        /// <param name="item">The data item.</param>
        /// <returns>True if raw data is stored for the item, false otherwise.</returns>
        protected override bool HasRawData(IDataItem item)
        {
            Signal signal = item as Signal;
            SignalData data = signal.Data;
            // Any file id, in-memory raw data, writer or reader counts as raw data.
            return !string.IsNullOrEmpty(data.FileId) || data.RawData != null || data.SignalWriter != null || data.SignalReader != null;
        }

        /// <summary>
        /// Gets the metadata returned from either the writer or reader,
        /// depending on which on the signal data provides.
        /// </summary>
        /// <param name="signalData">The signal data.</param>
        /// <returns>The ISignalMetadata, may be null.</returns>
        private ISignalMetadata GetMetadata(SignalData signalData)
        {
            ISignalMetadata metadata = null;

            // The order of preference is MetaData, then the writer, then a copy built from the
            // reader.
            if (signalData.MetaData != null)
            {
                // prefer simple MetaData object, since it is available first and is immutable
                metadata = signalData.MetaData;
            }
            else if (signalData.SignalWriter != null)
            {
                // data might get streamed in progressively, so better get the metadata only
                // once it has been closed.
                if (signalData.SignalWriter.HasOpenDataBlock)
                {
                    // A writer with an open data block cannot give final metadata, so the call
                    // fails instead of transferring partial data.
                    throw new InvalidOperationException(ErrorMessages.CannotReadSignalWithOpenDataBlock);
                }

                metadata = signalData.SignalWriter.Metadata;
            }
            else if (signalData.SignalReader != null)
            {
                // HoldPeriods are mutable, so better copy them instead of
                // passing the reference.
                metadata = new SignalMetadata(signalData.SignalReader);
            }

            return metadata;
        }
        #endregion

        #region private methods for metadata serialization

        /// <summary>
        /// Serializes hold periods and other required metadata fields for qualification files.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <returns>The serialized representation of hold periods.</returns>
        /// <remarks>The StepMin and StepMax values are not stored in the transfer data, but are required for calculating the
        /// referece/offset values of a Qualification file: the data point times are relative to these step values and need to
        /// be added to calculate the hold periods data point offsets.
        /// <para>The StepMin and StepMax values could have been calculated from the hold periods list, but this would break hash
        /// validation: hash values must be preserved across upgrades (for the 6.8, this was implicitly caused by migration scripts that
        /// used the serialized hold periods.</para>
        /// <para>To pass these properties from the server to the client, they are added to the serialized hold periods text.</para>
        /// </remarks>
        private string SerializeHoldPeriods(ISignalMetadata metadata)
        {
            // A copy is written so that the caller's hold period list is not serialized by
            // reference.
            List<HoldPeriod> holdPeriodsCopy = new List<HoldPeriod>(metadata.HoldPeriods);

            Mivotor.Common.Serialization.CmDataWriter writer = new Mivotor.Common.Serialization.CmDataWriter();

            // can not use metadata.SerializeHoldPeriods() since the fields are read-only
            writer.Target.WriteObject("HoldPeriods", holdPeriodsCopy);

            // must not overwrite existing data values.
            // Legacy qualification files might not store these values, but have hold periods to calculate them. WriteDouble
            // accepts NaN as a value, so we will not lose any precision.
            writer.Target.WriteDouble("StepMin", metadata.StepMin);
            // StepMin and StepMax are stored as they are, even when NaN, so hashes stay unchanged
            // across upgrades.
            writer.Target.WriteDouble("StepMax", metadata.StepMax);

            string serializedMD = writer.XmlDocument.OuterXml;
            return serializedMD;
        }
        #endregion

        #region private methods for Chromeleon 7.3 Signal extension

        private void AssignAdditionalDataFromMetadata(SignalAdditionalData additionalData, ISignalMetadata metadata)
        {
            additionalData.ComponentCopiedId = metadata.ComponentCopiedId;
            additionalData.TraceId = metadata.TraceId;
            // An as-cast gives null when the parameters are some other implementation of the
            // interface.
            additionalData.MsSignalExtractionParameters = metadata.MSSignalExtractionParameters as MSSignalExtractionParameters;
            additionalData.SmoothingParameters = metadata.SmoothingParameters as SmoothingParameters;

            // metadata.MetadataItems is never null
            additionalData.MetadataItems = metadata.MetadataItems.Select(i => i as MetadataItem).ToList();

            // metadata.SignalEvents may be null
            if (metadata.SignalEvents != null)
            {
                // When there are no events, SignalEvents keeps its earlier value instead of being
                // cleared.
                additionalData.SignalEvents = metadata.SignalEvents.Select(i => i as SignalEvent).ToList();
            }
        }

        private byte[] CompressAdditionalData(SignalAdditionalData additionalData)
        {
            // serialize additional XML data
            Mivotor.Common.Serialization.CmDataWriter writer = new Mivotor.Common.Serialization.CmDataWriter();
            writer.Target.WriteObject(AdditionalDataId, additionalData);
            MemoryStream ms = new MemoryStream();
            // StreamWriter uses its default UTF-8 encoding; the Flush is needed before seeking, or
            // ms would still be empty.
            StreamWriter sw = new StreamWriter(ms);
            string serializedAsXml = writer.XmlDocument.OuterXml;
            sw.Write(serializedAsXml);
            sw.Flush();
            // The stream is rewound so the compressor reads from the start.
            ms.Seek(0, SeekOrigin.Begin);

            // compress additional XML data
            MemoryStream compressedMs = new MemoryStream();
            Mivotor.Common.CmLzma.LzmaCompressor lzmaCompressor = new Mivotor.Common.CmLzma.LzmaCompressor
            {
                CompressionLevel = 5,
                DictionarySize = 1024 * 1024
            };
            lzmaCompressor.Compress(ms, compressedMs);

            // put compressed additional XML in container stream
            MemoryStream dataAsStream = new MemoryStream();
            // The header records the method, the compressed length and the uncompressed length,
            // and the compressed bytes follow it; both lengths are cast to int.
            SignalAdditionalDataCompression.WriteHeader(
                dataAsStream, 
                AdditionalDataCompressionMethod.Lzma,
                (int)compressedMs.Length,
                (int)ms.Length);
            compressedMs.WriteTo(dataAsStream);

            return dataAsStream.ToArray();
        }
        #endregion
    }
}
