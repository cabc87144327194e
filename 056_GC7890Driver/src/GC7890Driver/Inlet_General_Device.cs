/*
 * Represents an inlet of unrecognized type. After the base symbols are created, it writes an
 * unknown-inlet warning to the audit trail and sets the type ID symbol to 0. Any failure in those
 * steps makes creation return false.
 */
using System;
using System.Diagnostics;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using GC7890ConfigHelper;
using GC7890Driver.Properties;

namespace GC7890Driver
{
	class Inlet_General_Device : InletDevice
   {

      public Inlet_General_Device(IDDK ddk, InletConfig InletCfg, DeviceManager DeviceMgr)
         : base(ddk, InletCfg, DeviceMgr)
      {
      }


      #region DDK overloads

		/// <summary>
		/// Creates the CM symbols representing the 7890 Inlet properties.
		/// </summary>
		public override bool CreateCmSymbols(IDevice ParentDevice)
		{
			if (!base.CreateCmSymbols(ParentDevice))
			{
				// Without the base symbols, m_TypeID cannot be updated, so the method stops here.
				return false;
			}

			try
			{
				// A warning is logged each time symbols are created for this device.
				m_DdkDevicePointer.AuditMessage(AuditLevel.Warning, InletResources.ERR_UNKNOWN_INLET);
				m_TypeID.InitialUpdate(0);
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message);
				return false;
			}

			return true;
		}

		#endregion
	}
}
