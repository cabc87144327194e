/*
 * Holds the one detection-algorithm choice that the algorithm version variables take as their
 * parameter, and writes that choice into the variable's header formula.
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;
using System.ComponentModel;

using ProcessingMethodVariableResources = Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod.ProcessingMethodVariableResources;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    // Class that is added to the report variable parameters for the algorithm version variables effAlgVer, availAlgVer and isLatestAlgVer
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod.ProcessingMethodVariableResources")]
    class DetectionAlgorithmVersionParameters : ParameterContainer
    {
		/// <summary>
		/// ChoiceConverter converts between each member and the first string of its Choice
		/// attribute; the resource key names the localized display text.
		/// </summary>
		[TypeConverter(typeof(ChoiceConverter))]
    	public enum DetectionAlgorithmMode
		{
			[Choice("cobra", "CHOICE_ALGORITHM_MODE_COBRA", typeof(ProcessingMethodVariableResources))]
			Cobra,
			[Choice("cm6", "CHOICE_ALGORITHM_MODE_CLASSIC", typeof(ProcessingMethodVariableResources))]
			Classic,
			[Choice("icis", "CHOICE_ALGORITHM_MODE_ICIS", typeof(ProcessingMethodVariableResources))]
			Icis,
			[Choice("genesis", "CHOICE_ALGORITHM_MODE_GENESIS", typeof(ProcessingMethodVariableResources))]
			Genesis
		}

		/// <summary>
		/// These constants hold the same text as the Choice keys above, so changing one side alone
		/// makes them disagree.
		/// </summary>
		public const string CobraFormulaString = "cobra";
		public const string ClassicFormulaString = "cm6";
		public const string IcisFormulaString = "icis";
		public const string GenesisFormulaString = "genesis";
    	
		[Parameter(0, Default = DetectionAlgorithmMode.Cobra)]
        [GlobalizedProperty(DisplayNameId = "PARAMETER_DETECTION_ALGORITHM")]
        public DetectionAlgorithmMode Mode { get; set; }

        /// <summary>
        /// Sets Mode to Cobra, the same value the Parameter attribute gives as its default.
        /// </summary>
        public DetectionAlgorithmVersionParameters()
        {
            Mode = DetectionAlgorithmMode.Cobra;
        }

        public override string GetHeaderFormula(VariableCall call)
        {
            // Appends the text ChoiceHelper.ToFormulaString gives for the current Mode to the base
            // header formula.
            return ChoiceHelper.ExtendHeaderFormula(base.GetHeaderFormula(call), ChoiceHelper.ToFormulaString(Mode));
        }
    }
}
