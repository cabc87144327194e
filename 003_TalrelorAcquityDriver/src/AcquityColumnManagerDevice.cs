/*
 * Registers a column-manager device: the constructor passes driver, config and main device to the
 * base class, then calls Create with the main device's DDK, device and oven help text.
 */
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Talrelor.Acquity.Common;
using Talrelor.Acquity.Driver.Properties;

namespace Talrelor.Acquity.Driver
{
    internal sealed class AcquityColumnManagerDevice : AcquityBaseDevice
    {
        public AcquityColumnManagerDevice(AcquityDriver driver, IAcquityDevice mainDev, DeviceConfig ovenManagerConfig) : base(driver, ovenManagerConfig, mainDev)
        {
            Create(mainDev.CmDdk, mainDev.CmDevice, Resources.HID_AcqOvenDevice);
        }
    }
}
