/*
 * Registers report variables on a ReportObjectDescription, with one extension method per category.
 * Each public method builds a ReportVariableDescription from a fixed identifier, a category
 * description and a help topic id, then adds it to the target. The context classes call a chosen
 * set of these methods, and that choice decides which variables a report formula can see.
 * Categories tied to data get their description through GetInstance, and the rest use
 * NeutralInstance. Overloads of one category first work out a custom field collection, or null,
 * and then hand off to one core overload. The imported-results methods add nothing unless the
 * sequence is showing imported results and the built description has variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.CustomFormulas;
using Mivotor.Chromeleon.Evaluation.ReportCategories.DataAuditTrail;
using Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction;
using Mivotor.Chromeleon.Evaluation.ReportCategories.General;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.InstrumentMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Cm6History;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Imported;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Chromeleon.Evaluation.ReportCategories.LibrarySpectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;
using Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peptide;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Procedure;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UnidentifiedPeakGroup;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
  /// <summary>
  /// The class keeps no state, and every method acts only on the target passed in. Calling a method
  /// twice calls AddVariableDescription twice with the same identifier, and ReportObjectDescription
  /// decides what happens to that duplicate.
  /// </summary>
  public static class ReportObjectDescriptionExtensions
  {
    /// <summary>
    /// The audit trail category is built from the given data item. The 'precond' variable below
    /// takes the same item but uses a separate category.
    /// </summary>
    public static void AddAuditTrailCategory(this ReportObjectDescription target, IDataItem item)
    {
      target.AddVariable("audit", Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail.AuditTrailReportCategory.GetInstance(item), Mivotor.Chromeleon.Help.HelpTopicId.RepVar_AuditTrail);
    }

    public static void AddPreconditionCategory(this ReportObjectDescription target, IDataItem item)
    {
      target.AddVariable("precond", Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail.PreconditionReportCategory.GetInstance(item), Mivotor.Chromeleon.Help.HelpTopicId.RepVar_Precondition);
    }

    /// <summary>
    /// The cast to ICustomFieldCollection selects the core overload. A bare null would be ambiguous
    /// among the three overloads that take a reference type, and the call would not compile.
    /// </summary>
    public static void AddComponentCategory(this ReportObjectDescription target)
    {
      target.AddComponentCategory((ICustomFieldCollection) null);
    }

    /// <summary>
    /// The fields come from the collection that owns the component (its Parent), not from the
    /// component itself. A null component passes null fields on to GetInstance.
    /// </summary>
    public static void AddComponentCategory(this ReportObjectDescription target, IComponent component)
    {
      ICustomFieldCollection fields = null;
      if (component != null)
        fields = component.Parent.CustomFieldCollection;
      target.AddComponentCategory(fields);
    }

    /// <summary>
    /// The fields come from the processing method's component collection. A null method passes null
    /// fields on.
    /// </summary>
    public static void AddComponentCategory(this ReportObjectDescription target, IProcessingMethod processingMethod)
    {
      ICustomFieldCollection fields = null;
      if (processingMethod != null)
        fields = processingMethod.Components.CustomFieldCollection;
      target.AddComponentCategory(fields);
    }

    /// <summary>
    /// Every component path ends here. Besides adding the 'component' variable, this method calls
    /// AddKnownVariableIdentifier with 'peaktab', which gets no variable description of its own in
    /// this class.
    /// </summary>
    public static void AddComponentCategory(this ReportObjectDescription target, ICustomFieldCollection customFields)
    {
      target.AddKnownVariableIdentifier("peaktab");
      target.AddVariable("component", Mivotor.Chromeleon.Evaluation.ReportCategories.Component.ComponentReportCategory.GetInstance(customFields), Mivotor.Chromeleon.Help.HelpTopicId.RepVar_Component);
    }

    /// <summary>
    /// This category takes no data argument, so its description comes from NeutralInstance rather
    /// than GetInstance.
    /// </summary>
    public static void AddPeptideCategory(this ReportObjectDescription target)
    {
      target.AddVariable("peptide", Mivotor.Chromeleon.Evaluation.ReportCategories.Peptide.PeptideReportCategory.NeutralInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_Peptide);
    }

    public static void AddNonTargetedMSCategory(this ReportObjectDescription target)
    {
      target.AddVariable("nontargetedms", Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS.NonTargetedMSReportCategory.NeutralInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_NonTargetedMS);
    }

    public static void AddNonTargetedMSFrameCategory(this ReportObjectDescription target)
    {
      target.AddVariable("frame", Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS.FrameReportCategory.NeutralInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_NonTargetedMS_Frame);
    }

    /// <summary>
    /// The cast selects the ICustomFieldCollection overload, because a bare null would be ambiguous
    /// with the IProcessingMethod overload.
    /// </summary>
    public static void AddUnidentifiedPeakGroupCategory(this ReportObjectDescription target)
    {
      target.AddUnidentifiedPeakGroupCategory((ICustomFieldCollection) null);
    }

    /// <summary>
    /// The fields come from the processing method's UnidentifiedPeakGroups collection. A null
    /// method passes null fields on.
    /// </summary>
    public static void AddUnidentifiedPeakGroupCategory(this ReportObjectDescription target, IProcessingMethod processingMethod)
    {
      ICustomFieldCollection fields = null;
      if (processingMethod != null)
        fields = processingMethod.UnidentifiedPeakGroups.CustomFieldCollection;
      target.AddUnidentifiedPeakGroupCategory(fields);
    }

    public static void AddUnidentifiedPeakGroupCategory(this ReportObjectDescription target, ICustomFieldCollection customFields)
    {
      target.AddVariable("uiPeakGroup", Mivotor.Chromeleon.Evaluation.ReportCategories.UnidentifiedPeakGroup.UnidentifiedPeakGroupReportCategory.GetInstance(customFields), Mivotor.Chromeleon.Help.HelpTopicId.RepVar_UIPeakGroup);
    }

    /// <summary>
    /// The processing method goes straight to GetInstance, including when it is null, with no
    /// custom field lookup.
    /// </summary>
    public static void AddDetectionParameterCategory(this ReportObjectDescription target, IProcessingMethod procMethod)
    {
      target.AddVariable("det", DetectionParameterReportCategory.GetInstance(procMethod), Mivotor.Chromeleon.Help.HelpTopicId.RepVar_DetectionParameters);
    }

    /// <summary>
    /// The identifier comes from Constants.GlobalFunctionsCategoryId rather than a literal. The
    /// context classes answer any identifier they don't handle through
    /// GlobalFunctionsReportObject.TryGetValue.
    /// </summary>
    public static void AddGlobalFunctionsCategory(this ReportObjectDescription target)
    {
      target.AddVariable(Constants.GlobalFunctionsCategoryId, Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions.GlobalFunctionsReportCategory.NeutralInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_GlobalFunctions);
    }

    public static void AddGeneralCategory(this ReportObjectDescription target)
    {
      target.AddVariable("gen", Mivotor.Chromeleon.Evaluation.ReportCategories.General.GeneralReportCategory.NeutralInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_General);
    }

    /// <summary>
    /// The item may be null. SequenceReportContext calls this with a null sequence when its offer
    /// flag is set.
    /// </summary>
    public static void AddSequenceCategory(this ReportObjectDescription target, IDataItem item)
    {
      target.AddVariable("seq", Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence.SequenceReportCategory.GetInstance(item), Mivotor.Chromeleon.Help.HelpTopicId.RepVar_Sequence);
    }

    /// <summary>
    /// Unlike the methods that add a single variable, this one adds the whole set that
    /// PeakReportCategory.CreateGroupedVariableDescriptions returns for 'peak'. No help topic is
    /// given here.
    /// </summary>
    public static void AddPeakCategories(this ReportObjectDescription target)
    {
      target.AddVariableDescriptions(Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakReportCategory.CreateGroupedVariableDescriptions("peak"));
    }

    public static void AddLibrarySpectrumCategories(this ReportObjectDescription target)
    {
      target.AddVariable("libSpec", LibrarySpectrumReportCategory.NeutralInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_LibrarySpectrum);
    }

    public static void AddSpectrumCategory(this ReportObjectDescription target)
    {
      target.AddVariable("uvSpectrum", SpectrumReportCategory.UVInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_UVSpectrum);
    }

    /// <summary>
    /// 'qnt' is passed to AddKnownVariableIdentifier next to the 'procMeth' variable. 'pgm', 'smp'
    /// and 'history' follow the same pattern.
    /// </summary>
    public static void AddProcessingMethodCategory(this ReportObjectDescription target, IProcessingMethod processingMethod)
    {
      target.AddKnownVariableIdentifier("qnt");
      target.AddVariable("procMeth", Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod.ProcessingMethodReportCategory.GetInstance(processingMethod), Mivotor.Chromeleon.Help.HelpTopicId.RepVar_ProcessingMethod);
    }

    public static void AddInstrumentMethodCategory(this ReportObjectDescription target)
    {
      target.AddKnownVariableIdentifier("pgm");
      target.AddVariable("instMeth", Mivotor.Chromeleon.Evaluation.ReportCategories.InstrumentMethod.InstrumentMethodReportCategory.NeutralInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_InstrumentMethod);
    }

    /// <summary>
    /// The injection, which may be null, goes to GetInstance as given. 'smp' is registered as a
    /// known identifier alongside 'injection'.
    /// </summary>
    public static void AddInjectionCategory(this ReportObjectDescription target, IInjection injection)
    {
      target.AddKnownVariableIdentifier("smp");
      target.AddVariable("injection", Mivotor.Chromeleon.Evaluation.ReportCategories.Injection.InjectionReportCategory.GetInstance(injection), Mivotor.Chromeleon.Help.HelpTopicId.RepVar_Injection);
    }

    public static void AddFractionCategory(this ReportObjectDescription target)
    {
      target.AddVariable("frac", Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction.FractionReportCategory.NeutralInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_Fraction);
    }

    public static void AddFractionTubeCategory(this ReportObjectDescription target)
    {
      target.AddVariable("tube", Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction.FractionTubeReportCategory.NeutralInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_FractionTube);
    }

    public static void AddSSTResultsCategory(this ReportObjectDescription target)
    {
      target.AddVariable("sstResult", Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest.SystemSuitabilityTestResultsReportCategory.NeutralInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_SSTResults);
    }

    public static void AddSSTDefinitionCategory(this ReportObjectDescription target)
    {
      target.AddVariable("sst", Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest.SystemSuitabilityTestDefinitionReportCategory.NeutralInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_SSTDefinition);
    }

    /// <summary>
    /// This overload and the next both register under 'chm' with the same help topic. They differ
    /// only in what GetInstance receives: a chromatogram here, a processing method there.
    /// </summary>
    public static void AddChromatogramCategory(this ReportObjectDescription target, IChromatogram chromatogram)
    {
      target.AddVariable("chm", Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram.ChromatogramReportCategory.GetInstance(chromatogram), Mivotor.Chromeleon.Help.HelpTopicId.RepVar_Chromatogram);
    }

    public static void AddChromatogramCategory(this ReportObjectDescription target, IProcessingMethod method)
    {
      target.AddVariable("chm", Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram.ChromatogramReportCategory.GetInstance(method), Mivotor.Chromeleon.Help.HelpTopicId.RepVar_Chromatogram);
    }

    public static void AddProcedureCategory(this ReportObjectDescription target)
    {
      target.AddVariable("eWorkflow", Mivotor.Chromeleon.Evaluation.ReportCategories.Procedure.ProcedureReportCategory.NeutralInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_eWorkflow);
    }

    /// <summary>
    /// Nothing is added when the description is null or lists no variables. Only the two imported
    /// chromatogram methods use this check.
    /// </summary>
    private static void AddVariableIfNotEmpty(this ReportObjectDescription target, string id, IReportObjectDescription reportObjectDescription, Mivotor.Chromeleon.Help.HelpTopicId helpTopic)
    {
      if (reportObjectDescription == null)
        return;
      if (reportObjectDescription.Variables.Any())
      {
        ReportVariableDescription variable = new ReportVariableDescription(id, reportObjectDescription, (int) helpTopic);
        target.AddVariableDescription(variable);
      }
    }

    /// <summary>
    /// Most public methods use this unconditional path. It does no null or emptiness check, and it
    /// casts the help topic enum to the int that the ReportVariableDescription constructor takes.
    /// </summary>
    private static void AddVariable(this ReportObjectDescription target, string id, IReportObjectDescription reportObjectDescription, Mivotor.Chromeleon.Help.HelpTopicId helpTopic)
    {
      ReportVariableDescription variableDescription = new ReportVariableDescription(id, reportObjectDescription, (int) helpTopic);
      target.AddVariableDescription(variableDescription);
    }

    public static void AddMassSpectrometryCategory(this ReportObjectDescription target)
    {
      target.AddVariable("ms", MassSpectrometryReportCategory.NeutralInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_MassSpectrometry);
    }

    public static void AddDataAuditTrailCategory(this ReportObjectDescription target)
    {
      target.AddVariable("data_audit", DataAuditTrailReportCategory.NeutralInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_DataAuditTrail);
    }

    public static void AddCm6HistoryCategory(this ReportObjectDescription target)
    {
      target.AddKnownVariableIdentifier("history");
      target.AddVariable("history", Cm6HistoryReportCategory.NeutralInstance, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_Cm6History);
    }

    /// <summary>
    /// This is the only method here that gives its variable a parameter description. The
    /// description is built with constructor arguments 0 and 2 and typed to the MS detection
    /// parameter container and editor control. It is added directly rather than through
    /// AddVariable, which has no slot for a parameter description.
    /// </summary>
    public static void AddMsDetectionParameterCategory(this ReportObjectDescription target, IProcessingMethod procMethod)
    {
      ReportVariableParameterDescription parameterDescription = new ReportVariableParameterDescription(0, 2);
      parameterDescription.ParameterContainerType = typeof (MsDetectionParametersCategoryParameters);
      parameterDescription.EditorControlType = typeof (MsDetectionParameterParameterControl);
      IReportVariableDescription variableDescription = (IReportVariableDescription) new ReportVariableDescription("msDet", Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter.MsDetectionParameterReportCategory.GetInstance(procMethod), (IReportVariableParameterDescription) parameterDescription, (int) Mivotor.Chromeleon.Help.HelpTopicId.RepVar_MsDetectionParameters);
      target.AddVariableDescription(variableDescription);
    }

    /// <summary>
    /// The method skips only when all four inputs are null. Any single one, for example a query
    /// with null sequence, sources and source, is enough to add 'cf', and all four go to
    /// GetInstance as given.
    /// </summary>
    public static void AddCustomFormulasCategory(this ReportObjectDescription target, ISequence sequence, IInjectionQueryDataItem query, IEnumerable<ICustomFormulaSource> sourcesList, ICustomFormulaSource customFormulaSource)
    {
      if (sequence == null && query == null && (sourcesList == null && customFormulaSource == null))
        return;
      target.AddVariable("cf", Mivotor.Chromeleon.Evaluation.ReportCategories.CustomFormulas.CustomFormulasReportCategory.GetInstance(sequence, query, sourcesList, customFormulaSource), Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CustomFormulas);
    }

    /// <summary>
    /// The method returns early for a null injection, an injection without a sequence, or a
    /// sequence that isn't showing imported results. The checks short-circuit in that order, so
    /// Sequence is read only on a non-null injection.
    /// </summary>
    public static void AddImportedPeakResultsCategories(this ReportObjectDescription target, IInjection injection)
    {
      if (injection == null || injection.Sequence == null || !injection.Sequence.DisplayingImportedResults)
        return;
      IEnumerable<IReportVariableDescription> variableDescriptions = ImportedPeakReportCategory.CreateGroupedVariableDescriptions("peak_imported", injection);
      // Only descriptions whose returned object description has at least one variable are kept.
      // This is the grouped counterpart of AddVariableIfNotEmpty.
      target.AddVariableDescriptions(variableDescriptions.Where<IReportVariableDescription>(d => d.ReturnObjectDescription.Variables.Any<IReportVariableDescription>()));
    }

    public static void AddImportedChromatogramCategory(this ReportObjectDescription target, IChromatogram chromatogram)
    {
      // This uses the same imported-results gate as the peak method, applied here to the
      // chromatogram's own sequence.
      if (chromatogram == null || chromatogram.Sequence == null || !chromatogram.Sequence.DisplayingImportedResults)
        return;
      target.AddVariableIfNotEmpty("chm_imported", ImportedChromatogramReportCategory.GetInstance(chromatogram), Mivotor.Chromeleon.Help.HelpTopicId.RepVar_Imported_Chromatogram);
    }

    public static void AddImportedChromatogramCategory(this ReportObjectDescription target, IInjection injection)
    {
      // Signals.Count is checked before Signals[0], so an injection with no signals returns
      // instead of indexing past the end. Only the first signal's chromatogram is used; with three
      // signals, the imported chromatogram category reflects signal 0 alone.
      if (injection == null || injection.Signals.Count <= 0 || injection.Sequence == null || !injection.Sequence.DisplayingImportedResults)
        return;
      target.AddVariableIfNotEmpty("chm_imported", ImportedChromatogramReportCategory.GetInstance(injection.Signals[0].Chromatogram), Mivotor.Chromeleon.Help.HelpTopicId.RepVar_Imported_Chromatogram);
    }
  }
}
