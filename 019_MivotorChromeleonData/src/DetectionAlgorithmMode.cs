using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Only Classic has an explicit value; Smart, Genesis and ICIS follow as 1, 2 and 3, and
  /// UnknownEnumValue becomes 4, so inserting a member shifts every later number.
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum DetectionAlgorithmMode
  {
    /// <summary>
    /// Use the classic peak detection algorithm.
    /// </summary>
    [ResourceDescription("ClassicDetectionAlgorithm", typeof(Interfaces.Resources.Enums))]
    Classic = 0,
    /// <summary>
    /// Use the smart peak detection algorithm.
    /// </summary>
    [ResourceDescription("SmartDetectionAlgorithm", typeof(Interfaces.Resources.Enums))]
    Smart,
    /// <summary>
    /// Use the Genesis detection algorithm.
    /// </summary>
    [ResourceDescription("GenesisAlgorithm", typeof(Interfaces.Resources.Enums))]
    Genesis,
    /// <summary>
    /// Use the ICIS detection algorithm.
    /// </summary>
    [ResourceDescription("ICISAlgorithm", typeof(Interfaces.Resources.Enums))]
    ICIS,
    /// <summary>
    /// Takes the next implicit value, which is 4, and has no localized description.
    /// </summary>
    UnknownEnumValue,

    // Detection modes the processing method objects name that have no value above; AiAdvisor, the
    // mode whose version a method's smart detections follow, stands for Smart.
    GeneralExcludeAndAshPeaks = 6,
    AiAdvisor = Smart,
    LCM = 8
  }
}
