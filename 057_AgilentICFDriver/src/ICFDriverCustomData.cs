/*
 * Holds per-run custom data for the driver: eluent consumption, an injector-not-in-use flag,
 * system and injector custom data created with each instance, and fraction collector custom data
 * keyed by string.
 */
using System.Collections.Generic;
using Agilent.ICF.Driver.Properties;
using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.Symbols;

namespace Agilent.ICF.Driver
{
    #region ICFDriverCustomData
    internal class ICFDriverCustomData
    {
        public ICFDriverCustomData() { }

        internal IEnumerable<EluentConsumptionData> EluentConsumptionData;
        internal bool InjectorNotInUse;
        internal ICFSystemDeviceCustomData SystemDeviceCustomData = new ICFSystemDeviceCustomData();
        internal ICFInjectorDeviceCustomData InjectorDeviceCustomData = new ICFInjectorDeviceCustomData();
        internal Dictionary<string, ICFFractionCollectorDeviceCustomData> FractionCollectorDeviceCustomData = new Dictionary<string, ICFFractionCollectorDeviceCustomData>();
    }
    #endregion
}
