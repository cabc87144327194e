/*
 * Fluorescence spectrum device that adds nothing to ScanWriterDevice; its constructor passes every
 * argument unchanged to the base, which picks the fluorescence principle for an FLD source role.
 */
using Agilent.ICF.Driver.Properties;
using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Agilent.ICF.Driver
{
    internal class ICFSpectrumSignalForFLDDevice : ScanWriterDevice
    {
        public ICFSpectrumSignalForFLDDevice(
            ICFDriver driver,
            IDDK ddk,
            string deviceName,
            string helpText,
            IICSpectrumSignalInfo signalInfo,
            double signalFactor,
            double userFactor)
            : base(driver, ddk, deviceName, helpText, signalInfo, signalFactor, userFactor)
        {
        }
    }
}
