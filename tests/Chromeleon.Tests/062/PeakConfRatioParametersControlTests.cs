using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    /// <summary>
    /// The editor of the trace number of peak.confirmationRatio (062) as the formula editor opens it with the
    /// variable's defaults.
    /// </summary>
    public class PeakConfRatioParametersControlTests
    {
        [Fact]
        public void ATraceNumberBeyondTheIntRangeIsStoredAsTheGreatestInt()
        {
            IReportVariableDescription ratio = PeakReportCategory.NeutralInstance.Variables.Single(v => v.Id == PeakReportCategory.PeakConfirmationRatioId);
            IParameterContainer parameters = ratio.ParameterDescription.GetDefaults(null);
            using (var control = new PeakConfRatioParametersControl { Parameters = parameters })
            {
                // the user enters a number the box offers (up to 99999999999) and leaves it
                var box = (NumericUpDown)control.Controls.Find("m_TraceNoNumericUpDown", true)[0];
                box.Value = 3000000000m;
                typeof(Control).GetMethod("OnValidated", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(box, new object[] { EventArgs.Empty });

                Assert.Equal(new[] { int.MaxValue.ToString() }, parameters.ToArgumentStrings(ReportFormula.InvariantParserLocalization));
            }
        }
    }
}
