using System;
using System.Diagnostics;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using GC7890ConfigHelper;

namespace GC7890Driver {

  internal class Injector_7683B_Device : InjectorDevice {
    public Injector_7683B_Device(IDDK ddk, InjectorConfig InjectorCfg, DeviceManager DeviceMgr)
      : base(ddk, InjectorCfg, DeviceMgr) {
    }

    #region Public Methods
    /// <summary>
    /// Creates the device-specific CM Symbols representing the functionality of the INJECTOR.
    /// </summary>
    /// <param name="ParentDevice">The parent device this INJECTOR belongs to.</param>
    /// <returns>returnValue (1 for PASS; 0 for FAIL)</returns>
    public override bool CreateCmSymbols(IDevice ParentDevice) {
      // Base symbols must exist before the help text can be set on the device pointer.
      bool createStatus = base.CreateCmSymbols(ParentDevice);
      if (createStatus == false) {
        return false;
      }

      try {
        // Hard-code the Help text for this inlet device
        m_DdkDevicePointer.HelpText = Properties.InjectorResources.HID_INJECTOR7632B;
      }
      catch (Exception e) {
        // Errors are traced and reported as a false result rather than thrown.
        Trace.WriteLine(e.Message);
        return false;
      }

      return true;
    }
    #endregion Public Methods
  }
}
