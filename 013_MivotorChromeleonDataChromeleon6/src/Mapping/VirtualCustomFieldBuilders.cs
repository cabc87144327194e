/*
 * Builds custom fields that have no CM6 column definition behind them. The abstract base keeps the
 * recorded key/value pairs. Each subclass fixes the CM6 type it reports, checks values in Add, and
 * builds its own value type. CreateCustomField reads MappingName and DisplayName, so both should
 * be set before it is called. Unlike CustomFieldBuilder, these builders only create the field and
 * do not apply the recorded values to it.
 */
using System;
using CM6SDKLib;
using Mivotor.Chromeleon.Common.DataTypes;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    abstract class AbstractVirtualCustomFieldBuilder : ICustomFieldBuilder
    {
        /// <summary>
        /// Pairs are kept in insertion order; no duplicate check is made on keys.
        /// </summary>
        private readonly List<Tuple<object, object>> m_KeyValues = new List<Tuple<object, object>>();

        public abstract CmUserDefColType Cm6Type { get; }

        public abstract ICustomField CreateCustomField();

        public string MappingName { get; set; }

        public string DisplayName { get; set; }

        public IEnumerable<Tuple<object, object>> KeyValues
        {
            get { return m_KeyValues; }
        }

        public virtual void Add(object key, object value)
        {
            m_KeyValues.Add(Tuple.Create(key, value));
        }
    }

    class VirtualNumericCustomFieldBuilder : AbstractVirtualCustomFieldBuilder
    {
        public override CmUserDefColType Cm6Type
        {
            get { return CmUserDefColType.CM_FLOAT_COL_TYPE; }
        }

        public int NumDigits { get; set; }

        public override ICustomField CreateCustomField()
        {
            // Unbounded range and no default value; NumDigits is passed as the precision.
            var range = new Range<double>(double.NegativeInfinity, double.PositiveInfinity);
            var type = new TypeNumeric(range, null, NumDigits, string.Empty, allowReplacement: true, allowRemoval: false);
            var cf = new CustomField(MappingName, DisplayName, DisplayName, type);
            return cf;
        }

        public override void Add(object key, object value)
        {
            // Null is allowed, otherwise the value must be a boxed double exactly; a boxed int
            // such as 1 throws.
            if (value != null && !(value is double))
            {
                throw new ArgumentException();
            }
            base.Add(key, value);
        }
    }

    class VirtualStringCustomFieldBuilder : AbstractVirtualCustomFieldBuilder
    {
        /// <summary>
        /// Longest string length seen by Add, counted in UTF-16 chars; it starts at 0.
        /// </summary>
        private int m_MaxChars;

        public override CmUserDefColType Cm6Type
        {
            get { return CmUserDefColType.CM_STRING_COL_TYPE; }
        }

        public override ICustomField CreateCustomField()
        {
            const int minimumMaximumLength = 10;
            // The length never falls below 10: values "abc" and "abcdefghijkl" give max(10, 12) =
            // 12, and no values give 10.
            int maxLength = Math.Max(minimumMaximumLength, m_MaxChars);
            var type = new TypeString(maxLength, defaultValue: null, allowReplacement: true, allowRemoval: false, allowEmpty: true);
            var cf = new CustomField(MappingName, DisplayName, DisplayName, type);
            return cf;
        }

        public override void Add(object key, object value)
        {
            string stringValue = value as string;
            if (value != null && stringValue == null)
            {
                throw new ArgumentException();
            }

            if (stringValue != null)
            {
                m_MaxChars = Math.Max(m_MaxChars, stringValue.Length);
            }
            base.Add(key, value);
        }
    }

    class VirtualBoolCustomFieldBuilder : AbstractVirtualCustomFieldBuilder
    {
        /// <summary>
        /// The bool field is reported as a float column and built as a numeric type with two
        /// discrete values.
        /// </summary>
        public override CmUserDefColType Cm6Type
        {
            get { return CmUserDefColType.CM_FLOAT_COL_TYPE; }
        }

        public override ICustomField CreateCustomField()
        {
            var values = new DiscreteValueCollection<double>();

            //adding 'True' to a 'False' translation would result in the wrong 'True' translation in non-English languages.
            MappingHelper.Add(values, 0, Resources.CM6_OFF);
            MappingHelper.Add(values, 1, Resources.CM6_ON);

            // The default 0.0 selects the off value.
            var type = new TypeNumeric(null, 0.0, 0, string.Empty, values, allowReplacement: true, allowRemoval: false);
            var cf = new CustomField(MappingName, DisplayName, DisplayName, type);
            return cf;
        }

        public override void Add(object key, object value)
        {
            // Unlike the other builders, null is rejected here as well, because null is not a
            // bool.
            if (!(value is bool))
            {
                throw new ArgumentException();
            }
            base.Add(key, value);
        }
    }
}
