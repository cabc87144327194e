using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
	/// <summary>
	/// How the mass spectrum of a mass spectrometry variable is selected. The choice names are what appears in
	/// formulas.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(ChoiceConverter))]
	public enum MassSpectrumSelectionType
	{
		[Choice("Interactive", "CHOICE_SPECTRUM_SELECTION_INTERACTIVE", typeof(MassSpectrometryVariableResources))]
		Interactive,

		[Choice("Peak", "CHOICE_SPECTRUM_SELECTION_PEAK_NUMBER", typeof(MassSpectrometryVariableResources))]
		Peak,

		[Choice("RetentionTime", "CHOICE_STATUS_LOG_RETENTION_TIME", typeof(MassSpectrometryVariableResources))]
		RetentionTime,

		[Choice("ScanNumber", "CHOICE_STATUS_LOG_SCAN_NUMBER", typeof(MassSpectrometryVariableResources))]
		ScanNumber
	}

	/// <summary>
	/// How the scan filter of a mass spectrum is matched: not at all, or by its exact text.
	/// </summary>
	public enum FilterMode
	{
		None,
		Exact
	}

	/// <summary>
	/// The acquisition mode a scan filter matches; its name is written into formulas.
	/// </summary>
	public enum AcquisitionMode
	{
		FullScan,
		SIM
	}

	/// <summary>
	/// The polarity a scan filter matches.
	/// </summary>
	public enum Polarity
	{
		Positive,
		Negative
	}
}
