using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Specifies the method of computing the calibration, i.e., the type of statistical weighting
  /// that you want to use of the data that you enter when you calibrate a method.
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum ComponentType
  {
    // A peak forced to start free of the baseline and to end on a baseline node (Smart detection).
    RightBaselineNode = 20,
    /// <summary>
    /// Zero is the unknown value and has no localized description, so a default-initialized
    /// component reads as unknown rather than Auto.
    /// </summary>
    UnknownEnumValue = 0,

    /// <summary>
    /// Designates the component to be automatically assigned a status as defaulted main or rider.
    /// </summary>
    [ResourceDescription("Auto", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Auto = 1,

    /// <summary>
    /// Designates the component to be of Rider type.
    /// </summary>
    [ResourceDescription("Rider", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Rider = 2,

    /// <summary>
    /// Designates the component to be of Main type.
    /// </summary>
    [ResourceDescription("Main", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Main = 3,

    /// <summary>
    /// Designates the component to be of Baseline Main type.
    /// </summary>
    [ResourceDescription("BaselineMain", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    BaselineMain = 4,

    /// <summary>
    /// Designates the component to be of Main Baseline type.
    /// </summary>
    [ResourceDescription("MainBaseline", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    MainBaseline = 5,

    /// <summary>
    /// Designates the component to be of Baseline Main Baseline type.
    /// </summary>
    [ResourceDescription("BaselineMainBaseline", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    BaselineMainBaseline = 6,

    // Names the processing method objects use; where an existing value means the same, the name stands for it.
    Unknown = UnknownEnumValue,
    Normal = Auto,
    Peak = Normal,
    InternalStandard = 8,
    ExternalStandard = 9,
    Surrogate = 10,
    List = 11,
    None = 12,
    // A peak of a ChemStation peak table (068's import).
    Standard = 13
  }
}
