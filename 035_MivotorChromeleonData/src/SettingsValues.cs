/*
 * Wraps an exchangeable inner value and passes reads, writes, validation and change events through
 * to it. It also holds the start and end times of a baseline noise range, and a low and high mass.
 * When the inner value of a VariantValue is exchanged, its event subscription moves from the old
 * value to the new one, and listeners are told that both InnerValue and BindingValue changed.
 * BaselineNoiseRange re-raises the changes of its two time values as nested events named after the
 * time. Its ReadFrom removes those handlers before replacing the values and adds them again
 * afterwards, so only the current instances report changes. MsMassRange is a plain pair of masses
 * with change events, hashing and a text form that writes one mass when both bounds are equal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A value that stands for another value, which can be exchanged (e.g. a detection parameter's
    /// number or range): everything is passed to the value it holds, and the changes of that value are
    /// passed on.
    /// </summary>
    public class VariantValue : IValue, INotifyPropertyChanged
    {
        /// <summary>
        /// The wrapped value, which may be null; every member then falls back to an empty, default
        /// or failing result instead of throwing, except the BindingValue setter.
        /// </summary>
        private IValue m_InnerValue;

        public VariantValue(IValue innerValue)
        {
            // Assigns through the property setter, so a value given here is subscribed to from the
            // start; a null argument returns early there, because the field is still null.
            InnerValue = innerValue;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The value this one stands for.</summary>
        public IValue InnerValue
        {
            get { return m_InnerValue; }
            set
            {
                // The same instance, or null replacing null, changes nothing: no subscription is
                // moved and no event is raised.
                if (ReferenceEquals(m_InnerValue, value))
                {
                    return;
                }
                // The old value is unsubscribed first; without this its later changes would still
                // reach this wrapper after the exchange.
                var notifying = m_InnerValue as INotifyPropertyChanged;
                if (notifying != null)
                {
                    notifying.PropertyChanged -= OnInnerValuePropertyChanged;
                }
                m_InnerValue = value;
                notifying = m_InnerValue as INotifyPropertyChanged;
                if (notifying != null)
                {
                    notifying.PropertyChanged += OnInnerValuePropertyChanged;
                }
                // Both events are raised because BindingValue is read through the inner value, so
                // its text changes whenever the inner value is exchanged.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InnerValue)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BindingValue)));
            }
        }

        public IType ChromeleonType
        {
            get { return m_InnerValue == null ? null : m_InnerValue.ChromeleonType; }
        }

        [Bindable(true)]
        public string BindingValue
        {
            // Without an inner value the text is the empty string rather than null, so bindings
            // and ToString always get a string.
            get { return m_InnerValue == null ? string.Empty : m_InnerValue.BindingValue; }
            set
            {
                // Unlike the getter, a write cannot fall back to anything, so it throws instead of
                // dropping the text.
                if (m_InnerValue == null)
                {
                    throw new InvalidOperationException("The value stands for no value.");
                }
                m_InnerValue.BindingValue = value;
            }
        }

        public IFormatProvider DefaultFormatInfo
        {
            // With no inner value the getter gives FormatInfo.DefaultFormat and the setter ignores
            // the value, so that setting is lost.
            get { return m_InnerValue == null ? FormatInfo.DefaultFormat : m_InnerValue.DefaultFormatInfo; }
            set
            {
                if (m_InnerValue != null)
                    m_InnerValue.DefaultFormatInfo = value;
            }
        }

        public ParseResult Validate(string text)
        {
            // Without an inner value every text fails with ParseError.NotSupported.
            return m_InnerValue == null ? ParseResult.FromError(ParseError.NotSupported) : m_InnerValue.Validate(text);
        }

        public override string ToString()
        {
            // Shows the binding text, so a wrapper without an inner value prints as an empty
            // string.
            return BindingValue;
        }

        private void OnInnerValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards the inner value's event arguments unchanged with this wrapper as sender, so
            // listeners see the inner property names.
            PropertyChanged?.Invoke(this, e);
        }
    }

    /// <summary>A smart detection setting's baseline noise range (start, end and automatic range).</summary>
    public interface IDetectionSettingBaselineNoiseRange : IBaselineNoiseRange
    {
    }

    /// <summary>
    /// The time range the baseline noise is measured in: from start to end, or found automatically.
    /// </summary>
    [CmDataContract]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    public class BaselineNoiseRange : IBaselineNoiseRange, ICmSerializable
    {
        /// <summary>
        /// These names are both the serialization keys used by ReadFrom and WriteTo and the
        /// property names in the change events.
        /// </summary>
        public const string PropertyStartTime = "StartTime";
        public const string PropertyEndTime = "EndTime";
        public const string PropertyAutoRange = "AutoRange";

        private NumericValue m_StartTime;
        private NumericValue m_EndTime;
        /// <summary>
        /// A new range finds its time range automatically until this flag is cleared.
        /// </summary>
        private bool m_AutoRange = true;

        public BaselineNoiseRange()
        {
            // A new range starts at 0 and ends at 1, each with its own default type.
            m_StartTime = new NumericValue(CreateStartTimeDefaultType()) { UncheckedValue = 0 };
            m_EndTime = new NumericValue(CreateEndTimeDefaultType()) { UncheckedValue = 1 };
            // Subscribes to both times, so that their changes are re-raised by this range.
            HookValues();
        }

        /// <summary>Creates the default data type of <see cref="StartTime"/>.</summary>
        public static TypeNumeric CreateStartTimeDefaultType()
        {
            // The same as the end time's type except for the second argument, 0 here and 1 there,
            // which matches the defaults set in the constructor.
            return new TypeNumeric(new Range<double>(0, DetectionDefaultsBase.RetentionTimeMaxValue), 0, 3, "min");
        }

        /// <summary>Creates the default data type of <see cref="EndTime"/>.</summary>
        public static TypeNumeric CreateEndTimeDefaultType()
        {
            return new TypeNumeric(new Range<double>(0, DetectionDefaultsBase.RetentionTimeMaxValue), 1, 3, "min");
        }

        public BaselineNoiseRange(BaselineNoiseRange other)
        {
            // The times are cloned, so the copy can change without affecting the original, and its
            // handlers are hooked onto its own instances.
            m_StartTime = other.m_StartTime.Clone() as NumericValue;
            m_EndTime = other.m_EndTime.Clone() as NumericValue;
            m_AutoRange = other.m_AutoRange;
            HookValues();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [GlobalizedProperty(DisplayNameId = "BaselineNoiseRange_StartTime_DisplayName", DescriptionId = "BaselineNoiseRange_StartTime_Description")]
        public INumericValue StartTime
        {
            get { return m_StartTime; }
        }

        [GlobalizedProperty(DisplayNameId = "BaselineNoiseRange_EndTime_DisplayName", DescriptionId = "BaselineNoiseRange_EndTime_Description")]
        public INumericValue EndTime
        {
            get { return m_EndTime; }
        }

        [GlobalizedProperty(DisplayNameId = "BaselineNoiseRange_AutoRange_DisplayName", DescriptionId = "BaselineNoiseRange_AutoRange_Description")]
        public bool AutoRange
        {
            get { return m_AutoRange; }
            set
            {
                if (m_AutoRange != value)
                {
                    m_AutoRange = value;
                    // The event is raised only on a real change, so setting the current value is
                    // silent.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyAutoRange));
                }
            }
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            // The handlers must come off the instances about to be replaced; otherwise the old
            // instances would keep raising this range's events.
            UnhookValues();
            // When the read gives null, the current value is kept, so a missing entry leaves the
            // default or earlier value in place.
            m_StartTime = source.ReadKnownObject<NumericValue>(PropertyStartTime, false) ?? m_StartTime;
            m_EndTime = source.ReadKnownObject<NumericValue>(PropertyEndTime, false) ?? m_EndTime;
            // The flag is read straight into the field, so no AutoRange change event is raised
            // while reading.
            source.ReadBoolean(PropertyAutoRange, out m_AutoRange, false);
            // Hooks the instances that are now current, which may be newly read ones.
            HookValues();
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            // Written under the same keys that ReadFrom reads, so a written range reads back into
            // the same three values.
            target.WriteObject(PropertyStartTime, m_StartTime);
            target.WriteObject(PropertyEndTime, m_EndTime);
            target.WriteBoolean(PropertyAutoRange, m_AutoRange);
        }

        private void HookValues()
        {
            m_StartTime.PropertyChanged += OnStartTimeChanged;
            m_EndTime.PropertyChanged += OnEndTimeChanged;
        }

        private void UnhookValues()
        {
            m_StartTime.PropertyChanged -= OnStartTimeChanged;
            m_EndTime.PropertyChanged -= OnEndTimeChanged;
        }

        private void OnStartTimeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Wraps the time's own event under the time's property name, so listeners can tell a
            // start change from an end change and still see the inner event.
            PropertyChanged?.Invoke(this, new NestedPropertyChangedEventArgs(PropertyStartTime, sender, e));
        }

        private void OnEndTimeChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, new NestedPropertyChangedEventArgs(PropertyEndTime, sender, e));
        }
    }

    /// <summary>
    /// A mass range of an MS trace (low to high m/z; one mass where both are equal), written with the
    /// digits its formatter gives.
    /// </summary>
    [CmDataContract]
    public class MsMassRange : IMsMassRange, ICloneable, IHashable
    {
        /// <summary>
        /// Stored under the member names "Low" and "High"; the event handlers and the formatter are
        /// not serialized.
        /// </summary>
        [CmDataMember(MemberName = "Low")]
        private double m_Low;

        [CmDataMember(MemberName = "High")]
        private double m_High;

        /// <summary>
        /// Both masses are 0 and there is no formatter, so ToString writes "0".
        /// </summary>
        public MsMassRange()
        {
        }

        public MsMassRange(double low, double high)
        {
            m_Low = low;
            m_High = high;
        }

        public MsMassRange(IMsMassRange other)
            : this(other.Low, other.High)
        {
        }

        /// <summary>A range of the masses of a raw data range (e.g. of an MS signal's extraction parameters).</summary>
        public MsMassRange(Mivotor.Chromeleon.RawData.IMassRange other)
            : this(other.Low, other.High)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public double Low
        {
            get { return m_Low; }
            set
            {
                // Exact comparison; since NaN never equals itself, assigning NaN raises the event
                // every time.
                if (m_Low != value)
                {
                    m_Low = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Low)));
                }
            }
        }

        public double High
        {
            get { return m_High; }
            set
            {
                if (m_High != value)
                {
                    m_High = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(High)));
                }
            }
        }

        /// <summary>How the masses are written (with the digits of the MS settings); the invariant culture where none is given.</summary>
        public Func<double?, FormatInfo, string> Formatter { get; set; }

        public object Clone()
        {
            // The formatter delegate is shared with the copy, not duplicated.
            return new MsMassRange(m_Low, m_High) { Formatter = Formatter };
        }

        public void AddToHash(IHashWriter writer)
        {
            // Only the two masses are hashed, so ranges that differ only in their formatter hash
            // alike.
            writer.WriteDouble(m_Low);
            writer.WriteDouble(m_High);
        }

        /// <summary>"low-high", or the one mass.</summary>
        public override string ToString()
        {
            // Without a formatter each mass is written in the invariant culture; Value is never
            // null here, because only the two doubles are passed in.
            Func<double?, string> format = value => Formatter != null
                ? Formatter(value, FormatInfo.DefaultFormat)
                : value.Value.ToString(CultureInfo.InvariantCulture);
            // Exact equality decides the form: Low 100 and High 200 give "100-200", while 150.5
            // and 150.5 give "150.5".
            return m_Low == m_High ? format(m_Low) : format(m_Low) + "-" + format(m_High);
        }
    }
}
