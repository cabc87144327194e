/*
 * Kinds of license exception; UnknownError is value 0, the default.
 */
namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    public enum LicenseExceptionType
    {
        UnknownError,
        CommunicationException,
        CircularReferenceException
    }
}
