/*
 * Modes a license runs in; Standard is value 0, the default.
 */
namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    public enum LicenseMode
    {
        Standard,
        Nfp,
        Demo,
        DongleGracePeriod,
        Interim,
        UnknownEnumValue,
    }
}
