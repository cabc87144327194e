using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Describes the possible values for the baseline type, TypeC.
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum BaselineType
  {
    // The baselines of peak groups the Smart detection skims: tangential, fronted and snapped to the signal.
    Tangential = 5,
    Fronted = 6,
    Snap = 7,
    /// <summary>
    /// Draws a default baseline from the first valley to the last valley of a
    /// peak cluster; it is often used for peaks that are
    /// relatively close together.
    /// <para>
    /// If you set your TypeC parameter to this value,
    /// Chromeleon draws a default baseline from the first valley to the last valley of a peak cluster.
    /// </para>
    /// </summary>
    [ResourceDescription("ValleyToValley", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    ValleyToValley = 0,

    /// <summary>
    /// Drops a perpendicular from the peak of a peak to the underlying baseline, and then draws a baseline from the valley of the peak
    /// on one side to the perpendicular and continues on the other side of the perpendicular to the valley of the peak on the other side.
    /// <para>
    /// If you set your TypeC parameter to this value,
    /// Chromeleon drops a perpendicular from the peak of a peak to the underlying baseline, and then draws a baseline from the valley of the peak
    /// on one side to the perpendicular and continues on the other side of the perpendicular to the valley of the peak on the other side.  
    /// </para>
    /// </summary>
    [ResourceDescription("DropPerpendicular", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    DropPerpendicular = 1,

    /// <summary>
    /// Keeps the baseline that you have set for the peak at its current level.
    /// <para>
    /// If you set your TypeC parameter to this value, Chromeleon stops the baseline and keeps the baseline
    /// that you have set for the peak at its current level.  
    /// </para>
    /// </summary>
    [ResourceDescription("LockAtCurrentLevel", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    LockAtCurrentLevel = 2,

    /// <summary>
    /// Forces the baseline to the lowest minimum for any selected valley-to-valley baseline in the overlapping part of the peak.
    /// <para>
    /// If you set your TypeC parameter to this value, Chromeleon stops the baseline and forces the baseline
    /// to the lowest minimum for any selected valley-to-valley baseline in the overlapping part of the peak. 
    /// </para>
    /// </summary>
    [ResourceDescription("LockAtGlobalMinimum", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    LockAtGlobalMinimum = 3,

    // Names the processing method objects use; where an existing value means the same, the name stands for it.
    Detect = 4
  }
}
