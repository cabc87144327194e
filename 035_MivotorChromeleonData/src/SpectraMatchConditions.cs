using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>Specifies settings used in conjunction with component spectrum matching.</summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    public class SpectraMatchConditions : SpectraCompareConditions, ISpectraMatchConditions
    {
        /// <summary>The <c>Threshold</c> freestyle type name.</summary>
        public const string TypeThreshold = "TypeThreshold";

        /// <summary>The <c>Threshold</c> property name.</summary>
        public const string PropertyThreshold = "Threshold";
        #region private members
        /// <summary>
        /// Serialized through the data contract; the value's type and range come from the field
        /// collection resolved in the constructors and ApplyParent.
        /// </summary>
        [DataMember]
        private NumericValue m_Threshold;
        #endregion

        /// <summary>
        /// Parameterless constructor for deserialization only; m_Threshold stays null until
        /// ReadFrom or the data contract fills it.
        /// </summary>
        private SpectraMatchConditions()
        {
        }
        
        /// <summary>Constructor of a default data met condition set.</summary>
        /// <param name="componentList">List of components and peaks.</param>
        public SpectraMatchConditions(IComponentList componentList)
            : base(componentList)
        {
            string id = PropertyThreshold;
            IFieldCollection fields = null;
            if (componentList != null)
            {
                // The component list is cast to IPeakIdentificationList, so any list passed here
                // must also implement that interface or the cast throws.
                fields = componentList.FieldCollection;
                // With a component list the type is resolved under the component-level field id
                // and the list's field collection; without one it falls back to the plain property
                // name and no fields, so the defaults supply the type.
                id = "ReferenceSpectrumSettings_SpectraMatchConditions_Threshold";
            }
            var threshod = ProcessingMethod.GetChromelType(
                id, TypeThreshold, fields, SpectraCompareDefaults.Instance, false) as ITypeNumeric;
            m_Threshold = new NumericValue(threshod);

            EventNotificationHelper.HookEventNotification(PropertyThreshold, m_Threshold);
        }

        /// <summary>Constructor of a default data met condition set, without component list.</summary>
        /// <param name="processingMethod">Processing method.</param>
        public SpectraMatchConditions(IProcessingMethod processingMethod)
            : base(processingMethod)
        {
            IFieldCollection fields = null;
            if (processingMethod != null)
            {
                fields = processingMethod.GlobalFields;
            }
            var threshod = ProcessingMethod.GetChromelType(
                PropertyThreshold, TypeThreshold, fields, SpectraCompareDefaults.Instance, false) as ITypeNumeric;
            m_Threshold = new NumericValue(threshod);

            EventNotificationHelper.HookEventNotification(PropertyThreshold, m_Threshold);
        }
        #region ApplyParent/IsValid
        /// <inheritdoc />
        internal SpectraMatchConditions(SpectraMatchConditions other)
            : base(other)
        {
            // The threshold is cloned, not shared, so editing the copy's value or type leaves the
            // source instance untouched; the clone gets its own event hook.
            m_Threshold = other.Threshold.Clone() as NumericValue;
            EventNotificationHelper.HookEventNotification(PropertyThreshold, m_Threshold);
        }

        /// <summary>Gets a <see cref="Chromeleon.Common.DataTypes.NumericValue">NumericValue</see> that specifies
        /// the minimum spectrum identity threshold value.  Identity consists of comparing the subject spectrum with
        /// every library spectrum and generating a numerical 'distance' representing the similarity of the spectra.
        /// This <c>Threshold</c> value must be satisified for the comparison result to be considered a match.</summary>
        [GlobalizedProperty(DisplayNameId = "SpectraMatchConditions_Threshold_DisplayName", DescriptionId = "SpectraMatchConditions_Threshold_Description", ShortNameId = "SpectraMatchConditions_Threshold_ShortName")]
        public NumericValue Threshold
        {
            get { return m_Threshold; }
        }


        internal override void ApplyParent(IComponentList list, bool cloneTypes, bool checkValues)
        {
            base.ApplyParent(list, cloneTypes, checkValues);

            IFieldCollection fields = null;
            if (list != null)
            {
                fields = list.FieldCollection;
            }
            // The existing NumericValue is retyped in place rather than replaced, so its event
            // hook stays valid; checkValues is passed through so the caller decides whether the
            // held value is checked against the new type.
            m_Threshold.ChangeType(
                ProcessingMethod.GetChromelType(
                "ReferenceSpectrumSettings_SpectraMatchConditions_Threshold",
                TypeThreshold,
                    fields,
                    ComponentDefaults.Instance,
                    cloneTypes)
                as ITypeNumeric, true, checkValues);
        }

        internal override void ApplyParent(IProcessingMethod processingMethod, bool cloneTypes, bool checkValues)
        {
            base.ApplyParent(processingMethod, cloneTypes, checkValues);

            IFieldCollection fields = null;
            if (processingMethod != null)
            {
                fields = processingMethod.GlobalFields;
            }
            m_Threshold.ChangeType(
                ProcessingMethod.GetChromelType(
                PropertyThreshold,
                TypeThreshold,
                    fields, 
                    ComponentDefaults.Instance,
                    cloneTypes)
                as ITypeNumeric, true, checkValues);
        }

        internal override bool IsValid(IComponentList list)
        {
            if (!base.IsValid(list))
            {
                return false;
            }

            IFieldCollection fields = null;
            if (list != null)
            {
                fields = list.FieldCollection;
            }
            IType threshold = null;
            ParseResult threshold_result = null;
            // The type is resolved afresh with cloneTypes false, so validation checks against the
            // type currently defined by the fields, not the type held by m_Threshold.
            threshold = ProcessingMethod.GetChromelType(
                "ReferenceSpectrumSettings_SpectraMatchConditions_Threshold",
                    TypeThreshold,
                fields, 
                    SpectraCompareDefaults.Instance,
                    false);
            // The value is round-tripped through an invariant-culture string so the check does not
            // depend on the current culture's decimal separator.
            threshold_result = threshold.Validate(
                m_Threshold.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);
            // Any parse or range failure makes the whole condition set invalid; no partial result
            // is reported.
            if (!threshold_result.Success)
            {
                return false;
            }

            return true;
        }

        internal override bool IsValid(IProcessingMethod processingMethod)
        {
            if (!base.IsValid(processingMethod))
            {
                return false;
            }

            IFieldCollection fields = null;
            if (processingMethod != null)
            {
                fields = processingMethod.GlobalFields;
            }
            IType threshold = null;
            ParseResult threshold_result = null;
            // Same check as the component-list overload but keyed by the property name and the
            // method's global fields.
            threshold = ProcessingMethod.GetChromelType(
                PropertyThreshold,
                TypeThreshold,
                    fields, 
                    SpectraCompareDefaults.Instance,
                    false);
            threshold_result = threshold.Validate(
                m_Threshold.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);
            if (!threshold_result.Success)
            {
                return false;
            }

            return true;
        }
        #endregion
        #region Compare
        /// <summary>Compares the two instances of the SpectraMatchConditions with each other.
        /// See the <see cref="CompareDeep(ISpectraMatchConditions)">CompareDeep</see> method for a comparison that
        /// checks the references to the other objects.</summary>
        /// <param name="specMatchConditionsA">One instance of the SpectraMatchConditions.</param>
        /// <param name="specMatchConditionsB">Second instance of the SpectraMatchConditions.</param>
        /// <param name="compareDeep">Determines, if a deep comparison should be done, comparing all properties.</param>
        /// <returns>"true" if the SpectraMatchConditions instances are the same. "false" otherwise.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown if <paramref name="specMatchConditionsA">
        /// SpectraMatchConditions instance A</paramref> is <c>null</c>.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown if <paramref name="specMatchConditionsB">
        /// SpectraMatchConditions instance B</paramref> is <c>null</c>.</exception>
        public static bool CompareSpectraMatchConditions(
            SpectraMatchConditions specMatchConditionsA, 
            SpectraMatchConditions specMatchConditionsB, bool compareDeep)
        {
            if (specMatchConditionsA == null)
            {
                throw new ArgumentNullException("specMatchConditionsA");
            }
            if (specMatchConditionsB == null)
            {
                throw new ArgumentNullException("specMatchConditionsB");
            }

            // The inherited compare settings are checked first; a mismatch there returns false
            // without looking at the threshold.
            if (!SpectraCompareConditions.CompareSpectraCompareConditions(
                specMatchConditionsA, specMatchConditionsB, compareDeep))
            {
                return false;
            }

            // compareDeep is forwarded so the threshold comparison follows the same depth as the
            // base comparison.
            if (TypeSystemUtilities.CompareNumericValue(
                specMatchConditionsA.Threshold, specMatchConditionsB.Threshold, compareDeep))
            {
                return true;
            }

            return false;
        }
        #endregion
        /// <summary>
        /// Named by the KnownTypes entry on the data contract attribute, so renaming this method
        /// breaks serialization of the NumericValue member.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            // The list is built lazily without locking; concurrent first calls may each build a
            // list, and the last assignment wins with equal content.
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(NumericValue));
            }

            return m_KnownTypeList;
        }
        private static List<Type> m_KnownTypeList = null;

        #region ICmSerializable, ICmFormattedSerializable Members
        /// <summary>See <see cref="ICmSerializable.ReadFrom">ICmSerializable.ReadFrom</see>.</summary>
        /// <param name="source">See <see cref="ICmSerializable.ReadFrom">ICmSerializable.ReadFrom</see>.</param>
        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);

            // Runs after base.ReadFrom so the base class consumes its fields from the source
            // before this class reads the Threshold entry.
            EventNotificationHelper.UnhookEventNotification(m_Threshold);
            // ReadKnownObject replaces the instance, so the old value is unhooked first and the
            // new one hooked after; otherwise change events would keep firing from a value no
            // longer held, and the new one would raise none.
            m_Threshold = source.ReadKnownObject<NumericValue>(PropertyThreshold, true);
            EventNotificationHelper.HookEventNotification(PropertyThreshold, m_Threshold);
        }

        /// <summary>See <see cref="ICmSerializable.WriteTo(ICmSerializationTarget)">ICmSerializable.WriteTo</see>.</summary>
        /// <param name="target">See <see cref="ICmSerializable.WriteTo(ICmSerializationTarget)">ICmSerializable.WriteTo</see>.</param>
        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);

            target.WriteObject(PropertyThreshold, m_Threshold);
        }

        /// <summary>See <see cref="ICmFormattedSerializable">ICmFormattedSerializable</see>.</summary>
        /// <param name="target">See <see cref="ICmFormattedSerializable">ICmFormattedSerializable</see>.</param>
        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);

            // The display name comes from the globalized attribute on the Threshold property, so
            // formatted output shows the localized label rather than the raw property name.
            GlobalizedPropertyAttributeInfo attributeInfo
                = new GlobalizedPropertyAttributeInfo(typeof(SpectraMatchConditions));
            target.WriteProperty(
                attributeInfo.GetPropertyAttributeValue(PropertyThreshold, GlobalizedPropertyAttributeType.DisplayName),
                Threshold.ToString());
        }
        #endregion

        #region IHashable Members
        /// <summary>
        /// Adds the object's hashable data to the specified hash.
        /// </summary>
        /// <param name="writer">The hash to which the data should be added.</param>
        public override void AddToHash(IHashWriter writer)
        {
            base.AddToHash(writer);

            // UncheckedValue is hashed so the hash can be computed even when the value does not
            // pass its type's checks.
            writer.WriteDouble(this.Threshold.UncheckedValue);
        }
        #endregion
    }
}
