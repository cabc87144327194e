/*
 * Turns the ramp steps that a Chromeleon program sets for one double property into a GC ramp
 * table: an initial value, an initial hold, and ramp entries that each carry their following hold.
 * SetUpRamp first collects the property's ramp steps into segments, merging neighbours with equal
 * rates, and then folds them into the target table. CheckRampRate separately tests each step's
 * absolute rate against the configured maximum. AddRampAttributesTo publishes the limit and
 * rounding settings as numbered attributes. SetUpRamp appends to the stored tables, so ClearRamp
 * must run before a new program is translated.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace GC7890Driver
{
  using Mivotor.Chromeleon.Symbols.Extensions;

  /// <summary>
  /// Translation tables for getting the ramp to ChemStation share mem
  /// </summary>
  class CmRampTranslator 
  {
    /// <summary>
    /// Taken from the property's device in the constructors.
    /// </summary>
    private IDevice m_ParentDevice;    // Needed to handle preflight messages
    /// <summary>
    /// The only property whose ramp steps are translated; other steps in the program are skipped by
    /// reference comparison.
    /// </summary>
    private IDoubleProperty m_Property;

    /// <summary>
    /// Intermediate segments of m_Property in program order, with consecutive equal-rate segments
    /// already merged into one.
    /// </summary>
    private List<TranslatorTableElement> m_TranslatorTableList;
    private double m_InitialHoldTime;
    private double m_InitialValue;

    /// <summary>
    /// The number of entries added to m_TargetRampList by the last SetUpRamp.
    /// </summary>
    private int m_RampCounts;

    // ChemStationTable
    public List<TargetTableElement> m_TargetRampList;

    #region Config
    protected int m_propOffset; // for a normal ramp its the start temperature ...
    protected int m_maxRampNo;
    protected int m_valueDigits;
    protected double m_valueRound;
    protected double m_valueEpsilon;
    protected string m_valueDimension;
    protected int m_rateDigits;
    protected bool m_rateMaxEnforced;
    protected double m_rateStep;
    protected double m_rateRound;
    protected double m_rateEpsilon;
    /// <summary>
    /// Set together with m_coolingRateMax by SetRateMax, so the two stay equal unless the cooling
    /// limit is set afterwards.
    /// </summary>
    protected double m_rateMax; // >0
    protected double m_coolingRateMax; // >0
    protected int m_isoTimeDigits;
    protected double m_isoTimeStep;
    protected double m_isoTimeRound;
    protected double m_isoTimeEpsilon;
    protected double m_isoTimeMax; // >0
    protected double m_totalTimeMax;
    protected int m_tempAndPneumAllowed; // GC specific ...
    #endregion Config

    #region Getter
    /// <summary>
    /// The sum of the durations of the leading zero-rate segments.
    /// </summary>
    public double InitialHoldTime { get { return m_InitialHoldTime; } }
    public double InitialValue { get { return m_InitialValue; } }
    public int RampCounts { get { return m_RampCounts; } }
    public int MaxRampNo { get { return m_maxRampNo; } }
    public double MaxRate { get { return m_rateMax; } }
    public double TotalRunTime
    {
      get
      {
        // last retentionstop is the total runtime
        if (m_TranslatorTableList == null || m_TranslatorTableList.Count == 0)
        {
          return 0.0;
        }
        // Merging extends the previous segment's RetentionStop, so the last segment always ends
        // where the ramp ends.
        return m_TranslatorTableList[m_TranslatorTableList.Count - 1].RetentionStop;
      }
    }
    #endregion

    // for a control device
    public CmRampTranslator(IDoubleProperty property, double maxRate, int maxRampNo, int valueDigits, int rateDigits)
    {
      // Defaults run first, so the arguments below override only rate maximum, ramp count and
      // digit settings, and everything else keeps the SetDefaults values.
      SetDefaults();
      m_Property = property;
      SetRateMax(maxRate);
      SetMaxRampNo(maxRampNo);
      SetValueDigits(valueDigits);
      SetRateDigits(rateDigits);

      m_TranslatorTableList = new List<TranslatorTableElement>();
      m_TargetRampList = new List<TargetTableElement>();
      // A null property would fail here.
      m_ParentDevice = m_Property.Device;
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="source"> copy item</param>
    public CmRampTranslator(CmRampTranslator source)
    {
      // Copies only the configuration; the ramp tables of the source are not copied and start
      // empty.
      SetDefaults();
      m_Property = source.m_Property;
      SetRateMax(source.m_rateMax);
      SetMaxRampNo(source.m_maxRampNo);
      SetValueDigits(source.m_valueDigits);
      SetRateDigits(source.m_rateDigits);

      m_TranslatorTableList = new List<TranslatorTableElement>();
      m_TargetRampList = new List<TargetTableElement>();
      m_ParentDevice = source.m_ParentDevice;
    
    }

    /// <summary>
    /// Straight forward translation from a CM ramp
    /// transform to cs values and rates
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public bool SetUpRamp(PreflightEventArgs args)
    {
      IRampStep rampStep;
      RetentionTime duration;
      IDoublePropertyValue startPropertyValue;
      IDoublePropertyValue stopPropertyValue;

      foreach (IProgramStep step in args.RunContext.ProgramSteps)
      {
        rampStep = step as IRampStep;
        if (rampStep != null)
        {

          duration = rampStep.Duration;
          startPropertyValue = rampStep.StartValue as IDoublePropertyValue;
          stopPropertyValue = rampStep.EndValue as IDoublePropertyValue;
          // Steps for other properties are skipped, so the table holds only this property's
          // timeline.
          if (rampStep.StartValue.Property == m_Property)
          {
            TranslatorTableElement entry = new TranslatorTableElement();
            entry.StartValue = startPropertyValue.Value.Value;
            entry.StopValue = stopPropertyValue.Value.Value;
            entry.RetentionStart = step.Retention.Minutes;
            // Segment end is step start plus duration, e.g. a step at 2 min lasting 10 min gives
            // RetentionStop 12.
            entry.RetentionStop = step.Retention.Minutes + duration.Minutes;
            entry.Duration = duration.Minutes;
            CalculateRate(entry);
            if (m_TranslatorTableList.Count >= 1)
            {
              // check for continuous ramps => create one ramp
              if (Math.Abs(entry.Rate - m_TranslatorTableList[m_TranslatorTableList.Count - 1].Rate) < 5e-323)
              {
                m_TranslatorTableList[m_TranslatorTableList.Count - 1].StopValue = entry.StopValue;
                m_TranslatorTableList[m_TranslatorTableList.Count - 1].RetentionStop = entry.RetentionStop;
                m_TranslatorTableList[m_TranslatorTableList.Count - 1].Duration += entry.Duration;
                // The rate is recomputed from the merged segment's original start value to the new
                // stop value over the summed duration.
                CalculateRate(m_TranslatorTableList[m_TranslatorTableList.Count - 1]);
              }
              else
              {
                m_TranslatorTableList.Add(entry);
              }
            }
            else
            {
              m_TranslatorTableList.Add(entry);
            }
          }
        }
      }
      // no ramps in table, this is not a ramp
      if (m_TranslatorTableList.Count == 0)
      {
        // False tells the caller this property has no ramp in the program.
        return false;
      }
      // ok no preflight error found.  Create the GC ramp table
      TargetTableElement entry1;
      int index = 0;
      m_RampCounts = 0;
      m_InitialHoldTime = 0.0;
      // The first segment's start is the initial value even when that segment is itself a ramp.
      m_InitialValue = m_TranslatorTableList[0].StartValue;

      // first calculate the initial values
      while (m_TranslatorTableList.Count > index && (m_TranslatorTableList[index].Rate == 0.0))
      {
        // calculate the sum of all initial holds
        m_InitialHoldTime += m_TranslatorTableList[index].Duration;
        // Leading holds are summed, so two holds of 2 and 3 min give an initial hold of 5 min
        // before the first ramp entry.
        index = index + 1;
      }
      // A trailing zero-rate segment never starts a target entry of its own; it is used only as
      // the hold after the ramp before it. A trailing ramp gets its own entry with no hold.
      while (index < m_TranslatorTableList.Count)
      {
        entry1 = new TargetTableElement();
        entry1.Rate = m_TranslatorTableList[index].Rate;
        entry1.NextValue = m_TranslatorTableList[index].StopValue;
        index = index + 1;
        // Example: segments hold 50 for 2 min, 50 to 150 in 10 min, hold 5 min, 150 to 200 in 5
        // min give initial value 50, hold 2, entries {rate 10, next 150, hold 5} and {rate 10,
        // next 200, hold 0}.
        if (index < m_TranslatorTableList.Count && m_TranslatorTableList[index].Rate == 0.0)
        {
          // calculate the sum of iso hold and ince the index
          entry1.HoldTime = m_TranslatorTableList[index].Duration;
          index = index + 1;
        }
        else
        {
          entry1.HoldTime = 0.0;
        }
        m_TargetRampList.Add(entry1);
        m_RampCounts++;
      }
      
      return true; 
    }

    private void CalculateRate(TranslatorTableElement element)
    {
      // A zero-length step gets rate 0 instead of a division by zero, so it is treated as a hold.
      if (element.Duration == 0.0) 
      {
        element.Rate = 0.0;
        return;
      }
      // Example: 100 to 160 over 6 min gives 10 per minute; cooling gives a negative rate.
      element.Rate = (element.StopValue - element.StartValue) / element.Duration;
    }

    /// <summary>
    /// m_InitialValue is left as it was; SetUpRamp overwrites it whenever a ramp is found.
    /// </summary>
    public void ClearRamp()
    {
      m_TranslatorTableList.Clear();
      m_TargetRampList.Clear();
      m_InitialHoldTime = 0.0;
      m_RampCounts = 0;
    }

    /// <summary>
    /// initially check the ramp rates
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public bool CheckRampRate(PreflightEventArgs args)
    {
      double rate; 
      IRampStep rampStep;
      RetentionTime duration;
      IDoublePropertyValue startPropertyValue;
      IDoublePropertyValue stopPropertyValue;

      foreach (IProgramStep step in args.RunContext.ProgramSteps)
      {
        rampStep = step as IRampStep;
        if (rampStep != null)
        {

          duration = rampStep.Duration;
          startPropertyValue = rampStep.StartValue as IDoublePropertyValue;
          stopPropertyValue = rampStep.EndValue as IDoublePropertyValue;
          if (rampStep.StartValue.Property == m_Property)
          {
            // The nullable values propagate through the arithmetic, and .Value takes the result.
            rate = ((stopPropertyValue.Value - startPropertyValue.Value) / duration.Minutes).Value;
            // The magnitude is rounded to m_rateDigits first, so heating and cooling are both
            // compared with m_rateMax, and a rate exceeding the limit only beyond those digits
            // still passes.
            rate = Math.Round(Math.Abs(rate), m_rateDigits);
            // check against the maximum rate
            if (rate > m_rateMax)
            {
              // The first step over the limit ends the check.
              return false;
            }
          }
        }
      }
      return true;
    }

    public void SetDefaults()
    {
      SetValueDigits(2);
      SetValueDimension("°C"); 
      SetRateDigits(2);
      SetRateMax(70.0);
      SetRateMaxEnforced(false); // By default, preflight will not block upon exceeding the value
      SetMaxRampNo(99);
      SetIsoTimeDigits(3);
      // Overrides the step of 0.001 that SetIsoTimeDigits(3) just set, leaving step 0, round 0 and
      // epsilon 0.001.
      SetIsoTimeStep(0.0);
      SetIsoTimeMax(999.99);
      SetTotalTimeMax(999.99);
      SetTempAndPneumAllowed(0);
    }

    private void SetPropertyOffset(int propOffset)
    {
      m_propOffset = propOffset;
    }
    private void SetMaxRampNo(int maxRampNo)
    {
      m_maxRampNo = maxRampNo;
    }
    private void SetValueDigits(int digits)
    {
      m_valueDigits = digits;
      // Example: 2 digits give a step of 0.01, a rounding half-step of 0.005 and an epsilon of
      // 0.0001.
      SetValueStep(Math.Pow(10.0, -digits));
    }
    private void SetValueStep(double step)
    {
      m_valueRound = step/2.0;
      m_valueEpsilon = step/100.0;
    }
    private void SetValueDimension(string dimension)
    {
      m_valueDimension = dimension;
    }
    private void SetRateDigits(int digits)
    {
      m_rateDigits = digits;
      SetRateStep(Math.Pow(10.0, -digits));
    }
    private void SetRateStep(double step)
    {
      m_rateStep = step;
      m_rateRound = step / 2.0;
      m_rateEpsilon = step / 100.0;
    }
    private void SetRateMax(double max)
    {
      m_rateMax = max;
      // Resetting the cooling limit here means a separate cooling limit must be set after any call
      // to this method.
      m_coolingRateMax = max;
    }
    private void SetRateMaxEnforced(bool enforced)
    {
      m_rateMaxEnforced = enforced;
    }
    private void SetCoolingRateMax(double max)
    {
      m_coolingRateMax = max;
    }
    private void SetIsoTimeDigits(int digits)
    {
      m_isoTimeDigits = digits;
      SetIsoTimeStep(Math.Pow(10.0, -digits));
    }
    private void SetIsoTimeStep(double step)
    {
      m_isoTimeStep = step;
      m_isoTimeRound = step / 2.0;
      // The epsilon never falls below 0.001, even for a zero step.
      m_isoTimeEpsilon = Math.Max(0.001, step / 100.0);
    }
    private void SetIsoTimeMax(double max)
    {
      m_isoTimeMax = max;
    }
    private void SetTotalTimeMax(double max)
    {
      m_totalTimeMax = max;
    }
    private void SetTempAndPneumAllowed(int allowed)
    {
      m_tempAndPneumAllowed = allowed;
    }

    public void AddRampAttributesTo(IAttributeDefinition attributeDefinition)
    {
      // Integer settings are cast to Char because AddSmall takes that type.
      attributeDefinition.AddSmall(1041, (Char)m_maxRampNo);

      attributeDefinition.AddSmall(1026, (Char)m_rateDigits);
      attributeDefinition.AddFloat(1027, (Single)m_rateStep);
      attributeDefinition.AddFloat(1028, (Single)m_rateRound);
      attributeDefinition.AddFloat(1029, (Single)m_rateEpsilon);
      attributeDefinition.AddFloat(1030, (Single)m_rateMax);
      // The enforcement flag is written only when it is true, so 1044 is absent rather than 0 in
      // the default case.
      if (m_rateMaxEnforced)
      {
        attributeDefinition.AddSmall(1044, m_rateMaxEnforced ? (Char)1 : (Char)0);
      }
      // The cooling limit is published only when it differs from the heating limit.
      if (m_coolingRateMax != m_rateMax)
      {
        attributeDefinition.AddFloat(1042, (Single)m_coolingRateMax);
      }
      attributeDefinition.AddSmall(1031, (Char)m_isoTimeDigits);
      attributeDefinition.AddFloat(1032, (Single)m_isoTimeStep);
      attributeDefinition.AddFloat(1033, (Single)m_isoTimeRound);
      attributeDefinition.AddFloat(1034, (Single)m_isoTimeEpsilon);
      attributeDefinition.AddFloat(1035, (Single)m_isoTimeMax);

      attributeDefinition.AddFloat(1040, (Single)m_totalTimeMax);
    }
  }
}
