/*
 * Configures a peak resolution variable with three arguments. These are the calculation mode (EP,
 * USP or statistical moments), which second peak to measure against, and a peak name used when the
 * second peak is Fixed. Argument handling is described by attributes for the ParameterContainer
 * base. Only the header is customised, and it is always extended with the mode.
 */
using System.ComponentModel;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
	internal class ResolutionParameters : ParameterContainer
	{
		#region Choices for Mode

		[TypeConverter(typeof(ChoiceConverter))]
		public enum ModeEnum
		{
			[Choice("ep", "CHOICE_RESOLUTION_EP", typeof(PeakVariableResources))]
			EP,
			[Choice("usp", "CHOICE_RESOLUTION_USP", typeof(PeakVariableResources))]
			USP,
			[Choice("sm", "CHOICE_RESOLUTION_SM", typeof(PeakVariableResources))]
			StatisticalMoments
		}

		#endregion
		#region Choices for Second Peak

		[TypeConverter(typeof(ChoiceConverter))]
		public enum SecondPeakEnum
		{
			[Choice("next", "CHOICE_RESOLUTION_SECOND_PEAK_NEXT", typeof(PeakVariableResources))]
			Next,
			[Choice("previous", "CHOICE_RESOLUTION_SECOND_PEAK_PREVIOUS", typeof(PeakVariableResources))]
			Previous,
			[Choice("next_identified", "CHOICE_RESOLUTION_SECOND_PEAK_NEXT_IDENTIFIED", typeof(PeakVariableResources))]
			NextIdentified,
			[Choice("previous_identified", "CHOICE_RESOLUTION_SECOND_PEAK_PREVIOUS_IDENTIFIED", typeof(PeakVariableResources))]
			PreviousIdentified,
			[Choice("ref", "CHOICE_RESOLUTION_SECOND_PEAK_REFERENCE", typeof(PeakVariableResources))]
			Reference,
			[Choice("istd", "CHOICE_RESOLUTION_SECOND_PEAK_ISTD", typeof(PeakVariableResources))]
			Istd,
			[Choice("fixed", "CHOICE_RESOLUTION_SECOND_PEAK_FIXED", typeof(PeakVariableResources))]
			Fixed
		}

		#endregion

		#region Public Parameters
		/// <summary>
		/// None of the three Parameter attributes sets Default or HiddenIfDefault, unlike the other
		/// containers here.
		/// </summary>
		[GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_MODE")]
		[Parameter(index: 0)]
		public ModeEnum Mode { get; set; }

		[Parameter(index: 1)]
		[GlobalizedProperty(DisplayNameId = "PARAMETER_RESOLUTION_SECOND_PEAK")]
		public SecondPeakEnum SecondPeak { get; set; }

		/// <summary>
		/// FixedPeakName depends on SecondPeak being Fixed, not on Mode.
		/// </summary>
		[Parameter(index: 2)]
		[GlobalizedProperty(DisplayNameId = "PARAMETER_RESOLUTION_FIXED_PEAK")]
		[Condition("SecondPeak", SecondPeakEnum.Fixed)]
		[ParameterEditor(typeof(PeakNameControl))]
		public string FixedPeakName { get; set; }

		#endregion

		/// <summary>
		/// A new instance resolves by EP against the next peak. FixedPeakName starts empty rather
		/// than null.
		/// </summary>
		public ResolutionParameters()
		{
			Mode = ModeEnum.EP;
			SecondPeak = SecondPeakEnum.Next;
			FixedPeakName = "";
		}

		/// <summary>
		/// The header gets only the mode, for example USP, and never the second peak or
		/// FixedPeakName. Two resolution columns that differ only in their second peak therefore
		/// share a header.
		/// </summary>
		public override string GetHeaderFormula(VariableCall call)
		{
			return ChoiceHelper.ExtendHeaderFormula(base.GetHeaderFormula(call), Mode);
		}
	}
}
