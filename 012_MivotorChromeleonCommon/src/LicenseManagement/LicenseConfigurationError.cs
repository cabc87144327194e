/*
 * Error codes for license configuration; None is first, so it is the default value 0.
 */
namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    public enum LicenseConfigurationError
    {
        None,
        DongleLicenseExpired,
        InsufficientDongleLicenses,
        SessionBreak,
        UnknownEnumValue,

    }
}
