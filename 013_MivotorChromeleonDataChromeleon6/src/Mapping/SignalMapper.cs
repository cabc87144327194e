/*
 * Maps a CM6 chromatogram channel to a CM7 signal. LoadData sets the timestamps, attaches a signal
 * reader and builds the raw data blob. It wraps the CM6 byte array directly when its file format
 * version is supported, and otherwise re-encodes the reader's time/signal pairs. MapMetadata
 * copies axes, detector data, the creation version and XML signal properties from a CM6 raw data
 * object into SignalMetadata. LoadChildren yields the single chromatogram child of a signal,
 * mapped to a GUID through an ImplicitCopyObjLocation built from the signal's ID and an adjusted
 * chromatogram moniker.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.RawData;
using CM6Raw = CM6SDKLib;
using Mivotor.Chromeleon.Common.DataTypes;
using System.Resources;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    internal class SignalMapper : BaseChromeleon6Mapper
    {
        public SignalMapper(Chromeleon6ConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(ISignal))
        {
        }

        /// <summary>
        /// Decides the path taken in CreateRawData: a supported format version lets the CM6 bytes
        /// be wrapped as they are.
        /// </summary>
        private static bool CanUseCm6RawDataBlob(CM6Raw.ICmRawData rawData)
        {
            return Chromeleon6RawDataDecoder.IsSupportedFileFormatVersion(rawData.FileFormatVersion);
        }

        internal static void MapMetadata(CM6Raw.ICmRawData rawFile, string channel, SignalMetadata metadata)
        {
            // Axes use the raw file's start/end and min/max values; only the time axis gets an
            // explicit quantity.
            var mapping   = new DetectorDeviceMapping(rawFile);
            var timeAxis  = new Axis(rawFile.TimeStart, rawFile.TimeEnd, rawFile.DimensionTime, Properties.Resources.TimeAxisQuantity);
            var signalAxis= new Axis(rawFile.SignalMin, rawFile.SignalMax, rawFile.DimensionSignal);

            metadata.TimeAxis             = timeAxis;
            metadata.SignalAxis           = signalAxis;

            metadata.ChannelName          = channel;
            metadata.Label                = rawFile.Label;
            // CM6 reports the evaluation flag as an integer, and any non-zero value means
            // evaluated.
            metadata.IsEvaluated          = rawFile.IsEvaluationChannel != 0;
            metadata.IsContinuous         = true;
            metadata.DetectorDevice       = mapping.DetectorDevice;
            metadata.DriverId             = mapping.DriverId;
            metadata.User                 = string.Empty;
            metadata.LegacyDetectorRangeMax = rawFile.DetectorRangeMax;
            metadata.LegacyFactor         = rawFile.DeviceFactor;
            metadata.StepMin              = rawFile.StepMin;
            metadata.StepMax              = rawFile.StepMax;
            metadata.DataPointCount       = rawFile.NPoints;

            // Version and metadata properties are mapped last; a malformed creation version string
            // makes the Version constructor throw.
            MapCreationVersion(rawFile, metadata);
            MapMetadataMetadata(rawFile, metadata);
        }

        private static void MapMetadataMetadata(CM6Raw.ICmRawData rawFile, SignalMetadata metadata)
        {
            string rawXml = rawFile.MetaData;
            if (string.IsNullOrEmpty(rawXml))
            {
                return; // nothing to map
            }

            XElement root = null;
            try
            {
                // Invalid XML is logged as an import error, and the remaining metadata is left
                // unmapped rather than failing the load.
                root = XElement.Parse(rawXml);
            }
            catch (System.Xml.XmlException exc)
            {
                ImportLog.Write(new LogEntry(ImportIssue.Unknown, Severity.Error)
                {
                    Message   = Properties.Resources.CM6_ERR_InvalidXmlInMetadata,
                    Exception = exc
                });
            }
            if (root == null)
            {
                return; // nothing to map
            }
            var signalPropertiesArea = root.Element("SignalProperties");
            if (signalPropertiesArea == null)
            {
                return; // nothing to map
            }

            // Descendants walks nested elements at any depth. An element is mapped only when it
            // carries Name, Value and Dimension attributes, and any other element is skipped.
            foreach (var el in signalPropertiesArea.Descendants())
            {
                var name  = el.Attribute("Name");
                var value = el.Attribute("Value");
                var dim   = el.Attribute("Dimension");
                if (name != null && value != null && dim != null)
                {
                    metadata.AddMetadataItem(new MetadataItem(name.Value, string.Empty, value.Value, dim.Value));
                }
            }
        }

        private static void MapCreationVersion(CM6Raw.ICmRawData rawFile, SignalMetadata metadata)
        {
            // Unspecified components come back as -1: for example, "6.80" gives Major 6, Minor 80,
            // Build -1 and Revision -1, and Math.Max turns the last two into 0. Note the argument
            // order: Revision is passed before Build.
            var version = new Version(rawFile.CreationVersion);
            // Careful here! The negative special numbers
            metadata.SetCreationVersion(Math.Max(0, version.Major),
                                        Math.Max(0, version.Minor),
                                        Math.Max(0, version.Revision),
                                        Math.Max(0, version.Build));
        }

        private static Chromeleon6SignalReader CreateSignalReader(CM6Raw.CmObjLocation location)
        {
          // Reads the channel as time/signal pairs, the form that ToRawData appends to the CM7
          // writer.
          return new Chromeleon6SignalReader(location, CM6Raw.CmRawDataReadMode.TimeSignalPairs);
        }

        private static byte[] CreateRawData(IDataItem item, RawData.ISignalReader signalReader, CM6Raw.CmObjLocation location)
        {
            CM6Raw.ICmRawData rawData = null;
            try
            {
                rawData      = MappingHelper.GetPureRawData(location);
                // The signal's parent must be an injection, because its ID is embedded in the
                // blob; a parent of another type makes the cast throw.
                var injection = (IInjection)item.Parent;

                // The reader passed in from LoadData is reused when available; a new one is built
                // here only when the caller passed null.
                return
                    CanUseCm6RawDataBlob(rawData)
                        ?
                            Chromeleon6Codec.WrapCM6DataForCM7(rawData.ByteArray, item.Name, injection.Id)
                        :
                            ToRawData(signalReader ?? CreateSignalReader(location), injection.Id);
            }
            finally
            {
                // Released in finally, so the COM raw data object is freed whether wrapping or
                // conversion throws.
                MappingHelper.SafeReleaseComObject(rawData);
            }
        }

        private static byte[] ToRawData(RawData.ISignalReader reader, Guid injectionGuid)
        {
            // Carries the reader's channel, axis and detector descriptions into the CM7 signal's
            // creation metadata.
            var metadata = new SignalCreationMetadata
            {
                 ChannelName               = reader.ChannelName,
                 ChromatogramLabel         = reader.Label,
                 DetectorDevice            = reader.DetectorDevice,
                 DriverId                  = reader.DriverId,
                 LegacyDetectorRangeMax    = reader.LegacyDetectorRangeMax,
                 LegacyFactor              = reader.LegacyFactor,
                 SignalIsContinuous        = reader.IsContinuous,
                 SignalIsEvaluated         = reader.IsEvaluated,
                 SignalQuantity            = reader.SignalAxis.Quantity,
                 SignalUnit                = reader.SignalAxis.Unit,
                 TimeUnit                  = reader.TimeAxis.Unit,
                 User                      = reader.User
            };
            // Writes with the 7.0 final schema; the byte array is taken before the writer is
            // disposed.
            using (var writer = new SignalWriterDoubleDoublePoints(metadata, injectionGuid, SchemaVersions.Version70Final, null))
            {
                writer.AppendPoints(reader);
                return writer.DataPointStreamByteArray();
            }
        }


        #region DataMapper implementation

        public override void LoadData(IDataItem item)
        {
            var data = ((Signal)item).Data;
            CM6Raw.CmObjLocation location = GetObjLocation(item);
            try
            {
                // Order matters here. The reader is created once, stored on the data and passed
                // into CreateRawData, so the conversion path does not open a second reader.
                InitializeCreationAndUpdateTime(data);
                var reader = CreateSignalReader(location);
                data.SignalReader = reader;
                data.RawData = CreateRawData(item, reader, location);
            }
            finally
            {
                // The location is released even when reading fails.
                MappingHelper.SafeReleaseComObject(location);
            }
        }

        public override IEnumerable<DataItemInfo> LoadChildren(IParentItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // At most one child, the chromatogram; the list stays empty when a COM call fails.
            var result = new List<DataItemInfo>(1);
            var injection = item.Parent;
            // The CM6 sample is looked up through the signal's parent injection, then asked for
            // the chromatogram with the signal's own name.
            var sample = GetCm6SampleOf(injection);
            var itemName = item.Name;

            try
            {
                var chmLocation = sample.Chromatogram(itemName);

                // Equality of ImplicitCopyObjLocation compares the target GUID, moniker and
                // relation type, so the same signal and chromatogram moniker produce an equal
                // mapping key on every call.
                var objGuid =
                    ConnectionAdapter.ObjLocationGuidMapping.GetOrCreateGuid(
                        new ImplicitCopyObjLocation(item.Id, FixCm6ChmMoniker(chmLocation.Moniker)));

                var rawId = RelativeIdGenerator.CreateRelativeId(objGuid); // for lean queries

                // The mapped GUID serves as both the item ID and its moniker, and the signal stays
                // recorded as the parent.
                var guidObjInfo = new DataItemInfo(objGuid, // member
                                                   objGuid, // moniker
                                                   ItemTypeId.Chromatogram,
                                                   itemName,
                                                   item.Id, // parent
                                                   rawId,
                                                   ParentChildRelationType.Indeterminate);
                result.Add(guidObjInfo);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Only COM failures are caught and logged against the signal; other exceptions
                // reach the caller.
                ImportLog.Write(new LogEntry(ImportIssue.ComException, Severity.Error)
                                    {
                                        Item = item,
                                        Message = Properties.Resources.CM6_ERR_CantAccessChildrenList,
                                        Exception = ex
                                    });
            }

            return result;
        }

        /// <summary>
        /// Goes up the CM6 file system to identify the .seq folder of a chromatogram.
        /// This information is then added to the CM7 client's child load process directly after the chromatogram folder,
        /// resulting in the channel folders having the .SEQ name of CM6 as their parent folders.
        /// Therefore the moniker of the chromatogram is modified.
        /// </summary>
        private static string FixCm6ChmMoniker(string moniker)
        {
            // Example: "A\Run.SEQ\::x" matches case-insensitively at ".SEQ". The code keeps
            // "A\Run.SEQ", inserts "\.qnt" and appends "\::x", yielding "A\Run.SEQ\.qnt\::x".
            // Monikers without ".SEQ\::" pass through unchanged.
            int index = moniker.IndexOf(".SEQ\\::", StringComparison.OrdinalIgnoreCase);
            if (index != -1)
            {
                return moniker.Substring(0, index+4) + "\\.qnt" + moniker.Substring(index+4);
            }

            return moniker;
        }

        private CM6Raw.CmSample GetCm6SampleOf(IDataItem item)
        {
            // Expects an injection: its CM6 location is cast to ICmObjLocation to reach
            // SampleData.
            CM6Raw.CmObjLocation injectionLocation = GetObjLocation(item);

            // ReSharper disable SuspiciousTypeConversion.Global
            CM6Raw.CmSample sample = ((CM6Raw.ICmObjLocation)injectionLocation).SampleData();
            // ReSharper restore SuspiciousTypeConversion.Global
            return sample;
        }

        #endregion
    }
}
