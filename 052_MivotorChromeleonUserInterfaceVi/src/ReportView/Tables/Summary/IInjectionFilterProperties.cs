/*
 * Filter properties: whether each sample type is included, plus the custom-condition query model.
 */
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
	public interface IInjectionFilterProperties
	{
		bool GetIncludeInjectionType(SampleType sampleType);
		IInjectionQueryDataModel CustomConditions { get; }
	}
}
