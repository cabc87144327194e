#pragma warning disable 1591

namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml;

    using Mivotor.Common.Serialization;

    using Mivotor.Chromeleon.Data.Common;

    /// <summary>
    /// Base class for the concrete item mapper of components and standards. This class contains all helper functions that are
    /// shared by both the standard and component item mapper classes.
    /// </summary>
    /// <remarks>
    /// Each concrete item mapper must support the user to copy items of the mapper type via drag copy from one method to another.
    /// That implies that the <see cref="ItemMapper.Fetch" /> method will be called to retrieve the data. After this the
    /// mapper's clone method is invoked. At this point the cloned instance of the mapper has to re-established the
    /// referential integrity of the copied data - especially the links to other objects. Then after the clone of the
    /// mapper the <see cref="ItemMapper.Store" /> method will be invoked with the clone mapper's instance.
    /// </remarks>
    internal abstract class PeakIdentificationMapper : SimpleItemMapper
    {
        /// <summary>
        /// A string that identifies this as a serialized CmData object.
        /// </summary>
        private const string CmDataSerializationIdentifier = "<CmData>";

        /// <summary>
        /// Initializes a new instance of the <see cref="PeakIdentificationMapper" /> class.
        /// </summary>
        /// <param name="connectionAdapter">
        /// The connection adapter.
        /// </param>
        /// <param name="dataItemType">
        /// Type of the data item.
        /// </param>
        public PeakIdentificationMapper(DbConnectionAdapter connectionAdapter, Type dataItemType)
            : base(connectionAdapter, dataItemType)
        {
            // Each binding ties one table column to a property path on the item, read and written
            // by reflection over that path. A renamed property therefore breaks the mapping at run
            // time, not at compile time.
            this.ColumnBindings.Add(
                new SimpleColumnBinding(Data.Server.DatabaseSchema.VersionNameColumn, "Name.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(Data.Server.DatabaseSchema.PeakIdentificationChannelColumn, "Channel.UncheckedValue"));
            // This binding and the one on the PeakIdentificationCommentColumn both read
            // "Comment.UncheckedValue". On store, both columns get the same value.
            this.ColumnBindings.Add(
                new SimpleColumnBinding(Data.Server.DatabaseSchema.VersionCommentColumn, "Comment.UncheckedValue"));
            
            this.ColumnBindings.Add(
                new SimpleColumnBinding(Data.Server.DatabaseSchema.PeakIdentificationGroupColumn, "Group.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(Data.Server.DatabaseSchema.PeakIdentificationFactorColumn, "Factor.UncheckedValue"));
            // "LinkedItem" has no ".UncheckedValue" suffix, unlike the neighbouring value
            // properties, so it binds the property as it stands.
            this.ColumnBindings.Add(
                new SimpleColumnBinding(Data.Server.DatabaseSchema.PeakIdentificationLinkedItemColumn, "LinkedItem"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.PeakIdentificationIntegrationTypeColumn, "Integration.Type"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.PeakIdentificationIntegrationOptionColumn, "Integration.Option"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.PeakIdentificationExcludeIstdComponentsColumn, "Integration.ExcludeISTDComponents"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.PeakIdentificationCalibrationModeColumn, "CalibrationType.Mode"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.PeakIdentificationCurveFitTypeColumn, "CalibrationType.CurveFitType"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.PeakIdentificationPolynomOrderColumn, "CalibrationType.PolynomOrder.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.PeakIdentificationBaseFunctionColumn, "CalibrationType.BaseFunction"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.PeakIdentificationCalibrationWeightColumn, "CalibrationType.Weight"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.PeakIdentificationCalibrationZeroTypeColumn, "CalibrationType.ZeroType"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.PeakIdentificationAverageAllResponseValuesColumn, "CalibrationType.AverageAllResponseValues"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.PeakIdentificationManualC0Column, "CalibrationType.ManualC0.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.PeakIdentificationManualC1Column, "CalibrationType.ManualC1.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.PeakIdentificationManualC2Column, "CalibrationType.ManualC2.UncheckedValue"));
            this.ColumnBindings.Add(
                new SimpleColumnBinding(
                    Data.Server.DatabaseSchema.PeakIdentificationManualC3Column, "CalibrationType.ManualC3.UncheckedValue"));

            this.ColumnBindings.Add(
                new SimpleColumnBinding(Data.Server.DatabaseSchema.PeakIdentificationCommentColumn, "Comment.UncheckedValue"));
        }

        /// <summary>
        /// Gets a value indicating whether to read the custom field values from the database.
        /// </summary>
        /// <value><see langword="true" /> if the mapper needs to read the custom fields of the underlying item.</value>
        protected override bool HasCustomValues
        {
            get
            {
                // Always true, so custom field values are read for every component and standard
                // loaded by a derived mapper.
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether data objects - the objects supported and returned by this class - can be link sources.
        /// Some data object are NEVER allowed to be links sources. For example, object like ChannelMap or ChannelConfiguration - single
        /// objects - are never allowed to be link sources. Objects like Peak, Substance, or other object allow multiple objects of the
        /// same type. They can all be link sources.
        /// </summary>
        protected override bool IsLinkSource
        {
            get
            {
                // Always true, so any peak identification item can be the target of a link from
                // another item.
                return true;
            }
        }

        /// <summary>
        /// Sets the data of the specified object from the result row.
        /// </summary>
        /// <param name="data">The object whose data to set.</param>
        /// <param name="resultRow">The data row to read the object data from.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="data" /> is null -or- <paramref name="resultRow" /> is null.
        /// </exception>
        /// <exception cref="ArgumentException"><paramref name="data" /> is not assignable to <see cref="IPeakIdentification" />.</exception>
        protected override void SetItemData(object data, IDictionary<DataColumn, object> resultRow)
        {
            // Both arguments are checked before the type test, so a null reports
            // ArgumentNullException rather than a type mismatch.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (resultRow == null)
            {
                throw new ArgumentNullException("resultRow");
            }

            var peakIdentification = data as IPeakIdentification;

            if (peakIdentification == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(IPeakIdentification)));
            }

            // The base call runs first so the bound columns are applied before the discrete
            // property list is rebuilt over them.
            base.SetItemData(data, resultRow);

            // Restore discrete properties
            var discreteProps = (string)resultRow[Data.Server.DatabaseSchema.PeakIdentificationDiscretePropertiesColumn];
            // An empty column leaves the item's current discrete properties untouched; nothing is
            // cleared. A non-empty column replaces the whole list.
            if (discreteProps.Length > 0)
            {
                //We need to make a copy of the peakIdentification.DiscreteProperties here,
                foreach (var prop in new List<string>(peakIdentification.DiscreteProperties))
                {
                    // The loop walks a copy because RemoveFromDiscreteProperties changes the live
                    // collection. Enumerating it directly would throw once it is modified.
                    peakIdentification.RemoveFromDiscreteProperties(prop);
                }

                // Values that begin with the CmData marker are read as CmData XML. Any other
                // non-empty value falls through to the DataContractSerializer string array format.
                if (discreteProps.StartsWith(CmDataSerializationIdentifier))
                {
                    var doc = new XmlDocument();
                    doc.LoadXml(discreteProps);

                    var reader = new CmDataReader(doc, extraTypes: null);
                    // required: true means the DiscreteProperties entry must exist in the CmData
                    // document for the read to succeed.
                    var discreteProperties = reader.Source.ReadKnownObject<List<string>>(
                        nameof(peakIdentification.DiscreteProperties), required: true);
                    foreach (var prop in discreteProperties)
                    {
                        peakIdentification.AddToDiscreteProperties(prop);
                    }
                }
                else
                {
                    // This is the old serialization format
                    var serializer = new DataContractSerializer(typeof(string[]));
                    var stream = new StringReader(discreteProps);
                    var settings = new XmlReaderSettings();
                    var xmlReader = XmlReader.Create(stream, settings);
                    // The old format is an XML serialized string[]. It is copied into a list so it
                    // can be added item by item, the same way as the CmData branch.
                    var discreteProperties = new List<string>((string[]) serializer.ReadObject(xmlReader));

                    foreach (var prop in discreteProperties)
                    {
                        peakIdentification.AddToDiscreteProperties(prop);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the list of data column names that will be used to store data on this item in Chromeleon's database.
        /// </summary>
        protected override IEnumerable<DataColumn> DataColumns
        {
            get
            {
                // The discrete properties column is added to the base columns because SetItemData
                // reads it directly from the result row, outside the column bindings.
                return new List<DataColumn>(base.DataColumns)
                {
                    { Data.Server.DatabaseSchema.PeakIdentificationDiscretePropertiesColumn }
                };
            }
        }
    }
}
