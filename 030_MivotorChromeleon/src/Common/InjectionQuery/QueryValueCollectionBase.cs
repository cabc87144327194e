using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    using System.Collections;

    /// <summary>
    /// Serves as base class for QueryValueCollection and QueryFormulaValue.
    /// </summary>
    public abstract class QueryValueCollectionBase : IQueryValueCollection, IQueryValueOwner
    {
        // Needed for duration during previous
        private int m_DuringPreviousInterval;

        #region Fields

        /// <summary>
        /// Serves as the data binding source that holds the individual values
        /// in this collection.
        /// </summary>
        private readonly List<QueryValue> m_Values = new List<QueryValue>();

        /// <summary>
        /// Defines the set of comparison operators that are allowed to have
        /// multiple values.
        /// </summary>
        private static readonly List<ComparisonOperator> s_MultiValueComparisons = new List<ComparisonOperator>
        {
            ComparisonOperator.Any,
            ComparisonOperator.NotAny,
            ComparisonOperator.Between,
            ComparisonOperator.NotBetween,
            ComparisonOperator.DuringPrevious,
            ComparisonOperator.NotDuringPrevious
        };

        /// <summary>
        /// Defines the unit of the interval used by the during previous operators.
        /// </summary>
        private DuringPreviousIdentifier m_DuringPrevious = DuringPreviousIdentifier.Days;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Specifies the comparison operation of the rule.
        /// </summary>
        protected abstract ComparisonOperator Comparison { get; }

        /// <summary>
        /// Determines if the owner of this value provider allows a formula as value.
        /// </summary>
        protected abstract bool AllowFormulaValues { get; }

        /// <summary>
        /// Serves as access for the child classes to the internal value list.
        /// </summary>
        protected List<QueryValue> ValueList
        {
            get { return m_Values; }
        }

        /// <summary>
        /// Lean QueryValueCollections hold their "real" value in atomic QueryValue
        /// instances. This method is called by the linked/contained QueryValue instances
        /// whenever their values are changed.
        /// </summary>
        protected abstract void RaiseValuesChanged();

        /// <summary>
        /// Gets the value separator used
        /// </summary>
        public static string ValueSeparator
        {
            // The separator follows the current culture, so text joined under one culture may
            // split differently under another.
            get { return CultureInfo.CurrentCulture.TextInfo.ListSeparator; }
        }

        /// <summary>
        /// Gets the value list in an ADO.NET provider compatible form.
        /// This property only exists to make sure the value list in this instance
        /// is populated with at least one item, which is required for proper
        /// data binding.
        /// </summary>
        protected IEnumerable<QueryValue> Values
        {
            get
            {
                EnsureValueIntegrity();

                return m_Values;
            }
        }

        /// <summary>
        /// Gets an instance of the data type this report formula calculates.
        /// </summary>
        public virtual IType ChromeleonType
        {
            get
            {
                return Values.First().ChromeleonType;
            }
        }

        /// <summary>
        /// Gets the value at the specified index.
        /// </summary>
        /// <param name="index">The caracteristic for which the value should be returned.</param>
        /// <returns>The requested value that match the caracteristics.</returns>
        public virtual QueryValue this[int index]
        {
            get
            {
                EnsureValueIntegrity();

                if (index < 0 || index >= m_Values.Count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                return m_Values[index];
            }
        }

        /// <summary>
        /// Used for COMPARISON.DuringPrevious operator
        /// </summary>
        public DuringPreviousIdentifier DuringPrevious
        {
            get
            {
                EnsureDuringPreviousValues();

                return m_DuringPrevious;
            }
            protected set
            {
                m_DuringPrevious = value;
            }
        }

        /// <summary>
        /// Used for COMPARISON.DuringPrevious operator
        /// </summary>
        public int DuringPreviousInterval
        {
            get
            {
                EnsureDuringPreviousValues();

                return m_DuringPreviousInterval;
            }
            protected set
            {
                m_DuringPreviousInterval = value;
            }
        }

        /// <summary>
        /// Gets whether or not this instance currently holds a value.
        /// </summary>
        public virtual bool HasValues
        {
            get
            {
                switch (Comparison)
                {
                    // Note: This method is used in and only useful for the InjectionQueryEditor,
                    //       since this is the only place where we can return 'true' without
                    //       a need by the user to actually enter a value.
                    case ComparisonOperator.Empty:
                    case ComparisonOperator.NotEmpty:
                        return true;

                    case ComparisonOperator.DuringPrevious:
                    case ComparisonOperator.NotDuringPrevious:
                        // DuringPrevious stores no user values in the list, so completeness
                        // depends only on the unit and a positive interval.
                        return DuringPrevious != DuringPreviousIdentifier.None && DuringPreviousInterval > 0;

                    default:
                        // Values makes sure at least one entry exists, so a blank collection
                        // reports false here and never true through an empty All.
                        return Values.All(value => value.HasValue);
                }
            }
        }

        /// <summary>
        /// Used by the input control to fill a control with possible
        /// values.
        /// </summary>
        /// <remarks>
        /// This property can be implemented by a derived class.
        /// </remarks>
        [Browsable(false)]
        public virtual IEnumerable<string> PossibleValues
        {
            get { return Enumerable.Empty<string>(); }
        }

        /// <summary>
        /// Gets the number of values in the collection.
        /// </summary>
        public virtual int ValueCount
        {
            get { return Values.Count(); }
        }

        bool IQueryValueOwner.AllowFormulaValues
        {
            get { return AllowFormulaValues; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Assigns the specified values to the value list.
        /// </summary>
        /// <param name="cultureInvariant">If true value will be exported culture invariant.</param>
        /// <param name="values">The values to assign.</param>
        public void AssignValues(bool cultureInvariant, params object[] values)
        {
            if(Comparison == ComparisonOperator.DuringPrevious ||
               Comparison == ComparisonOperator.NotDuringPrevious ||
               Comparison == ComparisonOperator.Between ||
               Comparison == ComparisonOperator.NotBetween)
            {
                // Ranges and DuringPrevious need exactly two inputs: the bounds for Between, and
                // the interval and unit for DuringPrevious.
                if (values.Length != 2)
                {
                    throw new ArgumentOutOfRangeException("values");
                }
            }

            if (Comparison == ComparisonOperator.DuringPrevious || Comparison == ComparisonOperator.NotDuringPrevious)
            {
                // Failed parses are ignored, so text that is not a number gives an interval of 0
                // and HasValues then reports false.
                int.TryParse(values[0].ToString(), out int intervalValue);
                Enum.TryParse(values[1].ToString(), out DuringPreviousIdentifier identifierValue);
                // An unparsed or default unit falls back to Days, so the unit stored here never
                // equals the enum default.
                if (identifierValue == default(DuringPreviousIdentifier))
                {
                    identifierValue = DuringPreviousIdentifier.Days;
                }

                // The change event is raised only on a real change; the DuringPrevious getters
                // also refresh the date values first.
                if (intervalValue != DuringPreviousInterval || identifierValue != DuringPrevious)
                {
                    m_DuringPreviousInterval = intervalValue;
                    m_DuringPrevious = identifierValue;

                    RaiseValuesChanged();
                }
            }
            else
            {
                var newValues = new List<QueryValue>();
                // Single-value operators take only the first input, so AssignValues(5, 6) under
                // Equal keeps just 5.
                var valueCount = s_MultiValueComparisons.Contains(Comparison) ? values.Length : 1;

                // note that "values" could contain a larger number of entries based on how
                // this is being used
                foreach (var currentValue in values.Take(valueCount))
                {
                    if (currentValue != null)
                    {
                        var stringValue = ToString(currentValue, cultureInvariant);

                        // Null and empty inputs are skipped, so the resulting list can be shorter
                        // than the input or empty.
                        if (!string.IsNullOrEmpty(stringValue))
                        {
                            var value = CreateValue();
                            // The invariant format has to match how ToString produced the text
                            // with cultureInvariant, otherwise decimal and date separators would
                            // be read wrongly.
                            var formatInfo = cultureInvariant ? FormatInfo.From(value.DefaultFormatInfo).ToCultureInvariantFormatInfo() : value.DefaultFormatInfo;

                            value.Parse(stringValue, formatInfo); // will convert arbitrary values
                            newValues.Add(value);
                        }
                    }
                }

                ReplaceValues(newValues);
            }
        }

        /// <summary>
        /// This function returns the string the value has.
        /// Culture invariant only makes sense for formattable items.
        /// </summary>
        /// <param name="valueItem">The item to represent.</param>
        /// <param name="cultureInvariant">If true and valueItem is formattable returns culture invariant string.</param>
        internal static string ToString(object valueItem, bool cultureInvariant)
        {
            // Enums are turned into their description text because that is the form the value
            // parser reads back.
            if (valueItem.GetType().IsEnum)
            {
                return ((Enum)valueItem).GetEnumDescription();
            }
            if (cultureInvariant && valueItem is IFormattable)
            {
                return Convert.ToString(valueItem, CultureInfo.InvariantCulture);
            }
            return valueItem.ToString();
        }

        /// <summary>
        /// Creates a new instance of the child type and sets its value.
        /// </summary>
        /// <param name="values">The values to assign.</param>
        public virtual void AssignValues(params object[] values)
        {
            AssignValues(false, values);
        }

        /// <summary>
        /// Replaces the value list with the specifed value collection
        /// </summary>
        /// <param name="valueCollection">The value collection to use.</param>
        public virtual void ReplaceValues(IQueryValueCollection valueCollection)
        {
            if (valueCollection == null)
            {
                throw new ArgumentNullException("valueCollection");
            }

            ReplaceValues(CopyValueList(valueCollection));
        }

        /// <summary>
        /// Resets the instance by clearing out any values that may have been set.
        /// </summary>
        public virtual void Reset()
        {
            Reset(true);
        }

        /// <summary>
        /// Resets the instance by clearing out any values that may have been set.
        /// </summary>
        /// <param name="raiseEvent">
        /// Indicates if the event <see cref="RaiseValuesChanged"/> should be fired or not.
        /// </param>
        public virtual void Reset(bool raiseEvent)
        {
            m_Values.Clear();

            EnsureValueIntegrity();

            if (raiseEvent)
            {
                RaiseValuesChanged();
            }
        }

        /// <summary>
        /// Validates the input of this instance.
        /// </summary>
        /// <param name="valueText">The value text to validate.</param>
        /// <returns>
        /// Returns an instance of a <see cref="ParseResult"/> that provides details
        /// about the validation result. A value of <see langword="null"/> is returned
        /// if the text was valid.
        /// </returns>
        public virtual ParseResult Validate(string valueText)
        {
            if (valueText == null)
            {
                throw new ArgumentNullException("valueText");
            }

            EnsureValueIntegrity();

            var result = ParseResult.Successful;

            if (Comparison != ComparisonOperator.Empty && Comparison != ComparisonOperator.NotEmpty)
            {
                // Under a multi-choice operator the text is split on the current culture's list
                // separator, and empty pieces are dropped, so "1;;2" checks two values.
                var values = QueryRuleBase.IsMultiChoiceComparison(Comparison) ? valueText.Split(new[] { ValueSeparator }, StringSplitOptions.RemoveEmptyEntries) : new[] { valueText };
                for (int i = 0; i < values.Length; i++)
                {
                    // Every piece is checked against the first value, because all values in the
                    // collection share one type and format.
                    result = m_Values[0].Validate(values[i]);
                    // Checking stops at the first failure, so the result describes the first
                    // invalid piece; for Empty and NotEmpty ParseResult.Successful is returned without
                    // any check.
                    if (result == null || !result.Success)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Compares this object to another object for equality.
        /// </summary>
        /// <param name="obj">The object to compare this object with.</param>
        /// <returns>
        /// Returns <see langword="true"/> if the objects are considered equal and
        /// <see langword="false"/> otherwise.
        /// </returns>
        public override bool Equals(object obj)
        {
            var target = obj as QueryValueCollectionBase;

            // HasValues and ValueCount go through Values and so run the integrity check on both
            // sides before the sequences are compared.
            return target != null &&
                   HasValues == target.HasValues &&
                   ValueCount == target.ValueCount &&
                   ChromeleonType.GetType() == target.ChromeleonType.GetType() &&
                   Values.SequenceEqual(target.Values);
        }

        /// <summary>
        /// Gets the hash code for the instance.
        /// </summary>
        public override int GetHashCode()
        {
            EnsureValueIntegrity();

            // The hash is built from the values alone, so two collections that Equals treats as
            // equal give the same hash code.
            var hashCode = 0;

            foreach (var value in m_Values)
            {
                hashCode ^= value.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Gets the values in a human readable, string representation.
        /// </summary>
        public override string ToString()
        {
            switch (Comparison)
            {
                case ComparisonOperator.DuringPrevious:
                case ComparisonOperator.NotDuringPrevious:
                    return string.Format(CultureInfo.CurrentCulture, "{0} {1}", DuringPreviousInterval, DuringPrevious.GetEnumDescription());

                case ComparisonOperator.Between:
                case ComparisonOperator.NotBetween:
                    EnsureValueIntegrity();
                    // EnsureValueIntegrity has just made sure Between has a second value, so index
                    // 1 exists here.
                    return string.Format(CultureInfo.CurrentCulture, "{0} {1} {2}", m_Values[0].BindingValue, LogicalOperator.And.GetEnumDescription(), m_Values[1].BindingValue);

                case ComparisonOperator.Empty:
                case ComparisonOperator.NotEmpty:
                default:
                    EnsureValueIntegrity();
                    return string.Join(ValueSeparator, Values.Select(item => item.BindingValue).ToArray());
            }
        }

        /// <summary>
        /// Gets an enumerator for the value list.
        /// </summary>
        public IEnumerator<QueryValue> GetEnumerator()
        {
            EnsureValueIntegrity();

            return m_Values.GetEnumerator();
        }

        /// <summary>
        /// Gets an enumerator for the value list.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Makes sure, additional values are present to support the
        /// between / not between operation.
        /// </summary>
        protected virtual void EnsureBetweenValues()
        {
            // Make sure "Between" is supported by ensuring a 2nd value.
            if (m_Values.Count < 2)
            {
                m_Values.Add(CreateValue());
            }
        }

        /// <summary>
        /// Updates values in DuringPrevious operators based on current time.
        /// </summary>
        protected virtual void EnsureDuringPreviousValues()
        {
            // Fallback bounds used only when the unit matches none of the cases below (for example
            // None), so the minimum lies after the maximum. With Days and an interval of 3 at
            // 10:00 on the 10th, the range is 10:00 on the 7th up to 10:00 on the 10th.
            DateTime minDateTime = DateTime.Today.AddDays(1);
            DateTime maxDateTime = DateTime.Now;

            switch (m_DuringPrevious)
            {
                case DuringPreviousIdentifier.Days:
                    minDateTime = maxDateTime.AddDays(-m_DuringPreviousInterval);
                    break;

                case DuringPreviousIdentifier.Weeks:
                    // A week is always taken as 7 days, so an interval of 2 weeks subtracts 14
                    // days from the current time.
                    minDateTime = maxDateTime.AddDays(-m_DuringPreviousInterval * 7);
                    break;

                case DuringPreviousIdentifier.Months:
                    // Month and year arithmetic clamps to the last valid day, so 3 months before
                    // the 31st of May gives the 28th or 29th of February.
                    minDateTime = maxDateTime.AddMonths(-m_DuringPreviousInterval);
                    break;

                case DuringPreviousIdentifier.Years:
                    minDateTime = maxDateTime.AddYears(-m_DuringPreviousInterval);
                    break;
            }

            if (m_Values.Count == 0)
            {
                m_Values.Add(CreateValue());
            }

            // The range is recomputed from the clock on every read, so the stored bounds follow
            // the current time and are never persisted as fixed dates.
            SetDateTimeValue(0, minDateTime);

            if (m_Values.Count == 1)
            {
                m_Values.Add(CreateValue());
            }

            // Index 1 always holds the upper bound, so callers read the range as values 0 and 1
            // just as for Between.
            SetDateTimeValue(1, maxDateTime);
        }

        /// <summary>
        /// This method is used to ensure internal integrity. It may be implemented by
        /// a derived class to adjust values if necessary.
        /// </summary>
        /// <remarks>
        /// This method must not be used while loading new values!!
        /// </remarks>
        protected virtual void EnsureValueIntegrity()
        {
            // Every reader relies on at least one value existing, for example Validate uses
            // m_Values[0] and ChromeleonType uses First().
            if (m_Values.Count == 0)
            {
                m_Values.Add(CreateValue());
            }

            // DuringPrevious also fills the first two values with dates, so its check runs before
            // the trim below, which keeps two values because the operator is in the multi-value
            // list.
            if (Comparison == ComparisonOperator.DuringPrevious || Comparison == ComparisonOperator.NotDuringPrevious)
            {
                EnsureDuringPreviousValues();
            }
            else if (Comparison == ComparisonOperator.Between || Comparison == ComparisonOperator.NotBetween)
            {
                EnsureBetweenValues();
            }

            // Make sure clause with single value operator only contains one value.
            if (!s_MultiValueComparisons.Contains(Comparison) && m_Values.Count > 1)
            {
                m_Values.RemoveRange(1, m_Values.Count - 1);
            }
        }

        private void SetDateTimeValue(int index, DateTime value)
        {
            // Only date-typed values carry a date holder; for any other value type neither branch
            // runs and the value stays unchanged.
            if(m_Values[index].DateTimeValue != null)
            {
                m_Values[index].DateTimeValue.Value = value;
            }
            else if (m_Values[index].DateTimeOffsetValue != null)
            {
                m_Values[index].DateTimeOffsetValue.Value = value;
            }
        }

        /// <summary>
        /// Creates a new instance of the derived type to use as a new value holder in the observable collection.
        /// </summary>
        protected abstract QueryValue CreateValue();

        /// <summary>
        /// Replaces the value list with the specifed list.
        /// </summary>
        private void ReplaceValues(IEnumerable<QueryValue> newValues)
        {
            // Clearing before adding means a list that is empty or filtered down to nothing ends
            // up with one blank value through EnsureValueIntegrity, not with zero values.
            m_Values.Clear();
            m_Values.AddRange(newValues);

            // Integrity runs after loading and not during it, as its remarks require, and before
            // the change notification, so listeners see a consistent list.
            EnsureValueIntegrity();
            RaiseValuesChanged();
        }

        /// <summary>
        /// Generates an ADO.NET provider compatible copy of the specified value list.
        /// This method will initialize the cloned list with correct owner instances.
        /// </summary>
        private IEnumerable<QueryValue> CopyValueList(IEnumerable<QueryValue> valueList)
        {
            foreach (var item in valueList)
            {
                // Each copied item gets this instance as its owner, so later changes report back
                // through this collection and not through the source collection.
                var newItem = new QueryValue(item, this);

                yield return newItem;
            }
        }

        #endregion Methods
    }
}
