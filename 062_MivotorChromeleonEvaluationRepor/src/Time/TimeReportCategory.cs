/*
 * Exposes a date-time value to report formulas through four named variables: local, utc,
 * offsetHours and format. TimeReportObject holds an optional ReportDateTimeOffset and routes each
 * variable name to a compute method. Each compute method checks the argument count first and
 * returns an error value when no time is held. TimeReportCategory registers the variable
 * descriptions in two lazily built shared instances: the neutral one lists all four variables, and
 * the fixed-offset one lists only offsetHours and format. The object returned by local uses the
 * fixed-offset instance. FormatParameters parses the optional single argument of format against a
 * fixed set of format strings.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using static Mivotor.Common.ReportFormula.ReportValue;
using ValueType = Mivotor.Common.ReportFormula.ReportValue.ValueType;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Time
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Time.TimeVariableResources")]
    internal class FormatParameters : ParameterContainer
    {
        /// <summary>
        /// The Default choice, the prefix test in Parse and the fallback in ComputeFormat all share
        /// this string, so changing it changes all three.
        /// </summary>
        public const string DefaultFormat = "cm7:default";

        [TypeConverter(typeof(ChoiceConverter))]
        public enum FormatEnum
        {
            [Choice(DefaultFormat, "CHOICE_FORMAT_DEFAULT", typeof(TimeVariableResources))]
            Default,

            [Choice("yyyy-mm-ddThh:mm:sstzo", "CHOICE_FORMAT_ISO_8601", typeof(TimeVariableResources))]
            Iso8601,

            [Choice("cm7:D", "CHOICE_FORMAT_LONG_DATE", typeof(TimeVariableResources))]
            LongDate,

            [Choice("cm7:d", "CHOICE_FORMAT_SHORT_DATE", typeof(TimeVariableResources))]
            ShortDate,

            [Choice("tzo", "CHOICE_FORMAT_TIME_OFFSET", typeof(TimeVariableResources))]
            TimeOffset,

            [Choice("hh:mm:ss tzo", "CHOICE_FORMAT_LONG_TIME", typeof(TimeVariableResources))]
            LongTime,

            [Choice("hh:mm tzo", "CHOICE_FORMAT_SHORT_TIME", typeof(TimeVariableResources))]
            ShortTime
        };

        [Parameter(0, Default = FormatEnum.Default, HiddenIfDefault = true)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_FORMAT")]
        public FormatEnum Format { get; set; }

        public FormatParameters()
        {
            Format = FormatEnum.Default;
        }

        /// <summary>
        /// With no arguments, parsing is left to the base class. Otherwise Format is reset to
        /// Default before matching, so a failed parse leaves Default rather than an earlier choice.
        /// The "cm7:" prefix is matched case-insensitively, but the rest ("D" or "d") and the other
        /// literal strings are case-sensitive. For example, "CM7:d" gives ShortDate, and "cm7:x"
        /// gives an error quoting "x".
        /// </summary>
        public override ParameterParseResult Parse(string[] args, IParserLocalization localization)
        {
            if (args.Length == 0)
                return base.Parse(args, localization);

            ParameterParseResult result = new ParameterParseResult(this, args);

            Format = FormatEnum.Default;

            string argument = args[0].Unquote();

            // A null result from Unquote is reported as an invalid value, quoting the raw argument
            // as given.
            if (argument == null)
                result.Error = string.Format(CultureInfo.CurrentCulture, ReportUtilityResources.ERR_INVALID_PARAMETER_VALUE, args[0]);
            else if (argument.StartsWith(DefaultFormat, StringComparison.OrdinalIgnoreCase)) // also matches "cm7:default X"
                /* keeps default format */;
            else if (argument.StartsWith("cm7:", StringComparison.OrdinalIgnoreCase))
            {
                argument = argument.Substring(4);

                if (argument == "D")
                    Format = FormatEnum.LongDate;
                else if (argument == "d")
                    Format = FormatEnum.ShortDate;
                else
                    result.Error = string.Format(CultureInfo.CurrentCulture, ReportUtilityResources.ERR_INVALID_PARAMETER_VALUE, argument);
            }
            else if (argument == "yyyy-mm-ddThh:mm:sstzo")
                Format = FormatEnum.Iso8601;
            else if (argument == "tzo")
                Format = FormatEnum.TimeOffset;
            else if (argument == "hh:mm:ss tzo")
                Format = FormatEnum.LongTime;
            else if (argument == "hh:mm tzo")
                Format = FormatEnum.ShortTime;
            else
                result.Error = string.Format(CultureInfo.CurrentCulture, ReportUtilityResources.ERR_INVALID_PARAMETER_VALUE, argument);

            // Extra arguments overwrite any earlier value error with a count error, while Format
            // keeps whatever the first argument set.
            if (args.Length > 1)
                result.Error = string.Format(CultureInfo.CurrentCulture, ReportUtilityResources.ERR_INVALID_PARAMETER_COUNT, 1);

            return result;
        }
    }


    public class TimeReportCategory : ReportCategory, IValueTypeExtensionReportObjectDescription
    {
        public const string LocalId = "local";
        public const string OffsetHoursId = "offsetHours";
        public const string UtcId = "utc";
        public const string FormatId = "format";

        /// <summary>
        /// The constructor is private, so these two lazily created instances are the only ones;
        /// each is built on first access and then shared.
        /// </summary>
        private static readonly Lazy<TimeReportCategory> s_NeutralInstance = new Lazy<TimeReportCategory>(() => new TimeReportCategory(false));
        private static readonly Lazy<TimeReportCategory> s_FixedTimeOffsetInstance = new Lazy<TimeReportCategory>(() => new TimeReportCategory(true));

        private TimeReportCategory(bool hasFixedTimeOffset)
            : base(TimeVariableResources.CATEGORY_NAME, HelpTopicId.RepVar_time)
        {
            // Only the neutral instance offers local and utc. Reading FixedTimeInstance here
            // forces the fixed-offset instance to be built. That instance skips this branch, so
            // there is no recursion.
            if (!hasFixedTimeOffset)
            {
                // The result of local is described by the fixed-offset category instead of a plain
                // value type. This matches the TimeReportObject that ComputeLocalTime returns.
                AddVariableDescription(LocalId, TimeVariableResources.LOCAL_NAME, TimeVariableResources.LOCAL_HEADER,
                        FixedTimeInstance, "\"\"", Constants.DateTimeFormat, NoParameters, HelpTopicId.RepVar_time_local);
                AddVariableDescription(UtcId, TimeVariableResources.UTC_NAME, TimeVariableResources.UTC_HEADER,
                        ValueType.DateTime, "\"\"", Constants.DateTimeFormat, NoParameters, HelpTopicId.RepVar_time_utc);
            }

            AddVariableDescription(OffsetHoursId, TimeVariableResources.OFFSET_HOURS_NAME, TimeVariableResources.OFFSET_HOURS_HEADER,
                    ValueType.Double, "\"\"", "0.00", NoParameters, HelpTopicId.RepVar_time_offsetHours);
            // format accepts zero or one parameter, described and parsed by FormatParameters.
            AddVariableDescription(FormatId, TimeVariableResources.FORMAT_NAME, TimeVariableResources.FORMAT_HEADER,
                    ValueType.String, "\"\"", Constants.GeneralFormat, CreateAutoParameterDescription(0, 1, typeof(FormatParameters)), HelpTopicId.RepVar_time_format);
        }

        public static TimeReportCategory NeutralInstance { get { return s_NeutralInstance.Value; } }
        public static TimeReportCategory FixedTimeInstance { get { return s_FixedTimeOffsetInstance.Value; } }

        /// <summary>
        /// Presents this category as an extension of the DateTime value type.
        /// </summary>
        public ValueType ExtendedType { get { return ValueType.DateTime; } }
    }


    public class TimeReportObject : ReportObjectBase, IValueTypeExtensionReportObject
    {
        private readonly TimeReportCategory m_Description;
        /// <summary>
        /// Null means no time is held. Every variable and the default value then return an
        /// ERR_NO_DATETIME error instead of throwing.
        /// </summary>
        private readonly ReportDateTimeOffset? m_ReportDateTimeOffset;

        /// <summary>
        /// A null wrapper and a null inner value both leave the object empty; the unknown-time-zone
        /// flag is carried into the stored value.
        /// </summary>
        public TimeReportObject(IDateTimeOffsetValue value)
        {
            m_Description = TimeReportCategory.NeutralInstance;
            if (value != null)
            {
                if (value.Value != null)
                {
                    m_ReportDateTimeOffset = new ReportDateTimeOffset(value.Value.Value, value.UnknownTimeZone);
                }
            }
        }

        /// <summary>
        /// Used only by ComputeLocalTime, so the caller can choose the category that describes the
        /// new object.
        /// </summary>
        private TimeReportObject(ReportDateTimeOffset value, TimeReportCategory category)
        {
            m_Description = category;
            m_ReportDateTimeOffset = value;
        }

        public TimeReportObject(DateTimeOffset? offset, bool isUnknownTimeOffset)
        {
            m_Description = TimeReportCategory.NeutralInstance;

            if (offset != null)
            {
                m_ReportDateTimeOffset = new ReportDateTimeOffset(offset.Value, isUnknownTimeOffset);
            }
        }

        /// <summary>
        /// The entry's StartTime is stored with its offset treated as known, so offsetHours works
        /// on it.
        /// </summary>
        public TimeReportObject(ITransactionLogEntry entry)
        {
            m_Description = TimeReportCategory.NeutralInstance;
            if (entry != null)
            {
                m_ReportDateTimeOffset = new ReportDateTimeOffset(entry.StartTime, false);
            }
        }

        public override IReportObjectDescription Description
        {
            get
            {
                return m_Description;
            }
        }

        public override ReportValue GetDefaultValue()
        {
            if (m_ReportDateTimeOffset == null)
                return ReportUtilities.Error(TimeVariableResources.ERR_NO_DATETIME);
            return new ReportValue(m_ReportDateTimeOffset.Value);
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // The identifier is first mapped to its canonical id without regard to case, so "UTC"
            // reaches the utc case. Anything unmatched returns an unknown-variable error naming
            // this object.
            switch (m_Description.TryGetIdCaseInsensitively(identifier))
            {
                case TimeReportCategory.LocalId: return ComputeLocalTime(arguments);
                case TimeReportCategory.OffsetHoursId: return ComputeOffsetHours(arguments);
                case TimeReportCategory.UtcId: return ComputeUtcTime(arguments);
                case TimeReportCategory.FormatId: return ComputeFormat(arguments);
                default: return UnknownVariableError(m_Description.ObjectName, identifier);
            }
        }

        /// <summary>
        /// The argument count is checked before the presence of a time, so a count error takes
        /// precedence over ERR_NO_DATETIME.
        /// </summary>
        private ReportValue ComputeLocalTime(IReportVariableArguments arguments)
        {
            if (arguments.Count != 0)
                return InvalidParameterCountError(0);
            if (m_ReportDateTimeOffset == null)
                return ReportUtilities.Error(TimeVariableResources.ERR_NO_DATETIME);
            // The local DateTime is wrapped in a new object tied to the fixed-offset category, so
            // the result offers only offsetHours and format.
            var reportDateTimeOffset = new ReportDateTimeOffset(m_ReportDateTimeOffset.Value.LocalDateTime);
            var value = new TimeReportObject(reportDateTimeOffset, TimeReportCategory.FixedTimeInstance);
            return new ReportValue(value);
        }

        private ReportValue ComputeUtcTime(IReportVariableArguments arguments)
        {
            if (arguments.Count != 0)
                return InvalidParameterCountError(0);
            if (m_ReportDateTimeOffset == null)
                return ReportUtilities.Error(TimeVariableResources.ERR_NO_DATETIME);
            // The UTC time is returned as a plain DateTime value, not as a TimeReportObject, so no
            // further time variables can be read from it.
            return new ReportValue(m_ReportDateTimeOffset.Value.UtcDateTime);
        }

        private ReportValue ComputeOffsetHours(IReportVariableArguments arguments)
        {
            if (arguments.Count != 0)
                return InvalidParameterCountError(0);
            if (m_ReportDateTimeOffset == null)
                return ReportUtilities.Error(TimeVariableResources.ERR_NO_DATETIME);
            // An unknown offset produces an error instead of a number that would look valid.
            if (m_ReportDateTimeOffset.Value.IsUnknownTimeOffset)
                return ReportUtilities.Error(TimeVariableResources.ERR_UNKNOWN_TIME_OFFSET);

            // TotalHours keeps fractional offsets: +05:30 yields 5.5 and -08:00 yields -8.
            return new ReportValue(m_ReportDateTimeOffset.Value.DateTimeOffset.Offset.TotalHours);
        }

        private ReportValue ComputeFormat(IReportVariableArguments arguments)
        {
            // Two or more arguments give a count error stating the allowed range of 0 to 1.
            if (arguments.Count > 1)
                return InvalidParameterCountError(0, 1);

            // With no argument, the default format string is used, the same one that
            // FormatParameters treats as the Default choice.
            string format = FormatParameters.DefaultFormat;
            // The string is passed straight to the formatter without going through
            // FormatParameters.Parse.
            if (arguments.Count == 1)
                format = ReportUtilities.GetStringArgument(arguments, 0, 1);
            // The argument is read before this check, so an object without a time still reads its
            // argument before returning ERR_NO_DATETIME.
            if (m_ReportDateTimeOffset == null)
                return ReportUtilities.Error(TimeVariableResources.ERR_NO_DATETIME);

            return new ReportValue(FormatUtilities.FormatWithTimeOffset(format, m_ReportDateTimeOffset.Value, false));
        }
    }
}
