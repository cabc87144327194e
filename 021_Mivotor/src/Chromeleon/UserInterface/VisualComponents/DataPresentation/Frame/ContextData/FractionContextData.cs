/*
 * Wraps one fraction tube's information as selection context. A tube counts as selected only when
 * both its start and end times have values. The center time and half-width derive from those times
 * and drive matching against a tube collection or a peak context. The default constructor builds
 * tube information with no injection and no audit message.
 */
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.InstrumentServerInterfaces;
using System.Diagnostics;
using System.Linq;

using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
  public class FractionContextData : ContextDataBase
  {
    private readonly FractionTubeInformation m_FractionTubeInformation;

    /// <summary>
    /// Returns <b>true</b> if a fraction tube is selected; otherwise, <b>false</b>.
    /// </summary>
    public bool IsFractionTubeSelected
    {
      get
      {
        return m_FractionTubeInformation != null && m_FractionTubeInformation.FractionStartTime.HasValue && m_FractionTubeInformation.FractionEndTime.HasValue;
      }
    }
    
    /// <summary>
    /// The center is (start + end) / 2, so a tube from 2.0 to 3.0 gives 2.5. The value is 0 when no
    /// tube is selected.
    /// </summary>
    internal double GetCenterTime
    {
      get
      {
        if (IsFractionTubeSelected)
        {
          var t = m_FractionTubeInformation.FractionStartTime;
          Debug.Assert(t != null, "t != null");
          return (t.Value + m_FractionTubeInformation.FractionEndTime.Value) / 2.0;
        }
        return 0;
      }
    }

    /// <summary>
    /// The half-width is (end - start) / 2, so the same tube gives 0.5. The value is 0 when no tube
    /// is selected.
    /// </summary>
    internal double GetHalfTimeWidth
    {
      get
      {
        if (IsFractionTubeSelected)
        {
          var t = m_FractionTubeInformation.FractionStartTime;
          var e =  m_FractionTubeInformation.FractionEndTime;
          Debug.Assert(t != null, "t != null");
          Debug.Assert(e != null, "e != null");
          return ((e.Value - t.Value) / 2.0);
        }
        return 0;
      }
    }

    internal IDataPresentationContext DataPresentationContext { get; set; }

    public FractionTubeInformation FractionTube
    {
      get
      {
        return FindFractionTubeInformation();
      }
    }

    public FractionContextData()
    {
      m_FractionTubeInformation = new FractionTubeInformation((IInjection)null, (AuditTrailMessage)null);
    }

    public FractionContextData(FractionTubeInformation fractionTubeInformation)
    {
      m_FractionTubeInformation = fractionTubeInformation;
    }

    /// <summary>
    /// Returns the first tube in the collection whose time range contains this tube's center time.
    /// It returns null when the collection is null or has no tubes, when no tube is selected, or
    /// when no tube matches.
    /// </summary>
    public FractionTubeInformation GetFractionTube(FractionCollectionInformation fractionCollectionInformation)
    {
      if (fractionCollectionInformation == null
          || !fractionCollectionInformation.HasAnyTubes)
      {
        return null;
      }

      if (IsFractionTubeSelected)
      {
        var centerTime = GetCenterTime;

        return fractionCollectionInformation.TubeInformations.FirstOrDefault(tube => tube.TimeRangeContains(centerTime));
      }

      return null;
    }

    /// <summary>
    /// If this context has no selected tube or the argument is null, the result is just
    /// IsFractionTubeSelected, so a selected tube with a null argument yields true. Otherwise the
    /// FractionPosition values are compared.
    /// </summary>
    internal bool IsThisFractionTubeSelected(FractionTubeInformation fractionTube)
    {
      return !IsFractionTubeSelected || fractionTube == null
        ? IsFractionTubeSelected
        : m_FractionTubeInformation.FractionPosition == fractionTube.FractionPosition;
    }

    /// <summary>
    /// All four conditions must hold. peakContextData is dereferenced only after a tube is known to
    /// be selected.
    /// </summary>
    internal bool DoesMatchPeakContext(PeakContextData peakContextData)
    {
      return IsFractionTubeSelected 
        && peakContextData.IsPeakSelected 
        && peakContextData.IsRetentionTimeValid 
        && m_FractionTubeInformation.TimeRangeContains(peakContextData.RetentionTime);
    }

    /// <summary>
    /// Attempts to find a existing fraction tube information in the <see cref="DataPresentationContext"/>.
    /// </summary>
    private FractionTubeInformation FindFractionTubeInformation()
    {
      // With no presentation context, the stored information is returned even when it is
      // unselected. With a context, it is returned only when selected, and null otherwise.
      if (this.DataPresentationContext == null)
      {
          return m_FractionTubeInformation;
      }

      return this.IsFractionTubeSelected ? m_FractionTubeInformation : null;
    }

    public override string ToString()
    {
      return m_FractionTubeInformation.ToString();
    }

    /// <summary>
    /// Inside this class, the name EventArgs refers to this nested type rather than
    /// System.EventArgs.
    /// </summary>
    public class EventArgs : ContextDataBase.ContextEventArgs
    {
      public FractionContextData FractionContextData { get; set; }

      public EventArgs(FractionContextData data)
      {
        FractionContextData = data;
      }
    }
  }
}
