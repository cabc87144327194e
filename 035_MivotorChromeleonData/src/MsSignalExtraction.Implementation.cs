using System;
using System.Collections.Generic;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Common.DataTypes;
    using Mivotor.Chromeleon.Data.Properties;
    using Mivotor.Chromeleon.RawData;
    using Mivotor.Common.Globalization;
    using Mivotor.Common.Serialization;
    using Mivotor.Common.Utilities;

    /// <summary>
    /// The extraction related to mass spectrum. It contains settings required to perform MS signal extraction.
    /// One of these structures are used for each channel of MS and includes the parameters chosen in the processing method.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    [CmDataContract]
    public partial class MsSignalExtraction : IMsSignalExtraction, INotifyPropertyChanged, ICmExtensibleDataObject,
                                              IHashable, ICloneable, ICmFormattedSerializable
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        private MsSignalExtraction()
        {
        }

        /// <summary>
        /// Initialize to the trace type and emtpy values for other settings
        /// </summary>
        /// <param name="traceType"></param>
        public MsSignalExtraction(MSTraceType traceType)
        {
            // Every public constructor leaves both lists non-null. MassDescription and the
            // saved-member getters rely on this.
            TraceType = traceType;
            MassRanges = new BindingList<IMsMassRange>();
            ProductMassRanges = new BindingList<IMsMassRange>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MsSignalExtraction"/> class.
        /// This will make a deep copy of the other IMsSignalExtraction.
        /// </summary>
        /// <param name="other"></param>
        public MsSignalExtraction(IMsSignalExtraction other)
        {
            TraceType = other.TraceType;
            AutoFilter = other.AutoFilter;
            FragmentMass = other.FragmentMass;
            IncludeReference = other.IncludeReference;

            // Take the IMS settings of the other on the presumption that the two are compatible
            MsSettings = (other as MsSignalExtraction)?.MsSettings;

            MassRanges = new BindingList<IMsMassRange>();

            if (other.MassRanges != null)
            {
                // The foreach casts each range to MsMassRange. A list holding another IMsMassRange
                // implementation throws InvalidCastException here.
                foreach (MsMassRange range in other.MassRanges)
                {
                    MsMassRange newRange = range.Clone() as MsMassRange;
                    // The clone takes this object's formatter, so its text follows this instance's
                    // precision, not the source's.
                    newRange.Formatter = FormatMassRange;
                    MassRanges.Add(newRange);
                }
            }

            ProductMassRanges = new BindingList<IMsMassRange>();

            if (other.ProductMassRanges != null)
            {
                foreach (MsMassRange range in other.ProductMassRanges)
                {
                    var newRange = range.Clone() as MsMassRange;
                    newRange.Formatter = FormatMassRange;
                    ProductMassRanges.Add(newRange);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MsSignalExtraction"/> class.
        /// </summary>
        /// <param name="other"></param>
        public MsSignalExtraction(IMSSignalExtractionParameters other)
        {
            TraceType = other.TraceType;
            AutoFilter = other.AutoFilter;
            FragmentMass = other.FragmentMass;
            IncludeReference = other.IncludeReference;

            MassRanges = new BindingList<IMsMassRange>();
            ProductMassRanges = new BindingList<IMsMassRange>();

            if (other.MassRanges != null)
            {
                var massRanges = other.MassRanges.Select(range => new MsMassRange(range)
                    { Formatter = FormatMassRange });

                // Ranges go to MassRanges only when the filter names a SIM scan. In every other
                // case, including an empty filter, they are treated as product ranges.
                if (!string.IsNullOrEmpty(AutoFilter) && AutoFilter.Contains(MsScanType.SIM))
                {
                    MassRanges.AddMany(massRanges);
                }
                else
                {
                    ProductMassRanges.AddMany(massRanges);
                }
            }
        }

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

        /// <summary>Clone an mschannel setting object</summary>
        /// <returns>Return a copy of the mschannel setting object</returns>
        public object Clone()
        {
            // Clone is a deep copy of the ranges, but MsSettings stays shared.
            return new MsSignalExtraction(this);
        }

        /// <summary>Add this mschannel setting object to a hash code</summary>
        /// <param name="writer">in encoder writers</param>
        public void AddToHash(IHashWriter writer)
        {
            writer.WriteEnum(TraceType);
            writer.WriteString(AutoFilter);
            writer.WriteDouble(FragmentMass);
            writer.WriteBool(IncludeReference);
            // Hashed unsorted, so ranges in a different order give a different hash.
            writer.WriteUnsorted(MassRanges);
            writer.WriteUnsorted(ProductMassRanges);
        }

        #region NotifyPropertyChanged implementation

            private void NotifyPropertyChanged(string propertyName)
            {
                // Raised through the lazily created manager, so changes made during construction
                // are handled even when no listener exists yet.
                PropertyChangeManager.RaiseEvent(propertyName, this);
            }

            private PropertyChangeManager PropertyChangeManager
            {
                get
                {
                    if (m_PropertyChangeManager == null)
                    {
                        m_PropertyChangeManager = new PropertyChangeManager();
                    }

                    return m_PropertyChangeManager;
                }
            }

            /// <summary>
            /// Event raised when property has changed.
            /// </summary>
            /// <exclude />
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { PropertyChangeManager.Add(value); }
                remove { PropertyChangeManager.Remove(value); }
            }

        #endregion

        /// <summary>
        /// Returns a display-friendly description of this object.
        /// </summary>
        /// <returns>User friendly string</returns>
        public override string ToString()
        {
            // Invariant culture keeps the output the same on every locale. Product ranges are left
            // out of this text.
            return string.Format(CultureInfo.InvariantCulture, "MSSignalExtraction: Type={0}, MR=[{1}], Filter={2}",
                                 TraceType, MassRanges.ToDelimitedString(), AutoFilter);
        }

        internal IMsSettings MsSettings { get; set; }

        private string FormatMassRange(double? value, FormatInfo formatInfo)
        {
            // The digit count is refreshed on every format call, because the MS settings can
            // change after ranges are created.
            UpdateMassRangeDigits();
            return m_MassRangeFormatter.Format(value, formatInfo);
        }

        private void UpdateMassRangeDigits()
        {
            if (MsSettings != null && MsSettings.MassPrecision != null)
            {
                if (MsSettings.MassPrecision.Value != null)
                {
                    // The precision is converted to int when assigned. When it changes, the cached
                    // description is dropped so it is rebuilt with the new digit count.
                    if (MsSettings.MassPrecision.Value != m_MassRangeFormatter.Digits)
                    {
                        m_MassRangeFormatter.Digits =
                                (int) MsSettings.MassPrecision.Value.Value;
                        m_MassDescription = null;
                    }
                }
            }
        }

        /// <summary>
        /// Write this object to the given target using the formatted serializer.
        /// </summary>
        /// <param name="target">Must not be null</param>
        protected virtual void WriteTo(ICmFormattedSerializationTarget target)
        {
            var anno = new GlobalizedPropertyAttributeInfo(this);

            target.WriteProperty(
                anno.GetPropertyAttributeValue(nameof(AutoFilter),
                    GlobalizedPropertyAttributeType.DisplayName), AutoFilter);

            target.WriteProperty(
                anno.GetPropertyAttributeValue(nameof(FragmentMass),
                    GlobalizedPropertyAttributeType.DisplayName), FragmentMass.ToString());

            target.WriteYesNo(
                anno.GetPropertyAttributeValue(nameof(IncludeReference),
                    GlobalizedPropertyAttributeType.DisplayName), IncludeReference);

            target.WriteProperty(
                anno.GetPropertyAttributeValue(nameof(MassRanges),
                    GlobalizedPropertyAttributeType.DisplayName), MassRanges.ToDelimitedString("|"));

            target.WriteProperty(
                anno.GetPropertyAttributeValue(nameof(ProductMassRanges),
                    GlobalizedPropertyAttributeType.DisplayName), ProductMassRanges.ToDelimitedString("|"));
        }

        /// <summary>
        /// Write this object to the given target using the formatted serializer.
        /// </summary>
        /// <param name="target">Must not be null</param>
        void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
        {
            WriteTo(target);
        }
    }
}
