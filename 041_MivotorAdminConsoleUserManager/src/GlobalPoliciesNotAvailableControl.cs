/*
 * Uses the designer-loaded label text as a format string and fills in the current-culture display
 * name of the "ManageGlobalPolicies" privilege.
 */
using System;
using System.Windows.Forms;

using Mivotor.AdminConsole.UserManager.Common;


namespace Mivotor.AdminConsole.UserManager
{
  partial class GlobalPoliciesNotAvailableControl : ViewObjectControl
  {
    public GlobalPoliciesNotAvailableControl()
    {
      InitializeComponent();

      String text = labelMessageText.Text;
      labelMessageText.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, text,
      Mivotor.Chromeleon.Common.UserManagement.Core.Privileges.GetPrivilegeName("ManageGlobalPolicies"));
    }
  }
}
