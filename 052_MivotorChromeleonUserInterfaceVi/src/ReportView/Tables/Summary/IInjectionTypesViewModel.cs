/*
 * View model that sets and reads an include flag for each sample type in the injection filter.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
	internal interface IInjectionTypesViewModel : IViewModel
	{
		void SetFilterInjectionTypes(SampleType sampleType, bool value);
		bool GetFilterInjectionTypes(SampleType sampleType);
	}
}
