/*
 * Holds calibration values that the sensor expansion board reports as comma-separated integer
 * messages, and exposes them as doubles after dividing each by a fixed factor. The constructor
 * registers a date string property and a 0/1 status property on the parent device, and Parse later
 * updates both. All other values live only in nullable fields, which stay null until a message
 * supplies them. Parse picks the record type from the first token: "B", "C" or "p". Each type has
 * its own field positions, followed by a time and a validity flag. A field absent from a message
 * keeps its previous value, so values build up over several messages.
 */
using CmHelpers;
using System;

namespace Mivotor.VWD3000
{
  /// <summary>
  /// SEB Calibration data objekt, das die Kalibrierwerte von den SEB als int holt
  /// und sie skaliert als double bereitstellt.
  /// </summary>
  internal class BoardCalibration
  {
    #region Members

    /// <summary>
    /// Board-level values from the "B" record; all but Vac are divided by 100 when parsed.
    /// </summary>
    private double? m_rSwitch;
    private double? m_vac;
    private double? m_dummyFactor;
    private double? m_NtcFactor_pH;
    private double? m_NtcFactor_Cond;

    /// <summary>
    /// Gains from the "C" record, divided by 10.
    /// </summary>
    private double? m_Gain1;
    private double? m_Gain2;
    private double? m_Gain3;

    /// <summary>
    /// Offsets from the "C" record are divided by 100; the pH offset comes from the "p" record and
    /// is divided by 1000.
    /// </summary>
    private double? m_Offset1;
    private double? m_Offset2;
    private double? m_Offset3;
    private double? m_OffsetpH_mV;



    /// <summary>
    /// One date property is shared by all three record types, so it shows the time from whichever
    /// record last carried a usable one.
    /// </summary>
    private Mivotor.Chromeleon.Symbols.IStringProperty m_prop_lastCalibration;
    private Mivotor.Chromeleon.Symbols.IIntProperty m_prop_isValid;
    #endregion

    #region Public Properties
    internal double? RSwitch_Ohm
    {
      get { return m_rSwitch; }
    }
    internal double Vac
    {
      // Falls back to 10.0 until a "B" record has supplied a value.
      get { if (m_vac.HasValue) return m_vac.Value; else return 10.0; }
    }
    internal double? DummyFactor
    {
      get { return m_dummyFactor; }
    }
    internal double? NTCFactor_pH
    {
      get { return m_NtcFactor_pH; }
    }
    internal double? NTCFactor_Cond
    {
      get { return m_NtcFactor_Cond; }
    }
    internal double? Gain1
    {
      get { return m_Gain1; }
    }
    internal double? Gain2
    {
      get { return m_Gain2; }
    }
    internal double? Gain3
    {
      get { return m_Gain3; }
    }
    internal double? Offset1_MicroSiemens
    {
      get { return m_Offset1; }
    }
    internal double? Offset2_MicroSiemens
    {
      get { return m_Offset2; }
    }
    internal double? Offset3_MicroSiemens
    {
      get { return m_Offset3; }
    }
    internal double? Offset_pH_mV
    {
      get { return m_OffsetpH_mV; }
    }

    /// <summary>
    /// False while the status property has no value yet; true for any positive value, which in the
    /// 0..1 range means only 1.
    /// </summary>
    internal Boolean Valid
    {
      get
      {
        if (m_prop_isValid.Value != null)
        {
          return (m_prop_isValid.Value.Value > 0);
        }
        return false;
      }
    }
    #endregion

    #region ctor

    /// <summary>
    /// Parse dereferences both properties unchecked, so this constructor must run before any
    /// message is parsed. The date is visible at Service audit level and the status at Expert
    /// level.
    /// </summary>
    internal BoardCalibration(Chromeleon.DDK.IDDK ddk, Chromeleon.Symbols.IDevice parent)
    {
      new UnitConversion();
      Chromeleon.Symbols.ITypeString typeString_date = ddk.CreateString(50);
      m_prop_lastCalibration = parent.CreateProperty("PCMBoardCalibLastDate", SensorExpansionBoard.Resources.hidBoardCalibLastDate, typeString_date) as Mivotor.Chromeleon.Symbols.IStringProperty;
      m_prop_lastCalibration.AuditLevel = Chromeleon.Symbols.AuditLevel.Service;

      Chromeleon.Symbols.ITypeInt typeInt_CalibStatus = ddk.CreateInt(0, 1);
      typeInt_CalibStatus.AddNamedValue("NotCalibrated", 0);
      typeInt_CalibStatus.AddNamedValue("Calibrated", 1);
      m_prop_isValid = parent.CreateProperty("PCMBoardCalibStatus", SensorExpansionBoard.Resources.hidBoardCalibStatus, typeInt_CalibStatus) as Mivotor.Chromeleon.Symbols.IIntProperty;
      m_prop_isValid.AuditLevel = Chromeleon.Symbols.AuditLevel.Expert;
    }
    #endregion

