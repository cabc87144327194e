/*
 * Registers a generic Acquity device by passing driver, config and main device to the base class
 * and calling Create with the generic help text.
 */
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Talrelor.Acquity.Common;
using Talrelor.Acquity.Driver.Properties;

namespace Talrelor.Acquity.Driver
{
    internal sealed class AcquityGenericDevice : AcquityBaseDevice
    {
        public AcquityGenericDevice(AcquityDriver driver, IAcquityDevice mainDev, DeviceConfig config) : base(driver, config, mainDev)
        {
            Create(mainDev.CmDdk, mainDev.CmDevice, Resources.HID_AcqGenericDevice);
        }
    }
}
