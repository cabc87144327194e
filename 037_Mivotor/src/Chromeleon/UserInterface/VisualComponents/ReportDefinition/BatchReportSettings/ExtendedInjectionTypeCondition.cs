/*
 * Decides whether an injection holds one of the flagged places in its sequence (first, last, last
 * standard), and turns the set flags into text. The flags live in one enumeration value held by an
 * enum serialization adapter, which is stored under the member name ExtendedCondition. The public
 * constructor sets that value, and the internal parameterless one leaves it at None. Evaluate and
 * WriteExtendedInjectionTypes both test the same three flags one at a time, so a condition can
 * combine several places.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// The condition of a sheet setup on an injection's place in its sequence: the first injection, the last
    /// one, the last standard.
    /// </summary>
    [CmDataContract]
    public class ExtendedInjectionTypeCondition
    {
        /// <summary>
        /// The adapter wraps the enumeration so the serializer can store it; it starts at None and
        /// is only read after construction.
        /// </summary>
        [CmDataMember(MemberName = "ExtendedCondition")]
        private EnumSerializationAdapter<ExtendedCondition> m_ExtendedCondition =
            new EnumSerializationAdapter<ExtendedCondition>(ExtendedCondition.None);

        public ExtendedInjectionTypeCondition(ExtendedCondition extendedCondition)
        {
            m_ExtendedCondition.Value = extendedCondition;
        }

        internal ExtendedInjectionTypeCondition()
        {
        }

        public ExtendedCondition ExtendedCondition
        {
            get { return m_ExtendedCondition.Value; }
        }

        /// <summary>True when the injection holds one of the places the condition names in its sequence.</summary>
        public bool Evaluate(IInjection injection)
        {
            if (injection == null || injection.Sequence == null)
            {
                return false;
            }
            // The injections are put into a list once, so the first and last can be reached by
            // index and the last standard found with one backward scan; Cast throws if an element
            // is not an IInjection.
            List<IInjection> injections = injection.Sequence.Injections.Cast<IInjection>().ToList();
            ExtendedCondition condition = ExtendedCondition;
            // Each flag is checked on its own and the first match returns true. For example,
            // FirstInjection|LastStandardInjection on five injections whose only standard is the
            // third is true for the first and the third. Matching uses the injections' Equals, and
            // an empty sequence fails every check.
            if ((condition & ExtendedCondition.FirstInjection) != 0 && injections.Count > 0 && injections[0].Equals(injection))
            {
                return true;
            }
            if ((condition & ExtendedCondition.LastInjection) != 0 && injections.Count > 0 && injections[injections.Count - 1].Equals(injection))
            {
                return true;
            }
            if ((condition & ExtendedCondition.LastStandardInjection) != 0)
            {
                // Injections with no type are skipped, and the stored type is compared as
                // SampleType through an int cast; with no standard in the sequence the result is
                // null and this flag fails.
                IInjection lastStandard = injections.LastOrDefault(i => i.Type.Value.HasValue && (SampleType)(int)i.Type.Value.Value == SampleType.Standard);
                if (lastStandard != null && lastStandard.Equals(injection))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The places the condition names, as text.</summary>
        public string WriteExtendedInjectionTypes()
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(ExtendedCondition));
            var names = new List<string>();
            // The fixed array sets the output order (first, last, last standard) whatever order
            // the flags were combined in; no set flag gives an empty join.
            foreach (ExtendedCondition flag in new[] { ExtendedCondition.FirstInjection, ExtendedCondition.LastInjection, ExtendedCondition.LastStandardInjection })
            {
                if ((ExtendedCondition & flag) != 0)
                {
                    names.Add(converter.ConvertToString(flag));
                }
            }
            return string.Join(InjectionTypeCondition.FormattedEnumerationSeparator, names);
        }
    }
}
