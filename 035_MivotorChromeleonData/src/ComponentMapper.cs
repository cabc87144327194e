/*
 * Maps chromatography components between database rows and in-memory Component objects, building
 * on the peak-identification base mapper, whose constructor adds its shared column bindings before
 * this constructor adds the component-specific ones. Plain properties travel through column
 * bindings that pair a column with a dotted property path, while links to other items, custom
 * field collections and two binary blobs are restored by overrides called by the base mapper.
 * Links are resolved against the sibling components in the same parent list and against the
 * processing method's reference spectra. The extensible-data blob is gzip-compressed XML, and the
 * additional-data blob carries a header followed by LZMA-compressed XML; both are read into typed
 * objects through CmDataReader.
 */
#pragma warning disable 1591

namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Xml;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Exceptions;
    using Mivotor.Chromeleon.Data.Properties;
    using Mivotor.Common.CmLzma;
    using Mivotor.Common.Serialization;

    /// <summary>
    /// The mapper class that takes care of the component. This class contains all methods for converting a 
    /// component object to a representation that can be written to the database. Conversely, every method is
    /// implemented that converts database data to a usable object representation in memory. 
    /// </summary>
    /// <remarks>
    /// Each concrete item mapper must support the user to copy items of the mapper type via drag copy from one method to another.
    /// That implies that the <see cref="ItemMapper.Fetch" /> method will be called to retrieve the data. After this the
    /// mapper's clone method is invoked. At this point the cloned instance of the mapper has to re-established the
    /// referential integrity of the copied data - especially the links to other objects. Then after the clone of the
    /// mapper the <see cref="ItemMapper.Store" /> method will be invoked with the clone mapper's instance.
    /// </remarks>
    internal class ComponentMapper : PeakIdentificationMapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentMapper" /> class. 
        /// During this c'tor we tweak the base.ColumnBindings directly here. This is preferable
        /// because we like to avoid property overrides that may call into non-precisely defined order of preparation
        /// before the complete object construction.
        /// </summary>
        /// <param name="connectionAdapter">
        /// The connection adapter.
        /// </param>
        public ComponentMapper(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IComponent))
        {
            // Each binding pairs a database column with a dotted property path on the component; a
            // path ending in UncheckedValue binds that member of the named property rather than
            // the property itself. The base constructor has already run, so these bindings are
            // appended after the shared peak-identification bindings.
            this.ColumnBindings.Add(
                new SimpleColumnBinding(Data.Server.DatabaseSchema.ComponentLeftLimitColumn, "LeftLimit.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(Data.Server.DatabaseSchema.ComponentRightLimitColumn, "RightLimit.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentComponentTypeColumn, "ComponentType"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentRetentionIndexColumn, "RetentionIndex.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentConcentrationUnitColumn, "ConcentrationUnitDBBinder.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentLowerConfidenceLimitColumn, "LowerConfidenceLimit.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentUpperConfidenceLimitColumn, "UpperConfidenceLimit.UncheckedValue"));

            // Retention settings: each column maps to one member of the component's Retention
            // property.
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentRetentionTimeColumn, "Retention.Time.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentRetentionInterpretationColumn, "Retention.Interpretation"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentIsReferenceComponentColumn, "Retention.IsReferenceComponent"));

            // Identification window settings, each bound to a member of the Window property.
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentCheckBestHitsOnlyColumn, "Window.CheckBestHitsOnly"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentCheckMassRatioColumn, "Window.CheckMassRatio"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentWindowWidthColumn, "Window.Width.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentWindowInterpretationColumn, "Window.Interpretation"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentComponentMatchColumn, "Window.ComponentMatch"));

            // Previous-retention settings; the injection count bound here is bound a second time
            // to an obsolete column further down.
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentPreviousRetentionEnabledColumn, "PreviousRetention.Enabled"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentPreviousRetentionOptionColumn, "PreviousRetention.Option"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentPreviousRetentionModeColumn, "PreviousRetention.Mode"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentNumberOfInjectionsForAverageValueColumn,
                    "PreviousRetention.NumberOfInjectionsForAverageValue.UncheckedValue"));

            // Standard-method settings, including the ISTD flag and the channel used for the
            // standard calculation.
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentStandardMethodTypeColumn, "StandardMethod.MethodType"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentInternalStandardTypeColumn, "StandardMethod.InternalStandardType"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentIsIstdComponentColumn, "StandardMethod.IsISTDComponent"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentStandardMethodUseChannelColumn, "StandardMethod.UseChannel"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentStandardMethodChannelColumn, "StandardMethod.Channel.UncheckedValue"));

            // Spectra match conditions of the reference spectrum settings; each of these paths is
            // also bound to an obsolete column in the region below.
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentReferenceSpectrumMatchCriterionColumn,
                    "ReferenceSpectrumSettings.SpectraMatchConditions.MatchCriterion"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentReferenceSpectrumRestrictWavelengthRangeColumn,
                    "ReferenceSpectrumSettings.SpectraMatchConditions.RestrictWavelengthRange"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentReferenceSpectrumSpectrumDerivativeColumn,
                    "ReferenceSpectrumSettings.SpectraMatchConditions.SpectrumDerivative"));
            // A range binding spans two columns, the minimum and the maximum, for a single
            // WavelengthRange property.
            this.ColumnBindings.Add(
                new NumericRangeBinding(
                    Data.Server.DatabaseSchema.ComponentReferenceSpectrumWavelengthRangeMinColumn,
                    Data.Server.DatabaseSchema.ComponentReferenceSpectrumWavelengthRangeMaxColumn,
                    "ReferenceSpectrumSettings.SpectraMatchConditions.WavelengthRange"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentReferenceSpectrumThresholdColumn,
                    "ReferenceSpectrumSettings.SpectraMatchConditions.Threshold.UncheckedValue"));
            // Extrema count and deviation live directly on ReferenceSpectrumSettings rather than
            // on its match conditions.
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentCheckNumberOfRelativeExtremaColumn,
                    "ReferenceSpectrumSettings.CheckNumberOfRelativeExtrema.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentRelativeMaximumDeviationColumn,
                    "ReferenceSpectrumSettings.RelativeMaximumDeviation.UncheckedValue"));

            // Read-only flags for the calibration type, retention and window groups, each kept in
            // its own column.
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentCalibrationTypeReadOnlyColumn, "CalibrationType.ReadOnly"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentRetentionReadOnlyColumn, "Retention.ReadOnly"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentWindowReadOnlyColumn, "Window.ReadOnly"));

            #region Deprecated column binding
            // Old columns are kept to preserve database compatibility. When saving the component, the
            // spectra match conditions are saved to new database columns and deleted from
            // old database columns
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentNumberOfInjectionsForAverageValueColumnObsolete,
                    "PreviousRetention.NumberOfInjectionsForAverageValue.UncheckedValue"));
            // Every obsolete binding repeats a property path that is already bound above, so the
            // same value is bound to both the new and the old column.
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentReferenceSpectrumMatchCriterionColumnObsolete,
                    "ReferenceSpectrumSettings.SpectraMatchConditions.MatchCriterion"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentReferenceSpectrumRestrictWavelengthRangeColumnObsolete,
                    "ReferenceSpectrumSettings.SpectraMatchConditions.RestrictWavelengthRange"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentReferenceSpectrumSpectrumDerivativeColumnObsolete,
                    "ReferenceSpectrumSettings.SpectraMatchConditions.SpectrumDerivative"));
            // Obsolete counterpart of the two-column wavelength range binding, again using a min
            // and a max column for one range value.
            this.ColumnBindings.Add(
                new NumericRangeBinding(
                    Data.Server.DatabaseSchema.ComponentReferenceSpectrumWavelengthRangeMinColumnObsolete,
                    Data.Server.DatabaseSchema.ComponentReferenceSpectrumWavelengthRangeMaxColumnObsolete,
                    "ReferenceSpectrumSettings.SpectraMatchConditions.WavelengthRange"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentReferenceSpectrumThresholdColumnObsolete,
                    "ReferenceSpectrumSettings.SpectraMatchConditions.Threshold.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentCheckNumberOfRelativeExtremaColumnObsolete,
                    "ReferenceSpectrumSettings.CheckNumberOfRelativeExtrema.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.ComponentRelativeMaximumDeviationColumnObsolete,
                    "ReferenceSpectrumSettings.RelativeMaximumDeviation.UncheckedValue"));
            #endregion
        }

        /// <summary>
        /// Gets the item list.
        /// </summary>
        /// <param name="data">
        /// The processing method data.
        /// </param>
        /// <returns>
        /// A list of components.
        /// </returns>
        public override IList GetItemList(ItemData data)
        {
            // Only processing method data holds a component list, so any other input is rejected.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // A non-null ItemData of another subtype fails with an ArgumentException whose message
            // names the expected ProcessingMethodData type.
            var processingMethod = data as ProcessingMethodData;
            if (processingMethod == null)
            {
                throw new ArgumentException(string.Format(
                    CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType,
                    typeof(ProcessingMethodData)));
            }

            // The Components property of the processing method is returned as the item list.
            return processingMethod.Components;
        }

        public override void FixCopiedIdReferences(ISimpleItem simpleItem)
        {
            // Runs the base fix-up of copied ids first, then lets the component's reference
            // spectrum settings fix their own copied id references.
            base.FixCopiedIdReferences(simpleItem);

            var component = simpleItem as Component;
            var spectrumSettings = component.ReferenceSpectrumSettings as ReferenceSpectrumSettings;
            spectrumSettings.FixCopiedIdReferences();
        }

        /// <summary>
        /// Create the item implementation.
        /// </summary>
        /// <param name="id">The object's id.</param>
        /// <param name="copiedId">The object's id in the database.</param>
        /// <param name="relativeId">The object's relative id (relative to object's parent)</param>
        /// <returns>The new object</returns>
        protected override ISimpleItem NewItem(Guid id, Guid copiedId, int relativeId)
        {
            // Creates the concrete Component with its id, the id it was copied from in the
            // database and its position relative to its parent.
            return new Component(id, copiedId, relativeId);
        }

        protected override IEnumerable<KeyValuePair<string, ICustomFieldValueCollection>>
            GetCustomFieldValueCollections(object data)
        {
            // This is an iterator method, so both argument checks run only when enumeration
            // starts, not when the method is called.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            var component = data as IComponent;
            if (component == null)
            {
                throw new ArgumentException(string.Format(
                    CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(IComponent)));
            }

            // Yields three named collections in a fixed order: custom fields, concentration levels
            // and concentration level tolerances; each key carries the "Components." prefix.
            yield return new KeyValuePair<string, ICustomFieldValueCollection>(
                "Components.CustomFieldCollection", component.CustomFieldValues);
            yield return new KeyValuePair<string, ICustomFieldValueCollection>(
                "Components.ConcentrationLevelCollection", component.ConcentrationValues);
            yield return new KeyValuePair<string, ICustomFieldValueCollection>(
                "Components.ConcentrationLevelToleranceCollection",
                component.ConcentrationTolerances);
        }

        protected override void SetLinks(ISimpleItem item, IDictionary<LinkUsage, IList<ItemLinkTransferData>> links)
        {
            // The base links are set first; then up to four link usages are resolved, and each is
            // skipped when no checked link of that usage exists.
            base.SetLinks(item, links);

            var component = item as IComponent;
            // Linked components are looked up among the siblings in this component's parent list,
            // so every link target must already be in that list when links are set.
            var componentList = component.Parent as IComponentList;

            var referenceComponentLink = ItemLinkHelper.GetCheckedLink(
                links, LinkUsage.ReferenceCompForRetentionOffset, LinkType.Link);
            if (referenceComponentLink != null)
            {
                // A reference component that cannot be found in the list makes GetLinkedComponent
                // throw a DataException rather than leaving the link unset.
                var referenceComponent = GetLinkedComponent(componentList, referenceComponentLink, LinkUsage.ReferenceCompForRetentionOffset);
                component.Retention.ReferenceComponent = referenceComponent;
            }

            // The assigned internal standard is resolved the same way and stored on the standard
            // method settings.
            var assISTDLink = ItemLinkHelper.GetCheckedLink(links, LinkUsage.ISTDAssigned, LinkType.Link);
            if (assISTDLink != null)
            {
                var internalStandard = GetLinkedComponent(componentList, assISTDLink, LinkUsage.ISTDAssigned);
                component.StandardMethod.AssociatedISTDComponent = internalStandard;
            }

            // The calibration component, linked by same name, is stored on the calibration type
            // settings.
            var calibCompLink = ItemLinkHelper.GetCheckedLink(
                links, LinkUsage.CalibrationComponentBySameName, LinkType.Link);
            if (calibCompLink != null)
            {
                var calibrationComponent = GetLinkedComponent(
                    componentList, calibCompLink, LinkUsage.CalibrationComponentBySameName);
                component.CalibrationType.CalibrationComponent = calibrationComponent;
            }

            var referenceSpectrumLink = ItemLinkHelper.GetCheckedLink(
                links, LinkUsage.ReferenceComponentSpectrumAssigned, LinkType.Link);
            if (referenceSpectrumLink != null)
            {
                // The reference spectrum is searched among the processing method's reference
                // spectra by id; unlike the component links, a missing target leaves the spectrum
                // unset without an error.
                var processingMethodData = componentList.Parent;
                var referenceSpectrum = processingMethodData.Children.ReferenceSpectra
                    .FirstOrDefault(
                        (IReferenceSpectrum spectrum) =>
                            spectrum.Id == referenceSpectrumLink.TargetId);
                if (referenceSpectrum != null)
                {
                    var spectrumSettings = component.ReferenceSpectrumSettings as ReferenceSpectrumSettings;
                    spectrumSettings.ReferenceSpectrum = referenceSpectrum;
                }
            }
        }

        protected override void SetExtensibleDataToSimpleItem(
            SimpleItem simpleItem, byte[] extensibleDataBlob)
        {
            // Only Component items carry extensible data; any other item type is left untouched.
            var component = simpleItem as Component;
            if (component == null)
            {
                return;
            }

            // A null blob leaves the component's existing ExtensibleData as it is.
            if (extensibleDataBlob != null)
            {
                // The blob is gzip-compressed text: it is decompressed and read as a single
                // string, then parsed into an XML document.
                using (var stream = new MemoryStream(extensibleDataBlob))
                using (var gzipStream = new GZipStream(stream, CompressionMode.Decompress))
                using (var reader = new StreamReader(gzipStream))
                {
                    var cmDataString = reader.ReadToEnd();
                    reader.Close();

                    var document = new XmlDocument();
                    document.LoadXml(cmDataString);

                    // The document is read with the known extensible-data types; the
                    // "ExtensibleData" object is required, with ExtensibleDataUnknownType passed
                    // for types that are not among the known ones.
                    var cmDataReader = new CmDataReader(document, ExtensibleDataKnownTypes);
                    var componentExtensibleData = cmDataReader.Source.ReadKnownObject<ComponentExtensibleData>(
                            "ExtensibleData", ExtensibleDataUnknownType, required: true);
                    component.ExtensibleData = componentExtensibleData;
                }
            }
        }

        /// <summary>
        /// Returns the first component whose id matches the link's target id; when none matches, it
        /// throws a DataException whose message names the link usage.
        /// </summary>
        private IComponent GetLinkedComponent(
            IEnumerable<IComponent> componentList, ItemLinkTransferData link, LinkUsage linkUsage)
        {
            var component = componentList.FirstOrDefault(
                (IComponent targetComponent) => { return targetComponent.Id == link.TargetId; });
            if (component == null)
            {
                throw new DataException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.TargetComponentNotFound, linkUsage));
            }
            return component;
        }

        protected override void SetAdditionalDataToSimpleItem(ISimpleItem simpleItem, byte[] additionalDataBlob)
        {
            // Only Component items receive additional data; other item types are ignored.
            var component = simpleItem as Component;
            if (component == null)
            {
                return;
            }

            // Unlike extensible data, a null blob still replaces the property, because
            // ExtractAdditionalData then returns a new default ComponentAdditionalData.
            ComponentAdditionalData data = ExtractAdditionalData(additionalDataBlob);
            component.ComponentAdditionalData = data;
        }

        /// <summary>
        /// Decodes the additional-data blob: the header supplies the format version, uncompressed
        /// length, data offset and compression method, and only LZMA-compressed content is
        /// accepted.
        /// </summary>
        private ComponentAdditionalData ExtractAdditionalData(byte[] blob)
        {
            if (blob == null)
            {
                return new ComponentAdditionalData();
            }

            int dataFormatVersion, uncompressedLength;
            short dataOffset;
            AdditionalDataCompressionMethod compressionMethod;

            AdditionalItemDataCompression.ReadHeader(
                blob, out dataFormatVersion, out uncompressedLength, out dataOffset, out compressionMethod);

            // The stream is positioned at dataOffset so that the header bytes are skipped; with an
            // offset of 12, decompression starts at blob[12].
            if (compressionMethod == AdditionalDataCompressionMethod.Lzma)
            {
                //Get a stream to the compressed data
                var compressedStream = new MemoryStream(blob)
                {
                    Position = dataOffset
                };

                //Get a stream for the uncompressed data
                var decompressedStream = new MemoryStream();

                //Decompress the data
                var decompressor = new LzmaDecompressor();
                decompressor.Uncompress(compressedStream, decompressedStream);
                // Rewinding is required because writing the decompressed output leaves the
                // position at its end, where the XML reader would find nothing to read.
                decompressedStream.Seek(0, SeekOrigin.Begin);

                // Fragment conformance accepts content without a single document root, and turning
                // off CheckCharacters lets characters that are invalid in XML through without an
                // exception.
                var settings = new XmlReaderSettings
                {
                    ConformanceLevel = ConformanceLevel.Fragment,
                    CheckCharacters = false
                };
                using (var reader = XmlReader.Create(decompressedStream, settings))
                {
                    //Move to the data and make sure it's what we're expecting
                    reader.MoveToContent();
                    // MoveToContent skips whitespace, comments and declarations, so EOF here means
                    // the decompressed data holds no content node at all.
                    if (reader.EOF)
                    {
                        // we reached the end of the xml with move to content
                        throw new InvalidDataException();
                    }

                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        // Content is not an element. This is the case if there is XML exists but
                        // the inner <CmData> is missing. TR-22924
                        throw new InvalidDataException();
                    }

                    //We only want to read our data into the dataservice so we need to copy
                    //our data into a temporary document object to include a root element.
                    var subTree = reader.ReadSubtree();
                    // Loading the subtree makes the current element the root of a standalone
                    // document, as the CmDataReader requires.
                    var document = new XmlDocument();
                    document.Load(subTree);

                    //Read custom values through the CmDataReader
                    var readerConverter = new CmDataReader(document, Enumerable.Empty<Type>());
                    var defaultData = new ComponentAdditionalData();
                    ComponentAdditionalData data;
                    // The "AdditionalData" object is required; a fresh default instance is passed
                    // in, and the result comes back through the out parameter.
                    readerConverter.Source.ReadObject(
                        "AdditionalData", defaultData, required: true, dataObject: out data);

                    return data;
                }
            }

            // Reached for every compression method other than LZMA.
            throw new InvalidDataException(Resources.ErrorInvalidCompressedAdditionalItemData);
        }
    }
}
