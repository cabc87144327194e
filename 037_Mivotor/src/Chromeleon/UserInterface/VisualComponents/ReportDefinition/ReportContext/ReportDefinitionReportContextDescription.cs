/*
 * Builds the catalogue of categories and variables that a report formula can use for one report
 * object. The constructor does all the work by calling base-class helpers one after another. The
 * injection, component, processing method, query and custom formula source are only passed on to
 * those helpers and are not stored here.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportCategory;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext
{
	/// <summary>
	/// Description of the report context of a report object.  This description contains categories and variables.
	/// </summary>
    internal class ReportDefinitionReportContextDescription : ReportObjectDescription
	{
        /// <summary>
        /// The base receives a fixed title and no help topic. Only the injection is checked for
        /// null here.
        /// </summary>
        public ReportDefinitionReportContextDescription(IInjection injection, IComponent component, IProcessingMethod procMethod, 
            IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
            : base("Report Formula", (int)Mivotor.Chromeleon.Help.HelpTopicId.None)
		{
            // Stays null when no injection is given, so the custom formulas category then receives
            // a null sequence.
            ISequence sequence = null;

            if (injection != null)
            {
                sequence = injection.Sequence;
            }

            this.AddGeneralCategory();
            this.AddSequenceCategory(injection);
            this.AddInjectionCategory(injection);
            this.AddAuditTrailCategory(injection);
            this.AddPreconditionCategory(injection);
            this.AddChromatogramCategory(procMethod);
            this.AddDetectionParameterCategory(procMethod);
            this.AddPeakCategories();
            this.AddComponentCategory(component);
            this.AddUnidentifiedPeakGroupCategory(procMethod);
            this.AddProcessingMethodCategory(procMethod);
            this.AddInstrumentMethodCategory();
            this.AddMassSpectrometryCategory();
            this.AddMsDetectionParameterCategory(procMethod);
            // The cast gives the null argument a definite type. This leaves customFormulaSource as
            // the single source passed next to the sequence and query.
            this.AddCustomFormulasCategory(sequence, query, (IEnumerable<ICustomFormulaSource>)null, customFormulaSource);
            this.AddPeptideCategory();
            this.AddNonTargetedMSCategory();
            this.AddImportedPeakResultsCategories(injection);
            this.AddImportedChromatogramCategory(injection);
            // The rdf variable takes no parameters and is typed by the neutral report definition
            // category instance.
            ReportVariableDescription RDFVariableDescription = new ReportVariableDescription("rdf",
                ReportDefinitionReportCategory.NeutralInstance, ReportVariableParameterDescription.NoParameters, (int)Mivotor.Chromeleon.Help.HelpTopicId.RepVar_ReportDefinition);
            this.AddVariableDescription(RDFVariableDescription);
            this.AddGlobalFunctionsCategory();
        }
	}
}
