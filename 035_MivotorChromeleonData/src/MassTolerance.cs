/*
 * Holds a mass tolerance setting: an enabled flag, a unit and a NumericValue tolerance whose own
 * changes are re-raised as a nested Tolerance notification. The public constructor creates a
 * tolerance in the range 0.1–50000, the copy constructor takes another's values, and the protected
 * one leaves the tolerance null for ReadFrom to fill. Subscribe and Unsubscribe bracket every
 * replacement of the tolerance object. The two WriteTo methods persist and report the values, and
 * AddToHash feeds flag, unit and tolerance into a hash.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class MassTolerance : IMassTolerance
    {

        #region private types, fields, constants

        /// <summary>
        /// Property names used in notifications; IsEnabled and Unit are also data members under the
        /// same names.
        /// </summary>
        public const string PropertyIsEnabled = "IsEnabled";
        [CmDataMember(MemberName = "IsEnabled")]
        private bool m_IsEnabled;

        public const string PropertyTolerance = "Tolerance";
        /// <summary>
        /// ReadFrom replaces this object, so callers holding the old one stop seeing updates.
        /// </summary>
        private NumericValue m_Tolerance;

        public const string PropertyUnit = "Unit";
        [CmDataMember(MemberName = "Unit")]
        private readonly EnumSerializationAdapter<MassToleranceUnit> m_Unit = new EnumSerializationAdapter<MassToleranceUnit>(default(MassToleranceUnit));

        private PropertyChangedEventHandler m_PropertyChanged;
        
        #endregion


        #region constructors, destructors, instance initialization

        /// <summary>
        /// Filled lazily by GetKnownTypes and shared across instances.
        /// </summary>
        static List<Type> s_KnownTypeList;

        /// <summary>
        /// This constructor is used by the serializer.
        /// </summary>
        protected MassTolerance() { }

        public MassTolerance(IProcessingMethod processingMethod)
        {
            Parent = processingMethod;
            // The tolerance is bounded from 0.1 to 50000; IsEnabled starts false and Unit starts
            // at the enum default.
            m_Tolerance = new NumericValue(new TypeNumeric(new Mivotor.Chromeleon.Common.DataTypes.Range<double>(0.1, 50000), 500, 1, "", false, false));

            Subscribe();
        }

        internal MassTolerance(IMassTolerance other, IProcessingMethod processingMethod)
        {
            Parent = processingMethod;

            m_IsEnabled = other.IsEnabled;
            m_Unit.Value = other.Unit;
            // Uses the Clone() result, so this instance hooks its own object rather than the
            // other's.
            m_Tolerance = other.Tolerance.Clone() as NumericValue;

            Subscribe();
        }
        #endregion


        #region event handling


        /// <summary>
        /// The null check covers the serializer constructor, where no tolerance exists until
        /// ReadFrom runs.
        /// </summary>
        private void Subscribe()
        {
            if (m_Tolerance != null)
            {
                m_Tolerance.PropertyChanged += OnTolerancePropertyChanged;
            }
        }

        private void Unsubscribe()
        {
            if (m_Tolerance != null)
            {
                m_Tolerance.PropertyChanged -= OnTolerancePropertyChanged;
            }
        }

        /// <summary>
        /// Every change on the tolerance object goes out under the name Tolerance, with the
        /// original args nested inside.
        /// </summary>
        private void OnTolerancePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var args = new NestedPropertyChangedEventArgs(PropertyTolerance, sender, e);
            NotifyPropertyChanged(args);
        }

         

        #endregion



        protected IProcessingMethod Parent
        {
            get;
            set;
        }



        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Synchronized locks on this instance, so concurrent add and remove calls don't lose a
            // handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_PropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(m_PropertyChanged, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_PropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(m_PropertyChanged, value); }
        }
        protected virtual void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            if (m_PropertyChanged != null)
            {
                m_PropertyChanged(this, args);
            }
        }

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            if (m_PropertyChanged != null)
            {
                m_PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region ICmExtensibleDataObject Members
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof (NumericValue)
                };
            }
            return s_KnownTypeList;
        }
        #endregion

        #region IMassTolerance Members
        public bool IsEnabled
        {
            get { return m_IsEnabled; }
            set
            {
                if (m_IsEnabled != value)
                {
                    m_IsEnabled = value;
                    NotifyPropertyChanged(PropertyIsEnabled);
                }
            }
        }

        public INumericValue Tolerance
        {
            get { return m_Tolerance; }
        }

        public MassToleranceUnit Unit
        {
            get
            {
                return m_Unit.Value;
            }
            set
            {
                if (m_Unit.Value != value)
                {
                    m_Unit.Value = value;
                    NotifyPropertyChanged(PropertyUnit);
                }
            }
        }

        #endregion

        #region ICmSerializable Members

        /// <summary>
        /// Unsubscribe must come before the field is replaced, so the old object stops forwarding
        /// into this one; Subscribe then hooks the new object.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            Unsubscribe();
            m_Tolerance = source.ReadKnownObject<NumericValue>(PropertyTolerance, true);
            Subscribe();
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(PropertyTolerance, m_Tolerance);
        }


        #endregion

        #region ICmFormattedSerializable Members

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // IsEnabled is written as an invariant True/False string, while Unit uses localized
            // text.
            target.WriteProperty(ProcessingMethodResources.MassTolerance_IsEnabled_DisplayName, IsEnabled.ToString(CultureInfo.InvariantCulture));
            target.WriteProperty(ProcessingMethodResources.MassTolerance_Tolerance_DisplayName, Tolerance.ToString());
            target.WriteProperty(ProcessingMethodResources.MassTolerance_Unit_DisplayName, Unit.ToLocalizedString());
        }

        #endregion

        #region IHashable members

        /// <summary>
        /// Writes flag, unit and value in a fixed order; reordering these calls changes the hash.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            writer.WriteBool(m_IsEnabled);
            writer.WriteEnum(m_Unit.Value);
            writer.WriteDouble(m_Tolerance.Value);
        }

        #endregion

        #region ICmExtensibleDataObject members

        public Mivotor.Common.Serialization.CmExtensionDataObject ExtensionData { get; set; }

        #endregion
    }
}