    #region Public Members
    /// <summary>
    /// A null or empty message, or a first token other than "B", "C" or "p", is ignored. Split
    /// always yields at least one token, so indexing tokens[0] cannot fail.
    /// </summary>
    internal void Parse(String message)
    {
      if (!String.IsNullOrEmpty(message))
      {
        String[] tokens = message.Split(',');

        switch (tokens[0])
        {
          case "B":
            {

              Int32? valToken;

              valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 1);
              if (valToken.HasValue)
              {
                // Example: a token of 1250 becomes 12.5.
                m_rSwitch = (valToken.Value / 100.0);
              }

              valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 2);
              if (valToken.HasValue)
              {
                // Example: a token of 10000 becomes 10.0, which matches the fallback returned by
                // Vac.
                m_vac = (valToken.Value / 1000.0);
              }

              valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 3);
              if (valToken.HasValue)
              {
                m_dummyFactor = (valToken.Value / 100.0);
              }

              valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 4);
              if (valToken.HasValue)
              {
                m_NtcFactor_pH = (valToken.Value / 100.0);
              }

              valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 5);
              if (valToken.HasValue)
              {
                m_NtcFactor_Cond = (valToken.Value / 100.0);
              }

              // A "*" or "-" in the time position leaves the date unchanged, and so does an empty
              // conversion result. If the conversion throws, the date is cleared to an empty
              // string.
              if ((tokens.Length > 6) && (tokens[6] != "*") && (tokens[6] != "-"))
              {
                try
                {
                  String timeString = VWD3000_Main.ParseTimeT(tokens[6]);
                  if (!String.IsNullOrEmpty(timeString))
                  {
                    m_prop_lastCalibration.Update(timeString);
                  }
                }
                catch
                {
                  m_prop_lastCalibration.Update(String.Empty);
                }
              }

              // The validity flag sits after the time: position 7 here, 8 in "C" and 3 in "p".
              valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 7);
              if (valToken.HasValue)
              {
                m_prop_isValid.Update(valToken.Value);
              }
              break;
            }
          case "C":
            {
              Int32? valToken;
              valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 1);
              if (valToken.HasValue)
              {
                // Example: 25 becomes a gain of 2.5.
                m_Gain1 = valToken.Value / 10.0;
              }

              valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 2);
              if (valToken.HasValue)
              {
                m_Gain2 = valToken.Value / 10.0;
              }

              valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 3);
              if (valToken.HasValue)
              {
                m_Gain3 = valToken.Value / 10.0;
              }

              valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 4);
              if (valToken.HasValue)
              {
                // Example: 150 becomes 1.5.
                m_Offset1 = (valToken.Value / 100.0);
              }

              valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 5);
              if (valToken.HasValue)
              {
                m_Offset2 = (valToken.Value / 100.0);
              }

              valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 6);
              if (valToken.HasValue)
              {
                m_Offset3 = (valToken.Value / 100.0);
              }

              // Same time handling as in the "B" record, shifted one position because "C" has one
              // more numeric field.
              if ((tokens.Length > 7) && (tokens[7] != "*") && (tokens[7] != "-"))
              {
                try
                {
                  String timeString = VWD3000_Main.ParseTimeT(tokens[7]);
                  if (!String.IsNullOrEmpty(timeString))
                  {
                    m_prop_lastCalibration.Update(timeString);
                  }
                }
                catch
                {
                  m_prop_lastCalibration.Update(String.Empty);
                }
              }

              valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 8);
              if (valToken.HasValue)
              {
                m_prop_isValid.Update(valToken.Value);
              }
              break;
            }
          case "p":
            {
              Int32? valToken;
              valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 1);
              if (valToken.HasValue)
              {
                // Example: -1234 becomes -1.234; negative tokens keep their sign.
                m_OffsetpH_mV = (valToken.Value / 1000.0);
              }

              // Same time handling as in the other records, at position 2.
              if ((tokens.Length > 2) && (tokens[2] != "*") && (tokens[2] != "-"))
              {
                try
                {
                  String timeString = VWD3000_Main.ParseTimeT(tokens[2]);
                  if (!String.IsNullOrEmpty(timeString))
                  {
                    m_prop_lastCalibration.Update(timeString);
                  }
                }
                catch
                {
                  m_prop_lastCalibration.Update(String.Empty);
                }
              }

              valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 3);
              if (valToken.HasValue)
              {
                m_prop_isValid.Update(valToken.Value);
              }
              break;
            }
        }
      }
    }
    #endregion
  }
}
