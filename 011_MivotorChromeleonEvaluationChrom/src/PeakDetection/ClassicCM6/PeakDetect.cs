/*
 * Keeps the time-dependent detection settings in step with the peak detector as it moves along the
 * signal, using a time-ordered settings list (pd_parP.parList) and the values in force now
 * (pd_parP.item). checkPar moves a shared cursor (parActual) forward and applies every setting
 * reached, so it must be called with non-decreasing times after parReset has put the cursor back
 * to zero. The other lookups scan the list from the start up to a given time and leave the cursor
 * alone, though SetDerWindow and SetTailingFactors overwrite fields of pd_parP.item. The inhibit
 * helpers find where inhibited spans begin and end and can insert or remove InhibitIntegration
 * settings, and setBlLockLevel takes a locked baseline level from the signal samples.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using System;
using System.Collections.Generic;


namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.ClassicCM6
{
  internal partial class PeakDetect
  {
    /// <summary>
    /// Last LockBaseline code that checkPar read. At the end of each checkPar call,
    /// pd_parP.item.blockBlFL is rebuilt from this value, so it is the code the user chose, before
    /// the negative-peak override.
    /// </summary>
    private Mivotor.Chromeleon.Data.LockBaseline saveLockBlCode;

    private double adj_blRight;

    private double adj_ublRight;

    private double adj_blLeft;

    private double adj_ublLeft;

    private double adj_fitRight;

    private double adj_uFitRight;

    private double adj_fitLeft;

    private double adj_uFitLeft;

    private double adj_blSlope;

    private double adj_blFitStartSlope;

    private double adj_blFitEndSlope;

    private bool adj_negativFL;

    private double adj_abszeit;

    private double adj_uact;

    private int adj_abszeitIdx;

    private double m_NoiseSlope;

    private double m_NoiseOffset;

    private const double FACMINTOT100 = 6000.0;

    private const double FACMINTOSEC = 60.0;

    private const double STEPuLIMIT = 0.00083333333333333337;

    private const int ANFisBLKNOT = 1;

    private const int ENDisBLKNOT = 2;

    private const int ANFisENDofFLAT = 4;

    private const int ENDisANFofFLAT = 8;

    private const int RIDERUP = 16;

    private const int RIDERDOWN = 32;

    /// <summary>
    /// Both rider bits together: RIDERUP (16) | RIDERDOWN (32) = 48, so a test against this mask
    /// matches either rider direction.
    /// </summary>
    private const int IsRIDER = 48;

    private const int IsNEGATIV = 64;

    private const int ANFisBLfree = 128;

    private const int ENDisBLfree = 256;

    private const int ANFisNoBL = 512;

    private const int ENDisNoBL = 1024;

    private const int ANFisINTEG = 2048;

    private const int ENDisINTEG = 4096;

    private const int IsAD_OVERFLOW = 8192;

    private const int FORCETYPE = 16384;

    private const int AREAREJECT = 32768;

    private const int HEIGHTREJECT = 65536;

    private const int WIDTHREJECT = 131072;

    private const int CLASSIFY_RIDERUP = 262144;

    private const int CLASSIFY_RIDERDN = 524288;

    private const int DONT_CLASSIFY = 1048576;

    private const int CLASSIFY_ENDBLKNOT = 2097152;

    private const int CLASSIFY_ENDNOTBL = 4194304;

    private const int PEAKisGROUPED_AUTO = 8388608;

    private const int NOTDETECTED = 16777216;

    private const int IsSHOULDER = 33554432;

    private const int ISMODIFIED = 67108864;

    private const int RIDERSKIM_EXP = 134217728;

    private const int NEGATIVREJECT = 268435456;

    private const int RIDERSKIM_AB = 536870912;

    private const int RIDERSKIM_BT = 1073741824;

    /// <summary>
    /// int.MinValue has only bit 31 set, so this is the highest flag bit. A test on it must use a
    /// bit mask, not a sign or greater-than comparison.
    /// </summary>
    private const int PEAKisGROUPED_FIXED = int.MinValue;

    /// <summary>
    /// CLASSIFY_RIDERUP | CLASSIFY_RIDERDN = 262144 + 524288.
    /// </summary>
    private const int CLASSIFY_RIDERS = 786432;

    /// <summary>
    /// DONT_CLASSIFY | CLASSIFY_ENDBLKNOT | CLASSIFY_ENDNOTBL = 1048576 + 2097152 + 4194304.
    /// </summary>
    private const int CLASSIFY_MAINPEAKS = 7340032;

    /// <summary>
    /// End-side flags combined: ENDisBLKNOT | ENDisANFofFLAT | ENDisBLfree | ENDisNoBL = 2 + 8 +
    /// 256 + 1024.
    /// </summary>
    private const int MAINENDTYPES = 1290;

    /// <summary>
    /// Start-side flags combined: ANFisBLKNOT | ANFisENDofFLAT | ANFisBLfree | ANFisNoBL = 1 + 4 +
    /// 128 + 512.
    /// </summary>
    private const int MAINANFTYPES = 645;

    /// <summary>
    /// MAINANFTYPES | MAINENDTYPES = 645 + 1290, since the two masks share no bits.
    /// </summary>
    private const int MAINTYPES = 1935;

    private const int NUP = 3;

    private const int NDO = 3;

    private const int NPE = 3;

    private const double STEPlLIMIT = 1.0 / 3000.0;

    private const double PACURVE = 0.001;

    private const double PAPEfak = 10.0;

    private const double PESLOPEproz = 0.1;

    private const double PECURVEproz = 0.1;

    /// <summary>
    /// Equal to double.MaxValue.
    /// </summary>
    private const double LARGEFLOAT = 1.7976931348623157E+308;

    private const double WIDTHPART = 0.25;

    private const double BLLIMIT = 0.2;

    private const double MAXAVLENGTH = 0.5;

    private const double MINENDPROZ = 0.02;

    private const double PL_CHECK_WIDTH = 0.6;

    private const double PL_CHECK_NOISE = 0.05;

    private const int RIDERSKIM_LOWER_PEAKEND = 0;

    private const int RIDERSKIM_BOTH_PEAKEND = 1;

    private const int RIDERSKIM_EXPONENTIAL = 2;

    private const int RIDERSKIM_LINEAR = 3;

    private const int RIDERSKIM_DETECT = 255;

    private readonly bool m_UseCM7_11064_Fix;

    private readonly bool m_UseCM7_17991_Fix;

    private readonly bool m_UseCM7_19567_Fix;

    private readonly bool m_UseCM7_17357_Fix;

    private readonly ChromatogramModel m_Model;

    private readonly SampleType m_sampleType;

    private readonly ISignalReader m_Signal;

    private readonly IProcessingMethod m_ProcessingMethod;

    private readonly int m_SignalCount;

    private readonly double m_SignalTimeAxisMin;

    private readonly double m_SignalTimeAxisMax;

    private ManualComponentAssignmentList m_ManualComponentAssignmentList;

    private Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching.PeakMatcher m_peakMatcher;

    private PeakDetectStatusEN peakStatus;

    private bool isNegativePeak;

    private double oneRawUnit;

    private int peakArt;

    private int peakCount;

    private double step;

    private double oldstep;

    private double derOldstep;

    private int paCount;

    private int peCount;

    private int downCount;

    private double avLength;

    private bool negDetFL;

    private bool derivFL;

    private bool blLockFirst;

    private double uact;

    private double olduact;

    private double derUlast;

    private double uanf;

    private double umax;

    private double uend;

    private double umaxAbs;

    private double peakAnf;

    private double abszeit;

    private double derLasttime;

    private double leftwidth;

    private double leftheight;

    private double peakMax;

    private double peakEnd;

    private double lastPeakEnd;

    private double lastUend;

    private double zeitMaxCurve;

    private double umaxCurve;

    private int zeitMaxCurveIdx;

    private int abszeitIdx;

    private int peakMaxIdx;

    private int peakEndIdx;

    private double lastWidth;

    private double blKnot;

    private double ublKnot;

    private double pkendTime;

    private double blLevel;

    private double slope;

    private double saveslope;

    private double oldslope;

    private double curve;

    private double oldcurve;

    private double threshPa;

    private double threshPe;

    private double threshSl;

    private double qavstep;

    private double avCurve;

    private double blCurve;

    private double blCurvelimit;

    private double peakMaxSlope;

    private double peakMaxCurve;

    private double blSlope;

    private double blLastslope;

    private bool forced;

    /// <summary>
    /// Puts the settings cursor back to the first entry and replaces the current values with a
    /// fresh parPDetST. Noise is then restored from origNoise, so any Sensitivity changes made
    /// during a pass are undone before checkPar replays the list.
    /// </summary>
    private void parReset()
    {
      pd_parP.parActual = 0;
      pd_parP.item = new parPDetST();
      pd_parP.item.noise = pd_parP.origNoise;
    }

    /// <summary>
    /// Fixes a locked baseline level from the sample at or before the given time. The lock runs
    /// from that sample's time until the next strong LockBaseline setting after the current cursor,
    /// or until the end of the time axis if there is none.
    /// </summary>
    private void setBlLockLevel(LockBaseline lockCode, double time)
    {
      // Times before the signal begins are clamped to its first time, so the index lookup below
      // lands on the first sample.
      if (time < m_SignalTimeAxisMin)
      {
        time = m_SignalTimeAxisMin;
      }
      // The small epsilon makes a sample lying exactly at the setting time count as "at or before"
      // despite rounding.
      int sampleIndex = m_Signal.IndexAtOrBefore(time + TIME_EPSILON());
      double sampleTime = m_Signal[sampleIndex].X;
      double sampleValue = m_Signal[sampleIndex].Y;
      pd_parP.blLockStart = sampleTime;
      pd_parP.blLockEnd = m_SignalTimeAxisMax;
      pd_parP.blLockLevel = (pd_parP.blLockAct = sampleValue);
      pd_parP.blLockFirst = true;
      // Starts one past parActual because checkPar calls this while the cursor still points at the
      // LockBaseline setting being applied. Settings at or after the axis end are not looked at.
      for (int i = pd_parP.parActual + 1; i < pd_parP.parList.Count && pd_parP.parList[i].RetentionTime.Value.Value < m_SignalTimeAxisMax; i++)
      {
        IDetectionSetting detectionSetting = pd_parP.parList[i];
        if (detectionSetting.ParameterName == DetectionParameterName.LockBaseline)
        {
          double? parameterValue = detectionSetting.ParameterValue.Value;
          LockBaseline lockBaseline = (LockBaseline)(int)parameterValue.Value;
          if (lockBaseline == LockBaseline.AtCurrentLevel || lockBaseline == LockBaseline.AtGlobalMinimum)
          {
            pd_parP.blLockEnd = detectionSetting.RetentionTime.Value.Value;
            break;
          }
        }
      }
      // For AtGlobalMinimum the level drops to the lowest Y from the next sample to the end of the
      // signal, ignoring blLockEnd. Example: Y values 5, 3, 4 after a starting value of 6 give a
      // level of 3, while blLockAct stays 6.
      if (lockCode == LockBaseline.AtGlobalMinimum)
      {
        for (sampleIndex++; sampleIndex < m_SignalCount; sampleIndex++)
        {
          sampleValue = m_Signal[sampleIndex].Y;
          if (sampleValue < pd_parP.blLockLevel)
          {
            pd_parP.blLockLevel = sampleValue;
          }
        }
      }
    }

    /// <summary>
    /// True only for AtCurrentLevel and AtGlobalMinimum; every other lock code counts as not
    /// strongly locked.
    /// </summary>
    private bool IsBaselineStrongLocked(LockBaseline lockCode)
    {
      if (lockCode != LockBaseline.AtCurrentLevel)
      {
        return lockCode == LockBaseline.AtGlobalMinimum;
      }
      return true;
    }

    /// <summary>
    /// Applies, in list order, every setting whose retention time is at or before the given time,
    /// and moves parActual past each one. Several settings at the same time are all applied, and
    /// the last one wins. The ref parameter hides the field of the same name, so state changes go
    /// to whatever variable the caller passed in.
    /// </summary>
    private void checkPar(double time, ref PeakDetectStatusEN peakStatus)
    {
      // The loop relies on parList being sorted by retention time. An entry out of order stops it
      // early and holds back the entries behind it.
      while (pd_parP.parActual < pd_parP.parList.Count && time >= pd_parP.parList[pd_parP.parActual].RetentionTime.Value.Value)
      {
        IDetectionSetting detectionSetting = pd_parP.parList[pd_parP.parActual];
        switch (detectionSetting.ParameterName)
        {
          case DetectionParameterName.MinimumArea:
            pd_parP.item.minarea = detectionSetting.ParameterValue.Value.Value;
            break;
          case DetectionParameterName.MinimumHeight:
            pd_parP.item.minheight = detectionSetting.ParameterValue.Value.Value;
            break;
          case DetectionParameterName.MinimumWidth:
            pd_parP.item.minwidth = detectionSetting.ParameterValue.Value.Value;
            break;
          case DetectionParameterName.RiderThreshold:
            // Percent values become fractions, for example a RiderThreshold of 25 gives 0.25.
            pd_parP.item.ridermin = detectionSetting.ParameterValue.Value.Value / 100.0;
            break;
          case DetectionParameterName.MaximumRiderRatio:
            pd_parP.item.ratioRider = detectionSetting.ParameterValue.Value.Value / 100.0;
            break;
          case DetectionParameterName.DetectNegativePeaks:
            {
              double? parameterValue = detectionSetting.ParameterValue.Value;
              DetectNegativePeaks detectNegativePeaks = (DetectNegativePeaks)(int)parameterValue.Value;
              // On and OnDontLabel both turn detection of negative peaks on; OnDontLabel alone
              // also sets the suppress flag.
              pd_parP.item.negDetFL = ((detectNegativePeaks == DetectNegativePeaks.On || detectNegativePeaks == DetectNegativePeaks.OnDontLabel) ? true : false);
              pd_parP.item.supressNegPeaksFL = ((detectNegativePeaks == DetectNegativePeaks.OnDontLabel) ? true : false);
              break;
            }
          case DetectionParameterName.LockBaseline:
            {
              double? parameterValue = detectionSetting.ParameterValue.Value;
              LockBaseline blockBlFL = (LockBaseline)(int)parameterValue.Value;
              // The lock level is recomputed only when at least one of the old and new codes is
              // not strong. A strong lock that follows another strong lock keeps the earlier level
              // and only takes the new code. While a peak is being integrated (INTEG), no new
              // level is taken.
              if (!IsBaselineStrongLocked(blockBlFL) || !IsBaselineStrongLocked(pd_parP.item.blockBlFL))
              {
                saveLockBlCode = (pd_parP.item.blockBlFL = blockBlFL);
                if (IsBaselineStrongLocked(blockBlFL) && peakStatus != PeakDetectStatusEN.INTEG)
                {
                  setBlLockLevel(blockBlFL, detectionSetting.RetentionTime.Value.Value);
                }
              }
              else
              {
                saveLockBlCode = (pd_parP.item.blockBlFL = blockBlFL);
              }
              break;
            }
          case DetectionParameterName.ValleyToValley:
            pd_parP.item.valvalFL = (int)detectionSetting.ParameterValue.Value.Value == 1;
            break;
          case DetectionParameterName.InhibitIntegration:
            // While the status is INTEG, this setting changes nothing, but the cursor still moves
            // past it below.
            if (peakStatus != PeakDetectStatusEN.INTEG)
            {
              pd_parP.item.inhibitInteg = ((int)detectionSetting.ParameterValue.Value.Value == 1);
              if (pd_parP.item.inhibitInteg)
              {
                isNegativePeak = (peakStatus == PeakDetectStatusEN.NEGDOWN);
                // Turning inhibition on during a descent (DOWN or NEGDOWN) keeps the status at
                // DOWN, so the current peak can still finish; isNegativePeak records whether that
                // descent was negative. Any other status becomes INHIBITINTEG. Turning it off only
                // returns INHIBITINTEG to FLAT.
                peakStatus = ((peakStatus != PeakDetectStatusEN.DOWN && peakStatus != PeakDetectStatusEN.NEGDOWN) ? PeakDetectStatusEN.INHIBITINTEG : PeakDetectStatusEN.DOWN);
              }
              else if (peakStatus == PeakDetectStatusEN.INHIBITINTEG)
              {
                peakStatus = PeakDetectStatusEN.FLAT;
              }
            }
            break;
          case DetectionParameterName.Sensitivity:
            pd_parP.item.noise = detectionSetting.ParameterValue.Value.Value;
            // Zero or negative sensitivity is replaced by 1e-15 so that noise stays strictly
            // positive.
            if (pd_parP.item.noise <= 0.0)
            {
              pd_parP.item.noise = 9.9999999999999995E-16;
            }
            break;
          case DetectionParameterName.PeakSlice:
            // Divided by 60, so a PeakSlice of 0.5 gives 0.008333….
            pd_parP.item.filter = detectionSetting.ParameterValue.Value.Value / 60.0;
            break;
          case DetectionParameterName.MaximumWidth:
            pd_parP.item.maxwidth = detectionSetting.ParameterValue.Value.Value;
            break;
        }
        pd_parP.parActual++;
      }
      // Runs on every call, even when no setting was reached. If negative-peak detection is on and
      // the chosen lock is Off, the lock in effect becomes On; otherwise it is the chosen code.
      pd_parP.item.blockBlFL = (pd_parP.item.negDetFL && saveLockBlCode == LockBaseline.Off) ? LockBaseline.On : saveLockBlCode;
    }

    /// <summary>
    /// Returns the (filter, noise) pair in force at the given time. Through SetDerWindow this also
    /// overwrites pd_parP.item.filter and noise, so a caller in the middle of a pass sees those two
    /// values replaced.
    /// </summary>
    public Tuple<double, double> GetFilterBoxSize(double time)
    {
      SetDerWindow(time);
      return Tuple.Create(pd_parP.item.filter, pd_parP.item.noise);
    }

    /// <summary>
    /// Rebuilds filter and noise from scratch for a given time: first the defaults, then every
    /// PeakSlice or Sensitivity setting at or before that time, the last one winning. The cursor is
    /// not used.
    /// </summary>
    private void SetDerWindow(double time)
    {
      // Default filter: the value a PeakSlice of 0.5 would give after the /60 conversion.
      pd_parP.item.filter = 0.008333333333333333;
      pd_parP.item.noise = pd_parP.origNoise;
      for (int i = 0; i < pd_parP.parList.Count; i++)
      {
        IDetectionSetting detectionSetting = pd_parP.parList[i];
        double? retentionTime = detectionSetting.RetentionTime.Value;
        double settingTime = retentionTime.Value;
        // Stops at the first setting later than the given time, which again assumes parList is
        // sorted by retention time.
        if (!(settingTime > time))
        {
          DetectionParameterName parameterName = detectionSetting.ParameterName;
          DetectionParameterName detectionParameterName = parameterName;
          if (detectionParameterName == DetectionParameterName.Sensitivity)
          {
            pd_parP.item.noise = detectionSetting.ParameterValue.Value.Value;
            if (pd_parP.item.noise <= 0.0)
            {
              pd_parP.item.noise = 9.9999999999999995E-16;
            }
          }
          else if (detectionParameterName == DetectionParameterName.PeakSlice)
          {
            pd_parP.item.filter = detectionSetting.ParameterValue.Value.Value / 60.0;
          }
          continue;
        }
        break;
      }
    }

    /// <summary>
    /// Both factors start at zero and take the last FrontingSensitivityFactor or
    /// TailingSensitivityFactor setting at or before the given time.
    /// </summary>
    private void SetTailingFactors(double time)
    {
      pd_parP.item.tailingFactorPeakEnd = 0.0;
      pd_parP.item.tailingFactorPeakStart = 0.0;
      for (int i = 0; i < pd_parP.parList.Count; i++)
      {
        IDetectionSetting detectionSetting = pd_parP.parList[i];
        double? retentionTime = detectionSetting.RetentionTime.Value;
        double settingTime = retentionTime.Value;
        if (!(settingTime > time))
        {
          DetectionParameterName parameterName = detectionSetting.ParameterName;
          DetectionParameterName detectionParameterName = parameterName;
          if (detectionParameterName == DetectionParameterName.FrontingSensitivityFactor)
          {
            pd_parP.item.tailingFactorPeakStart = detectionSetting.ParameterValue.Value.Value;
          }
          else if (detectionParameterName == DetectionParameterName.TailingSensitivityFactor)
          {
            pd_parP.item.tailingFactorPeakEnd = detectionSetting.ParameterValue.Value.Value;
          }
          continue;
        }
        break;
      }
    }

    /// <summary>
    /// Finds the time at which the inhibition in force at the given time began, or, if none is
    /// active, the most recent time at which an inhibit span ended or IntegrationOff occurred. The
    /// answer is never earlier than firsttime.
    /// </summary>
    private double GetInhibitOnTime(double firsttime, double time)
    {
      bool inhibitOn = false;
      double inhibitOnTime = firsttime;
      int i = 0;
      while (i < pd_parP.parList.Count)
      {
        IDetectionSetting detectionSetting = pd_parP.parList[i];
        double? retentionTime = detectionSetting.RetentionTime.Value;
        double settingTime = retentionTime.Value;
        if (!(settingTime > time))
        {
          // IntegrationOff moves the candidate time forward but does not set inhibitOn, so on its
          // own it never makes the method return the given time.
          if (detectionSetting.ParameterName == DetectionParameterName.IntegrationOff)
          {
            retentionTime = detectionSetting.RetentionTime.Value;
            inhibitOnTime = retentionTime.Value;
          }
          else if (detectionSetting.ParameterName == DetectionParameterName.InhibitIntegration)
          {
            double? parameterValue = detectionSetting.ParameterValue.Value;
            if ((int)parameterValue.Value == 1)
            {
              inhibitOn = true;
            }
            else
            {
              // An inhibit-off marks the end of a span only if a span was open. Example: on at
              // 1.0, off at 2.0, time 3.0, firsttime 0.5 returns 2.0.
              if (inhibitOn)
              {
                inhibitOnTime = detectionSetting.RetentionTime.Value.Value;
              }
              inhibitOn = false;
            }
          }
          i++;
          continue;
        }
        break;
      }
      // Clamping happens before the check below, so a result earlier than firsttime is raised to
      // firsttime.
      if (inhibitOnTime < firsttime)
      {
        inhibitOnTime = firsttime;
      }
      // If inhibition is still on at the given time, that time itself is returned. With on at 1.0,
      // off at 4.0 and a time of 3.0, the result is 3.0.
      if (!inhibitOn)
      {
        return inhibitOnTime;
      }
      return time;
    }

    /// <summary>
    /// First works out the inhibit state at the given time from all settings at or before it. If
    /// inhibition is on, it returns that time. Otherwise it returns the time of the first
    /// IntegrationOff or inhibit-on setting after the given time and no later than lasttime, or
    /// lasttime if there is none.
    /// </summary>
    private double GetInhibitOffTime(double lasttime, double time)
    {
      bool inhibitOn = false;
      double inhibitOffTime = lasttime;
      int i = 0;
      while (i < pd_parP.parList.Count)
      {
        IDetectionSetting detectionSetting = pd_parP.parList[i];
        double? retentionTime = detectionSetting.RetentionTime.Value;
        double settingTime = retentionTime.Value;
        if (!(settingTime > time))
        {
          if (detectionSetting.ParameterName == DetectionParameterName.InhibitIntegration)
          {
            double? parameterValue = detectionSetting.ParameterValue.Value;
            inhibitOn = ((int)parameterValue.Value == 1);
          }
          i++;
          continue;
        }
        break;
      }
      // Goes on from the first setting later than the given time. Inhibit-off entries here are
      // passed over, so only a setting that starts inhibition ends the search.
      for (; i < pd_parP.parList.Count; i++)
      {
        IDetectionSetting detectionSetting2 = pd_parP.parList[i];
        double? retentionTime = detectionSetting2.RetentionTime.Value;
        double settingTime = retentionTime.Value;
        if (settingTime > lasttime)
        {
          break;
        }
        if (detectionSetting2.ParameterName == DetectionParameterName.IntegrationOff)
        {
          retentionTime = detectionSetting2.RetentionTime.Value;
          inhibitOffTime = retentionTime.Value;
          break;
        }
        if (detectionSetting2.ParameterName == DetectionParameterName.InhibitIntegration)
        {
          double? parameterValue = detectionSetting2.ParameterValue.Value;
          if ((int)parameterValue.Value == 1)
          {
            inhibitOffTime = detectionSetting2.RetentionTime.Value.Value;
            break;
          }
        }
      }
      // Example: off at 2.0, on at 5.0, time 3.0, lasttime 8.0 returns 5.0. Without the setting at
      // 5.0 it returns 8.0.
      if (!inhibitOn)
      {
        return inhibitOffTime;
      }
      return time;
    }

    /// <summary>
    /// True if inhibition is on at leftTime, or if an IntegrationOff or inhibit-on setting lies in
    /// (leftTime, rightTime]. An inhibit-off inside the range does not clear a result that is
    /// already true.
    /// </summary>
    private bool IsInhibitBetween(double leftTime, double rightTime)
    {
      bool result = false;
      int i = 0;
      while (i < pd_parP.parList.Count)
      {
        IDetectionSetting detectionSetting = pd_parP.parList[i];
        double? retentionTime = detectionSetting.RetentionTime.Value;
        double settingTime = retentionTime.Value;
        if (!(settingTime > leftTime))
        {
          if (detectionSetting.ParameterName == DetectionParameterName.InhibitIntegration)
          {
            double? parameterValue = detectionSetting.ParameterValue.Value;
            result = ((int)parameterValue.Value == 1);
          }
          i++;
          continue;
        }
        break;
      }
      // The first loop has left i at the first setting later than leftTime, so this scan covers
      // only the open-closed interval up to rightTime.
      for (; i < pd_parP.parList.Count; i++)
      {
        IDetectionSetting detectionSetting2 = pd_parP.parList[i];
        double? retentionTime = detectionSetting2.RetentionTime.Value;
        double settingTime = retentionTime.Value;
        if (settingTime > rightTime)
        {
          break;
        }
        if (detectionSetting2.ParameterName == DetectionParameterName.IntegrationOff)
        {
          result = true;
          break;
        }
        if (detectionSetting2.ParameterName == DetectionParameterName.InhibitIntegration)
        {
          double? parameterValue = detectionSetting2.ParameterValue.Value;
          if ((int)parameterValue.Value == 1)
          {
            result = true;
            break;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Inserts an inhibit-on setting after all settings at or before the given time, so the list
    /// stays sorted. At equal times the new entry comes last and so wins when checkPar applies
    /// entries in order.
    /// </summary>
    private void InsertInhibitOnTime(double time)
    {
      int i;
      for (i = 0; i < pd_parP.parList.Count && pd_parP.parList[i].RetentionTime.Value.Value <= time; i++)
      {
      }
      DetectionSetting item = new DetectionSetting();
      item.RetentionTime.Value = new double?(time);
      item.ParameterName = DetectionParameterName.InhibitIntegration;
      item.ParameterValue.Value = new double?(1.0);
      pd_parP.parList.Insert(i, item);
    }

    /// <summary>
    /// Same placement as InsertInhibitOnTime, but the value 0 ends inhibition.
    /// </summary>
    private void InsertInhibitOffTime(double time)
    {
      int i;
      for (i = 0; i < pd_parP.parList.Count && pd_parP.parList[i].RetentionTime.Value.Value <= time; i++)
      {
      }
      DetectionSetting item = new DetectionSetting();
      item.RetentionTime.Value = new double?(time);
      item.ParameterName = DetectionParameterName.InhibitIntegration;
      item.ParameterValue.Value = new double?(0.0);
      pd_parP.parList.Insert(i, item);
    }

    /// <summary>
    /// Makes integration inhibited over [start, end] while keeping the inhibit state after end as
    /// it was. It adds an on at start unless inhibition is already on there. It removes every
    /// InhibitIntegration setting inside (start, end]. It adds an off at end only if the state at
    /// end, after the original settings inside the range, was off.
    /// </summary>
    private void SetInhibitRange(double start, double end)
    {
      int i = 0;
      bool inhibitOn = false;
      bool addOnAtStart = false;
      bool addOffAtEnd = false;
      for (i = 0; i < pd_parP.parList.Count && pd_parP.parList[i].RetentionTime.Value.Value <= start; i++)
      {
        if (pd_parP.parList[i].ParameterName == DetectionParameterName.InhibitIntegration)
        {
          double? parameterValue = pd_parP.parList[i].ParameterValue.Value;
          inhibitOn = ((int)parameterValue.Value == 1);
        }
      }
      // The state at start includes settings exactly at start. Those stay in the list, and the on
      // inserted at start goes after them, so it overrides an off at the same time.
      if (!inhibitOn)
      {
        addOnAtStart = true;
      }
      for (; i < pd_parP.parList.Count && pd_parP.parList[i].RetentionTime.Value.Value <= end; i++)
      {
        if (pd_parP.parList[i].ParameterName == DetectionParameterName.InhibitIntegration)
        {
          double? parameterValue = pd_parP.parList[i].ParameterValue.Value;
          inhibitOn = ((int)parameterValue.Value == 1);
        }
      }
      // If inhibition was already on at end, no off is added, so after the removals it simply
      // carries on past end as before.
      if (!inhibitOn)
      {
        addOffAtEnd = true;
      }
      bool matchFound;
      // The scan restarts from the front after each removal because Remove shifts the later
      // indices. IntegrationOff settings inside the range are kept.
      do
      {
        matchFound = false;
        int j;
        for (j = 0; j < pd_parP.parList.Count; j++)
        {
          IDetectionSetting detectionSetting = pd_parP.parList[j];
          if (detectionSetting.ParameterName == DetectionParameterName.InhibitIntegration)
          {
            double? retentionTime = detectionSetting.RetentionTime.Value;
            if (retentionTime.Value > start && pd_parP.parList[j].RetentionTime.Value.Value <= end)
            {
              matchFound = true;
              break;
            }
          }
        }
        if (matchFound)
        {
          pd_parP.parList.Remove(pd_parP.parList[j]);
        }
      }
      while (matchFound);
      // Insertion comes after the removals, so the new entry at end, which lies inside (start,
      // end], is not removed again.
      if (addOnAtStart)
      {
        InsertInhibitOnTime(start);
      }
      if (addOffAtEnd)
      {
        InsertInhibitOffTime(end);
      }
    }

    /// <summary>
    /// Returns the last LockBaseline code set at or before the given time, or Off if there is none.
    /// This ignores the negative-peak override that checkPar applies.
    /// </summary>
    private LockBaseline BlLockStatus(double time)
    {
      LockBaseline result = LockBaseline.Off;
      int i = 0;
      while (i < pd_parP.parList.Count && pd_parP.parList[i].RetentionTime.Value.Value <= time)
      {
        IDetectionSetting detectionSetting = pd_parP.parList[i];
        if (detectionSetting.ParameterName == DetectionParameterName.LockBaseline)
        {
          double? parameterValue = detectionSetting.ParameterValue.Value;
          result = (LockBaseline)(int)parameterValue.Value;
        }
        i++;
      }
      return result;
    }

    /// <summary>
    /// Returns the last RiderSkimming mode set at or before the given time, defaulting to
    /// TangentialAtLowerPeakEnd.
    /// </summary>
    private RiderSkimming RiderSkimMode(double time)
    {
      RiderSkimming result = RiderSkimming.TangentialAtLowerPeakEnd;
      int i = 0;
      while (i < pd_parP.parList.Count && pd_parP.parList[i].RetentionTime.Value.Value <= time)
      {
        IDetectionSetting detectionSetting = pd_parP.parList[i];
        if (detectionSetting.ParameterName == DetectionParameterName.RiderSkimming)
        {
          double? parameterValue = detectionSetting.ParameterValue.Value;
          result = (RiderSkimming)(int)parameterValue.Value;
        }
        i++;
      }
      return result;
    }

    /// <summary>
    /// A FrontRidersToMainPeak value of 0 allows rider-ups and any other value forbids them. The
    /// last setting at or before the given time decides, and with no setting they are allowed.
    /// </summary>
    private bool AreRiderUpsAllowed(double time)
    {
      bool result = true;
      int i = 0;
      while (i < pd_parP.parList.Count && pd_parP.parList[i].RetentionTime.Value.Value <= time)
      {
        IDetectionSetting detectionSetting = pd_parP.parList[i];
        if (detectionSetting.ParameterName == DetectionParameterName.FrontRidersToMainPeak)
        {
          double? parameterValue = detectionSetting.ParameterValue.Value;
          result = ((int)parameterValue.Value == 0);
        }
        i++;
      }
      return result;
    }

    /// <summary>
    /// Fills both rejects with the last MaximumAreaReject and MaximumHeightReject values at or
    /// before the given time, each starting at 0. Returns true when either is non-zero; a value set
    /// back to 0 counts as no limit.
    /// </summary>
    private bool GetMaximumRejects(double time, ref double areaReject, ref double heightReject)
    {
      areaReject = 0.0;
      heightReject = 0.0;
      int i = 0;
      while (i < pd_parP.parList.Count && pd_parP.parList[i].RetentionTime.Value.Value <= time)
      {
        IDetectionSetting detectionSetting = pd_parP.parList[i];
        if (detectionSetting.ParameterName == DetectionParameterName.MaximumAreaReject)
        {
          areaReject = detectionSetting.ParameterValue.Value.Value;
        }
        else if (detectionSetting.ParameterName == DetectionParameterName.MaximumHeightReject)
        {
          heightReject = detectionSetting.ParameterValue.Value.Value;
        }
        i++;
      }
      return areaReject != 0.0 || heightReject != 0.0;
    }
  }
}
