/*
 * Combines a test-definition report object and a test-results report object into one object.
 * Variables are looked up in the definition first and then in the results, and an unknown-variable
 * error is returned when neither object knows the identifier.
 */
using Microsoft;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest
{
    public class SystemSuitabilityTestCm6CompatibleReportObject : ReportObjectBase
    {
        public SystemSuitabilityTestCm6CompatibleReportObject(
            SystemSuitabilityTestDefinitionReportObject definitionReportObject,
            SystemSuitabilityTestResultsReportObject resultsReportObject
            )
        {
            // Both parts are rejected when null at construction, so GetValue can use them without
            // checks.
            Requires.NotNull(definitionReportObject, "definitionReportObject");
            Requires.NotNull(resultsReportObject, "resultsReportObject");

            DefinitionReportObject = definitionReportObject;
            ResultsReportObject = resultsReportObject;
        }

        public SystemSuitabilityTestDefinitionReportObject DefinitionReportObject { get; private set; }

        public SystemSuitabilityTestResultsReportObject ResultsReportObject { get; private set; }

        public override IReportObjectDescription Description
        {
            // Always describes itself as the definition category, even though results variables
            // can also be resolved here.
            get { return SystemSuitabilityTestDefinitionReportCategory.NeutralInstance; }
        }

        public override ReportValue GetDefaultValue()
        {
            return DefinitionReportObject.GetDefaultValue();
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // An identifier known to both objects resolves to the definition's value; the results
            // object is asked only when the definition returns null.
            ReportValue result = DefinitionReportObject.GetValueOrNull(identifier, arguments);
            if (result == null)
            {
                result = ResultsReportObject.GetValueOrNull(identifier, arguments);
                if (result == null)
                {
                    // The error is reported under the "sst" prefix together with the requested
                    // identifier.
                    result = UnknownVariableError("sst", identifier);
                }
            }
            return result;
        }
    }
}
