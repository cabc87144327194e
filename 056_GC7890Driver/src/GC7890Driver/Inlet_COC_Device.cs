using System;
using System.Diagnostics;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using GC7890ConfigHelper;

namespace GC7890Driver {

  internal class Inlet_COC_Device : InletDevice {
    public Inlet_COC_Device(IDDK ddk, InletConfig InletCfg, DeviceManager DeviceMgr)
      : base(ddk, InletCfg, DeviceMgr) {
    }

    #region StaticSymbols
    /// <summary>
    /// The order matters: the Mode symbol stores these as integers, with RampedTemperature as 0 and
    /// TrackOven as 1.
    /// </summary>
    enum COC_Temperature_Mode {
      RampedTemperature,
      TrackOven,
    }

    /// <summary>
    /// A CM symbol (bool) representing the COC's Mode functionality
    /// </summary>
    private CmBoolSymbol m_Mode;
    #endregion

    #region Public Methods
    /// <summary>
    /// Creates the device-specific CM Symbols representing the functionality of the INLET.
    /// </summary>
    /// <param name="ParentDevice">The parent device this INLET belongs to.</param>
    /// <returns>returnValue (1 for PASS; 0 for FAIL)</returns>
    public override bool CreateCmSymbols(IDevice ParentDevice) {
      bool createStatus = base.CreateCmSymbols(ParentDevice);
      if (createStatus == false) {
        return false;
      }

      try {
        CreateMode();
        // The type ID must be set after the base symbols exist.
        m_TypeID.InitialUpdate(2);
      }
      catch (Exception e) {
        Trace.WriteLine(e.Message);
        return false;
      }

      return true;
    }
    #endregion Public Methods

    #region Private Methods
    /// <summary>
    /// Creates CM symbols representing the COC's Mode functionality (ramped temperature or track oven).
    /// </summary>
    private void CreateMode() {
      m_Mode = new CmBoolSymbol(m_DDK, m_DdkDevicePointer, null, "Mode",
        Properties.InletResources.HID_COC_MODE, typeof(COC_Temperature_Mode));

      // Both paths point at the COCTrackOven setpoint, so Mode follows that setpoint.
      m_Mode.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.COCTrackOven",
        "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.COCTrackOven");
      m_Mode.CustomizeSymbol(true);
      // New COC inlets start in track-oven mode.
      m_Mode.InitialUpdate((int)COC_Temperature_Mode.TrackOven);
    }

    /// <summary>
    /// Returns the number of temperature ramps supported by the inlet.
    /// </summary>
    /// <returns></returns>
    protected override int NumberOfSupportedTemperatureRamps() {
      // This limits the inlet temperature program to three ramps.
      return 3;
    }
    
    public override void PreflightEndSemanticCheck(PreflightEventArgs pgmContext) {
      base.PreflightEndSemanticCheck(pgmContext);
      Preflighting.RampConstraints(m_DdkDevicePointer, pgmContext, m_TempNom);
    }

    public override void PreflightEndReadyCheck(PreflightEventArgs pgmContext) {
      base.PreflightEndReadyCheck(pgmContext);
      // The temperature setpoint may be set only in ramped-temperature mode; in track-oven mode
      // the ready check rejects it.
      Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_TempNom.DoubleProperty,
        m_Mode.IntProperty, new int[] { (Int32)COC_Temperature_Mode.RampedTemperature });
    }
    #endregion Private Methods
  }
}
