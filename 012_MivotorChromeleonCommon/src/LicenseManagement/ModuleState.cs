using System.Xml.Serialization;
using Mivotor.Common.Logging;
using Mivotor.Common.Serialization;
using WibuFacade.Licensing;
using Brimerel.Chromeleon.ProductInfo;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    /// <summary>
    /// Role a license module can take.
    /// </summary>
    enum ModuleState
    {
        Nfp,
        Master,
        Proxy
    }
}
