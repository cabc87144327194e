namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
  using System.ComponentModel;
  using Mivotor.Common.ReportFormula.Categories;
  using Mivotor.Common.Globalization;

  /// <summary>
  /// Parameters for the detector device.
  /// </summary>
  [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod.ProcessingMethodVariableResources")]
  internal class DetectorDeviceParameters : ParameterContainer
  {
    /// <summary>
    /// Parameter values for the detector of which a channel should be used.
    /// </summary>
    [TypeConverter(typeof(ChoiceConverter))]
    public enum DetectorDevice
    {
      /// <summary>
      /// Use the second detector.
      /// </summary>
      [Choice("2nd", "CHOICE_DETECTOR_DEVICE_2ND_DETECTOR", typeof(ProcessingMethodVariableResources))]
      SecondDetector,

      /// <summary>
      /// Use the third detector.
      /// </summary>
      [Choice("3rd", "CHOICE_DETECTOR_DEVICE_3RD_DETECTOR", typeof(ProcessingMethodVariableResources))]
      ThirdDector
    }

    /// <summary>
    /// Which detector to use.
    /// </summary>
    [Parameter(0, Default = DetectorDevice.SecondDetector)]
    [GlobalizedProperty(DisplayNameId = "PARAMETER_DETECTOR_DEVICE_DETECTOR")]
    public DetectorDevice Detector { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="DetectorDeviceParameters" /> class.
    /// </summary>
    public DetectorDeviceParameters()
    {
      // Matches the Default given in the Parameter attribute, so a new instance and a parsed
      // formula without arguments agree.
      Detector = DetectorDevice.SecondDetector;
    }

    /// <summary>
    /// Makes the default header formula.
    /// </summary>
    /// <param name="call">The variable call.</param>
    /// <returns>A header formula source code string in unlocalized English.</returns>
    public override string GetHeaderFormula(VariableCall call)
    {
      // The chosen detector keyword, for example "2nd", is added to the default header so columns
      // for different detectors can be told apart.
      return ChoiceHelper.ExtendHeaderFormula(base.GetHeaderFormula(call), ChoiceHelper.ToFormulaString(Detector));
    }
  }
}
