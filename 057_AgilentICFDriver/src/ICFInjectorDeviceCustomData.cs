/*
 * Plain holder of injector state: whether an inject command exists, whether blank-run samples skip
 * injection (false by default), and optional position and volume overrides.
 */
using Agilent.ICF.Driver.Properties;
using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.Symbols;

namespace Agilent.ICF.Driver
{
    #region ICFInjectorDeviceCustomData
    internal class ICFInjectorDeviceCustomData
    {
        #region member variables
        internal bool HasInjectCommand;
        internal bool WontInjectBlankRunSamples = false;
        internal int? PositionOverride;
        internal double? VolumeOverride;
        #endregion
    }
    #endregion
}
