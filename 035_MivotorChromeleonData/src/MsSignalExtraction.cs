/*
 * Holds the serialized state of an MS signal extraction and publishes its changes to listeners.
 * Each property setter ignores a value equal to the current one; otherwise it stores the value and
 * raises PropertyChanged, and setters whose value feeds the cached mass description also clear
 * that cache. MassDescription builds a display string from the auto filter, trace type and product
 * ranges, then keeps it until some change clears it. The two range lists are watched through
 * ListChanged handlers, which give new items this object's formatter. The serializer reaches the
 * lists through private List-typed properties that route back through the public setters.
 */
using System;
using System.Collections.Generic;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
    using System.ComponentModel;
    using System.Linq;
    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Common.DataTypes;
    using Mivotor.Chromeleon.Data.Properties;
    using Mivotor.Common.Globalization;
    using Mivotor.Common.Serialization;
    using Mivotor.Common.Utilities;
    using Mivotor.Chromeleon.RawData;

    /// <summary>
    /// The extraction related to mass spectrum. It contains settings required to perform MS signal extraction.
    /// One of these structures are used for each channel of MS and includes the parameters chosen in the processing method.
    /// </summary>
    public partial class MsSignalExtraction
    {
        #region "Serialization members"
            /// <summary>
            /// Stored through an enumeration adapter so the serializer writes it under the member
            /// name "TraceType"; the TraceType property reads and writes the adapter's Value.
            /// </summary>
            [CmDataMember(MemberName = "TraceType")]
            private readonly EnumSerializationAdapter<MSTraceType> m_TraceType =
                new EnumSerializationAdapter<MSTraceType>();

            /// <summary>
            /// Created on first use by the PropertyChangeManager property, so an instance with no
            /// subscribers never allocates one.
            /// </summary>
            private PropertyChangeManager m_PropertyChangeManager;
            private string m_AutoFilter;
            private double? m_FragmentMass;
            private bool m_IncludeReference;
            private BindingList<IMsMassRange> m_MassRanges;
            private BindingList<IMsMassRange> m_ProductMassRanges;
            /// <summary>
            /// Cached result of MassDescription; null means it is rebuilt on the next read. It is
            /// cleared by changes to trace type, filter, either range list, or the mass precision
            /// digits.
            /// </summary>
            private string m_MassDescription;
        #endregion

        /// <summary>Propertynames for use with <see cref="PropertyChanged"/></summary>
        public static class PropertyNames
        {
            /// <summary><see cref="TraceType"/> </summary>
            public static readonly string TraceType = "TraceType";
            /// <summary><see cref="AutoFilter"/> </summary>
            public static readonly string AutoFilter = "AutoFilter";
            /// <summary><see cref="FragmentMass"/> </summary>
            public static readonly string FragmentMass = "FragmentMass";
            /// <summary><see cref="IncludeReference"/></summary>
            public static readonly string IncludeReference = "IncludeReference";
            /// <summary><see cref="MassRanges"/></summary>
            public static readonly string MassRanges = "MassRanges";
            /// <summary><see cref="ProductMassRanges"/></summary>
            public static readonly string ProductMassRanges = "ProductMassRanges";
        }

        /// <summary>
        /// Gets or sets the chromatogram type.
        /// </summary>
        public MSTraceType TraceType
        {
            get { return m_TraceType.Value; }
            set
            {
                // Equality guard so that setting the same trace type raises no event and keeps the
                // cached description.
                if (value != m_TraceType.Value)
                {
                    m_TraceType.Value = value;
                    // The trace type chooses the base peak prefix and the branch taken in
                    // MassDescription, so the cached text is discarded.
                    m_MassDescription = null;
                    NotifyPropertyChanged(PropertyNames.TraceType);
                }
            }
        }

        /// <summary>
        /// Gets or sets the auto filter.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "MsSignalExtraction_AutoFilter_DisplayName",
                            DescriptionId = "MsSignalExtraction_AutoFilter_Description",
                            ShortNameId = "MsSignalExtraction_AutoFilter_ShortName")]
        [CmDataMember]
        public string AutoFilter
        {
            get { return m_AutoFilter; }
            set
            {
                if (value != m_AutoFilter)
                {
                    m_AutoFilter = value;
                    m_MassDescription = null;
                    NotifyPropertyChanged(PropertyNames.AutoFilter);
                }
            }
        }

        /// <summary>
        /// Gets or sets the fragment mass of an MS/MS trace
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "MsSignalExtraction_FragmentMass_DisplayName",
                            DescriptionId = "MsSignalExtraction_FragmentMass_Description",
                            ShortNameId = "MsSignalExtraction_FragmentMass_ShortName")]
        [CmDataMember]
        public double? FragmentMass
        {
            get { return m_FragmentMass; }
            set
            {
                // Nullable comparison, so a change from null to a value, or back, counts as a
                // change. The mass description does not read FragmentMass, so its cache is left
                // alone.
                if (value != m_FragmentMass)
                {
                    m_FragmentMass = value;
                    NotifyPropertyChanged(PropertyNames.FragmentMass);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether reference scan should also be extracted.
        /// </summary>
        [CmDataMember]
        [GlobalizedProperty(DisplayNameId = "MsSignalExtraction_IncludeRef_DisplayName",
                            DescriptionId = "MsSignalExtraction_IncludeRef_Description",
                            ShortNameId = "MsSignalExtraction_IncludeRef_ShortName")]
        public bool IncludeReference
        {
            get { return m_IncludeReference; }
            set
            {
                if (value != m_IncludeReference)
                {
                    m_IncludeReference = value;
                    NotifyPropertyChanged(PropertyNames.IncludeReference);
                }
            }
        }

        /// <summary>
        /// Not a data member itself; serialization goes through SerializedMassRanges, which assigns
        /// through this setter.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "MsSignalExtraction_MassRanges_DisplayName",
                            DescriptionId = "MsSignalExtraction_MassRanges_Description",
                            ShortNameId = "MsSignalExtraction_MassRanges_ShortName")]
        public BindingList<IMsMassRange> MassRanges
        {
            get { return m_MassRanges; }
            set
            {
                if (value != m_MassRanges)
                {
                    // The old list is detached before replacement so that later edits to it no
                    // longer clear this object's cache or raise its events.
                    if (m_MassRanges != null)
                    {
                        m_MassRanges.ListChanged -= OnMassRangesChanged;
                    }

                    m_MassRanges = value;
                    m_MassDescription = null;
                    NotifyPropertyChanged(PropertyNames.MassRanges);

                    // A null list is accepted and simply gets no handler.
                    if (m_MassRanges != null)
                    {
                        m_MassRanges.ListChanged += OnMassRangesChanged;
                    }
                }
            }
        }

        [GlobalizedProperty(DisplayNameId = "MsSignalExtraction_ProductMassRanges_DisplayName",
                            DescriptionId = "MsSignalExtraction_ProductMassRanges_Description",
                            ShortNameId = "MsSignalExtraction_ProductMassRanges_ShortName")]
        public BindingList<IMsMassRange> ProductMassRanges
        {
            get { return m_ProductMassRanges; }
            set
            {
                if (value != m_ProductMassRanges)
                {
                    if (m_ProductMassRanges != null)
                    {
                        m_ProductMassRanges.ListChanged -= OnProductMassRangesChanged;
                    }

                    // Same detach, assign, notify, attach order as MassRanges, using the product
                    // range handler.
                    m_ProductMassRanges = value;
                    m_MassDescription = null;
                    NotifyPropertyChanged(PropertyNames.ProductMassRanges);

                    if (m_ProductMassRanges != null)
                    {
                        m_ProductMassRanges.ListChanged += OnProductMassRangesChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a sequence of mass ranges describing that correspond to the settings defined in
        /// this ms signal extraction structure. The result depends on the filter, ms-settings
        /// and signal extraction settings
        /// </summary>
        public string MassDescription
        {
            get
            {
                // Runs before the cache check because a changed mass precision clears
                // m_MassDescription inside UpdateMassRangeDigits; reading the cache first could
                // return text with the old number of digits.
                UpdateMassRangeDigits();

                if (m_MassDescription == null)
                {
                    // Only base peak traces get the prefix; it is placed before the mass part in
                    // every branch that builds a description.
                    string basePeakPrefix = TraceType == MSTraceType.BasePeak
                                                ? ProcessingMethodResources.BasePeakPrefix : string.Empty;

                    if (!string.IsNullOrEmpty(AutoFilter))
                    {
                        // The filter text is parsed into a scan definition whose ranges and
                        // precursors drive the description.
                        var filter = BrimerelFisher.CommonCore.Data.Business.ScanDefinition.FromString(AutoFilter);
                        IEnumerable<IMsMassRange> massRanges;

                        // A full scan trace with at least one product range shows those user
                        // ranges; every other trace type, or a full scan with no product ranges,
                        // shows the ranges parsed from the filter.
                        if (TraceType != MSTraceType.FullScan || !ProductMassRanges.Any())
                        {
                            massRanges = filter.Ranges.Select(item => new MsMassRange(item.Low, item.High)
                                { Formatter = FormatMassRange });
                        }
                        else
                        {
                            massRanges = ProductMassRanges;
                        }

                        string massDescription = GetRangeDescription(massRanges);

                        // For SRM filters each precursor becomes a zero-width range (low equals
                        // high), giving precursor text, separator, prefix and product text, in
                        // that order.
                        if (AutoFilter.Contains(MsScanType.SRM))
                        {
                            var precursors = filter.Precursors.Select(item => new MsMassRange(item.Mass, item.Mass)
                                { Formatter = FormatMassRange });

                            string precursorDescription = GetRangeDescription(precursors);

                            m_MassDescription = precursorDescription +
                                                ProcessingMethodResources.PrecursorProductSeparator +
                                                basePeakPrefix + massDescription;
                        }
                        else
                        {
                            m_MassDescription = basePeakPrefix + massDescription;
                        }
                    }
                    else if (!ProductMassRanges.Any() || TraceType == MSTraceType.TotalIonCurrent)
                    {
                        // With no filter and either no product ranges or a total ion current
                        // trace, reference counts show nothing and other types show the
                        // all-ionizations text.
                        if (TraceType == MSTraceType.ReferenceCounts)
                        {
                            m_MassDescription = string.Empty;
                        }
                        else
                        {
                            m_MassDescription = basePeakPrefix + ProcessingMethodResources.AllIonizations;
                        }
                    }
                    else
                    {
                        // No filter but product ranges present: the precursor part is shown as
                        // unspecified, followed by the product ranges.
                        m_MassDescription = ProcessingMethodResources.UnspecifiedMassRange +
                                            ProcessingMethodResources.PrecursorProductSeparator +
                                            basePeakPrefix + GetRangeDescription(ProductMassRanges);
                    }
                }

                return m_MassDescription;
            }
        }

        private static string GetRangeDescription(IEnumerable<IMsMassRange> massRanges)
        {
            // The argument may be a lazy projection, so counting it and then reading it again runs
            // the projection twice, each time creating fresh MsMassRange objects.
            int rangeCount = massRanges.Count();

            switch (rangeCount)
            {
                // Zero ranges give the unspecified text, one range its own ToString, and two or
                // more a delimited list.
                case 0:
                    return ProcessingMethodResources.UnspecifiedMassRange;
                case 1:
                    return massRanges.First().ToString();
                default:
                    return massRanges.ToDelimitedString();
            }
        }

        [ContextAwareHandler]
        private void OnMassRangesChanged(object sender, ListChangedEventArgs e)
        {
            // Only additions and resets bring in new items needing a formatter; all items are
            // reassigned, not just the new one. Removals and item edits skip this step but still
            // clear the cache and notify.
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.Reset)
            {
                // Items that are not MsMassRange are skipped and keep their own formatting.
                MassRanges.OfType<MsMassRange>().SafeForEach(item =>
                { item.Formatter = FormatMassRange; });
            }

            m_MassDescription = null;
            // Item-level edits are reported under the MassRanges property name, so listeners see
            // any change to the list's contents as a property change.
            NotifyPropertyChanged(PropertyNames.MassRanges);
        }

        [ContextAwareHandler]
        private void OnProductMassRangesChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.Reset)
            {
                ProductMassRanges.OfType<MsMassRange>().SafeForEach(item =>
                { item.Formatter = FormatMassRange; });
            }

            m_MassDescription = null;
            NotifyPropertyChanged(PropertyNames.ProductMassRanges);
        }

        /// <summary>
        /// The serializer reads and writes the mass ranges under the name "MassRanges" through this
        /// List view; entries of unknown type are written as MsMassRange.
        /// </summary>
        [CmDataMember(MemberName = "MassRanges", KnownType = typeof(MsMassRange),
                      SerializeUnknownTypeAs = typeof(MsMassRange))]
        private List<IMsMassRange> SerializedMassRanges
        {
            get { return MassRanges.SafeToList(false); }
            set
            {
                // Formatters are set on the loaded items, then assignment through MassRanges
                // attaches the change handler and clears the cached description.
                value.OfType<MsMassRange>().SafeForEach(range => range.Formatter = FormatMassRange);
                MassRanges = new BindingList<IMsMassRange>(value);
            }
        }

        /// <summary>
        /// Not required, so serialized data without product ranges still loads.
        /// </summary>
        [CmDataMember(MemberName = "ProductMassRanges", KnownType = typeof(MsMassRange),
                      SerializeUnknownTypeAs = typeof(MsMassRange), IsRequired = false)]
        private List<IMsMassRange> SerializedProductMassRanges
        {
            get { return ProductMassRanges.SafeToList(false); }
            set
            {
                value.OfType<MsMassRange>().SafeForEach(range => range.Formatter = FormatMassRange);
                ProductMassRanges = new BindingList<IMsMassRange>(value);
            }
        }

        /// <summary>
        /// One formatter is used by all ranges of this instance through FormatMassRange; it starts
        /// at 2 digits and follows MsSettings.MassPrecision when that has a value.
        /// </summary>
        private TypeNumeric m_MassRangeFormatter = new TypeNumeric { Digits = 2 };
    }
}
