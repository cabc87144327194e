using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities
{
    /// <summary>
    /// Privilege checks of the printer layout editor.
    /// </summary>
    public static class PrivilegeCheckHelper
    {
        /// <summary>
        /// Throws a <c>MissingPrivilegeException</c> when the current user may not create a report template in
        /// <paramref name="parentItem"/> (its access control list counts); with no parent, the user's privilege alone counts.
        /// </summary>
        public static void CheckCreateReportPrivilege(IParentItem parentItem)
        {
            if (parentItem != null)
            {
                parentItem.CheckPrivilege(PrivilegeIDs.CreateReportTemplate);
            }
            else
            {
                LogonData.CheckPrivilege(PrivilegeIDs.CreateReportTemplate);
            }
        }
    }
}
