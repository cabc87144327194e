/*
 * ByTestCase and SSTCases are the 0 defaults; UnknownEnumValue comes last in each enum, at 2 and
 * 3.
 */
using Mivotor.Chromeleon.Business;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
	internal enum Grouping
	{
		ByTestCase = 0,
		ByInjection,
		UnknownEnumValue
	}

	public enum CaseTypesToShowEnum
	{
		SSTCases = 0,
		UnconditionalCases,
		AllCases,
		UnknownEnumValue
	}
}
