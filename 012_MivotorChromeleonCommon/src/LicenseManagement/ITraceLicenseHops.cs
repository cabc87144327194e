
/*
 * Keeps the host names a license request has passed through, with a membership test, a reset and a
 * printable form.
 */
namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    interface ITraceLicenseHops
    {
        void AddHost(string computerName);
        bool ContainsHost(string computerName);
        void ClearTrace();
        string PrintTrace();
    }
}
