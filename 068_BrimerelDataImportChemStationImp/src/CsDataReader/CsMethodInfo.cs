// Stands in for the ChemStation data reader library the plug-in names (Brimerel.DataImport.CsDataReader),
// which is not part of the first commit: the contents of a data analysis method as its callers take them.
using System;
using System.Collections.Generic;

namespace Brimerel.DataImport.CsDataReader
{
  /// <summary>A data analysis method: its integration events and its peak (calibration) table.</summary>
  public class CsMethodInfo
  {
    public CsMethodInfo()
    {
      detParVec = new List<CsDetectParameter>();
      peakTableInfo = new CsPeakTableInfo();
    }

    public string Name { get; set; }

    public List<CsDetectParameter> detParVec { get; private set; }

    public CsPeakTableInfo peakTableInfo { get; private set; }
  }

  /// <summary>An integration event: its code, value and time (minutes), for one signal or all.</summary>
  public class CsDetectParameter
  {
    public string SignalName { get; set; }

    public CsEventCode Code { get; set; }

    public CDBFieldValue Val { get; set; }

    public double Time { get; set; }
  }

  /// <summary>The integration event codes the importer takes over.</summary>
  public enum CsEventCode
  {
    PAR_NOISE,
    PAR_FILTER,
    PAR_MINAREA,
    PAR_MINHEIGHT,
    PAR_DET_SHOULDERS,
    PAR_BLLOCK,
    PAR_VALVAL,
    PAR_NOINTEG,
    PAR_PEAKSTART,
    PAR_PEAKEND,
    PAR_NEGDETFL,
  }

  /// <summary>A value of a method's field, of one of the field types.</summary>
  public class CDBFieldValue
  {
    public enum dbFieldTypeEN
    {
      dbFieldNone,
      dbFieldTime,
      dbFieldDouble,
      dbFieldInt,
      dbFieldBool,
    }

    public dbFieldTypeEN Type { get; set; }

    public TimeSpan GetTime { get; set; }

    public double GetDouble { get; set; }

    public int GetInt { get; set; }

    public bool GetBool { get; set; }
  }

  public class CsPeakTableInfo
  {
    public CsPeakTableInfo()
    {
      PeakWindows = new List<PeakWindow>();
    }

    public List<PeakWindow> PeakWindows { get; private set; }
  }

  /// <summary>A peak of the peak table: name, expected retention time and window (minutes).</summary>
  public class PeakWindow
  {
    public string PeakName { get; set; }

    public double RetentionTime { get; set; }

    public double RetentionTimeWindow { get; set; }
  }
}
