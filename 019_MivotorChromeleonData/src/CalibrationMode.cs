using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Describes the calibration mode.
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum CalibrationMode
  {
    /// <summary>
    /// Use the calibration defined in the method. The method does not participate in any calibration during
    /// a batch run.
    /// </summary>
    [ResourceDescription("Fixed", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Fixed = 0,

    /// <summary>
    /// Use all standards in this sample set for only this method. If you also include a method from 
    /// another sample set in a batch, this sample set will also accumulate its own calibration. For example,
    /// if you accumulate error levels 1 through 3 in a sample set that has total times use, and accumulate
    /// error levels 4 through 6 in another sample set, you will have two complete calibration curves when you run the batch.
    /// </summary>
    [ResourceDescription("Total", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Total = 1,

    /// <summary>
    /// Use all standards in the sample set that have a matching error level and within the maximum age. Use grouped
    /// calibration when you want to accumulate a small number of standards for each error level but maintain 
    /// a complete curve throughout the batch collection.
    /// </summary>
    [ResourceDescription("Group", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Group = 2,

    /// <summary>
    /// Accumulate standards for anything in the batch, beyond the method specifications. Use additional mode when
    /// you want samples in the batch to contribute to the calibration. For example, if you accumulate error levels 
    /// 1 through 3 in a sample set, and accumulate error levels 4 through 6 in another sample set, with 
    /// additional calibration, you will always have a complete six-level calibration when you run the batch.
    /// </summary>
    [ResourceDescription("Additional", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Additional = 3,

    /// <summary>
    /// Use all standards in the batch in strict error level order: one from error level 1, then one from error level 2, and so on.
    /// Use bracketed calibration when you have a single sample set that contains only one standard of each error level. 
    /// When you have a batch of several sample sets, and each one contains a full calibration curve, 
    /// select confined calibration for method error level 1 in your first sample set to assure that errors from different sample sets
    /// do not bracket each other. This feature is available for injections of 40 standards or less.
    /// </summary>
    [ResourceDescription("Bracketed", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Bracketed = 4,

    /// <summary>
    /// Use standard addition.
    /// </summary>
    [ResourceDescription("StandardAddition", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    StandardAddition = 5,

    /// <summary>
    /// Numbered after all real modes, so the unknown value is six here, not zero; a
    /// default-initialized field reads as Fixed, not as unknown.
    /// </summary>
    UnknownEnumValue = 6,

    // Names the processing method objects use; where an existing value means the same, the name stands for it.
    All = Total,
    Sequential = Group,
    Bracketing = Bracketed,
    Bracket = Bracketed,
    Spike = StandardAddition,
    AllBefore = 7,
    AmountPerResponse = 8,
    ResponsePerAmount = 9,
    Factor = 10,
    RelativefactorCurve = 11,
    RelativeCalibrationLevels = 12,
    Halogen = 13,
    ItemSpecificSettings = 14,

    // The mode new processing methods start with: the standards of all injection levels in the sequence.
    InjectionLevels = Total
  }
}
