/*
 * Parameter container for the composite score variables. It has one string parameter, Channel, at
 * index 0, which is edited with ConfirmationChannelControl and hidden while it still has its
 * default empty value.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
  [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
  class CompositeScoreParameter : Mivotor.Common.ReportFormula.Categories.ParameterContainer
  {
    [ParameterEditor(typeof(ConfirmationChannelControl))]
    [GlobalizedProperty(DisplayNameId="ConfirmationChannel"), Parameter(0, Default = "", HiddenIfDefault = true)]
    public string Channel
    {
      get;
      set;
    }

    public CompositeScoreParameter()
      : base()
    {
      // The default constructor should set all default values if not done with the Default attribure
      Channel = string.Empty; 
    }
  }
}
