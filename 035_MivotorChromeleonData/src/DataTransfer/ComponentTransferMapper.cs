/*
 * Turns a processing-method component into transfer data for moving items out of the database.
 * GetItemList hands over a processing method's component list. CreateVersionTransferData lets the
 * base class build the common record, then copies the component's limits, retention, window,
 * previous-retention, standard-method, reference-spectrum and read-only settings onto it. GetLinks
 * adds links to a reference component, an associated ISTD component and a reference spectrum when
 * they exist. Extensible data is stored as GZip-compressed XML, and additional data as
 * LZMA-compressed XML behind a length header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

using Mivotor.Common.CmLzma;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    /// <summary>
    /// Transfer mapper for component items, registered with the base under ItemTypeId.Component.
    /// </summary>
    internal class ComponentTransferMapper : PeakIdentificationTransferMapper
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ComponentTransferMapper()
            : base(ItemTypeId.Component)
        {
        }

        /// <summary>
        /// Get item list. Used with Transfer with child transfers. Without child transfers
        /// you only need item type id.
        /// </summary>
        /// <param name="data">processing method (or BatchDetails) item</param>
        /// <returns>component list</returns>
        public override IList GetItemList(ItemData data)
        {
            // A null argument and a wrong argument type throw different exceptions, so callers can
            // tell a missing item from an item of the wrong kind.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            ProcessingMethodData method = data as ProcessingMethodData;

            if (method == null)
            {
                // Anything that is not a ProcessingMethodData is rejected here, including a
                // BatchDetails item. The message is formatted with the current culture.
                throw new ArgumentException(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(ProcessingMethodData)));
            }

            return method.Components;
        }

        /// <summary>
        /// Creates the version transfer data to transfer from the database.
        /// </summary>
        /// <param name="simpleItem">Simple item.</param>
        /// <param name="createTxn">Create transaction.</param>
        /// <param name="invalidateTxn">Invalidate transaction.</param>
        /// <param name="createTxnNumber"> Transacation number of the create transaction </param>
        /// <param name="invalidateTxnNumber"> Transacation number of the invalidate transaction </param>
        /// <returns></returns>
        public override SimpleVersionTransferData CreateVersionTransferData(ISimpleItem simpleItem, ITransactionLogEntry createTxn, ITransactionLogEntry invalidateTxn, long createTxnNumber, long invalidateTxnNumber)
        {
            // The base builds the record and fills the fields common to all simple items. The cast
            // below expects it to be a ComponentTransferData. If it is not, the `as` cast yields
            // null and the first assignment throws a NullReferenceException.
            SimpleVersionTransferData transferData = base.CreateVersionTransferData(simpleItem, createTxn, invalidateTxn, createTxnNumber, invalidateTxnNumber);
            ComponentTransferData transferItemData = transferData as ComponentTransferData;
            Component component = simpleItem as Component;

            // The component-specific fields are copied group by group: general values first, then
            // retention, window, previous retention, standard method and reference spectrum.
            transferItemData.LeftLimit = component.LeftLimit.UncheckedValue;
            transferItemData.RightLimit = component.RightLimit.UncheckedValue;
            transferItemData.ComponentType = component.ComponentType;
            transferItemData.RetentionIndex = component.RetentionIndex.UncheckedValue;
            transferItemData.ConcentrationUnit = component.ConcentrationUnitDBBinder.UncheckedValue;
            // Unlike the GetValueOrDefault reads further down, these confidence limits are read
            // with .Value, so they must be set on the component.
            transferItemData.LowerConfidenceLimit = component.LowerConfidenceLimit.UncheckedValue.Value;
            transferItemData.UpperConfidenceLimit = component.UpperConfidenceLimit.UncheckedValue.Value;

            transferItemData.RetentionTime = component.Retention.Time.UncheckedValue;
            transferItemData.RetentionInterpretation = component.Retention.Interpretation;
            transferItemData.IsReferenceComponent = component.Retention.IsReferenceComponent;

            transferItemData.CheckBestHitsOnly = component.Window.CheckBestHitsOnly;
            transferItemData.CheckMassRatio = component.Window.CheckMassRatio;
            transferItemData.WindowWidth = component.Window.Width.UncheckedValue;
            transferItemData.WindowInterpretation = component.Window.Interpretation;
            transferItemData.ComponentMatch = component.Window.ComponentMatch;

            transferItemData.PreviousRetentionEnabled = component.PreviousRetention.Enabled;
            transferItemData.PreviousRetentionOption = component.PreviousRetention.Option;
            transferItemData.PreviousRetentionMode = component.PreviousRetention.Mode;
            // The cast to int drops any fractional part, so a stored 3.7 is transferred as 3.
            transferItemData.NumberOfInjectionsForAverageValue = (int)component.PreviousRetention.NumberOfInjectionsForAverageValue.UncheckedValue.Value;

            transferItemData.StandardMethodType = component.StandardMethod.MethodType;
            transferItemData.InternalStandardType = component.StandardMethod.InternalStandardType;
            transferItemData.IsIstdComponent = component.StandardMethod.IsISTDComponent;
            transferItemData.StandardMethodUseChannel = component.StandardMethod.UseChannel;
            transferItemData.StandardMethodChannel = component.StandardMethod.Channel.UncheckedValue;

            transferItemData.ReferenceSpectrumMatchCriterion = component.ReferenceSpectrumSettings.SpectraMatchConditions.MatchCriterion;
            transferItemData.ReferenceSpectrumRestrictWavelengthRange = component.ReferenceSpectrumSettings.SpectraMatchConditions.RestrictWavelengthRange;
            transferItemData.ReferenceSpectrumDerivative = component.ReferenceSpectrumSettings.SpectraMatchConditions.SpectrumDerivative;

            // The wavelength range is packed into a pair, with First holding the minimum and
            // Second the maximum. For a range of 200 to 400, First is 200 and Second is 400.
            ValuePair<double> spectrumWavelengthRange = default(ValuePair<double>);
            spectrumWavelengthRange.First = component.ReferenceSpectrumSettings.SpectraMatchConditions.WavelengthRange.MinimumValue.Value;
            spectrumWavelengthRange.Second = component.ReferenceSpectrumSettings.SpectraMatchConditions.WavelengthRange.MaximumValue.Value;
            transferItemData.ReferenceSpectrumWavelengthRange = spectrumWavelengthRange;
            // GetValueOrDefault turns an unset threshold into 0 instead of throwing.
            transferItemData.ReferenceSpectrumThreshold = component.ReferenceSpectrumSettings.SpectraMatchConditions.Threshold.UncheckedValue.GetValueOrDefault();
            // The reference-spectrum numeric settings are cast to the concrete NumericValue type
            // to reach UncheckedValue. An unset value is transferred as 0.
            Mivotor.Chromeleon.Common.DataTypes.NumericValue nr1 = component.ReferenceSpectrumSettings.CheckNumberOfRelativeExtrema as Mivotor.Chromeleon.Common.DataTypes.NumericValue;
            transferItemData.ReferenceSpectrumCheckNumberOfRelativeExtrema = nr1.UncheckedValue.GetValueOrDefault();
            Mivotor.Chromeleon.Common.DataTypes.NumericValue nr2 = component.ReferenceSpectrumSettings.RelativeMaximumDeviation as Mivotor.Chromeleon.Common.DataTypes.NumericValue;
            transferItemData.ReferenceSpectrumRelativeMaximumDeviation = nr2.UncheckedValue.GetValueOrDefault();
            
            // The read-only flags are only reachable on the concrete CalibrationType, Window and
            // Retention types, so each interface value is cast before its flag is read.
            CalibrationType ct = component.CalibrationType as CalibrationType;
            transferItemData.CalibrationTypeReadOnly = ct.ReadOnly;

            Window w = component.Window as Window;
            transferItemData.WindowReadOnly = w.ReadOnly;
            Retention r = component.Retention as Retention;
            transferItemData.RetentionReadOnly = r.ReadOnly;
            return transferItemData;
        }

        /// <summary>
        /// Create empty version transfer data
        /// </summary>
        /// <returns>ComponentTransferData</returns>
        protected override SimpleVersionTransferData CreateEmptyVersionTransferData()
        {
            return new ComponentTransferData();
        }

        /// <summary>
        /// Get links
        /// </summary>
        /// <param name="item">item</param>
        /// <returns>dictionary with links</returns>
        protected override IDictionary<LinkUsage, IList<ItemLinkTransferData>> GetLinks(ISimpleItem item)
        {
            // The null check comes before the base call, so a null item fails here with the
            // parameter name "item".
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // Starts from the links the base collects for every simple item and adds the
            // component-specific ones to that same dictionary.
            IDictionary<LinkUsage, IList<ItemLinkTransferData>> links = base.GetLinks(item);

            IComponent component = item as IComponent;

            IComponent reference = component.Retention.ReferenceComponent;

            // A link is added only when a retention reference component is set. Otherwise no
            // RetentionReference entry is written.
            if (reference != null)
            {
                ItemLinkHelper.AddLink(links, LinkUsage.RetentionReference, reference.Id);
            }

            IComponent istd = component.StandardMethod.AssociatedISTDComponent;
            if (istd != null)
            {
                // The associated ISTD component is linked under LinkUsage.ComponentMethod, and
                // only when one is assigned.
                ItemLinkHelper.AddLink(links, LinkUsage.ComponentMethod, istd.Id);
            }

            ReferenceSpectrumSettings refSpectrumSettings = component.ReferenceSpectrumSettings as ReferenceSpectrumSettings;
            Guid refSpectrumGuid = refSpectrumSettings.GetReferenceSpectrumId();
            // Guid.Empty means no reference spectrum is assigned, so no ReferenceSpectrum link is
            // added.
            if (refSpectrumGuid != Guid.Empty)
            {
                ItemLinkHelper.AddLink(links, LinkUsage.ReferenceSpectrum, refSpectrumGuid);
            }

            return links;
        }

        /// <summary>
        /// Returns the custom field value collections that should be saved
        /// along with the component.
        /// </summary>
        /// <param name="data">The component.</param>
        /// <returns></returns>
        protected override IEnumerable<KeyValuePair<string, ICustomFieldValueCollection>> GetCustomFieldValueCollections(object data)
        {
            // Because this is an iterator method, these argument checks run when enumeration
            // starts, not when the method is called.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            IComponent component = data as IComponent;

            if (component == null)
            {
                throw new ArgumentException(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(IComponent)));
            }

            // Three collections are yielded in a fixed order under fixed keys: custom fields,
            // concentration levels and concentration level tolerances.
            yield return new KeyValuePair<string, ICustomFieldValueCollection>("Components.CustomFieldCollection", component.CustomFieldValues);
            yield return new KeyValuePair<string, ICustomFieldValueCollection>("Components.ConcentrationLevelCollection", component.ConcentrationValues);
            yield return new KeyValuePair<string, ICustomFieldValueCollection>("Components.ConcentrationLevelToleranceCollection", component.ConcentrationTolerances);
        }

        /// <summary>
        /// Get extensible data blob from simple item. This is specialized for Peak Identification,
        /// but normal data blob can be sent using this too. In the normal case, use
        /// GetDataBlobFromSimpleItem.
        /// </summary>
        /// <param name="simpleItem">The simple item</param>
        /// <returns>the componentextensible data blob</returns>
        protected override byte[] GetExtensibleDataBlobFromSimpleItem(SimpleItem simpleItem)
        {
            // Throws for a null item. A non-Component item becomes null through the cast below,
            // and the property access then throws a NullReferenceException.
            if (simpleItem == null)
            {
                throw new ArgumentNullException("simpleItem");
            }
            Component component = simpleItem as Component;
            // No blob is produced when the component has no extensible data or the data is still
            // at its default, so null is returned instead of an empty array.
            if (component.ExtensibleData == null || component.ExtensibleData.IsDefault)
            {
                return null;
            }
            CmDataWriter writer = new CmDataWriter();
            // The value of ComponentExtensibleData is written under the element name
            // "ExtensibleData", and the resulting XML document is then taken as a string.
            writer.Target.WriteObject("ExtensibleData", component.ComponentExtensibleData);
            var doc = writer.XmlDocument;

            string dataInXml = doc.OuterXml;
            MemoryStream stream = new MemoryStream();
            // The XML text goes through a StreamWriter into a GZipStream over the memory stream.
            GZipStream compressionStream = new GZipStream(stream, CompressionMode.Compress);
            StreamWriter streamWriter = new StreamWriter(compressionStream);
            streamWriter.Write(dataInXml);
            // Closing the writer also closes the GZipStream, which flushes the final compressed
            // block and the GZip footer into the memory stream. ToArray still works on the closed
            // MemoryStream.
            streamWriter.Close();
            byte[] rawData = stream.ToArray();
            return rawData;
        }

        /// <summary>
        /// Serializes and compresses the result of GetAdditionalItemData()
        /// </summary>
        /// <param name="item">the simple item</param>
        /// <returns></returns>
        protected override byte[] GetAdditionalDataBlobFromSimpleItem(ISimpleItem item)
        {
            // A non-Component item and a component without additional data both produce null,
            // meaning no additional-data blob.
            Component component = item as Component;
            if (component == null || component.ComponentAdditionalData == null)
            {
                return null;
            }

            return CompressAdditionalData(component.ComponentAdditionalData);
        }

        /// <summary>
        /// Builds the additional-data blob: serialized XML, LZMA-compressed, with a header written
        /// in front of the compressed bytes.
        /// </summary>
        private byte[] CompressAdditionalData(ComponentAdditionalData additionalData)
        {
            //Serialize the additional data
            CmDataWriter writer = new CmDataWriter();
            writer.Target.WriteObject("AdditionalData", additionalData);
            MemoryStream uncompressedStream = new MemoryStream();
            StreamWriter streamWriter = new StreamWriter(uncompressedStream);
            string dataInXml = writer.XmlDocument.OuterXml;
            streamWriter.Write(dataInXml);
            // Flush pushes the buffered text into the memory stream. Without it the stream could
            // be empty or short when compression starts.
            streamWriter.Flush();
            // Rewinding is needed because the compressor reads from the current position. Left at
            // the end, it would compress zero bytes.
            uncompressedStream.Seek(0, SeekOrigin.Begin);

            //Compress the serialized additional data
            MemoryStream stream = new MemoryStream();
            LzmaCompressor compressor = new LzmaCompressor();
            // Compression uses level 5 and a dictionary of 1024 * 1024 = 1,048,576 bytes.
            compressor.CompressionLevel = 5;
            compressor.DictionarySize = 1024 * 1024;
            compressor.Compress(uncompressedStream, stream);

            //Write custom header containing length etc...
            MemoryStream outStream = new MemoryStream();
            // The header records the method as Lzma, followed by the compressed length and the
            // uncompressed length, both cast from long to int. For example, 10,000 bytes of XML
            // compressing to 2,000 bytes are passed as 2000 and 10000.
            Mivotor.Chromeleon.Data.AdditionalItemDataCompression.WriteHeader(outStream, AdditionalDataCompressionMethod.Lzma, (int)stream.Length, (int)uncompressedStream.Length);

            //write the compressed data to the outStream
            stream.WriteTo(outStream);

            // The returned array is the header followed directly by the LZMA bytes.
            // MemoryStream.WriteTo copies the whole compressed buffer no matter where its position
            // is.
            byte[] rawData = outStream.ToArray();

            return rawData;
        }
    }
}
