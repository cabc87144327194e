/*
 * Internal enum of two URI extensions; QRF is value 0, the default.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Utilities
{
    enum UriExtensionEnumeration
    {
        QRF,
        SEQ
    }
}
