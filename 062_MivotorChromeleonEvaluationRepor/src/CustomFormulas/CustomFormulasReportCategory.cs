/*
 * Builds a report category that exposes one string-typed report variable for each distinct custom
 * formula name. Formulas from customFormulaSource are registered first. After that come formulas
 * from the sources of the query, the sequence and sourcesList, taken in order of their source key.
 * For a given name, only the first formula seen creates a variable. NeutralInstance caches one
 * category built without any sources, while GetInstance creates a new category on every call.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;



namespace Mivotor.Chromeleon.Evaluation.ReportCategories.CustomFormulas
{
  /// <summary>
  /// Represents a <see cref="ReportCategory"/> that holds one <see cref="IReportVariableDescription"/>
  /// for each available custom formula.
  /// </summary>
  public class CustomFormulasReportCategory : ReportCategory
  {
    /// <summary>
    /// Created on the first access to NeutralInstance and reused afterwards.
    /// </summary>
    private static CustomFormulasReportCategory s_NeutralInstance;
    private CustomFormulasReportCategory(ISequence sequence, IInjectionQueryDataItem query,
      IEnumerable<ICustomFormulaSource> sourcesList, ICustomFormulaSource customFormulaSource)
      : base(CustomFormulasResources.NAME_CUSTOMFORMULAS_CATEGORY, HelpTopicId.RepVar_CustomFormulas)
    {
      var descriptionsDictionary = new Dictionary<string, IReportVariableDescription>();

      if (customFormulaSource != null)
      {
        var customFormulas = customFormulaSource.GetCustomFormulas();
        foreach (var cf in customFormulas)
        {
          // Later formulas with a name already present are ignored, so the preferred source wins
          // over all others.
          if (!descriptionsDictionary.ContainsKey(cf.Name))
          {
            var reportVariableDescription = new ReportVariableDescription(cf.Name, cf.Name, cf.Header, ReportValue.ValueType.String, cf.Unit, cf.Format, NoParameters, (int)HelpTopicId.RepVar_CustomFormula);
            descriptionsDictionary.Add(cf.Name, reportVariableDescription);
          }
        }
      }

      var sources = new List<ICustomFormulaSource>();
      if (query != null)
      {
        var queryManager = new CustomFormulaSourceManager(query);
        sources.AddRange(queryManager.GetSources());
      }
      if (sequence != null)
      {
        var sequenceManager = new CustomFormulaSourceManager(sequence);
        sources.AddRange(sequenceManager.GetSources());
      }
      if (sourcesList != null)
      {
        sources.AddRange(sourcesList);
      }
      // Sorting by source key means that, among the remaining sources, the key order rather than
      // the query, sequence or list order decides which duplicate name wins.
      var orderedSources = sources.OrderBy(s => CustomFormulaSourceHelper.GetSourceKey(s));
      foreach (var source in orderedSources)
      {
        // This source's formulas were already registered above, so it is skipped here.
        if (source == customFormulaSource)
          continue;
        var customFormulas = source.GetCustomFormulas();
        foreach (var cf in customFormulas)
        {
          if (!descriptionsDictionary.ContainsKey(cf.Name))
          {
            var reportVariableDescription = new ReportVariableDescription(cf.Name, cf.Name, cf.Header, ReportValue.ValueType.String, cf.Unit, cf.Format, NoParameters, (int)HelpTopicId.RepVar_CustomFormula);
            descriptionsDictionary.Add(cf.Name, reportVariableDescription);
          }
        }
      }

      AddVariableDescriptions(descriptionsDictionary.Values);
    }

    public static IReportObjectDescription NeutralInstance
    {
      get
      {
	      // Built with all four arguments null, so the neutral category holds no variables.
	      return s_NeutralInstance ?? (s_NeutralInstance = new CustomFormulasReportCategory(null, null, null, null));
      }
    }

    public static IReportObjectDescription GetInstance(ISequence sequence, IInjectionQueryDataItem query, IEnumerable<ICustomFormulaSource> sourcesList, ICustomFormulaSource source)
    {
      return new CustomFormulasReportCategory(sequence, query, sourcesList, source);
    }

  }
}
