/*
 * Error codes for license requests; None is value 0, the default for an unset field, and later
 * members are numbered in declaration order.
 */
namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    public enum LicenseError
    {
        None,
        NoLicenseAvailable,
        LicenseCorrupted,
        InvalidSerialNumber,
        InvalidProgramVersion,
        Expired,
        LicenseServerUnavailable,
        TooManyFixedLicenses,
        UnknownError,
        UnknownEnumValue,
        CircularReference,
        ServerVersionNotSupported
    }
}
