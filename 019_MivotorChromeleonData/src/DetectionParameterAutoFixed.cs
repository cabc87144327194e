/*
 * Gives a detection parameter a choice of Auto (0) or Fixed (1); the converter shows each value by
 * its Detection resource text.
 */
using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum DetectionParameterAutoFixed
  {
    [ResourceDescription("Auto", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    Auto = 0,
    [ResourceDescription("Fixed", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    Fixed = 1
  }
}
