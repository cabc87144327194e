/*
 * Tracks whether the sensor expansion board and its pH and conductivity flow cells are present,
 * and publishes this as device properties on the parent. When something that was present
 * disappears, it writes a warning to the audit trail. The constructor creates the properties.
 * Parse reads an identification record: serial, version, gain count, and three resistances divided
 * by 100. ParseStatus decodes a bit mask into board and sensor status, and callers set the sensor
 * serial numbers through property setters. Every loss warning compares the incoming value with the
 * property's current value before updating it, so the order of read, warn, update must be kept.
 */
using CmHelpers;
using System;
using Mivotor.Chromeleon.Symbols;


namespace Mivotor.VWD3000
{
  /// <summary>
  /// Class kapselt die BoardInfo.
  /// </summary>
  internal class BoardInfo
  {
    #region Fields
    /// <summary>
    /// Parent device; it receives the audit warnings.
    /// </summary>
    private IDevice m_device;
    private Mivotor.Chromeleon.Symbols.IIntProperty m_prop_BoardStatus;
    private Mivotor.Chromeleon.Symbols.IIntProperty m_prop_pHSensorStatus;
    private Mivotor.Chromeleon.Symbols.IIntProperty m_prop_CondSensorStatus;
    private Mivotor.Chromeleon.Symbols.IStringProperty m_prop_SerialNumber;
    private Mivotor.Chromeleon.Symbols.IStringProperty m_prop_pHSensorNumber;
    private Mivotor.Chromeleon.Symbols.IStringProperty m_prop_CondSensorNumber;
    private Mivotor.Chromeleon.Symbols.IIntProperty m_prop_BoardVersion;

    /// <summary>
    /// These values are kept only in fields, not published as properties; each is null until Parse
    /// sees it.
    /// </summary>
    private Int32? m_NrGains;
    private double? m_DummyResistance;
    private double? m_NTCResistancePH;
    private double? m_NTCResistanceConductivity;
    #endregion

    #region Enums
    /// <summary>
    /// Undefined is never written to a property; the status getters return it when a property has
    /// no value. NotAvailable, Available and Error are the values stored.
    /// </summary>
    internal enum SEBStatus
    {
      Undefined = -1,
      NotAvailable = 0x00000000,
      Available = 0x00000001,
      Error = 0x00000002
    }
    /// <summary>
    /// Bits of the status mask. A board counts as Available only when bits 1, 16 and 32 are all
    /// set.
    /// </summary>
    [FlagsAttribute]
    private enum SEBAvailable
    {
      board = 1, pHSensor = 2, condSensor = 4, unknownId = 8, pHChannelADCTestOK = 16, condChannelADCTestOK = 32
    };
    #endregion
    #region ctor
    internal BoardInfo(Chromeleon.DDK.IDDK ddk, Chromeleon.Symbols.IDevice parent)
    {
      m_device = parent;
      UnitConversion mUnitConversion = new UnitConversion();

      // Board status range is 0..2, so Error can be stored here.
      Chromeleon.Symbols.ITypeInt typeInt_BoardStatus = ddk.CreateInt(0, (int)SEBStatus.Error);
      typeInt_BoardStatus.AddNamedValue("NotAvailable", (int)SEBStatus.NotAvailable);
      typeInt_BoardStatus.AddNamedValue("Available", (int)SEBStatus.Available);
      typeInt_BoardStatus.AddNamedValue("Error", (int)SEBStatus.Error);

      m_prop_BoardStatus = parent.CreateProperty("PCMBoardStatus", SensorExpansionBoard.Resources.hidBoardStatus, typeInt_BoardStatus) as Mivotor.Chromeleon.Symbols.IIntProperty;
      m_prop_BoardStatus.AuditLevel = Chromeleon.Symbols.AuditLevel.Expert;

      // This string type, limited to 13 characters, is reused for all three serial properties.
      Chromeleon.Symbols.ITypeString typeString_serial = ddk.CreateString(13);
      m_prop_SerialNumber = parent.CreateProperty("PCMBoardSerialNo", SensorExpansionBoard.Resources.hidBoardSerialNumber, typeString_serial) as Mivotor.Chromeleon.Symbols.IStringProperty;
      m_prop_SerialNumber.AuditLevel = Chromeleon.Symbols.AuditLevel.Expert;
      // Because the serial starts non-empty, the first message with an empty serial already raises
      // the connection-lost warning.
      m_prop_SerialNumber.Update("1234567890");

      Chromeleon.Symbols.ITypeInt typeInt_version = ddk.CreateInt(0, 255);
      m_prop_BoardVersion = parent.CreateProperty("PCMBoardVersion", SensorExpansionBoard.Resources.hidBoardVersion, typeInt_version) as Mivotor.Chromeleon.Symbols.IIntProperty;
      m_prop_BoardVersion.AuditLevel = Chromeleon.Symbols.AuditLevel.Expert;

      // Sensor status range is 0..1, so sensors are only ever NotAvailable or Available.
      Chromeleon.Symbols.ITypeInt typeInt_Status = ddk.CreateInt(0, 1);
      typeInt_Status.AddNamedValue("NotAvailable", (int)SEBStatus.NotAvailable);
      typeInt_Status.AddNamedValue("Available", (int)SEBStatus.Available);

      m_prop_pHSensorStatus = parent.CreateProperty("pHFlowcellStatus", SensorExpansionBoard.Resources.hidpHSensorStatus, typeInt_Status) as Mivotor.Chromeleon.Symbols.IIntProperty;
      m_prop_pHSensorStatus.AuditLevel = Chromeleon.Symbols.AuditLevel.Expert;

      m_prop_pHSensorNumber = parent.CreateProperty("pHFlowcellSerialNo", SensorExpansionBoard.Resources.hidpHSensorSerialNumber, typeString_serial) as Mivotor.Chromeleon.Symbols.IStringProperty;
      m_prop_pHSensorNumber.AuditLevel = Chromeleon.Symbols.AuditLevel.Expert;

      m_prop_CondSensorStatus = parent.CreateProperty("CondFlowcellStatus", SensorExpansionBoard.Resources.hidCondSensorStatus, typeInt_Status) as Mivotor.Chromeleon.Symbols.IIntProperty;
      m_prop_CondSensorStatus.AuditLevel = Chromeleon.Symbols.AuditLevel.Expert;

      m_prop_CondSensorNumber = parent.CreateProperty("CondFlowcellSerialNo", SensorExpansionBoard.Resources.hidCondSensorSerialNumber, typeString_serial) as Mivotor.Chromeleon.Symbols.IStringProperty;
      m_prop_CondSensorNumber.AuditLevel = Chromeleon.Symbols.AuditLevel.Expert;

    }
    #endregion


