using System.Linq;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest
{
    /// <summary>
    /// Chooses a system suitability test case of the processing method by name or by number, as
    /// <see cref="ReportUtilities.FindTestCase"/> looks it up.
    /// </summary>
    internal class SelectSSTTestCaseParameterEditorControl : ByNameOrNumberParameterEditorControl
    {
        /// <summary>
        /// Offers the names of the method's test cases and numbers up to their count (1 to 999 without a method).
        /// </summary>
        protected override void OnContextChanged()
        {
            var numTestCases = 999;
            var nameValueItems = new string[0];
            var method = this.Context.TryGetProcessingMethod();
            if (method != null && method.SystemSuitabilityTests != null && method.SystemSuitabilityTests.Count > 0)
            {
                nameValueItems = method.SystemSuitabilityTests.Select(tc => tc.Name.Value).Distinct().ToArray();
                numTestCases = method.SystemSuitabilityTests.Count;
            }
            SetComboBoxItems(nameValueItems);
            SetNumberRange(1, numTestCases);  // 1 based counting in parameters!
        }
    }
}
