namespace Mivotor.AdminConsole.UserManager.UserDBPolicies
{
  using Mivotor.AdminConsole.UserManager.Common;
  using Mivotor.Chromeleon.Common.UserManagement.Core;
  using Mivotor.Chromeleon.Help;
  using System.Globalization;


  internal partial class AccessDeniedControl: ViewObjectControl
  {
    /// <summary>
    /// The designer label text is a format string. Its placeholder is filled with the
    /// ManageUserDatabase privilege name. Callers may replace the whole text through MessageText.
    /// </summary>
    public AccessDeniedControl()
		{
      InitializeComponent();

      // Need to replace the default text in the original string.
      string txt = this.labelMessageText.Text;
      this.labelMessageText.Text = string.Format(
        System.Globalization.CultureInfo.CurrentCulture,
        txt,
        Privileges.GetPrivilegeName("ManageUserDatabase") );
    }

    /// <summary>
    /// Gets the help topic ID for this view object control.
    /// </summary>
    public override HelpTopicId HelpTopic
    {
      get { return HelpTopicId.UserDatabasePolicies; }
    }

    public string MessageText
    {
      get { return this.labelMessageText.Text; }
      set
      {
        // Null is stored as an empty string, so the getter never returns null.
        this.labelMessageText.Text = value ?? string.Empty;
      }
    }
  }
}
