using System.ComponentModel;
using Mivotor.Common.Utilities;

// ReSharper disable InconsistentNaming
namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Describes the permitted values for NEGATIVE detection parameter.
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames", 
    Justification = "Specifies the detection, not the peaks.")]
  public enum DetectNegativePeaks
  {
    /// <summary>
    /// OFF value of 0, which specifies that negative peaks will not be detected. This is the default.
    /// </summary>
    [ResourceDescription("Off", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    Off = 0,

    /// <summary>
    /// ON value of 1, which specifies that negative peaks will be detected. The areas of negative peaks will not be truncated and a message will not be displayed in the data file.
    /// </summary>
    [ResourceDescription("On", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    On = 1,
    
    /// <summary>
    /// ONDONTLABEL value of 2, which specifies that negative peaks will be detected. The area of a negative peak will not be truncated to 0.0 but a message will be displayed in the data file.
    /// </summary>
    [ResourceDescription("OnDontLabel", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    OnDontLabel = 2
  }
  // ReSharper restore InconsistentNaming
}
