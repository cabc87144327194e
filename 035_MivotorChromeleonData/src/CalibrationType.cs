/*
 * Represents how the amounts of a peak identification are calibrated, as a value that can be
 * edited and bound: a mode, curve settings, a polynomial order, four manual coefficients and an
 * optional reference to another component. Setters go through SetField, and changes of the numeric
 * values arrive through the notification helper; both raise a change for the property and for
 * BindingValue. ToString gives the text form and TryParse reads it back into a copy, which Parse
 * and CancelEdit copy over this object through IUpdatableObject.Update. The reference component is
 * stored and hashed by its copied id and found again lazily in the parent's component list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The calibration function of a peak identification: how its amounts are computed (from its
    /// standards, from coefficients set by hand, from another component's calibration, or not at
    /// all), the curve fitted through the standards (linear, quadratic, ... of a base function of the
    /// response), the weights of the points and how the curve runs at the origin. Shown as one text,
    /// e.g. "Linear, With Offset, 1/Amount".
    /// </summary>
    [CmDataContract]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    public class CalibrationType : ICalibrationType, IUpdatableObject, ICmSerializable, IHashable
    {
        public const string PropertyMode = "Mode";
        public const string PropertyCurveFitType = "CurveFitType";
        public const string PropertyBaseFunction = "BaseFunction";
        public const string PropertyPolynomOrder = "PolynomOrder";
        public const string PropertyWeight = "Weight";
        public const string PropertyZeroType = "ZeroType";
        public const string PropertyAverageAllResponseValues = "AverageAllResponseValues";
        public const string PropertyManualC0 = "ManualC0";
        public const string PropertyManualC1 = "ManualC1";
        public const string PropertyManualC2 = "ManualC2";
        public const string PropertyManualC3 = "ManualC3";
        public const string PropertyCalibrationComponent = "CalibrationComponent";
        public const string PropertyBindingValue = "BindingValue";
        /// <summary>
        /// This is private because the reference component is stored only by its copied id, under
        /// this name.
        /// </summary>
        private const string PropertyCalibrationComponentCopiedId = "CalibrationComponentCopiedId";
        private const string Separator = ", ";

        private readonly GenericChromeleonType<CalibrationType> m_ChromelType;
        /// <summary>
        /// The helper forwards changes of the numeric values to OnValuePropertyChanged. It is
        /// unhooked while those values are replaced and hooked again afterwards.
        /// </summary>
        private readonly PropertyEventNotificationHelper m_EventNotificationHelper;

        private CalibrationComputeMode m_Mode = CalibrationComputeMode.Automatic;
        private CurveFitType m_CurveFitType = CurveFitType.Linear;
        private CalibrationBaseFunction m_BaseFunction = CalibrationBaseFunction.Identity;
        private CalibrationWeight m_Weight = CalibrationWeight.NoWeight;
        private CalibrationZeroType m_ZeroType = CalibrationZeroType.IgnoreOrigin;
        private bool m_AverageAllResponseValues;
        private NumericValue m_PolynomOrder;
        private NumericValue m_ManualC0;
        private NumericValue m_ManualC1;
        private NumericValue m_ManualC2;
        private NumericValue m_ManualC3;
        /// <summary>
        /// This is the resolved component, cached; it stays null until the getter resolves it from
        /// the copied id.
        /// </summary>
        private IComponent m_CalibrationComponent;
        /// <summary>
        /// The copied id is kept even while the component is unresolved, so storing, hashing and
        /// comparing work without the component list.
        /// </summary>
        private Guid m_CalibrationComponentCopiedId;
        private IPeakIdentification m_Parent;
        private FormatInfo m_FormatInfo = new NumericFormatInfo();
        /// <summary>
        /// BeginEdit stores a snapshot here, and CancelEdit restores it.
        /// </summary>
        private CalibrationType m_Backup;
        /// <summary>
        /// Update clears this flag so the many settings it copies raise one BindingValue change at
        /// the end rather than one each.
        /// </summary>
        private bool m_FireBindingValueChanged = true;

        /// <summary>A linear calibration through the standards (for reading stored data).</summary>
        private CalibrationType()
        {
            m_ChromelType = new GenericChromeleonType<CalibrationType>(this, false, false);
            m_EventNotificationHelper = new PropertyEventNotificationHelper(this);
            m_EventNotificationHelper.PropertyChanged += OnValuePropertyChanged;
            // With no field collection, the values get their types from the defaults; the order
            // starts at 1.
            CreateValues(null);
        }

        /// <summary>A linear calibration of the peak identification, with the types of the list's fields.</summary>
        internal CalibrationType(IPeakIdentification parent, IFieldCollection fieldCollection)
            : this()
        {
            m_Parent = parent;
            // The values are built a second time, now with the types the list's fields give,
            // replacing those made by this().
            CreateValues(fieldCollection);
        }

        /// <summary>A linear calibration of the peak identification (067's workbook import describes an imported curve by it).</summary>
        public CalibrationType(IPeakIdentification parent)
            : this()
        {
            m_Parent = parent;
        }

        /// <summary>A copy of the calibration for the peak identification.</summary>
        internal CalibrationType(CalibrationType other, IPeakIdentification parent)
            : this()
        {
            m_Parent = parent;
            // Numeric values are cloned, so the copy edits its own coefficients.
            m_PolynomOrder = other.m_PolynomOrder.Clone() as NumericValue;
            m_ManualC0 = other.m_ManualC0.Clone() as NumericValue;
            m_ManualC1 = other.m_ManualC1.Clone() as NumericValue;
            m_ManualC2 = other.m_ManualC2.Clone() as NumericValue;
            m_ManualC3 = other.m_ManualC3.Clone() as NumericValue;
            CopySettings(other);
            ReadOnly = other.ReadOnly;
            // Notifications are hooked again after the values are replaced, as CreateValues and
            // ReadFrom also do.
            m_EventNotificationHelper.HookEventNotifications();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [GlobalizedProperty(DisplayNameId = "CalibrationType_Mode_DisplayName", DescriptionId = "CalibrationType_Mode_Description")]
        public CalibrationComputeMode Mode
        {
            get { return m_Mode; }
            set { SetField(ref m_Mode, value, PropertyMode); }
        }

        [GlobalizedProperty(DisplayNameId = "CalibrationType_CurveFitType_DisplayName", DescriptionId = "CalibrationType_CurveFitType_Description")]
        public CurveFitType CurveFitType
        {
            get { return m_CurveFitType; }
            set { SetField(ref m_CurveFitType, value, PropertyCurveFitType); }
        }

        [GlobalizedProperty(DisplayNameId = "CalibrationType_BaseFunction_DisplayName", DescriptionId = "CalibrationType_BaseFunction_Description")]
        public CalibrationBaseFunction BaseFunction
        {
            get { return m_BaseFunction; }
            set { SetField(ref m_BaseFunction, value, PropertyBaseFunction); }
        }

        /// <summary>The highest order of the polynomial (0 to 3).</summary>
        [GlobalizedProperty(DisplayNameId = "CalibrationType_PolynomOrder_DisplayName", DescriptionId = "CalibrationType_PolynomOrder_Description")]
        public NumericValue PolynomOrder
        {
            get { return m_PolynomOrder; }
        }

        [GlobalizedProperty(DisplayNameId = "CalibrationType_Weight_DisplayName", DescriptionId = "CalibrationType_Weight_Description")]
        public CalibrationWeight Weight
        {
            get { return m_Weight; }
            set { SetField(ref m_Weight, value, PropertyWeight); }
        }

        [GlobalizedProperty(DisplayNameId = "CalibrationType_ZeroType_DisplayName", DescriptionId = "CalibrationType_ZeroType_Description")]
        public CalibrationZeroType ZeroType
        {
            get { return m_ZeroType; }
            set { SetField(ref m_ZeroType, value, PropertyZeroType); }
        }

        [GlobalizedProperty(DisplayNameId = "CalibrationType_AverageAllResponseValues_DisplayName", DescriptionId = "CalibrationType_AverageAllResponseValues_Description")]
        public bool AverageAllResponseValues
        {
            get { return m_AverageAllResponseValues; }
            set { SetField(ref m_AverageAllResponseValues, value, PropertyAverageAllResponseValues); }
        }

        [GlobalizedProperty(DisplayNameId = "CalibrationType_ManualC0_DisplayName", DescriptionId = "CalibrationType_ManualC0_Description", ShortNameId = "CalibrationType_ManualC0_ShortName")]
        public NumericValue ManualC0
        {
            get { return m_ManualC0; }
        }

        [GlobalizedProperty(DisplayNameId = "CalibrationType_ManualC1_DisplayName", DescriptionId = "CalibrationType_ManualC1_Description", ShortNameId = "CalibrationType_ManualC1_ShortName")]
        public NumericValue ManualC1
        {
            get { return m_ManualC1; }
        }

        [GlobalizedProperty(DisplayNameId = "CalibrationType_ManualC2_DisplayName", DescriptionId = "CalibrationType_ManualC2_Description", ShortNameId = "CalibrationType_ManualC2_ShortName")]
        public NumericValue ManualC2
        {
            get { return m_ManualC2; }
        }

        [GlobalizedProperty(DisplayNameId = "CalibrationType_ManualC3_DisplayName", DescriptionId = "CalibrationType_ManualC3_Description", ShortNameId = "CalibrationType_ManualC3_ShortName")]
        public NumericValue ManualC3
        {
            get { return m_ManualC3; }
        }

        /// <summary>
        /// The component whose calibration is used (mode <see cref="CalibrationComputeMode.UseCalibrationOfOtherComponent"/>);
        /// a component read from storage is found in the parent's list by its copied id.
        /// </summary>
        [Browsable(false)]
        public IComponent CalibrationComponent
        {
            get
            {
                // The component is resolved lazily, because data read from storage has only the
                // copied id. If no component in the list matches, null is returned and the lookup
                // is tried again on the next get.
                if (m_CalibrationComponent == null && m_CalibrationComponentCopiedId != Guid.Empty)
                {
                    m_CalibrationComponent = ComponentsOfList().FirstOrDefault(c => c.CopiedId == m_CalibrationComponentCopiedId);
                }
                return m_CalibrationComponent;
            }
            set
            {
                // Changes are detected by reference. Setting a component also updates the copied
                // id, and setting null clears both.
                if (!ReferenceEquals(m_CalibrationComponent, value))
                {
                    m_CalibrationComponent = value;
                    m_CalibrationComponentCopiedId = value == null ? Guid.Empty : value.CopiedId;
                    NotifyPropertyChanged(PropertyCalibrationComponent);
                    NotifyPropertyChanged(PropertyBindingValue);
                }
            }
        }

        [Browsable(false)]
        public IPeakIdentification Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        /// <summary>Whether the calibration is shown but not edited.</summary>
        public bool ReadOnly { get; set; }

        public IType ChromeleonType
        {
            get { return m_ChromelType; }
        }

        public FormatInfo DefaultFormatInfo
        {
            get { return m_FormatInfo; }
            set { m_FormatInfo = value; }
        }

        /// <summary>
        /// A format provider set through the interface is converted to a FormatInfo.
        /// </summary>
        IFormatProvider IValue.DefaultFormatInfo { get { return DefaultFormatInfo; } set { DefaultFormatInfo = FormatInfo.From(value); } }

        [Bindable(true)]
        public string BindingValue
        {
            get { return ToString(); }
            // Setting the text parses it with the default format, and invalid text throws
            // ParseException from Parse.
            set { Parse(value, DefaultFormatInfo); }
        }

        /// <summary>The components of the parent's list that can calibrate the parent: the others that are calibrated themselves.</summary>
        public IList<IComponent> GetAvailableCalibrationComponents()
        {
            // The parent itself, and components that take another's calibration, are left out, so
            // references never chain. With no parent, or a parent outside a component list, the
            // result is empty.
            return ComponentsOfList()
                .Where(c => !ReferenceEquals(c, m_Parent) && c.CalibrationType.Mode != CalibrationComputeMode.UseCalibrationOfOtherComponent)
                .ToList();
        }

        public override string ToString()
        {
            return ToString(DefaultFormatInfo);
        }

        /// <summary>
        /// The text of the calibration: the mode where it is not computed from the standards (with the
        /// coefficients or the component), otherwise the curve, the origin, the weight and averaging.
        /// </summary>
        public string ToString(FormatInfo formatInfo)
        {
            var parts = new List<string>();
            switch (Mode)
            {
                case CalibrationComputeMode.NoCalibration:
                    parts.Add(CellValueResources.CalibrationType_ModeNoCalibration);
                    break;
                case CalibrationComputeMode.Manual:
                    parts.Add(CellValueResources.CalibrationType_ModeManual);
                    // Only coefficients that have a value are listed, starting from C0.
                    foreach (NumericValue coefficient in new[] { m_ManualC0, m_ManualC1, m_ManualC2, m_ManualC3 })
                    {
                        if (coefficient.Value.HasValue)
                        {
                            parts.Add(coefficient.ToString(formatInfo));
                        }
                    }
                    break;
                case CalibrationComputeMode.UseCalibrationOfOtherComponent:
                    parts.Add(CellValueResources.CalibrationType_ModeUseComponent);
                    if (CalibrationComponent != null)
                    {
                        parts.Add(CalibrationComponent.Name.ToString());
                    }
                    break;
                default:
                    // The base function's text is put directly in front of the curve's text, then
                    // the origin text follows as its own part.
                    parts.Add(BaseFunctionText(BaseFunction) + CurveText(CurveFitType));
                    parts.Add(ZeroText(ZeroType));
                    // Neither no weight nor the unknown value appears in the text.
                    if (Weight != CalibrationWeight.NoWeight && Weight != CalibrationWeight.UnknownEnumValue)
                    {
                        parts.Add(WeightText(Weight));
                    }
                    if (AverageAllResponseValues)
                    {
                        parts.Add(CellValueResources.CalibrationType_AverageValues);
                    }
                    break;
            }
            // Empty parts, such as an empty resource text, are dropped, so separators never
            // double.
            return string.Join(Separator, parts.Where(p => !string.IsNullOrEmpty(p)));
        }

        public ParseResult Validate(string text)
        {
            CalibrationType parsed;
            // Validation parses into a throwaway copy and leaves this object unchanged.
            return TryParse(text, DefaultFormatInfo, out parsed);
        }

        /// <summary>Takes over the calibration the text gives; throws <see cref="ParseException"/> for a text that is none.</summary>
        public void Parse(string text, FormatInfo formatInfo)
        {
            CalibrationType parsed;
            ParseResult result = TryParse(text, formatInfo, out parsed);
            if (!result.Success)
            {
                throw new ParseException(result);
            }
            ((IUpdatableObject)this).Update(parsed);
        }

        public void Parse(string text)
        {
            Parse(text, DefaultFormatInfo);
        }

        public int CompareTo(object obj)
        {
            var other = obj as ICalibrationType;
            if (other == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidIValue, obj == null ? "null" : obj.GetType().ToString()));
            }
            // Calibrations are ordered by their text form under the current culture, not by their
            // settings.
            return string.Compare(ToString(), other.ToString(), StringComparison.CurrentCulture);
        }

        /// <summary>Whether two calibrations are the same (with their parents, and deep with the types of their values).</summary>
        public static bool CompareCalibrationType(CalibrationType calibrationA, CalibrationType calibrationB, bool compareParent, bool compareDeep)
        {
            if (calibrationA == null || calibrationB == null)
            {
                // Two nulls are equal; a single null is not.
                return calibrationA == null && calibrationB == null;
            }
            if (compareParent && !ReferenceEquals(calibrationA.Parent, calibrationB.Parent))
            {
                return false;
            }
            // The reference is compared by stored copied id, so an unresolved and a resolved
            // reference to the same component compare equal.
            return calibrationA.Mode == calibrationB.Mode
                && calibrationA.CurveFitType == calibrationB.CurveFitType
                && calibrationA.BaseFunction == calibrationB.BaseFunction
                && calibrationA.Weight == calibrationB.Weight
                && calibrationA.ZeroType == calibrationB.ZeroType
                && calibrationA.AverageAllResponseValues == calibrationB.AverageAllResponseValues
                && calibrationA.ReadOnly == calibrationB.ReadOnly
                && calibrationA.m_CalibrationComponentCopiedId == calibrationB.m_CalibrationComponentCopiedId
                && TypeSystemUtilities.CompareNumericValue(calibrationA.PolynomOrder, calibrationB.PolynomOrder, compareDeep)
                && TypeSystemUtilities.CompareNumericValue(calibrationA.ManualC0, calibrationB.ManualC0, compareDeep)
                && TypeSystemUtilities.CompareNumericValue(calibrationA.ManualC1, calibrationB.ManualC1, compareDeep)
                && TypeSystemUtilities.CompareNumericValue(calibrationA.ManualC2, calibrationB.ManualC2, compareDeep)
                && TypeSystemUtilities.CompareNumericValue(calibrationA.ManualC3, calibrationB.ManualC3, compareDeep);
        }

        /// <summary>Gives the values the types of the list's fields (checking them where asked).</summary>
        internal void ApplyParent(IPeakIdentificationList list, bool cloneTypes, bool checkValues)
        {
            IFieldCollection fieldCollection = list == null ? null : list.FieldCollection;
            // Notifications are off while the types change, so converting the values raises no
            // changes.
            m_EventNotificationHelper.UnhookEventNotifications();
            // The order's type is keyed under the calibration field plus the property name, while
            // each coefficient uses its own field.
            m_PolynomOrder.ChangeType(GetType(PeakIdentification.PropertyCalibration, PropertyPolynomOrder, fieldCollection, cloneTypes), true, checkValues);
            m_ManualC0.ChangeType(GetType(PeakIdentification.PropertyCalibrationManualC0, null, fieldCollection, cloneTypes), true, checkValues);
            m_ManualC1.ChangeType(GetType(PeakIdentification.PropertyCalibrationManualC1, null, fieldCollection, cloneTypes), true, checkValues);
            m_ManualC2.ChangeType(GetType(PeakIdentification.PropertyCalibrationManualC2, null, fieldCollection, cloneTypes), true, checkValues);
            m_ManualC3.ChangeType(GetType(PeakIdentification.PropertyCalibrationManualC3, null, fieldCollection, cloneTypes), true, checkValues);
            m_EventNotificationHelper.HookEventNotifications();
        }

        /// <summary>
        /// Whether the calibration is complete: the values fit their types, a manual calibration has
        /// its coefficients up to the order, a calibration by another component names one of the list.
        /// </summary>
        internal bool IsValid(IPeakIdentificationList list)
        {
            // While the list is loading data, the calibration counts as valid without any checks.
            if (Component.IsInLoadDataMode(list))
            {
                return true;
            }
            IFieldCollection fieldCollection = list == null ? null : list.FieldCollection;
            if (!IsValueValid(m_PolynomOrder, GetType(PeakIdentification.PropertyCalibration, PropertyPolynomOrder, fieldCollection, false)))
            {
                return false;
            }
            switch (Mode)
            {
                case CalibrationComputeMode.Manual:
                    // A missing order counts as 1. Example: order 2 needs C0, C1 and C2 to have
                    // values, and C3 may stay empty; order 3 needs all four.
                    int order = (int)(m_PolynomOrder.Value ?? 1);
                    NumericValue[] coefficients = { m_ManualC0, m_ManualC1, m_ManualC2, m_ManualC3 };
                    return coefficients.Take(order + 1).All(c => c.Value.HasValue);
                case CalibrationComputeMode.UseCalibrationOfOtherComponent:
                    // The reference must still be one of the available components, so a component
                    // that has since switched to another's calibration makes this one invalid.
                    return CalibrationComponent != null && GetAvailableCalibrationComponents().Contains(CalibrationComponent);
                default:
                    return true;
            }
        }

        public void BeginEdit()
        {
            // Only the first BeginEdit takes a backup, so repeated calls keep the state from the
            // start of the edit.
            if (m_Backup == null)
            {
                m_Backup = new CalibrationType(this, m_Parent);
            }
        }

        public void CancelEdit()
        {
            if (m_Backup != null)
            {
                CalibrationType backup = m_Backup;
                // The backup is cleared before restoring, so the edit is over even if Update
                // throws.
                m_Backup = null;
                ((IUpdatableObject)this).Update(backup);
            }
        }

        public void EndEdit()
        {
            m_Backup = null;
        }

        void IUpdatableObject.Update(object value)
        {
            var other = value as ICalibrationType;
            if (other == null)
            {
                throw new ArgumentException(Resources.InvalidIValue);
            }
            try
            {
                // BindingValue is held back while the settings change; each individual property
                // still raises its own change.
                m_FireBindingValueChanged = false;
                CopySettings(other);
                // UncheckedValue takes the other's values without validating them against this
                // object's types.
                PolynomOrder.UncheckedValue = other.PolynomOrder.Value;
                ManualC0.UncheckedValue = other.ManualC0.Value;
                ManualC1.UncheckedValue = other.ManualC1.Value;
                ManualC2.UncheckedValue = other.ManualC2.Value;
                ManualC3.UncheckedValue = other.ManualC3.Value;
            }
            finally
            {
                m_FireBindingValueChanged = true;
                // This runs in finally, so listeners get the one BindingValue change even when
                // copying stops part-way.
                NotifyPropertyChanged(PropertyBindingValue);
            }
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            // Notifications are unhooked because the numeric values may be replaced by new objects
            // read from the source.
            m_EventNotificationHelper.UnhookEventNotifications();
            string text;
            // Each value is optional: a missing entry, or a name that is not a member of the enum,
            // keeps the current value.
            if (source.ReadString(PropertyMode, out text, false)) m_Mode = ParseEnum(text, m_Mode);
            if (source.ReadString(PropertyCurveFitType, out text, false)) m_CurveFitType = ParseEnum(text, m_CurveFitType);
            if (source.ReadString(PropertyBaseFunction, out text, false)) m_BaseFunction = ParseEnum(text, m_BaseFunction);
            if (source.ReadString(PropertyWeight, out text, false)) m_Weight = ParseEnum(text, m_Weight);
            if (source.ReadString(PropertyZeroType, out text, false)) m_ZeroType = ParseEnum(text, m_ZeroType);
            source.ReadBoolean(PropertyAverageAllResponseValues, out m_AverageAllResponseValues, false);
            bool readOnly;
            if (source.ReadBoolean("ReadOnly", out readOnly, false)) ReadOnly = readOnly;
            // A missing numeric value keeps the one already there.
            m_PolynomOrder = source.ReadKnownObject<NumericValue>(PropertyPolynomOrder, false) ?? m_PolynomOrder;
            m_ManualC0 = source.ReadKnownObject<NumericValue>(PropertyManualC0, false) ?? m_ManualC0;
            m_ManualC1 = source.ReadKnownObject<NumericValue>(PropertyManualC1, false) ?? m_ManualC1;
            m_ManualC2 = source.ReadKnownObject<NumericValue>(PropertyManualC2, false) ?? m_ManualC2;
            m_ManualC3 = source.ReadKnownObject<NumericValue>(PropertyManualC3, false) ?? m_ManualC3;
            source.ReadGuid(PropertyCalibrationComponentCopiedId, out m_CalibrationComponentCopiedId, false);
            // The cached component is dropped, so the getter finds it again by the copied id just
            // read.
            m_CalibrationComponent = null;
            m_EventNotificationHelper.HookEventNotifications();
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString(PropertyMode, Mode.ToString());
            target.WriteString(PropertyCurveFitType, CurveFitType.ToString());
            target.WriteString(PropertyBaseFunction, BaseFunction.ToString());
            target.WriteString(PropertyWeight, Weight.ToString());
            target.WriteString(PropertyZeroType, ZeroType.ToString());
            target.WriteBoolean(PropertyAverageAllResponseValues, AverageAllResponseValues);
            target.WriteBoolean("ReadOnly", ReadOnly);
            target.WriteObject(PropertyPolynomOrder, m_PolynomOrder);
            target.WriteObject(PropertyManualC0, m_ManualC0);
            target.WriteObject(PropertyManualC1, m_ManualC1);
            target.WriteObject(PropertyManualC2, m_ManualC2);
            target.WriteObject(PropertyManualC3, m_ManualC3);
            // An unresolved reference is written with its stored copied id, so nothing is lost
            // before the component list is available.
            target.WriteGuid(PropertyCalibrationComponentCopiedId, CalibrationComponent == null ? m_CalibrationComponentCopiedId : CalibrationComponent.CopiedId);
        }

        public void AddToHash(IHashWriter writer)
        {
            // The order of the writes is part of the hash; ReadOnly and the format are not hashed.
            writer.WriteEnum(Mode);
            writer.WriteEnum(CurveFitType);
            writer.WriteEnum(BaseFunction);
            writer.WriteObject(PolynomOrder);
            writer.WriteEnum(Weight);
            writer.WriteEnum(ZeroType);
            writer.WriteBool(AverageAllResponseValues);
            writer.WriteObject(ManualC0);
            writer.WriteObject(ManualC1);
            writer.WriteObject(ManualC2);
            writer.WriteObject(ManualC3);
            // This uses the same id as WriteTo, so the hash is the same whether or not the
            // component has been resolved yet.
            writer.WriteGuid(CalibrationComponent == null ? m_CalibrationComponentCopiedId : CalibrationComponent.CopiedId);
        }

        /// <summary>Drops the component the calibration refers to where it left the list, and finds it again by its copied id.</summary>
        internal void FixCopiedIdReferences()
        {
            // Only the cached component is dropped; the copied id stays, so the next get looks it
            // up again in the current list.
            m_CalibrationComponent = null;
        }

        private void CreateValues(IFieldCollection fieldCollection)
        {
            m_EventNotificationHelper.UnhookEventNotifications();
            // The polynomial order starts at 1, and the coefficients start empty.
            m_PolynomOrder = new NumericValue(GetType(PeakIdentification.PropertyCalibration, PropertyPolynomOrder, fieldCollection, false) as ITypeNumeric) { UncheckedValue = 1 };
            m_ManualC0 = new NumericValue(GetType(PeakIdentification.PropertyCalibrationManualC0, null, fieldCollection, false) as ITypeNumeric);
            m_ManualC1 = new NumericValue(GetType(PeakIdentification.PropertyCalibrationManualC1, null, fieldCollection, false) as ITypeNumeric);
            m_ManualC2 = new NumericValue(GetType(PeakIdentification.PropertyCalibrationManualC2, null, fieldCollection, false) as ITypeNumeric);
            m_ManualC3 = new NumericValue(GetType(PeakIdentification.PropertyCalibrationManualC3, null, fieldCollection, false) as ITypeNumeric);
            m_EventNotificationHelper.HookEventNotifications();
        }

        private void CopySettings(ICalibrationType other)
        {
            Mode = other.Mode;
            CurveFitType = other.CurveFitType;
            BaseFunction = other.BaseFunction;
            Weight = other.Weight;
            ZeroType = other.ZeroType;
            AverageAllResponseValues = other.AverageAllResponseValues;
            var otherType = other as CalibrationType;
            // From a CalibrationType whose reference is still unresolved, only the copied id is
            // taken, without looking up the component. Otherwise the component goes through the
            // property, which also sets its copied id and raises the changes.
            if (otherType != null && otherType.m_CalibrationComponent == null)
            {
                m_CalibrationComponent = null;
                m_CalibrationComponentCopiedId = otherType.m_CalibrationComponentCopiedId;
            }
            else
            {
                CalibrationComponent = other.CalibrationComponent;
            }
        }

        /// <summary>The type of the field (its key the field's name where none is given).</summary>
        private static IType GetType(string mappingName, string key, IFieldCollection fieldCollection, bool cloneType)
        {
            // Example: mapping name M with key PolynomOrder gives the key M.PolynomOrder; with no
            // key, the key is just M.
            key = key == null ? mappingName : mappingName + "." + key;
            // A field collection without this field is ignored, so the defaults decide the type.
            if (fieldCollection != null && !fieldCollection.Contains(mappingName))
            {
                fieldCollection = null;
            }
            return ProcessingMethod.GetChromelType(mappingName, key, fieldCollection, PeakIdentificationDefaults.Instance, cloneType);
        }

        private static bool IsValueValid(NumericValue value, IType type)
        {
            // The value is checked by formatting it invariantly and validating that text against
            // the type.
            return type.Validate(value.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat).Success;
        }

        private IEnumerable<IComponent> ComponentsOfList()
        {
            // The component list is the parent's own parent; any other parent yields no
            // components.
            var list = m_Parent == null ? null : m_Parent.Parent as IComponentList;
            return list == null ? Enumerable.Empty<IComponent>() : list;
        }

        /// <summary>Reads the text: the mode keyword, or the curve with its base function, origin, weight and averaging.</summary>
        private ParseResult TryParse(string text, FormatInfo formatInfo, out CalibrationType result)
        {
            // The result starts as a copy of this calibration, so settings the text does not name
            // keep their current values.
            result = new CalibrationType(this, m_Parent);
            if (string.IsNullOrWhiteSpace(text))
            {
                return new ParseResult(ParseError.EmptyString, ProcessingMethodResources.ParseERR_EmptyStringNotAllowed);
            }
            // The text is split at commas, each part is trimmed, and empty parts are removed.
            // Example: "Manual, 1, , 2" gives Manual, 1 and 2.
            List<string> parts = text.Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
            string first = parts[0];
            // The mode keywords are tried first; any other first part is read as a curve.
            if (Matches(first, CellValueResources.CalibrationType_ModeNoCalibration))
            {
                result.Mode = CalibrationComputeMode.NoCalibration;
                return ParseResult.Successful;
            }
            if (Matches(first, CellValueResources.CalibrationType_ModeManual))
            {
                result.Mode = CalibrationComputeMode.Manual;
                NumericValue[] coefficients = { result.m_ManualC0, result.m_ManualC1, result.m_ManualC2, result.m_ManualC3 };
                // Coefficients are taken by position after the keyword, and any not given are
                // cleared. Example: Manual with parts 2 and 0.5 sets C0 to 2 and C1 to 0.5, and
                // clears C2 and C3.
                for (int i = 0; i < coefficients.Length; i++)
                {
                    double? value = null;
                    if (i + 1 < parts.Count)
                    {
                        // The first coefficient that fails to parse ends the parse with its error.
                        ParseResult coefficientResult = ((ITypeNumeric)coefficients[i].ChromeleonType).TryParse(parts[i + 1], out value, formatInfo, true);
                        if (!coefficientResult.Success)
                        {
                            return coefficientResult;
                        }
                    }
                    coefficients[i].UncheckedValue = value;
                }
                return ParseResult.Successful;
            }
            if (Matches(first, CellValueResources.CalibrationType_ModeUseComponent))
            {
                result.Mode = CalibrationComputeMode.UseCalibrationOfOtherComponent;
                if (parts.Count > 1)
                {
                    // The name must match an available component, ignoring case. With no name
                    // given, the reference copied from this calibration stays.
                    IComponent component = GetAvailableCalibrationComponents().FirstOrDefault(c => Matches(c.Name.Value, parts[1]));
                    if (component == null)
                    {
                        return new ParseResult(ParseError.InvalidValue, string.Format(CultureInfo.CurrentCulture, Resources.ReferenceComponentNotFound, parts[1]));
                    }
                    result.CalibrationComponent = component;
                }
                return ParseResult.Successful;
            }

            result.Mode = CalibrationComputeMode.Automatic;
            result.BaseFunction = CalibrationBaseFunction.Identity;
            // Identity has no prefix, so it applies when none of these prefixes match.
            foreach (CalibrationBaseFunction function in new[] { CalibrationBaseFunction.Logarithmic, CalibrationBaseFunction.SquareRoot, CalibrationBaseFunction.Square })
            {
                string prefix = BaseFunctionText(function);
                if (first.StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase))
                {
                    result.BaseFunction = function;
                    // The prefix is cut off, and the rest must name a curve.
                    first = first.Substring(prefix.Length).Trim();
                    break;
                }
            }
            CurveFitType? curve = Enum.GetValues(typeof(CurveFitType)).Cast<CurveFitType>().Where(c => Matches(first, CurveText(c))).Select(c => (CurveFitType?)c).FirstOrDefault();
            if (!curve.HasValue)
            {
                return new ParseResult(ParseError.CouldNotParse, string.Format(CultureInfo.CurrentCulture, "'{0}' is no calibration curve.", first));
            }
            result.CurveFitType = curve.Value;
            // Origin, weight and averaging reset to their defaults and are set only by the parts
            // that follow, in any order. A later part of the same kind overrides an earlier one.
            result.ZeroType = CalibrationZeroType.IgnoreOrigin;
            result.Weight = CalibrationWeight.NoWeight;
            result.AverageAllResponseValues = false;
            foreach (string part in parts.Skip(1))
            {
                if (Matches(part, CellValueResources.CalibrationType_AverageValues))
                {
                    result.AverageAllResponseValues = true;
                    continue;
                }
                CalibrationZeroType? zero = new[] { CalibrationZeroType.IgnoreOrigin, CalibrationZeroType.ComputeWithOrigin, CalibrationZeroType.ForceThroughOrigin }
                    .Where(z => Matches(part, ZeroText(z))).Select(z => (CalibrationZeroType?)z).FirstOrDefault();
                if (zero.HasValue)
                {
                    result.ZeroType = zero.Value;
                    continue;
                }
                // A part that is neither the averaging keyword, an origin text nor a weight text
                // fails the whole parse.
                CalibrationWeight? weight = Enum.GetValues(typeof(CalibrationWeight)).Cast<CalibrationWeight>().Where(w => Matches(part, WeightText(w))).Select(w => (CalibrationWeight?)w).FirstOrDefault();
                if (!weight.HasValue)
                {
                    return new ParseResult(ParseError.CouldNotParse, string.Format(CultureInfo.CurrentCulture, "'{0}' is no part of a calibration.", part));
                }
                result.Weight = weight.Value;
            }
            return ParseResult.Successful;
        }

        private static bool Matches(string text, string keyword)
        {
            // An empty keyword never matches. The text's surrounding spaces are ignored, and case
            // is compared under the current culture.
            return !string.IsNullOrEmpty(keyword) && string.Equals(text.Trim(), keyword, StringComparison.CurrentCultureIgnoreCase);
        }

        private static T ParseEnum<T>(string text, T fallback) where T : struct
        {
            T value;
            // Text that Enum.TryParse rejects falls back to the value already held.
            return Enum.TryParse(text, out value) ? value : fallback;
        }

        private static string BaseFunctionText(CalibrationBaseFunction function)
        {
            switch (function)
            {
                case CalibrationBaseFunction.Logarithmic:
                    // Word prefixes end with a space, while the square root symbol is placed
                    // directly before the curve text.
                    return CellValueResources.CalibrationType_BaseFunctionLogarithmic + " ";
                case CalibrationBaseFunction.SquareRoot:
                    return CellValueResources.CalibrationType_BaseFunctionSquareRootSymbol;
                case CalibrationBaseFunction.Square:
                    return CellValueResources.CalibrationType_BaseFunctionSquare + " ";
                default:
                    return string.Empty;
            }
        }

        private static string CurveText(CurveFitType curve)
        {
            switch (curve)
            {
                case CurveFitType.Linear:
                    return CellValueResources.CalibrationType_CurveLinear;
                case CurveFitType.Quadratic:
                    return CellValueResources.CalibrationType_CurveQuardratic;
                case CurveFitType.Cubic:
                    return CellValueResources.CalibrationType_CurveCubic;
                case CurveFitType.Polynomial:
                    return CellValueResources.CalibrationType_CurvePolynomial;
                case CurveFitType.Power:
                    return CellValueResources.CalibrationType_CurvePower;
                case CurveFitType.AverageCalibrationFactor:
                    return CellValueResources.CalibrationType_CurveAverageCalibrationFactor;
                case CurveFitType.PointToPoint:
                    return CellValueResources.CalibrationType_CurvePointToPoint;
                default:
                    // A curve without its own resource text shows its enum name.
                    return curve.ToString();
            }
        }

        private static string ZeroText(CalibrationZeroType zeroType)
        {
            switch (zeroType)
            {
                case CalibrationZeroType.ComputeWithOrigin:
                    return CellValueResources.CalibrationType_ComputeWithOrigin;
                case CalibrationZeroType.ForceThroughOrigin:
                    return CellValueResources.CalibrationType_AddZero;
                default:
                    // IgnoreOrigin, and any value not listed above, reads as with offset.
                    return CellValueResources.CalibrationType_WithOffset;
            }
        }

        private static string WeightText(CalibrationWeight weight)
        {
            switch (weight)
            {
                case CalibrationWeight.Amount:
                    return CellValueResources.CalibrationType_WeightAmount;
                case CalibrationWeight.AmountQuadratic:
                    return CellValueResources.CalibrationType_WeightAmountQuadratic;
                case CalibrationWeight.Response:
                    return CellValueResources.CalibrationType_WeightResponse;
                case CalibrationWeight.ResponseQuadratic:
                    return CellValueResources.CalibrationType_WeightResponseQuadratic;
                case CalibrationWeight.RelativeStandardDeviation:
                    return CellValueResources.CalibrationType_WeightRelativeStandardDeviation;
                case CalibrationWeight.RelativeStandardDeviationQuadratic:
                    return CellValueResources.CalibrationType_WeightRelativeStandardDeviationQuadratic;
                case CalibrationWeight.LogAmount:
                    return CellValueResources.CalibrationType_WeightLogAmount;
                case CalibrationWeight.Log2Amount:
                    return CellValueResources.CalibrationType_WeightLog2Amount;
                case CalibrationWeight.LogResponse:
                    return CellValueResources.CalibrationType_WeightLogResponse;
                case CalibrationWeight.Log2Response:
                    return CellValueResources.CalibrationType_WeightLog2Response;
                default:
                    // A weight without its own resource text shows its enum name.
                    return weight.ToString();
            }
        }

        private void SetField<T>(ref T field, T value, string propertyName)
        {
            // An unchanged value raises nothing.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            field = value;
            // Every setting change also changes the text form, so BindingValue is raised too.
            NotifyPropertyChanged(propertyName);
            NotifyPropertyChanged(PropertyBindingValue);
        }

        private void OnValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The value's own event arguments are passed on unchanged, with this object as the
            // sender.
            PropertyChanged?.Invoke(this, e);
            NotifyPropertyChanged(PropertyBindingValue);
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            // Only BindingValue is held back while Update runs; every other property change still
            // passes.
            if (propertyName != PropertyBindingValue || m_FireBindingValueChanged)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
