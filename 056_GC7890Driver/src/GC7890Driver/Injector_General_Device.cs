/*
 * Adds injector help text to the device after the base injector class creates its symbols.
 */
using System;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Symbols;
using GC7890ConfigHelper;
using GC7890Helper;
using GC7890Driver; 

#pragma warning disable IDE0240

namespace GC7890Driver
{
    class Injector_General_Device : InjectorDevice
	{

		public   Injector_General_Device(IDDK ddk, InjectorConfig InjectorCfg, DeviceManager DeviceMgr): base(ddk,InjectorCfg, DeviceMgr)
		{
			
		} 
		public override bool CreateCmSymbols(IDevice ParentDevice)
		{
			 
			// Help text is set only when base symbol creation succeeds.
			if (!base.CreateCmSymbols(ParentDevice))
				return false;
			try
			{
				this.m_DdkDevicePointer.HelpText = GC7890Driver.Properties.InjectorResources.HID_INJECTOR;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.Message);
				// Exceptions from setting help text are traced and reported as false, not
				// rethrown.
				return false;
			}
			return true;
		}
		
	}
}
