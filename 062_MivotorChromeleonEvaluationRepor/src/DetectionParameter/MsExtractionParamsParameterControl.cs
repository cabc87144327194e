using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter
{
  /// <summary>
  /// UserControl for editing the detection parameters of a ms channel
  /// </summary>
  public class MsExtractionParamsParameterControl : IndvMsDetParamsParameterControl
  {
    /// <summary>
    /// Reuses the individual MS detection-parameter editor and only retitles its separator line for
    /// extraction parameters.
    /// </summary>
    public MsExtractionParamsParameterControl()
      : base()
    {

      m_SeparatorLineTitle.Text =
        ComponentVariableResources.MS_EXTRACTION_PARAMETERS_LABELNAME;
    }
  }
}
