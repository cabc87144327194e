/*
 * Outcome of reading license data; Successful is value 0, the default.
 */
namespace Mivotor.Chromeleon.Common.LicenseManagement
{

    enum ReadResult
    {
        Successful,
        IOError,
        FileNotFound,
        LicenseFileError
    }
}
