/*
 * Extends the chromatogram report context with one peak group, so formulas can reach that group as
 * a component or as a peak group object. Variable descriptions add the component and peak group
 * categories after the base ones. GetValue answers those identifiers itself and passes every other
 * identifier to the base context.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.PeakGroup;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
	/// <summary>
	/// Reportcontext for reports on chromatography peak groups
	/// </summary>
	public class PeakGroupReportContext : ChromatogramReportContext
	{
		private readonly IPeakGroup m_PeakGroup;

		public IPeakGroup PeakGroup => m_PeakGroup;

		public PeakGroupReportContext( IChromatogram chromatogram, IPeakGroup peakGroup, 
            IInjectionQueryDataItem query, ICustomFormulaSource source )
			: base( chromatogram, query, source )
		{
			m_PeakGroup = peakGroup;
		}

		protected override void CreateVariableDescriptions()
		{
			base.CreateVariableDescriptions();
            m_Description.AddComponentCategory();
            m_Description.AddPeakGroupCategory();
		}

		public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
		{
			// Matching ignores case, so "PeakGroup" and "peakgroup" both match. "component" and
			// "peaktab" return the same kind of object, built from the peak group.
			switch (identifier.ToLower())
			{
				case "component":
				case "peaktab":
					return new ReportValue(new ComponentReportObject(PeakGroup, Injection));
				case "peakgroup":
					return new ReportValue(new PeakGroupReportObject(PeakGroup, Injection));
				case "uipeakgroup":
					return new ReportValue(new Mivotor.Chromeleon.Evaluation.ReportCategories.PeakGroup.UIPeakGroupReportObject(PeakGroup, Injection));
			}

			return base.GetValue(identifier, arguments);
		}
	}
}
