/*
 * Holds an Off (0) or On (1) switch; EnumDescriptionConverter turns each value into its text from
 * the Detection resources.
 */
using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum DetectionParameterOnOff
  {
    [ResourceDescription("Off", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    Off = 0,
    [ResourceDescription("On", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    On = 1
  }
}
