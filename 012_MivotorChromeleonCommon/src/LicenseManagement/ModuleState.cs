/*
 * Internal enum for the role of a license module; Nfp is value 0, the default.
 */
using System.Xml.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    enum ModuleState
    {
        Nfp,
        Master,
        Proxy
    }
}
