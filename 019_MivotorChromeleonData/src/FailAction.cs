using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Specifies a batch fail action, i.e. what should happen if FailState is set to Failed.
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum FailAction
  {
    /// <summary>
    /// Specifies that no action should be taken.
    /// </summary>
    [ResourceDescription("None", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    None = 0,

    /// <summary>
    /// Specifies that the batch currently running should be aborted.
    /// </summary>
    [ResourceDescription("AbortBatch", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    AbortBatch = 1,

    /// <summary>
    /// Has no localized description; zero is None, so a default-initialized action takes no action.
    /// </summary>
    UnknownEnumValue = 2,

    // Names the processing method objects use; where an existing value means the same, the name stands for it.
    Continue = None,
    Abort = AbortBatch
  }
}
