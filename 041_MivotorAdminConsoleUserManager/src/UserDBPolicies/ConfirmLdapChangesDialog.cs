/*
 * Asks an administrator to confirm an LDAP policy change by proving an LDAP logon that holds the
 * ManageUserDatabase privilege. The caller sets Domains and LdapConfirmMode before showing the
 * form; the mode decides which explanation label is visible. OnLoad refuses to run without the
 * CmUserAccess service or a domain list. The OK handler then checks, in order: the user name is
 * not empty, the credentials pass LDAP verification against Domains, the user exists with full
 * data, and one of its roles grants the privilege. Only after every check passes is the result OK;
 * any failure shows a message and leaves the dialog open.
 */
using System;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Controls;

namespace Mivotor.AdminConsole.UserManager.UserDBPolicies
{
  public partial class ConfirmLdapChangesDialog : Form
  {
    /// <summary>
    /// Raw domain list as set by the caller, kept with its line breaks so it can be passed
    /// unchanged to VerifyLDAP.
    /// </summary>
    private string m_Domains;
    private ConfirmMode m_ConfirmMode;

    public ConfirmLdapChangesDialog()
    {
      InitializeComponent();
      Icon = Resources.CmUser;
    }

    public enum ConfirmMode
    {
      /// <summary>
      /// Don't confirm any change to the LDAP policy.
      /// </summary>
      DontConfirm,

      /// <summary>
      /// Shows the label telling that LDAP was switched to global; DontConfirm hides all three mode
      /// labels.
      /// </summary>
      ConfirmGlobal,

      /// <summary>
      /// Confirms that the user does want to turn off LDAP.
      /// </summary>
      ConfirmOld,

      /// <summary>
      /// Confirms that the user does want to turn on LDAP.
      /// </summary>
      ConfirmNew
    }

    /// <summary>
    /// Looked up from the service registry on every access rather than cached.
    /// </summary>
    public CmUserAccess Environment
    {
      get
      {
        return AdminConsoleServices.GetService<CmUserAccess>();
      }
    }

    public string Domains
    {
      get
      {
        return m_Domains;
      }

      set
      {
        m_Domains = value;
        // Line breaks become separators for display only, so "a\nb" is shown as "a; b"; null shows
        // an empty label.
        labelLdapDomains.Text = (value ?? string.Empty).Replace("\n", "; ");
      }
    }

    public ConfirmMode LdapConfirmMode
    {
      get
      {
        return m_ConfirmMode;
      }

      set
      {
        m_ConfirmMode = value;
        // Exactly one of the three labels is visible for each confirm mode except DontConfirm,
        // which shows none.
        labelLdapDisabled.Visible = (m_ConfirmMode == ConfirmMode.ConfirmOld);
        labelLdapEnabled.Visible = (m_ConfirmMode == ConfirmMode.ConfirmNew);
        labelLdapSwitchedToGlobal.Visible = (m_ConfirmMode == ConfirmMode.ConfirmGlobal);
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // Domains must be non-empty before the form is shown, otherwise loading throws.
      if (Environment == null)
      {
        throw new InvalidOperationException();
      }

      if (string.IsNullOrEmpty(Domains))
      {
        throw new InvalidOperationException();
      }

      if (LogonData.LoggedOnUser != null)
      {
        // Prefills the logged-on user's name; the password is always left for the user to type.
        textBoxUserName.Text = ((Identity)LogonData.LoggedOnUser).Name;
      }
    }

    private void buttonAdvOk_Click(object sender, EventArgs e)
    {
      try
      {
        string userName = LogonData.CleanUpUserNameFromInput(textBoxUserName.Text);
        string password = textBoxPassword.Text;

        if (string.IsNullOrEmpty(userName))
        {
          MessageBox.Show(this, Resources.ERR_INVALID_USER_NAME, LogonData.ApplicationName);
          return;
        }

        // Verification runs against the raw Domains value, not the displayed text.
        if (!Environment.VerifyLDAP(userName, password, Domains))
        {
          MessageBox.Show(this, Resources.ERR_INVALID_LDAP_USER_NAME_OR_PASSWORD, LogonData.ApplicationName);
          return;
        }

        UserData user = Environment.FindUserByName(userName);
        string message;
        if (user == null)
        {
          message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.ERR_NO_USER_WITH_NAME_1, userName);
          MessageBox.Show(this, message);
          return;
        }

        FullUserData fullUserData = Environment.GetFullUserData(user.Id);
        if (fullUserData == null)
        {
          message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.ERR_NO_USER_WITH_NAME_1, userName);
          MessageBox.Show(this, message);
          return;
        }

        // Becomes true as soon as one of the user's known roles grants ManageUserDatabase; it
        // stays false if no role does.
        bool missing = false;

        System.Collections.Generic.Dictionary<Guid, Role> roles = new System.Collections.Generic.Dictionary<Guid, Role>();
        foreach (Role r in Environment.AllRoles)
        {
          roles[r.Id] = r;
        }

        foreach (Guid role in fullUserData.Roles)
        {
          // Role ids of the user that are not in AllRoles are skipped.
          if (roles.ContainsKey(role))
          {
            if (roles[role].HasPrivilege("ManageUserDatabase"))
            {
              missing = true;
              break;
            }
          }
        }

        if (!missing)
        {
          message = string.Format(
            System.Globalization.CultureInfo.CurrentCulture,
             Resources.ERR_USER_MISSING_PRIVILEGE_2,
              userName,
              Privileges.GetPrivilegeName("ManageUserDatabase"));
          MessageBox.Show(this, message);
          return;
        }

        // Setting DialogResult closes the dialog; the early returns above leave it open for
        // another try.
        DialogResult = DialogResult.OK;
      }
      catch (Exception ex)
      {
        // Exceptions are reported and the dialog stays open.
        ChromeleonExceptionHandler.ReportError(ex);
      }
    }

    protected override void OnHelpRequested(HelpEventArgs hevent)
    {
      AdminConsoleCommands.ShowHelp(this, HelpTopicId.ConfirmLdapDialog);
      base.OnHelpRequested(hevent);
    }
  }
}
