using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    /// <summary>
    /// The report column values computed for injections (the sequence editor's report columns),
    /// kept per injection, channel and column (with its formula) until the injection's data changes.
    /// A value is computed by evaluating the column's formula in the report context of the injection
    /// on the channel, which the part that knows the report categories gives (<see cref="ContextFactory"/>).
    /// The Studio drops an injection's values when its data is reloaded. The active columns (those a grid
    /// shows) keep their values; the values of other columns are dropped when an injection's value is added.
    /// </summary>
    public static class ReportColumnCache
    {
        /// <summary>The values of each injection, by the column (and channel) they were computed for.</summary>
        private static readonly Dictionary<Uri, Dictionary<string, ReportValue>> s_Values = new Dictionary<Uri, Dictionary<string, ReportValue>>();

        /// <summary>The keys of the columns that are shown.</summary>
        private static readonly HashSet<string> s_Active = new HashSet<string>();

        /// <summary>
        /// Makes the report context of an injection on a channel (with the custom formulas of the source
        /// given, or of the injection's sequence when null); set by the sequence editor.
        /// </summary>
        public static Func<IInjection, string, ICustomFormulaSource, IReportObject> ContextFactory { get; set; }

        /// <summary>The report context of <paramref name="injection"/> on <paramref name="channel"/>.</summary>
        public static IReportObject CreateContext(IInjection injection, string channel, ICustomFormulaSource customFormulaSource)
        {
            Func<IInjection, string, ICustomFormulaSource, IReportObject> factory = ContextFactory;
            if (factory == null)
            {
                throw new InvalidOperationException("No report context factory is set.");
            }
            return factory(injection, channel, customFormulaSource);
        }

        private static string Key(string channel, ReportColumn column)
        {
            return (channel ?? string.Empty) + "\n" + column.Id + "\n" + column.Formula;
        }

        public static bool IsReportValueCached(IInjection injection, string channel, ReportColumn column)
        {
            return TryGetValue(injection, channel, column) != null;
        }

        /// <summary>Computes the value of <paramref name="column"/> for the injection on the channel and keeps it.</summary>
        public static void AddReportValue(IInjection injection, string channel, ReportColumn column)
        {
            if (injection == null || injection.Url == null || column == null)
            {
                return;
            }
            ReportValue value = Compute(injection, channel, column, null);
            lock (s_Values)
            {
                Dictionary<string, ReportValue> values;
                if (!s_Values.TryGetValue(injection.Url, out values))
                {
                    values = new Dictionary<string, ReportValue>();
                    s_Values[injection.Url] = values;
                }
                if (s_Active.Count > 0)
                {
                    foreach (string inactive in values.Keys.Where(key => !s_Active.Contains(key)).ToList())
                    {
                        values.Remove(inactive);
                    }
                }
                values[Key(channel, column)] = value;
            }
        }

        /// <summary>
        /// The value of <paramref name="column"/> for the injection on the channel as a cell shows it (a number, or
        /// the text of the value or of its error); null while it is not computed.
        /// </summary>
        public static object GetReportValue(IInjection injection, string channel, ReportColumn column, ICustomFormulaSource customFormulaSource)
        {
            ReportValue value = TryGetValue(injection, channel, column);
            if (value == null)
            {
                return null;
            }
            return value.IsNumeric ? value.NumericValue : value.ToString();
        }

        /// <summary>The numeric value of <paramref name="column"/> for the injection on the channel; false when it is not computed or not a number.</summary>
        public static bool TryGetNumericReportValue(IInjection injection, string channel, ReportColumn column, ICustomFormulaSource customFormulaSource, out double numericValue)
        {
            ReportValue value = TryGetValue(injection, channel, column);
            numericValue = value != null && value.IsNumeric ? value.NumericValue : double.NaN;
            return value != null && value.IsNumeric && !double.IsNaN(numericValue);
        }

        /// <summary>No column counts as shown until the next <see cref="SetActive"/>.</summary>
        public static void ResetActive()
        {
            lock (s_Values)
            {
                s_Active.Clear();
            }
        }

        /// <summary><paramref name="column"/> is shown on the channel: its values are kept.</summary>
        public static void SetActive(string channel, ReportColumn column)
        {
            lock (s_Values)
            {
                s_Active.Add(Key(channel, column));
            }
        }

        private static ReportValue TryGetValue(IInjection injection, string channel, ReportColumn column)
        {
            if (injection == null || injection.Url == null || column == null)
            {
                return null;
            }
            lock (s_Values)
            {
                Dictionary<string, ReportValue> values;
                ReportValue value;
                return s_Values.TryGetValue(injection.Url, out values) && values.TryGetValue(Key(channel, column), out value) ? value : null;
            }
        }

        private static ReportValue Compute(IInjection injection, string channel, ReportColumn column, ICustomFormulaSource customFormulaSource)
        {
            if (string.IsNullOrEmpty(column.Formula))
            {
                return new ReportValue(string.Empty);
            }
            return new ReportFormula(column.Formula).ComputeResult(CreateContext(injection, channel, customFormulaSource));
        }

        /// <summary>
        /// Removes all cached report values of the specified injections; they are computed again
        /// when they are next asked for.
        /// </summary>
        public static void RemoveReportValues(IEnumerable<IInjection> injections)
        {
            if (injections == null)
            {
                throw new ArgumentNullException("injections");
            }
            lock (s_Values)
            {
                foreach (IInjection injection in injections)
                {
                    if (injection != null && injection.Url != null)
                    {
                        s_Values.Remove(injection.Url);
                    }
                }
            }
        }
    }
}
