using System.Net.Sockets;
using System;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using GC7890Communication;
using GC7890ConfigHelper;
using GC7890Driver.Properties;
using GC7890Toolbox;
using GC7890Sequencer;

namespace GC7890Driver
{
	/// <summary>
	/// This Class manages the GC7890 sampler
	/// </summary>
	class Sampler_G2614A_Device : SamplerDevice
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="ddk">DDK</param>
		/// <param name="SamplerCfg">sampler configuration data</param>
		/// <param name="DeviceMgr">device_manager</param>
		public Sampler_G2614A_Device(IDDK ddk, SamplerConfig SamplerCfg, DeviceManager DeviceMgr)
			: base(ddk, SamplerCfg, DeviceMgr)
		{				
		}

		/// <summary>
		/// Create symbol device tree
		/// </summary>
		/// <param name="ParentDevice">device parent</param>
		/// <returns></returns>
		public override bool CreateCmSymbols(IDevice ParentDevice)
		{
			// If the base class fails to build the symbol tree, no help text is set and the
			// failure is passed on.
			if (!base.CreateCmSymbols(ParentDevice))
				return false;
			
			try
			{
				// The sampler device reuses the 7683 help text; the exception is traced and
				// reported as a false return.
				m_DdkDevicePointer.HelpText = SamplerResources.HID_SAMPLER7683;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message);
				return false;
			}
			return true;
		}
	}
}
