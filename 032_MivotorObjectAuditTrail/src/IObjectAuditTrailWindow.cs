/*
 * Contract for a window that exposes its Form and can refresh its audit trail view.
 */
using System.Windows.Forms;

namespace Mivotor.ObjectAuditTrail
{
    interface IObjectAuditTrailWindow
    {
        Form Window { get; }
        void RefreshObjectAuditTrailView();
    }
}
