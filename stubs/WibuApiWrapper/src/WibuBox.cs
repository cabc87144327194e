// Stands in for the licence dongle library (WibuBox access through the WibuKey API). No dongle is
// ever found: every call fails as the real library does when no box is attached, so no licence is
// read from or written to a dongle and every licence check stays in force.
using WibuKey;

namespace WibuApiWrapper
{
    public class WibuBox
    {
        private const string NoBoxMessage = "No WibuBox is attached.";

        public uint GetCmSerialNumber()
        {
            throw new WibuKeyException(NoBoxMessage);
        }

        public string GetBoxSerialNumber()
        {
            throw new WibuKeyException(NoBoxMessage);
        }

        public string GetLicenseInfo()
        {
            throw new WibuKeyException(NoBoxMessage);
        }

        public void SetLicenseInfo(string licenseInfo)
        {
            throw new WibuKeyException(NoBoxMessage);
        }
    }
}
