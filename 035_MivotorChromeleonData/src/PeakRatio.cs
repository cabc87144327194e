/*
 * Holds the peak-ratio settings of a processing method: an on/off flag, a target ratio, a window
 * width, a window type and an ion coelution time. Each NumericValue property is set through a
 * setter that subscribes to the value's own change events. Those events are re-raised as changes
 * of this object, through a lazily created PropertyChangeManager. Target and IonCoelution are also
 * forced onto the class's default numeric types. Data-contract serialization uses the attributed
 * members plus GetKnownTypes, and WriteTo emits a readable list of localized property names and
 * values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Globalization;
using static Mivotor.Common.PhysicalUnits;
using PhysicalUnits = Mivotor.Common.PhysicalUnits;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Brimerel.Chromeleon.SieveData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Implementation of <see cref="T:Mivotor.Chromeleon.Data.IPeakRatio" />
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [TypeConverter(typeof (PropertiesDeluxeTypeConverter))]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    public class PeakRatio : IPeakRatio, INotifyPropertyChanged, ICmFormattedSerializable
    {
        /// <summary>
        /// Shared template for IonCoelution, with a range of 0 to 0.1 in minutes; instances get
        /// clones of it, and the IonCoelution setter compares incoming types against it.
        /// </summary>
        private static TypeNumeric s_DefaultIonCoelutionType = new TypeNumeric(
            new Range<double>(0, 0.1), 0.01, 3, PhysicalUnits.GetNonLocalizedName(Unit.MinutesUnit));

        /// <summary>
        /// Shared template for Target, with a range of 0.01 to 1000000 in percent; the Target
        /// setter coerces incoming values to this type.
        /// </summary>
        private static TypeNumeric s_DefaultTargetType = new TypeNumeric(
            new Range<double>(0.01, 1000000), 50, 2, PhysicalUnits.GetNonLocalizedName(Unit.PercentUnit));

        /// <summary>
        /// Shared template for WindowWidth, with a range of 0 to 100 in percent; only the
        /// constructor uses it, because the WindowWidth setter does no type check.
        /// </summary>
        private static TypeNumeric s_DefaultWindowWidthType = new TypeNumeric(
            new Range<double>(0, 100), 20, 2, PhysicalUnits.GetNonLocalizedName(Unit.PercentUnit));

        /// <summary>
        ///     The backing field to <see cref="P:Mivotor.Chromeleon.Data.PeakRatio.PropertyChangeManager"/>
        /// </summary>
        private PropertyChangeManager m_PropertyChangeManager;

        /// <summary>
        /// Written only through Enabled, except in the copy constructor; the property carries the
        /// data-contract attribute, not this field.
        /// </summary>
        private bool m_Enabled = false;
        private NumericValue m_IonCoelution;
        private NumericValue m_Target;

        /// <summary>
        /// WindowType is persisted through this adapter field, since the WindowType property has no
        /// data-contract attribute; new instances start at AutoAlgorithm.
        /// </summary>
        [CmDataMember]
        private readonly EnumSerializationAdapter<WindowInterpretation> m_WindowType =
            new EnumSerializationAdapter<WindowInterpretation>(WindowInterpretation.AutoAlgorithm);

        private NumericValue m_WindowWidth;
        /// <summary>
        /// Static cache filled on the first GetKnownTypes call and returned by every later call.
        /// </summary>
        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Mivotor.Chromeleon.Data.PeakRatio"/> class.
        /// </summary>
        public PeakRatio()
        {
            // Call this to ensure the unit string are loaded. 
            PhysicalUnits.GetNonLocalizedName(Unit.PercentUnit);

            // Assigning through the setters rather than the fields makes each value's change
            // events forward to this object from the start; cloning the templates gives every
            // instance its own TypeNumeric.
            Target = new NumericValue(s_DefaultTargetType.Clone() as TypeNumeric);
            WindowWidth = new NumericValue(s_DefaultWindowWidthType.Clone() as TypeNumeric);
            IonCoelution = new NumericValue(s_DefaultIonCoelutionType.Clone() as TypeNumeric);
        }


        /// <summary>
        ///     Copy constructor
        /// </summary>
        /// <param name="other"> Source object </param>
        public PeakRatio(IPeakRatio other)
        {
            // Writes the field directly, so no Enabled change event is raised while copying.
            m_Enabled = other.Enabled;
            // The cloned values go through the setters, so they get the same type coercion and
            // event subscription as any later assignment; other.IonCoelution and the others must
            // be non-null.
            IonCoelution = other.IonCoelution.Clone() as NumericValue;
            Target = other.Target.Clone() as NumericValue;
            // Set on the adapter, so the copied window type is the one that gets serialized.
            m_WindowType.Value = other.WindowType;
            WindowWidth = other.WindowWidth.Clone() as NumericValue;
        }

        /// <summary>
        ///     For debugging
        /// </summary>
        /// <returns> A <see cref="T:System.String" />  </returns>
        public override string ToString()
        {
            // Uses the invariant culture and shows only the enabled state and Target, e.g.
            // "PeakRatio (Disabled): Target=…".
            return
                string.Format(CultureInfo.InvariantCulture, "PeakRatio ({0}): Target={1}",
                    Enabled ? "Enabled" : "Disabled", Target);
        }

        #region PeakRatio Properties

        /// <summary>
        ///     Gets or sets <see cref="IPeakRatio.Enabled" />
        ///     When true indicates that the ratio assigned to a peak should be calculated
        /// </summary>
        [CmDataMember]
        [GlobalizedProperty(DisplayNameId = "PeakRatio_Enabled_DisplayName",
            DescriptionId = "PeakRatio_Enabled_Description", ShortNameId = "PeakRatio_Enabled_ShortName")]
        public bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                // Setting the value already held raises no event.
                if (value != m_Enabled)
                {
                    m_Enabled = value;
                    NotifyPropertyChanged(PeakRatioPropertyNames.Enabled);
                }
            }
        }

        /// <summary>
        ///     Gets or sets <see cref="IPeakRatio.IonCoelution" />
        ///     When set, indicates the maximum allowable retention time difference between a peak and another peak that has
        ///     the same nominal m/z value but is produced when an ion is fragmented.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "PeakRatio_IonCoelution_DisplayName",
            DescriptionId = "PeakRatio_IonCoelution_Description", ShortNameId = "PeakRatio_IonCoelution_ShortName")]
        [CmDataMember]
        public NumericValue IonCoelution
        {
            get { return m_IonCoelution; }
            set
            {
                // If value compares equal to the current one under NumericValue's != operator,
                // nothing changes and no event fires; value must not be null, because its
                // ChromeleonType is read below.
                if (value != m_IonCoelution)
                {
                    if (m_IonCoelution != null)
                    {
                        // Detach from the old value first, so its later changes are no longer
                        // reported as changes of this object.
                        m_IonCoelution.PropertyChanged -= OnIonCoelutionPropertyChanged;
                    }

                    // A value already of the default coelution type is stored as given, and later
                    // changes to that object show up here.
                    if (value.ChromeleonType.Equals(s_DefaultIonCoelutionType))
                    {
                        m_IonCoelution = value;
                    }
                    else
                    {
                        // Any other type is replaced by a fresh default-typed value. The incoming
                        // text is copied over only if it validates against the default type; if it
                        // does not, the default value is kept. Either way, the caller's object is
                        // not the one stored.
                        m_IonCoelution = new NumericValue(s_DefaultIonCoelutionType.Clone() as TypeNumeric);
                        if (m_IonCoelution.Validate(value.ToString()).Success)
                        {
                            m_IonCoelution.Parse(value.ToString());
                        }
                    }
                    // Raised before the new value is subscribed, so listeners see the stored,
                    // possibly coerced, value.
                    NotifyPropertyChanged(PeakRatioPropertyNames.IonCoelution);
                    if (m_IonCoelution != null)
                    {
                        m_IonCoelution.PropertyChanged += OnIonCoelutionPropertyChanged;
                    }
                }
            }
        }

        private void OnIonCoelutionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes named "BindingValue" are not forwarded; every other property change of the
            // inner value is reported as an IonCoelution change.
            if (e.PropertyName != "BindingValue")
            {
                NotifyPropertyChanged(PeakRatioPropertyNames.IonCoelution);
            }
        }

        /// <summary>
        ///     Gets or sets <see cref="IPeakRatio.Target" />
        ///     Desired ratio of the analyte of interest to the reference peak
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "PeakRatio_Target_DisplayName",
            DescriptionId = "PeakRatio_Target_Description", ShortNameId = "PeakRatio_Target_ShortName")]
        [CmDataMember]
        public NumericValue Target
        {
            get { return m_Target; }
            set
            {
                // Same pattern as IonCoelution. Equal values are ignored, and a null value is not
                // accepted, because ChromeleonType is read.
                if (value != m_Target)
                {
                    if (m_Target != null)
                    {
                        m_Target.PropertyChanged -= OnTargetPropertyChanged;
                    }

                    if (value.ChromeleonType.Equals(s_DefaultTargetType))
                    {
                        m_Target = value;
                    }
                    else
                    {
                        // A value of another type is rebuilt on the default target type and takes
                        // the incoming text only if it validates, e.g. text outside 0.01–1000000
                        // leaves the default in place.
                        m_Target = new NumericValue(s_DefaultTargetType.Clone() as TypeNumeric);
                        if (m_Target.Validate(value.ToString()).Success)
                        {
                            m_Target.Parse(value.ToString());
                        }
                    }

                    NotifyPropertyChanged(PeakRatioPropertyNames.Target);
                    if (m_Target != null)
                    {
                        m_Target.PropertyChanged += OnTargetPropertyChanged;
                    }
                }
            }
        }

        private void OnTargetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Filters "BindingValue" in the same way as the other value handlers.
            if (e.PropertyName != "BindingValue")
            {
                NotifyPropertyChanged(PeakRatioPropertyNames.Target);
            }
        }

        /// <summary>
        ///     Gets or sets <see cref="IPeakRatio.WindowType" />
        ///     Interpretation of the analyte of interest peaks
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "PeakRatio_WindowType_DisplayName",
            DescriptionId = "PeakRatio_WindowType_Description", ShortNameId = "PeakRatio_WindowType_ShortName")]
        public WindowInterpretation WindowType
        {
            get { return m_WindowType.Value; }
            set
            {
                // Compares with the adapter's current value, so assigning the current window type
                // raises nothing.
                if (value != m_WindowType.Value)
                {
                    m_WindowType.Value = value;
                    NotifyPropertyChanged(PeakRatioPropertyNames.WindowType);
                }
            }
        }

        /// <summary>
        ///     Gets or sets <see cref="IPeakRatio.WindowWidth" />
        ///     Maximum allowable percentage difference from the desired target ratio for
        ///     the analyte of interest, divided by 100.
        /// </summary>
        [CmDataMember]
        [GlobalizedProperty(DisplayNameId = "PeakRatio_WindowWidth_DisplayName",
            DescriptionId = "PeakRatio_WindowWidth_Description", ShortNameId = "PeakRatio_WindowWidth_ShortName")]
        public NumericValue WindowWidth
        {
            get { return m_WindowWidth; }
            set
            {
                // Unlike Target and IonCoelution, no type coercion is done here. The given object,
                // even null, is stored as is, and is subscribed only when it is non-null.
                if (value != m_WindowWidth)
                {
                    if (m_WindowWidth != null)
                    {
                        m_WindowWidth.PropertyChanged -= OnWindowWidthPropertyChanged;
                    }
                    m_WindowWidth = value;
                    NotifyPropertyChanged(PeakRatioPropertyNames.WindowWidth);
                    if (m_WindowWidth != null)
                    {
                        m_WindowWidth.PropertyChanged += OnWindowWidthPropertyChanged;
                    }
                }
            }
        }

        private void OnWindowWidthPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards every inner change except "BindingValue" as a WindowWidth change.
            if (e.PropertyName != "BindingValue")
            {
                NotifyPropertyChanged(PeakRatioPropertyNames.WindowWidth);
            }
        }

        /// <summary>
        /// Named in the CmDataContract attribute on the class, and supplies the two extra types the
        /// serializer must know: WindowInterpretation and NumericValue.
        /// </summary>
        protected static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof (WindowInterpretation));
                m_KnownTypeList.Add(typeof(NumericValue));
            }
            return m_KnownTypeList;

        }
        #endregion PeakRatio Properties

        #region INotifyPropertyChanged 

        /// <summary>
        /// Created on first use, by the first subscription or the first notification, and then
        /// reused for the life of the object.
        /// </summary>
        protected PropertyChangeManager PropertyChangeManager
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

        protected void NotifyPropertyChanged(string propertyName)
        {
            // Passes this object as the sender, so listeners of the forwarded inner-value changes
            // see the PeakRatio, not the NumericValue.
            PropertyChangeManager.RaiseEvent(propertyName, this);
        }

        /// <summary>
        ///     Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are stored in the manager rather than in a field-like event, so add, remove
            // and raise all go through the same object.
            add { PropertyChangeManager.Add(value); }
            remove { PropertyChangeManager.Remove(value); }
        }
        #endregion INotifyPropertyChanged

        #region ICmFormattedSerializable   
        /// <summary>
        /// Serializes the object to the formatted serialization target.
        /// </summary>
        /// <param name="target">The target to be used for serializing.</param>
        protected virtual void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Labels come from the GlobalizedProperty attributes, so the output uses each
            // property's localized name rather than its code name.
            GlobalizedPropertyAttributeInfo info = new GlobalizedPropertyAttributeInfo(this);
            // Enabled is written as a yes/no entry; the other four properties are written as their
            // ToString text, always in this order.
            target.WriteYesNo(info.GetPropertyAttributeValue("Enabled", GlobalizedPropertyAttributeType.LocalizedName), Enabled);
            target.WriteProperty(info.GetPropertyAttributeValue("Target", GlobalizedPropertyAttributeType.LocalizedName), Target.ToString());
            target.WriteProperty(info.GetPropertyAttributeValue("WindowType", GlobalizedPropertyAttributeType.LocalizedName), WindowType.ToString());
            target.WriteProperty(info.GetPropertyAttributeValue("WindowWidth", GlobalizedPropertyAttributeType.LocalizedName), WindowWidth.ToString());
            target.WriteProperty(info.GetPropertyAttributeValue("IonCoelution", GlobalizedPropertyAttributeType.LocalizedName), IonCoelution.ToString());
        }
        #endregion

        #region ICmFormattedSerializable Members

        /// <summary>
        /// The explicit interface member only forwards to the protected virtual WriteTo, so derived
        /// classes can change the output by overriding that method.
        /// </summary>
        void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
        {
            WriteTo(target);
        }
        #endregion ICmFormattedSerializable Members

    }
}
