using System;
using System.IO;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports;
using Mivotor.Common.ReportFormula;
using Xunit;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tests
{
    /// <summary>
    /// The report tables' (052) sorting of numeric cells and the formulas of their column headers, and the property
    /// lines of the text reports.
    /// </summary>
    public class ReportTableRulesTests
    {
        /// <summary>A column of a report table; the tables' own columns are internal.</summary>
        private class TableColumn : ReportTableColumnHeader
        {
            public TableColumn()
            {
            }

            /// <summary>
            /// Passes the source column to the base copy constructor, so that Clone carries the
            /// formulas set on the original into the copy.
            /// </summary>
            private TableColumn(TableColumn other) : base(other)
            {
            }

            /// <summary>
            /// The column has no custom formula source; null is what the base class is handed back
            /// here.
            /// </summary>
            public override ICustomFormulaSource GetCustomFormulaSource()
            {
                return null;
            }

            public override void SetCustomFormulaSource(ICustomFormulaSource source)
            {
            }

            /// <summary>
            /// Builds the copy through the private copy constructor, so the clone is again a
            /// TableColumn; the empty-header test reads its header formula.
            /// </summary>
            public override ReportTableColumnHeader Clone()
            {
                return new TableColumn(this);
            }
        }

        /// <summary>A text report of property lines, as the instrument method's overview writes them.</summary>
        private class PropertyLinesReport : ITextReport
        {
            /// <summary>
            /// Names and values alternate in one flat array: name at even indexes, its value at the
            /// next.
            /// </summary>
            private readonly string[] m_NamesAndValues;

            public PropertyLinesReport(params string[] namesAndValues)
            {
                m_NamesAndValues = namesAndValues;
            }

            public void WriteReport(TextReportTarget target)
            {
                // Steps by two over the pairs, so the array needs an even length; an odd one would
                // index past its end on the last name.
                for (int i = 0; i < m_NamesAndValues.Length; i += 2)
                    target.WritePropertyLine(m_NamesAndValues[i], m_NamesAndValues[i + 1]);
            }
        }

        [Theory]
        [InlineData(double.NaN, 1.0, -1)]
        [InlineData(2.0, double.NaN, 1)]
        [InlineData(double.NaN, double.NaN, 0)]
        [InlineData(double.PositiveInfinity, double.PositiveInfinity, 0)]
        [InlineData(double.NegativeInfinity, double.NegativeInfinity, 0)]
        public void NumericCellsThatAreNaNOrEqualInfinitiesCompareWithoutThrowing(double x, double y, int expected)
        {
            // NaN sorts before any number (NaN vs 1.0 gives -1, 2.0 vs NaN gives 1), and two NaNs
            // or two equal infinities compare as 0.
            Assert.Equal(expected, new ReportValueComparer().Compare(new ReportValue(x), new ReportValue(y)));
        }

        /// <summary>An injection that answers every call with its default; the summary table's rows only hold one.</summary>
        private class InjectionStandIn : System.Runtime.Remoting.Proxies.RealProxy
        {
            public InjectionStandIn() : base(typeof(IInjection))
            {
            }

            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage message)
            {
                var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)message;
                // Answers every call with a null return value and no out arguments, so the proxy
                // stands for an IInjection that holds no data.
                return new System.Runtime.Remoting.Messaging.ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void ASummaryRowWithAnInjectionSortsBeforeOneWithoutAtTheSameSortValue()
        {
            // the summary table's rows and their comparer are internal to the part
            Func<string, Type> type = name => typeof(IReportTable).Assembly.GetType(typeof(IReportTable).Namespace + ".Tables.Summary." + name, true);
            Func<IInjection, object> row = injection =>
            {
                // The true argument lets Activator use the row type's non-public parameterless
                // constructor.
                object created = Activator.CreateInstance(type("SummaryReportTableRow"), true);
                created.GetType().GetProperty("Injection").SetValue(created, injection);
                created.GetType().GetProperty("IsMemberOfMainList").SetValue(created, true);
                return created;
            };
            // The comparer gets a default properties object, so both rows meet the same sort
            // setting and only the injection can order them.
            object comparer = Activator.CreateInstance(type("SummaryReportTableRowComparer"), Activator.CreateInstance(type("SummaryReportTableProperties")));
            Func<object, object, int> compare = (x, y) => (int)comparer.GetType().GetMethod("Compare").Invoke(comparer, new[] { x, y });
            // The transparent proxy is what can be cast to IInjection; the row only needs a
            // non-null injection.
            object withInjection = row((IInjection)new InjectionStandIn().GetTransparentProxy());
            object withoutInjection = row(null);

            // Both orders are checked, so the comparer must give opposite signs and not just a
            // fixed answer.
            Assert.True(compare(withInjection, withoutInjection) < 0);
            Assert.True(compare(withoutInjection, withInjection) > 0);
        }

        [Fact]
        public void AnEmptyHeaderFormulaReadsBackEmptyAndItsCopyGetsNoFormula()
        {
            var column = new TableColumn();
            column.SetFormula("");
            column.SetHeaderFormula("");

            Assert.Equal("", column.GetFormula());
            Assert.Equal("", column.GetHeaderFormula());
            Assert.Equal("", column.Clone().GetHeaderFormula());
        }

        [Theory]
        [InlineData("Gradient run\r\n", "Flow ramp\n")]
        [InlineData("\nGradient run", "\r\nFlow ramp")]
        public void APropertyValueOfOneLineWithALineBreakIsWrittenAsThatLineAlone(string comment, string description)
        {
            var writer = new StringWriter();

            // Localize is off so the property names come out as written, "Comment" and
            // "Description".
            TextReportWriter.WriteReport(writer, new TextReportSettings { Localize = false },
                new PropertyLinesReport("Comment", comment, "Description", description));

            // "Gradient run\r\n" becomes "Comment: Gradient run"; the lines are joined by
            // Environment.NewLine, with none after the last, and a leading break is dropped as
            // well.
            Assert.Equal("Comment: Gradient run" + Environment.NewLine + "Description: Flow ramp", writer.ToString());
        }
    }
}
