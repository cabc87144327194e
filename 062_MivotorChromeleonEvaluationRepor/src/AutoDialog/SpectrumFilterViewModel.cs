using System;
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog
{
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Evaluation.Spectrum;
    using Mivotor.Chromeleon.RawData;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    /// <summary>
    ///   ViewModel for the controls interacting 
    ///   with the <see cref="SpectrumFilter"/>.
    /// </summary>
    internal class SpectrumFilterViewModel : INotifyPropertyChanged
    {
        #region constants
        /// <summary>
        ///   Constant naming the 'ScanType' property.
        /// </summary>
        public const string PropertyScanType = "ScanType";
        /// <summary>
        ///   Constant naming the 'Photomultiplier' property.
        /// </summary>
        public const string PropertyPhotomultiplier = "Photomultiplier";
        /// <summary>
        ///   Constant naming the 'AllowPhotomultiplierSetting' property.
        /// </summary>
        public const string PropertyAllowPhotomultiplierSetting = "AllowPhotomultiplierSetting";
        /// <summary>
        ///   Constant naming the 'AdditionalSettings' property.
        /// </summary>
        public const string PropertyInvariantAdditionalSettings = "InvariantAdditionalSettings";
        /// <summary>
        ///   Constant defining the "any" value.
        /// </summary>
        public const string Any = "";
        /// <summary>
        ///   Constant defining the spectral sub-setting for scan type.
        /// </summary>
        public const string ScanTypeId = "Type";
        /// <summary>
        ///   '<see cref="ScanTypeId"/>' setting meaning emission scan.
        /// </summary>
        public const string ScanType_Emission = "Emission";
        /// <summary>
        ///   '<see cref="ScanTypeId"/>' setting meaning excitation scan.
        /// </summary>
        public const string ScanType_Excitation = "Excitation";
        /// <summary>
        ///   '<see cref="ScanTypeId"/>' setting meaning synchronous scan.
        /// </summary>
        public const string ScanType_Synchronous = "Synchronous";
        /// <summary>
        ///   Constant defining the spectral sub-setting for photomultiplier.
        /// </summary>
        public const string PhotomultiplierId = "PMT";
        /// <summary>
        ///   'PhotomultiplierId' setting meaning photomultiplier 1.
        /// </summary>
        public const string Photomultiplier_PMT1 = "PMT1";
        /// <summary>
        ///   'PhotomultiplierId' setting meaning photomultiplier 2.
        /// </summary>
        public const string Photomultiplier_PMT2 = "PMT2";
        #endregion constants

        #region fields
        /// <summary>
        /// Is a PMT Setting Allowed?
        /// </summary>
        private bool m_AllowPhotomultiplierSetting = true;
        /// <summary>
        ///   Backing store for '<see cref="ScanType"/>'.
        /// </summary>
        private string m_ScanType = string.Empty;
        /// <summary>
        /// Backing store for '<see cref="Photomultiplier"/>'.
        /// </summary>
        private string m_Photomultiplier = string.Empty;
        /// <summary>
        ///   Backing store for '<see cref="InvariantAdditionalSettings"/>'.
        /// </summary>
        private string m_InvariantAdditionalSettings = string.Empty;
        #endregion fields

        #region properties
        /// <summary>
        ///   Gets or sets the <see cref="ISpectralField.SpectrumType"/>.
        /// </summary>
        public string ScanType
        {
            get { return m_ScanType; }

            set
            {
                // The setters compare before assigning, so PropertyChanged fires only on a real
                // change. This is what ends the write-back loop between the control and the model.
                if (m_ScanType != value)
                {
                    m_ScanType = value;
                    OnPropertyChanged(PropertyScanType);
                }
            }
        }
        /// <summary>
        ///   Gets or sets the value of the photomultiplier
        /// </summary>
        public string Photomultiplier
        {
            get { return m_Photomultiplier; }
            set
            {
                if (m_Photomultiplier != value)
                {
                    m_Photomultiplier = value;
                    OnPropertyChanged(PropertyPhotomultiplier);
                }
            }
        }

        /// <summary>
        /// Is the selection of PMT allowed?
        /// </summary>
        public bool AllowPhotomultiplierSetting
        {
            get { return m_AllowPhotomultiplierSetting; }
            // Within this class, only the SpectralField setter changes this value.
            protected set
            {
                if (m_AllowPhotomultiplierSetting != value)
                {
                    m_AllowPhotomultiplierSetting = value;
                    OnPropertyChanged(PropertyAllowPhotomultiplierSetting);
                }
            }
        }
        /// <summary>
        ///   Gets or sets all additional filter settings.
        /// </summary>
        /// <remarks>
        ///   Filters are always using an the invariant settings. Thus
        ///   vale values in the object must be in the invariant <see cref="CultureInfo"/>.
        /// </remarks>
        public string InvariantAdditionalSettings
        {
            get { return m_InvariantAdditionalSettings; }
            set
            {
                if (m_InvariantAdditionalSettings != value)
                {
                    m_InvariantAdditionalSettings = value;
                    OnPropertyChanged(PropertyInvariantAdditionalSettings);
                }
            }
        }
        /// <summary>
        ///   <see cref="Data.ISpectralField"/> used to determine
        ///   if PMT setting is allowed.
        /// </summary>
        public ISpectralField SpectralField
        {
            get { return m_SpectralField; }
            set
            {
                // This is a reference comparison, so assigning the same field again does not
                // recompute the setting.
                if (m_SpectralField != value)
                {
                    m_SpectralField = value;
                    // m_SpectralField is assigned first because HasPhotomultiplierMetadata reads
                    // the member.
                    AllowPhotomultiplierSetting = HasPhotomultiplierMetadata(m_SpectralField);
                }
            }
        }

        /// <summary>
        /// Checks whether the <param name="field"></param> has information about the Photomultiplier.
        /// </summary>
        /// <param name="field">field to be checked</param>
        private bool HasPhotomultiplierMetadata(ISpectralField field)
        {
            // A null field allows the setting, so the photomultiplier choice stays enabled when no
            // data is attached.
            bool result = true;
            if (m_SpectralField != null)
            {
                var metadataItems = m_SpectralField.Metadata.StructuredSpectrumMetadata;
                // ShortName is compared with PMT using ordinal, case-sensitive Equals. The parsing
                // path, by contrast, matches ids case-insensitively.
                result = metadataItems.Any(item => item.ShortName.Equals(PhotomultiplierId));
            }
            return result;
        }
        #endregion properties

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Implementation of <see cref="INotifyPropertyChanged"/>.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local so that a handler removed between the null check
            // and the call cannot cause a call on null.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region methods
        /// <summary>
        ///   Creates a new <see cref="SpectrumFilter"/> from the current state.
        /// </summary>
        /// <returns>
        ///   a new, initialized <see cref="SpectrumFilter"/> instance.
        /// </returns>
        public SpectrumFilter CreateFilter()
        {
            // Items are added in this order: scan type, photomultiplier, then items parsed from
            // the extra-conditions text. An empty value means Any and is expressed by leaving the
            // item out.
            var items = new List<IMetadataItem>();

            AddIfNotEmpty(items, ScanTypeId, ScanType);
            AddIfNotEmpty(items, PhotomultiplierId, Photomultiplier);
            items.AddRange(CreateItems(InvariantAdditionalSettings));

            return new SpectrumFilter(items);
        }

        /// <summary>
        ///  Adds a metadata item to the list of items if the value is not empty.
        /// </summary>
        /// <param name="items">
        ///   the list of items.
        /// </param>
        /// <param name="name">
        ///   the item name.
        /// </param>
        /// <param name="value">
        ///   the expected item value. If this value is empty no item is added.
        /// </param>
        private void AddIfNotEmpty(List<IMetadataItem> items, string name, string value)
        {
            // Null and empty are both treated as Any, and no item is added for them.
            if (!string.IsNullOrEmpty(value))
            {
                items.Add(new MetadataItem(name, name, value));
            }
        }

        /// <summary>
        ///   Creates the items from the given description string.
        /// </summary>
        /// <param name="filterString">
        ///   the filter string.
        /// </param>
        /// <returns>
        ///   an enumerable over the metadata items required to create a 
        ///   <see cref="SpectrumFilter"/> equal to the given filter string.
        /// </returns>
        private IEnumerable<IMetadataItem> CreateItems(string filterString)
        {
            SpectrumFilter filter;
            // The text is parsed in the invariant culture whatever the UI culture is. Text that
            // fails to parse adds no items and raises no error.
            if (SpectrumFilter.TryParseDescription(filterString, CultureInfo.InvariantCulture, out filter))
            {
                return filter.FilterItems.Values;
            }
            return new IMetadataItem[0];
        }

        /// <summary>
        ///   Initializes the model to match the given text.
        /// </summary>
        /// <param name="filterString">
        ///   the filter text.
        /// </param>
        /// <param name="info">
        ///   specifies the format info.
        /// </param>
        /// <remarks>
        ///   If the filter text cannot be parsed the control will be cleared.
        /// </remarks>
        public void InitializeFrom(string filterString, CultureInfo info)
        {
            SpectrumFilter filter;
            // The result of the parse is ignored and the out value is passed on; a null filter
            // clears the model.
            SpectrumFilter.TryParseDescription(filterString, info, out filter);
            InitializeFrom(filter);
        }

        /// <summary>
        ///   Initializes the model to match the given filter.
        /// </summary>
        /// <param name="source">
        ///   the spectrum filter.
        /// </param>
        /// <remarks>
        ///   If the filter text cannot be parsed the control will be cleared.
        /// </remarks>
        public void InitializeFrom(SpectrumFilter source)
        {
            IEnumerable<IMetadataItem> filterItems = null;
            if (source != null)
            {
                filterItems = source.FilterItems.Values;
            }
            InitializeFrom(filterItems);
        }

        /// <summary>
        ///   Initializes the model to match the given filter as closely as possible
        ///   with this model available settings.
        /// </summary>
        /// <param name="items">
        ///   a enumerable over the metadata items specifying the settings to use.
        /// </param>
        /// <remarks>
        ///   Items not representable by this model will be placed in the additional
        ///   settings.
        ///   If the no items are specified, this is equivalent to calling <see cref="Clear()"/>.
        /// </remarks>
        public void InitializeFrom(IEnumerable<IMetadataItem> items)
        {
            // Clearing first makes every property that is absent from the items fall back to Any.
            // Each property raises PropertyChanged as it changes, so listeners can see the cleared
            // state before the new values arrive.
            Clear();
            // With null items the model stays cleared, and the extra-conditions text stays empty.
            if (items != null)
            {
                var unknownItems = new List<IMetadataItem>();
                foreach (IMetadataItem item in items)
                {
                    HandleItemForInitialization(unknownItems, item);
                }
                // The extra-conditions text is rebuilt from the items that have no matching
                // property. It therefore holds their invariant description rather than the
                // spelling of the input.
                InvariantAdditionalSettings = InvariantDescriptionOf(unknownItems);
            }
        }

        /// <summary>
        ///   Converts the given items into a <see cref="SpectrumFilter"/> and queries an
        ///   invariant description of this filter.
        /// </summary>
        /// <param name="items">
        ///   a list of filter items.
        /// </param>
        /// <returns>
        ///   the description of the filter created from the items.
        /// </returns>
        private static string InvariantDescriptionOf(List<IMetadataItem> items)
        {
            var filter = new SpectrumFilter(items);
            return filter.Description(CultureInfo.InvariantCulture);
        }

        /// <summary>
        ///   Puts all items that are not represented
        ///   by the specific properties of this model into the model's
        ///   <see cref="InvariantAdditionalSettings"/>.
        /// </summary>
        /// <param name="unknownItems">
        ///   the list of metadata items not represented by the 
        ///   specific properties.
        /// </param>
        /// <param name="item">
        ///   the item to check and initialize from.
        /// </param>
        private void HandleItemForInitialization(List<IMetadataItem> unknownItems, IMetadataItem item)
        {
            string name = item.ShortName;
            // Ids are matched without regard to case, so items named type or pmt are recognised
            // too.
            if (CaseInsensitiveEquals(name, ScanTypeId))
            {
                HandleScanTypeItem(unknownItems, item);
                return;
            }
            if (CaseInsensitiveEquals(name, PhotomultiplierId))
            {
                HandlePhotomultiplierItem(unknownItems, item);
                return;
            }
            unknownItems.Add(item);
        }

        /// <summary>
        ///   Initializes this model from the given active scan type metadata item.
        /// </summary>
        /// <param name="unknownItems">
        ///   metadata items that are not mapped to specific properties of this model.
        /// </param>
        /// <param name="item">
        ///   the metadata item to use for initialization.
        /// </param>
        private void HandleScanTypeItem(List<IMetadataItem> unknownItems, IMetadataItem item)
        {
            string value = item.StringValue;
            if (IsKnownScanType(value))
            {
                // The value is stored as spelled in the item, for example emission in lower case.
                // The radio buttons still match it because CheckRadioButtonWithTag ignores case.
                ScanType = value;
            }
            else
            {
                // An unknown value resets ScanType. With a Type item of Emission followed by one
                // of Foo, the property ends up empty and only the Foo item goes to the extra
                // conditions. With two known values, the last one wins.
                ScanType = string.Empty;
                unknownItems.Add(item);
            }
        }

        /// <summary>
        ///   Initializes this model from the given active photomultiplier metadata item.
        /// </summary>
        /// <param name="unknownItems">
        ///   metadata items that are not mapped to specific properties of this model.
        /// </param>
        /// <param name="item">
        ///   the metadata item to use for initialization.
        /// </param>
        private void HandlePhotomultiplierItem(List<IMetadataItem> unknownItems, IMetadataItem item)
        {
            string value = item.StringValue;
            if (IsKnownPhotomultiplier(value))
            {
                Photomultiplier = value;
            }
            else
            {
                // The same rule applies as for the scan type: an unrecognised value clears
                // Photomultiplier, and the item is kept among the extra conditions.
                Photomultiplier = string.Empty;
                unknownItems.Add(item);
            }
        }

        /// <summary>
        ///   Determines, if the specified value is a known scan type (invariably).
        /// </summary>
        /// <param name="value">
        ///   the value to check.
        /// </param>
        /// <returns>
        ///   <c>true</c> if the value is a known scan type, 
        ///   otherwise <c>false</c>.
        /// </returns>
        private static bool IsKnownScanType(string value)
        {
            return CaseInsensitiveEquals(value, ScanType_Emission)
                || CaseInsensitiveEquals(value, ScanType_Excitation)
                || CaseInsensitiveEquals(value, ScanType_Synchronous);
        }

        /// <summary>
        ///   Determines, if the specified value is a known photomultiplier (invariably).
        /// </summary>
        /// <param name="value">
        ///   the value to check.
        /// </param>
        /// <returns>
        ///   <c>true</c> if the value is a known photomultiplier, 
        ///   otherwise <c>false</c>.
        /// </returns>
        private static bool IsKnownPhotomultiplier(string value)
        {
            return CaseInsensitiveEquals(value, Photomultiplier_PMT1)
                || CaseInsensitiveEquals(value, Photomultiplier_PMT2);
        }

        /// <summary>
        ///   Determines, if the given strings are equal ignoring the case, and using
        ///   the current culture. The comparison is null-safe.
        /// </summary>
        /// <param name="a">
        ///   first string or <c>null</c>.
        /// </param>
        /// <param name="b">
        ///   second string or <c>null</c>.
        /// </param>
        /// <returns>
        ///   <c>true</c> if the strings are equal, <c>false</c> if not.
        /// </returns>
        public static bool CaseInsensitiveEquals(string a, string b)
        {
            // Two nulls compare equal, but null and the empty string do not, so a null value never
            // matches the Any tag.
            return string.Equals(a, b, System.StringComparison.CurrentCultureIgnoreCase);
        }
        #endregion methods

        #region environment
        /// <summary>
        ///   Clears this model.
        /// </summary>
        private void Clear()
        {
            // Each assignment notifies only if the value was not already empty.
            InvariantAdditionalSettings = string.Empty;
            Photomultiplier = string.Empty;
            ScanType = string.Empty;
        }
        #endregion environment

        #region fields
        /// <summary>
        ///   Backing store for '<see cref="SpectralField"/>'.
        /// </summary>
        private ISpectralField m_SpectralField;
        #endregion fields
    }
}
