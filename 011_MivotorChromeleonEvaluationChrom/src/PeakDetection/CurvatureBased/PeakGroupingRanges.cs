using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{

  /// <summary>
  /// The settings in SmartDetectionSettings result in a grouping behavior that is a function over time.
  /// This function can be subdivided into a number of consecutive ranges, each representing a piecewise
  /// constant function.
  /// 
  /// This class represents such a collection of ranges. Its utility lies in the method FindRange, which
  /// returns a range that represents a piecewise constant subfunction.
  /// </summary>
  /// <remarks>
  /// Description of the grouping behavior of the CurvatureBasedPeakDetection algorithm
  /// ---------------------------------------------------------------------------------
  /// 
  /// * the following parameters switch the grouping behavior:
  ///   ID / Parameter  / Effect           /
  ///   2  / Group Time / Grouping = Fixed /
  ///   0  / Auto Group / Grouping = Auto  /         true  / Grouping = Off /        (false / Grouping = Auto  /)
  ///   18 / Group From / Grouping = Fixed /  if value > 0 / Grouping = Auto /  if value == 0 
  ///   19 / Group To   / Grouping = Off   /
  ///   
  /// * there are three grouping modes
  ///   - Off
  ///   - Auto
  ///   - Fixed
  /// 
  /// * edited range has highest priority
  /// 
  /// * Logic is inverted for peak groups
  /// </remarks>
  internal class PeakGroupingRanges : IEnumerable<PeakGroupingRange>
  {
    private readonly List<PeakGroupingRange> m_Ranges = new List<PeakGroupingRange>();

    public PeakGroupingRanges(IList<ISmartDetectionSetting> allSettings)
    {
      // Only filters; entries keep the order they arrive in, and the loop below turns consecutive
      // settings into ranges in that order. Example: Group From at 1.0 with value 0, Group Time at
      // 3.0 and Group To at 5.0 with value 2 give (Auto, 1, Fixed, 3) and (Fixed, 3, Fixed, 5).
      IList<ISmartDetectionSetting> settings = ReduceToOrderedPeakGroupRelevantSettings(allSettings);

      // While isInEditedRange is true, no range is emitted, but grouping and rangeStart still
      // advance.
      var isInEditedRange = false;
      var grouping = Grouping.Off;
      double rangeStart = 0;
      foreach (var setting in settings)
      {
        var parameterName = setting.ParameterName;
        var rangeEnd = (double)setting.RetentionTime.Value;

        // A Group From while grouping is already on is ignored; only the first one after Off opens
        // a range.
        if (parameterName == SmartDetectionParameterName.PeakGroupStart && grouping == Grouping.Off) // range starts, grouping is taken from the setting value
        {
          grouping = GetGroupingFromSetting(setting); // if value == 0 => Grouping = Auto else => Grouping = Fixed
          rangeStart = rangeEnd;
        }

        // Closes the open range here with Fixed at its end and opens a Fixed range at the same
        // time, so the two ranges share this boundary.
        if (parameterName == SmartDetectionParameterName.Group_Time_02 && grouping != Grouping.Off) // range started, grouping is on, end is included => grouping = Fixed from Group From to current setting
        {
          if (!isInEditedRange)
          {
            m_Ranges.Add(new PeakGroupingRange(grouping, rangeStart, Grouping.Fixed, rangeEnd));
          }
          // restart with fixed grouping
          grouping = Grouping.Fixed;
          rangeStart = rangeEnd;
        }

        if (parameterName == SmartDetectionParameterName.Auto_Group_Peaks)
        {
          var autoGroup = !Accuracy.IsEpsilonZero((double)setting.ParameterValue.Value.Value) ? true : false;

          // Only a change of the edited state matters. Entering it emits the range up to here;
          // leaving it emits nothing, so the edited span gets no range, and a Fixed range restarts
          // here.
          if (grouping != Grouping.Off && isInEditedRange != autoGroup) // range started, grouping is not off, and edited state changed
          {
            if (autoGroup == true) // transition into edited mode
            {
              m_Ranges.Add(new PeakGroupingRange(grouping, rangeStart, Grouping.Fixed, rangeEnd));
            }
            // restart with fixed grouping
            grouping = Grouping.Fixed;
            rangeStart = rangeEnd;
          }
          // Updated even while grouping is Off, so an Auto Group setting before Group From
          // suppresses the ranges that follow.
          isInEditedRange = autoGroup;
        }

        if (parameterName == SmartDetectionParameterName.PeakGroupEnd && grouping != Grouping.Off) // range started, grouping is on => range ends at current setting
        {
          if (!isInEditedRange)
          {
            var rangeGrouping = GetGroupingFromSetting(setting); // Logic inverted compared to Group From
            m_Ranges.Add(new PeakGroupingRange(grouping, rangeStart, rangeGrouping, rangeEnd));
          }
          // Grouping ends here even inside an edited span.
          grouping = Grouping.Off;
        }
      }

      // A range still open after the last setting runs to positive infinity with Auto at its end.
      if (grouping != Grouping.Off && !isInEditedRange)
      {
        // make the last range infinite
        m_Ranges.Add(new PeakGroupingRange(grouping, rangeStart, Grouping.Auto, double.PositiveInfinity));
      }
    }

    private static Grouping GetGroupingFromSetting(ISmartDetectionSetting setting)
    {
      // A value within epsilon of zero means Auto; any other value means Fixed.
      return !Accuracy.IsEpsilonZero((double)setting.ParameterValue.Value.Value) ? Grouping.Fixed : Grouping.Auto;
    }

    internal static IList<ISmartDetectionSetting> ReduceToOrderedPeakGroupRelevantSettings(IEnumerable<ISmartDetectionSetting> allSettings)
    {
      var list = new List<ISmartDetectionSetting>();

      foreach (ISmartDetectionSetting setting in allSettings)
      {
        switch (setting.ParameterName)
        {
          case SmartDetectionParameterName.Auto_Group_Peaks:
          case SmartDetectionParameterName.PeakGroupStart:
          case SmartDetectionParameterName.Group_Time_02:
          case SmartDetectionParameterName.PeakGroupEnd:
            list.Add(setting);
            break;
        }
      }
      return list;
    }

    public PeakGroupingRange FindRange(double time)
    {
      // Returns default when no range contains time, for example before the first Group From.
      // Where several ranges match, the one added first wins.
      return m_Ranges.FirstOrDefault(g => g.Contains(time));
    }

    public int Count
    {
      get { return m_Ranges.Count; }
    }

    public PeakGroupingRange this[int index]
    {
      get { return m_Ranges[index]; }
    }

    public IEnumerator<PeakGroupingRange> GetEnumerator()
    {
      return m_Ranges.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
