/*
 * Translates four injection and sequence properties between enum values and the one-character
 * codes stored in SQL. PropertyHasPredefinedValues tells a caller whether a property id has such a
 * list. GetPredefinedValues returns the enum member names offered as choices, and GetSqlValue
 * turns a chosen enum's integer value into its stored code. All three methods read the same four
 * static read-only dictionaries, which are built once and never changed.
 */
namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.InjectionQuery
{
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// SQL value mappings for predefined values for several properties
    /// </summary>
    public static class Cm6SqlValueMappings
    {
        #region Methods

        /// <summary>
        /// The id check ignores case and rejects null or whitespace, so "InjType" passes here even
        /// though the switches in the other two methods match only the exact lower-case ids.
        /// </summary>
        public static bool PropertyHasPredefinedValues(string propertyId)
        {
            return !string.IsNullOrWhiteSpace(propertyId)
                && (propertyId.Equals("injtype", System.StringComparison.OrdinalIgnoreCase)
                || propertyId.Equals("injautopurificationtype", System.StringComparison.OrdinalIgnoreCase)
                || propertyId.Equals("injstatus", System.StringComparison.OrdinalIgnoreCase)
                || propertyId.Equals("seqsignstatus", System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Yields the enum member names, such as "Standard", not the SQL codes. A null or unknown
        /// id falls through the switch to an empty sequence.
        /// </summary>
        public static IEnumerable<object> GetPredefinedValues(string propertyId)
        {
            switch (propertyId)
            {
                case "injtype":
                {
                    return s_SampleTypeValueMap.Select(item => item.Key.ToString());
                }
                case "injautopurificationtype":
                {
                    return s_SampleAutoPurificationValueMap.Select(item => item.Key.ToString());
                }
                case "injstatus":
                {
                    return s_SampleStatusValueMap.Select(item => item.Key.ToString());
                }
                case "seqsignstatus":
                {
                    return s_SequenceSignStatusValueMap.Select(item => item.Key.ToString());
                }
            }

            return Enumerable.Empty<object>();
        }

        /// <summary>
        /// Finds the map entry whose enum key, cast to int, equals enumValue. For example,
        /// "injtype" with the integer of Cm6SampleType.Standard returns "S".
        /// </summary>
        public static string GetSqlValue(string propertyId, int enumValue)
        {
            switch (propertyId)
            {
                case "injtype":
                {
                    // When no key matches, FirstOrDefault yields a default pair, so the result is
                    // null. An unrecognised property id instead returns string.Empty below.
                    return s_SampleTypeValueMap.FirstOrDefault(item => (int)item.Key == enumValue).Value;
                }
                case "injautopurificationtype":
                {
                    return s_SampleAutoPurificationValueMap.FirstOrDefault(item => (int)item.Key == enumValue).Value;
                }
                case "injstatus":
                {
                    return s_SampleStatusValueMap.FirstOrDefault(item => (int)item.Key == enumValue).Value;
                }
                case "seqsignstatus":
                {
                    return s_SequenceSignStatusValueMap.FirstOrDefault(item => (int)item.Key == enumValue).Value;
                }
            }

            return string.Empty;
        }

        #endregion

        #region Fields

        /// <summary>
        /// The same letter can mean different things in different maps: "F" is Unspiked here,
        /// Finished for status and Fraction for auto-purification. The property id must therefore
        /// select the map.
        /// </summary>
        static readonly Dictionary<Cm6SampleType, string> s_SampleTypeValueMap = new Dictionary<Cm6SampleType, string>
        {
            { Cm6SampleType.BlankRun, "B" },
            { Cm6SampleType.MatrixBlank, "M" },
            { Cm6SampleType.Spiked, "P" },
            { Cm6SampleType.Standard, "S" },
            { Cm6SampleType.Unknown, "U" },
            { Cm6SampleType.Unspiked, "F" },
            { Cm6SampleType.Validate, "V" }
        };

        static readonly Dictionary<Cm6SampleStatus, string> s_SampleStatusValueMap = new Dictionary<Cm6SampleStatus, string>
        {
            { Cm6SampleStatus.Finished, "F" },
            { Cm6SampleStatus.Interrupted, "I" },
            { Cm6SampleStatus.Multiple, "M" },
            { Cm6SampleStatus.PreparingMultiple, "T" },
            { Cm6SampleStatus.PreparingSingle, "P" },
            { Cm6SampleStatus.RunningMultiple, "L" },
            { Cm6SampleStatus.RunningSingle, "R" },
            { Cm6SampleStatus.Single, "S" }
        };

        static readonly Dictionary<Cm6SampleAutoPurificationType, string> s_SampleAutoPurificationValueMap = new Dictionary
            <Cm6SampleAutoPurificationType, string>
        {
            { Cm6SampleAutoPurificationType.Analytic, "A" },
            { Cm6SampleAutoPurificationType.Fraction, "F" },
            { Cm6SampleAutoPurificationType.Preparation, "P" }
        };

        /// <summary>
        /// Unlike the other maps, the three waiting states here are stored as the digits "1" to "3"
        /// rather than letters.
        /// </summary>
        static readonly Dictionary<Cm6SequenceSignStatus, string> s_SequenceSignStatusValueMap = new Dictionary
            <Cm6SequenceSignStatus, string>
        {
            { Cm6SequenceSignStatus.Approved, "A" },
            { Cm6SequenceSignStatus.NotSigned, "N" },
            { Cm6SequenceSignStatus.Reviewed, "R" },
            { Cm6SequenceSignStatus.Submitted, "S" },
            { Cm6SequenceSignStatus.WaitingForApproval, "3" },
            { Cm6SequenceSignStatus.WaitingForReview, "2" },
            { Cm6SequenceSignStatus.WaitingForSubmit, "1" },
        };

        #endregion
    }
}