    #region public members
    /// <summary>
    /// Position 0 is not read. A "*" or "-" serial leaves the serial unchanged. Otherwise
    /// surrounding quotes are trimmed, so "\"AB12\"" becomes AB12. A serial that turns empty after
    /// being non-empty logs a warning before the update.
    /// </summary>
    internal void Parse(String message)
    {
      if (!String.IsNullOrEmpty(message))
      {
        String[] tokens = message.Split(',');
        Int32? valToken;

        //serialno
        if (tokens.Length > 1)
        {
          if ((tokens[1] != "*") && (tokens[1] != "-"))
          {
            String serial = String.Empty;
            if ((tokens[1] != "*") && (tokens[1] != "-"))
              serial = tokens[1].Trim(new Char[] { '\"' });
            if ((String.IsNullOrEmpty(serial)) && (!String.IsNullOrEmpty(m_prop_SerialNumber.Value)))
            {
              m_device.AuditMessage(Chromeleon.Symbols.AuditLevel.Warning, SensorExpansionBoard.Resources.WarningBoardConnectionLost);
            }
            m_prop_SerialNumber.Update(serial);

          }
        }

        valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 2);
        if (valToken.HasValue)
        {
          m_prop_BoardVersion.Update(valToken.Value);
        }
        valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 3);
        if (valToken.HasValue)
        {
          // Stored as received, without scaling.
          m_NrGains = valToken.Value; ;
        }

        valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 4);
        if (valToken.HasValue)
        {
          // Example: 4700 becomes 47.0.
          m_DummyResistance = (valToken.Value / 100.0);
        }

        valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 5);
        if (valToken.HasValue)
        {
          m_NTCResistancePH = (valToken.Value / 100.0);
        }

        valToken = SEBDevice.ParseInt32FromParameterArray(tokens, 6);
        if (valToken.HasValue)
        {
          m_NTCResistanceConductivity = (valToken.Value / 100.0);
        }
      }
    }
    /// <summary>
    /// A message that does not parse as an integer is ignored. Example: 49 (1+16+32) sets the board
    /// to Available. 17 lacks the conductivity ADC bit, so with the board bit set it gives Error. 0
    /// gives NotAvailable. 55 also adds bits 2 and 4, so both sensors become Available.
    /// </summary>
    internal void ParseStatus(String message)
    {
      if (!String.IsNullOrEmpty(message))
      {
        Int32? valToken = VWD3000_Main.ParseInt32(message);
        if (valToken.HasValue)
        {
          SEBAvailable availability = (SEBAvailable)valToken.Value;

          if (((availability & SEBAvailable.board) == SEBAvailable.board) &&
              ((availability & SEBAvailable.pHChannelADCTestOK) == SEBAvailable.pHChannelADCTestOK) &&
              ((availability & SEBAvailable.condChannelADCTestOK) == SEBAvailable.condChannelADCTestOK))
          {
            m_prop_BoardStatus.Update((int)SEBStatus.Available);
          }
          else
          {
            // Warns only on a change away from Available; repeated bad masks do not repeat the
            // warning.
            if (BoardStatus == Mivotor.VWD3000.BoardInfo.SEBStatus.Available)
            {
              m_device.AuditMessage(Chromeleon.Symbols.AuditLevel.Warning, SensorExpansionBoard.Resources.WarningBoardConnectionLost);
            }

            // Without the board bit the board is NotAvailable; with it, any missing ADC bit means
            // Error.
            m_prop_BoardStatus.Update((((availability & SEBAvailable.board) == 0) ? (int)SEBStatus.NotAvailable : (int)SEBStatus.Error));
          }
          // The unknown-ID warning is independent of board status and repeats for every mask that
          // has bit 8 set.
          if ((availability & SEBAvailable.unknownId) != 0)
          {
            m_device.AuditMessage(Chromeleon.Symbols.AuditLevel.Warning, SensorExpansionBoard.Resources.WarningSEBUnknownID);
          }

          if ((availability & SEBAvailable.pHSensor) == SEBAvailable.pHSensor)
          {
            m_prop_pHSensorStatus.Update((int)SEBStatus.Available);
          }
          else
          {
            if (pHSensorStatus == Mivotor.VWD3000.BoardInfo.SEBStatus.Available)
            {
              m_device.AuditMessage(Chromeleon.Symbols.AuditLevel.Warning, SensorExpansionBoard.Resources.WarningpHConnectionLost);
            }
            m_prop_pHSensorStatus.Update((int)SEBStatus.NotAvailable);
          }
          if ((availability & SEBAvailable.condSensor) == SEBAvailable.condSensor)
          {
            m_prop_CondSensorStatus.Update((int)SEBStatus.Available);
          }
          else
          {
            if (CondSensorStatus == Mivotor.VWD3000.BoardInfo.SEBStatus.Available)
            {
              m_device.AuditMessage(Chromeleon.Symbols.AuditLevel.Warning, SensorExpansionBoard.Resources.WarningCondConnectionLost);
            }
            m_prop_CondSensorStatus.Update((int)SEBStatus.NotAvailable);
          }
        }
      }
    }
    /// <summary>
    /// Static check on a raw reply, with no side effects. "." gives false, as do empty text, zero,
    /// negative numbers and text that is not an integer. Any positive integer gives true.
    /// </summary>
    internal static bool IsSEBAvailable(String message)
    {
      bool result = false;
      if (!String.IsNullOrEmpty(message))
      {
        if (message.Trim() != ".")
        {
          Int32? valToken = VWD3000_Main.ParseInt32(message);
          if (valToken.HasValue)
          {
            if (valToken.Value > 0)
            {
              result = true;
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Reading Value of an empty nullable throws InvalidOperationException, which the catch turns
    /// into Undefined. The two sensor getters below follow the same pattern.
    /// </summary>
    internal SEBStatus BoardStatus
    {
      get
      {
        try
        {
          return (SEBStatus)m_prop_BoardStatus.Value.Value; ;
        }
        catch
        {
          return SEBStatus.Undefined;
        }
      }
    }

    internal SEBStatus pHSensorStatus
    {
      get
      {
        try
        {
          return (SEBStatus)m_prop_pHSensorStatus.Value.Value; ;
        }
        catch
        {
          return SEBStatus.Undefined;
        }
      }
    }
    internal SEBStatus CondSensorStatus
    {
      get
      {
        try
        {
          return (SEBStatus)m_prop_CondSensorStatus.Value.Value; ;
        }
        catch
        {
          return SEBStatus.Undefined;
        }
      }
    }
    internal String BoardSerialNumber
    {
      get { return m_prop_SerialNumber.Value; }
    }

    /// <summary>
    /// Clearing a non-empty serial logs the pH connection-lost warning before the new value is
    /// stored. The conductivity setter below does the same with its own warning.
    /// </summary>
    internal String pHSensorSerialNumber
    {
      get { return m_prop_pHSensorNumber.Value; }
      set
      {
        if ((string.IsNullOrEmpty(value) && (!String.IsNullOrEmpty(m_prop_pHSensorNumber.Value))))
          m_device.AuditMessage(Chromeleon.Symbols.AuditLevel.Warning, SensorExpansionBoard.Resources.WarningpHConnectionLost);
        m_prop_pHSensorNumber.Update(value);
      }
    }
    internal String CondSensorSerialNumber
    {
      get { return m_prop_CondSensorNumber.Value; }
      set { 
      if ((string.IsNullOrEmpty(value) && (!String.IsNullOrEmpty(m_prop_CondSensorNumber.Value))))
          m_device.AuditMessage(Chromeleon.Symbols.AuditLevel.Warning, SensorExpansionBoard.Resources.WarningCondConnectionLost);
          m_prop_CondSensorNumber.Update(value);
      }
    }

    /// <summary>
    /// Null until Parse has seen a version token.
    /// </summary>
    internal Int32? BoardVersion
    {
      get { return m_prop_BoardVersion.Value; }
    }

    internal Int32? NrGains
    {
      get { return m_NrGains; }
    }

    /// <summary>
    /// Divided by 100 in Parse.
    /// </summary>
    internal double? DummyResistance_kOhm
    {
      get { return m_DummyResistance; }
    }

    internal double? NTCMeasurementResistancePH_kOhm
    {
      get { return m_NTCResistancePH; }
    }

    internal double? NTCMeasurementResistanceConductivity_kOhm
    {
      get { return m_NTCResistanceConductivity; }
    }

    #endregion
  }
}
