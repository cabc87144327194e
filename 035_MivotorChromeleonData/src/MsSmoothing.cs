/*
 * Holds the MS smoothing settings of a processing method: a point count kept as a NumericValue and
 * an algorithm kept in an enum serialization adapter that starts as Disabled. Changing the
 * algorithm raises PropertyChanged. A change to the Value of the stored point-count object is
 * passed on as a nested change under the NumberOfPoints name. The same two settings are
 * serialized, hashed and written out as localized display properties, and the point count is
 * created with defaults the first time it is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The MS smoothing settings.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class MsSmoothing : IMsSmoothing
    {
        #region Members    
        /// <summary>
        /// Holds what Clone() returned for the last assigned value, not the assigned instance, and
        /// is created on first read by the NumberOfPoints getter.
        /// </summary>
        private NumericValue m_NumberOfPoints;

        /// <summary>
        /// The property name for the <see cref="NumberOfPoints"/>.
        /// </summary>
        public const string PropertyNumberOfPoints = nameof(NumberOfPoints);

        /// <summary>
        /// The property for the <see cref="UsedAlgorithm"/>
        /// </summary>
        public const string PropertyUsedAlgorithm = nameof(UsedAlgorithm);

        /// <summary>
        /// Serialized under the UsedAlgorithm name through this attribute, not in ReadFrom or
        /// WriteTo below.
        /// </summary>
        [CmDataMember(MemberName = PropertyUsedAlgorithm)]
        private readonly EnumSerializationAdapter<SmoothingAlgorithm> m_UsedAlgorithm = new EnumSerializationAdapter<SmoothingAlgorithm>(SmoothingAlgorithm.Disabled);

        #endregion

        #region Construction & Destruction
        
        /// <summary>
        /// Initializes a new instance of the <see cref="MsSmoothing"/> class.
        /// </summary>
        protected MsSmoothing()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MsSmoothing"/> class.
        /// </summary>
        /// <param name="processingMethod">The parent processing method.</param>
        public MsSmoothing(IProcessingMethod processingMethod)
        {
            Parent = processingMethod;
        }

        /// <summary>
        /// Sets Parent through the chained constructor, then copies both settings; the algorithm
        /// goes straight into the adapter, so no PropertyChanged is raised.
        /// </summary>
        internal MsSmoothing(IMsSmoothing other, IProcessingMethod processingMethod)
            :this(processingMethod)
        {
            NumberOfPoints    = other.NumberOfPoints;
            m_UsedAlgorithm.Value = other.UsedAlgorithm;
        }

        #endregion


        #region IMsSmoothing Members

        /// <summary>
        /// Gets or sets the number of points used for smoothing.
        /// </summary>
        public INumericValue NumberOfPoints
        {
            get
            {
                if (m_NumberOfPoints == null)
                {
                    // Goes through the setter so the default is cloned and subscribed like any
                    // assigned value; its type is built from the range 3 to 999 and the number 3.
                    NumberOfPoints = new NumericValue(
                        new TypeNumeric(
                            new Range<double>(3, 999),
                            3,
                            0,
                            string.Empty));
                }
                return m_NumberOfPoints;
            }
            set
            {
                // Compares references: passing back the instance the getter returned does nothing,
                // while any other instance replaces the current one, even with an equal value. The
                // setter itself raises no PropertyChanged.
                if (value != m_NumberOfPoints)
                {
                    if (m_NumberOfPoints != null)
                    {
                        // Unsubscribes from the old object so it stops forwarding changes once it
                        // is replaced.
                        m_NumberOfPoints.PropertyChanged -= OnNumberOfPointsChanged;
                    }
                    // A null value, or a clone that is not a NumericValue, leaves the field null,
                    // and the next get then builds the default again.
                    m_NumberOfPoints = value != null ? value.Clone() as NumericValue : null;

                    if (m_NumberOfPoints != null)
                    {
                        m_NumberOfPoints.PropertyChanged += OnNumberOfPointsChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or set the smoothing algorithm.
        /// </summary>
        public SmoothingAlgorithm UsedAlgorithm
        {
            get { return m_UsedAlgorithm.Value; }
            set
            {
                // Raises PropertyChanged only when the value actually differs, so setting Disabled
                // on a default instance stays silent.
                if (m_UsedAlgorithm.Value != value)
                {
                    m_UsedAlgorithm.Value = value;
                    NotifyPropertyChanged(PropertyUsedAlgorithm);
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Backing delegate for the explicit event accessors below.
        /// </summary>
        private PropertyChangedEventHandler m_PropertyChanged;    

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { m_PropertyChanged += value; }
            remove { m_PropertyChanged -= value; }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="args">The args.</param>
        protected virtual void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            // With no subscribers the delegate is null, and nothing is raised.
            m_PropertyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            // Both UsedAlgorithm changes and nested point-count changes are raised through this
            // class's virtual NotifyPropertyChanged methods.
            NotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        #endregion
 
        #region Private

        /// <summary>
        /// Gets or set the processing method, the smoothing belongs to.
        /// </summary>
        protected IProcessingMethod Parent
        {
            get; set;
        }

        /// <summary>
        /// Gets or set the processing method.
        /// </summary>
        internal IProcessingMethod ProcessingMethod
        {
            get { return Parent; }
        }

        /// <summary>
        /// Built on the first call to GetKnownTypes and reused after that.
        /// </summary>
        private static List<Type> s_KnownTypeList;

        /// <summary>
        /// Named by the KnownTypes string on the class attribute, and lists NumericValue so the
        /// point count can be read back as that type.
        /// </summary>
        static IEnumerable<Type> GetKnownTypes()
        {
            s_KnownTypeList = s_KnownTypeList ?? new List<Type>
            {
                typeof (NumericValue)                   
            };
            return s_KnownTypeList;
        }

        [ContextAwareHandler]
        private void OnNumberOfPointsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Value are passed on; any other property name from the point-count
            // object is dropped.
            if (e.PropertyName == nameof(INumericValue.Value))
            {
                // Report as recursive property.
                var args = new NestedPropertyChangedEventArgs(PropertyNumberOfPoints, sender, e);

                // Listeners receive the NumberOfPoints name together with the original sender and
                // args, and so see which inner property changed.
                NotifyPropertyChanged(args);
            }
        }
        #endregion

        #region ICmSerializable Members

        public void ReadFrom(ICmSerializationSource source)
        {
            // Assigns through the setter, so the object that was read is cloned and subscribed,
            // and the old one is unsubscribed.
            NumberOfPoints = source.ReadKnownObject<NumericValue>(PropertyNumberOfPoints, true);
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(PropertyNumberOfPoints, NumberOfPoints);
        }

        #endregion

        #region ICmFormattedSerializable Members

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Reading NumberOfPoints here creates the default point count if none is set yet.
            target.WriteProperty(ProcessingMethodResources.MsSmoothing_NumberOfPoints_DisplayName, NumberOfPoints.ToString());
            target.WriteProperty(
                ProcessingMethodResources.MsSmoothing_UsedAlgorithm_DisplayName,
                UsedAlgorithm.ToLocalizedString());
        }

        #endregion

        #region IHashable Members

        public void AddToHash(IHashWriter writer)
        {
            // Writes the point count before the algorithm; the hash depends on this order.
            writer.WriteDouble(NumberOfPoints.Value);
            writer.WriteEnum(m_UsedAlgorithm.Value);
        }

        #endregion

        #region ICmExtensibleDataObject Members

        /// <inheritdoc />
        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion

        #region ToString Members

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString() =>
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "MsSmoothing: {0} ({1})", UsedAlgorithm, NumberOfPoints);
        #endregion

    }
}
