/*
 * Extends the base symbol with unit handling. Each constructor records the symbol's display unit
 * and its unit category, and sets the unit the driver works in. That driver unit is either taken
 * from the device manager's per-category setting or passed in explicitly. The class also keeps
 * nullable value slots that subclasses can compare against and reset.
 */
using System;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

using AudiLevel = Mivotor.Chromeleon.Symbols.AuditLevel;

using GC7890Toolbox;
using GC7890Helper;

namespace GC7890Driver
{
	internal abstract class CmNumericSymbol : BaseCmSymbol 
	{
		public CmNumericSymbol(IDDK ddk, IDevice ParentDevice, StandardPropertyID? StandardPropID, String sDeviceName,
			String sSymbolUnit)
			: base(ddk, ParentDevice, StandardPropID, sDeviceName)
		{
			Init(sSymbolUnit);
		}

		public CmNumericSymbol(IDDK ddk, IStruct ParentStruct, StandardPropertyID? StandardPropID, String sDeviceName,
			String sSymbolUnit)
			: base(ddk, ParentStruct, StandardPropID, sDeviceName)
		{
			Init(sSymbolUnit);
		}

		public CmNumericSymbol(IDDK ddk, IDevice ParentDevice, StandardPropertyID? StandardPropID, String sDeviceName,
			String sSymbolUnit, String sDriverUnit)
			: base(ddk, ParentDevice, StandardPropID, sDeviceName)
		{
			Init(sSymbolUnit, sDriverUnit);
		}

		public CmNumericSymbol(IDDK ddk, IStruct ParentStruct, StandardPropertyID? StandardPropID, String sDeviceName,
			String sSymbolUnit, String sDriverUnit)
			: base(ddk, ParentStruct, StandardPropID, sDeviceName)
		{
			Init(sSymbolUnit, sDriverUnit);
		}

		/// <summary>
		/// Looks up the category of the symbol unit and picks the device manager's driver unit for
		/// it. Unknown yields null, and a category without a case keeps the field's initial empty
		/// string.
		/// </summary>
		protected void Init(String sSymbolUnit)
		{
			m_sSymbolUnit = sSymbolUnit;
			m_SymbolUnitType = UnitConverter.GetUnitType(m_sSymbolUnit);

			switch (m_SymbolUnitType)
			{
				case UnitConverter.Unit_Type.Pressure:
					m_sDriverUnit = DeviceManager.GetDeviceManager.DriverUnitPressure;
					break;
				case UnitConverter.Unit_Type.Temperature:
					m_sDriverUnit = DeviceManager.GetDeviceManager.DriverUnitTemperature;
					break;
				case UnitConverter.Unit_Type.Flow:
					m_sDriverUnit = DeviceManager.GetDeviceManager.DriverUnitFlow;
					break;
				case UnitConverter.Unit_Type.Volume:
					m_sDriverUnit = DeviceManager.GetDeviceManager.DriverUnitVolume;
					break;
				case UnitConverter.Unit_Type.Distance:
					m_sDriverUnit = DeviceManager.GetDeviceManager.DriverUnitDistance;
					break;
				case UnitConverter.Unit_Type.Time:
					m_sDriverUnit = DeviceManager.GetDeviceManager.DriverUnitTime;
					break;
				case UnitConverter.Unit_Type.Unknown:
					m_sDriverUnit = null;
					break;
			}
		}

		/// <summary>
		/// Uses the given driver unit as is and skips the device manager lookup; the category is
		/// still derived from the symbol unit.
		/// </summary>
		protected void Init(String sSymbolUnit, String sDeviceUnit)
		{
			m_sSymbolUnit = sSymbolUnit;
			m_sDriverUnit = sDeviceUnit;
			m_SymbolUnitType = UnitConverter.GetUnitType(m_sSymbolUnit);
		}

		protected String m_sDriverUnit = "";
		protected String m_sSymbolUnit;
		protected UnitConverter.Unit_Type m_SymbolUnitType;
		protected double? w = null;
		protected double? m_oOldValue = null;

		/// <summary>
		/// Clears w when it holds a value that differs from newValue by more than the tiny
		/// tolerance. An equal value, or a w that is already null, leaves it unchanged.
		/// </summary>
		protected void SetOldValueNullIfNeeded(double newValue)
		{
			if ((w != null) && (Math.Abs(w.Value - newValue) > 5e-323))
            {
				w = null;
            }
		}

		/// <summary>
		/// Clears w unconditionally, whatever value it held.
		/// </summary>
		internal void InvalidateOldValue()
		{
			w = null;
		}
    }
}
