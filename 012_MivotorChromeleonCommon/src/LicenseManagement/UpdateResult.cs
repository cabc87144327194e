/*
 * Outcome of a license update; Successful is value 0, the default, and the remaining members name
 * causes of failure.
 */
namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    enum UpdateResult
    {
        Successful,

        LicenseTampered,
        DongleNotAvailable,
        InvalidProgramVersion,
        InvalidSerialNumber,
        EmptyLicense,
        WriteError,
        InvalidLicenseData,

        LicenseServerUnavailable,
        UnknownError
    }
}
