/*
 * Edits one user in six tabbed sub-editors: main data, password, signature password, access
 * groups, roles and profile. Setting UserData fetches the full record and keeps an untouched copy
 * as a baseline, and both are handed to the sub-editors. Five of the sub-editors raise
 * ModifiedStateChanged, which enables or disables Save. Saving first validates the selected tab
 * and asks for authorization over the old and new org units. It then lets those five sub-editors
 * apply their edits to a copy of the baseline, passes the result to the editor, and loads the
 * returned user. Switching tabs deactivates the previous sub-editor, which can refuse the switch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using ChromeleonException = Mivotor.Common.Controls.ChromeleonExceptionHandler;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.AdminConsole.UserManager.Report;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.AdminConsole.UserManager.Users
{
  class UserEditControl : ViewObjectControl
  {
    //--------------------------------
    #region Construction

    public UserEditControl()
    {
      // InitializeComponent has to run first because it creates the tab pages the sub-editors are
      // placed on; Clear empties each page before its sub-editor is added.
      InitializeComponent();

      m_MainDataControl = new UserMainDataControl();
      m_MainDataControl.Dock = DockStyle.Fill;
      tabPageMainData.Controls.Clear();
      tabPageMainData.Controls.Add( m_MainDataControl );

      m_PasswordControl = new UserPasswordSettingsControl();
      m_PasswordControl.Dock = DockStyle.Fill;
      tabPagePassword.Controls.Clear();
      tabPagePassword.Controls.Add( m_PasswordControl );

      m_SignaturePasswordControl = new SignaturePasswordSettingsControl();
      m_SignaturePasswordControl.Dock = DockStyle.Fill;
      tabPageSignaturePassword.Controls.Clear();
      tabPageSignaturePassword.Controls.Add( m_SignaturePasswordControl );

      m_AccessGroupsControl = new UserAccessGroupsControl();
      m_AccessGroupsControl.Dock = DockStyle.Fill;
      tabPageAccessGroups.Controls.Clear();
      tabPageAccessGroups.Controls.Add( m_AccessGroupsControl );

      m_RolesControl = new UserRolesControl();
      m_RolesControl.Dock = DockStyle.Fill;
      tabPageRoles.Controls.Clear();
      tabPageRoles.Controls.Add( m_RolesControl );

      m_ProfileControl = new UserProfileControl();
      m_ProfileControl.Dock = DockStyle.Fill;
      tabPageProfile.Controls.Clear();
      tabPageProfile.Controls.Add( m_ProfileControl );

      tabControlWithUserEditPages.SelectedIndexChanged += new EventHandler( tabControlWithUserEditPages_SelectedIndexChanged );
      // Records the tab shown before any change, so the SelectedIndexChanged handler knows which
      // sub-editor to deactivate and where to go back to.
      m_RecentlyActiveTabPage = tabControlWithUserEditPages.SelectedTab;

      // Only these five sub-editors refresh the Save button; the profile page is not subscribed.
      m_MainDataControl.ModifiedStateChanged += new EventHandler( SubControl_ModifiedStateChanged );
      m_PasswordControl.ModifiedStateChanged += new EventHandler( SubControl_ModifiedStateChanged );
      m_SignaturePasswordControl.ModifiedStateChanged += new EventHandler( SubControl_ModifiedStateChanged );
      m_AccessGroupsControl.ModifiedStateChanged += new EventHandler( SubControl_ModifiedStateChanged );
      m_RolesControl.ModifiedStateChanged += new EventHandler( SubControl_ModifiedStateChanged );
    }


    /// <summary>
    /// Chaining to the default constructor builds the sub-editors before the UserData setter pushes
    /// data into them.
    /// </summary>
    public UserEditControl( UserData userData )
      : this()
    {
      UserData = userData;
    }

    #endregion
    //--------------------------------
    #region Properties

    public UserData UserData
    {
      get { return m_UserData; }
      set
      {
        // Assigning the reference already held does nothing, so no refetch happens and no edits
        // are reset.
        if( m_UserData == value )
          return;

        m_UserData = value;

        if( UserData == null )
        {
          m_FullUserData = null;
          m_FullUserDataOriginal = null;
        }
        else
        {
          // The record is fetched again by Id. The copy made from it stays as the baseline for
          // change detection and is the starting point of DoSaveChanges.
          m_FullUserData = CmUserAccess.GetFullUserData( UserData.Id );
          m_FullUserDataOriginal = new FullUserData( m_FullUserData );
        }

        OnUserDataChanged();
      }
    }


    public FullUserData FullUserData
    {
      get { return m_FullUserData; }
    }


    public FullUserData FullUserDataOriginal
    {
      get { return m_FullUserDataOriginal; }
    }


    /// <summary>
    /// Never null, because GetControlFromTabPage falls back to the main data sub-editor.
    /// </summary>
    public EditUserControlBase ActiveEditControl
    {
      get { return GetControlFromTabPage( tabControlWithUserEditPages.SelectedTab ); }
    }


    // overriden base class property
    public override Mivotor.Chromeleon.Help.HelpTopicId HelpTopic
    {
      get
      {
        // Help follows whichever tab is selected.
        EditUserControlBase editControl = ActiveEditControl;
        if( editControl == null )
          return HelpTopicId.OrgUnitDatabase;

        return editControl.HelpTopic;
      }
    }


    private OrgUnit OrgUnit
    {
      get
      {
        // Resolves the org unit of the baseline record rather than the edited one; it is null when
        // no user is loaded.
        if( m_FullUserDataOriginal == null )
          return null;

        UserManagementEditor editor = Editor;
        return editor.FindOrgUnit( m_FullUserDataOriginal.OrgUnit );
      }
    }

    #endregion
    //--------------------------------
    #region Methods

    private EditUserControlBase GetControlFromTabPage( TabPage page )
    {
      // Matches by page reference. Any other page, null included, maps to the main data
      // sub-editor.
      if( page == tabPageMainData )
        return m_MainDataControl;

      if( page == tabPagePassword )
        return m_PasswordControl;

      if( page == tabPageSignaturePassword )
        return m_SignaturePasswordControl;

      if( page == tabPageAccessGroups )
        return m_AccessGroupsControl;

      if( page == tabPageRoles )
        return m_RolesControl;

      if( page == tabPageProfile )
        return m_ProfileControl;

      return m_MainDataControl;
    }


    /// <summary>
    /// Subclasses can override this hook to react to a new user; the base only refreshes the
    /// sub-editors.
    /// </summary>
    protected virtual void OnUserDataChanged()
    {
      InitializeControlsFromUser();
    }


    private void InitializeControlsFromUser()
    {
      // Each sub-editor except profile receives both the working record and the baseline; profile
      // receives only the working record.
      m_MainDataControl.User = FullUserData;
      m_MainDataControl.OriginalUser = FullUserDataOriginal;

      m_PasswordControl.User = FullUserData;
      m_PasswordControl.OriginalUser = FullUserDataOriginal;

      m_SignaturePasswordControl.User = FullUserData;
      m_SignaturePasswordControl.OriginalUser = FullUserDataOriginal;

      m_AccessGroupsControl.User = FullUserData;
      m_AccessGroupsControl.OriginalUser = FullUserDataOriginal;

      m_RolesControl.User = FullUserData;
      m_RolesControl.OriginalUser = FullUserDataOriginal;

      m_ProfileControl.User = FullUserData;

      // Without a user the whole control is disabled; otherwise Save reflects the current change
      // state.
      if( UserData == null )
        Enabled = false;
      else
      {
        Enabled = true;
        UpdateSaveButtonState();
      }
    }

    private bool CheckAndUpdateInputOfCurrentTabPage()
    {
      // With no user loaded there is nothing to validate, which counts as success.
      if( m_FullUserData == null )
        return true;

      // Only the selected tab's sub-editor is checked here; as the method name says, the check
      // also writes its input back.
      if( !ActiveEditControl.CheckForValidInputAndUpdateData() )
        return false;

      return true;
    }


    private void UpdateSaveButtonState()
    {
      toolStripButtonSave.Enabled = HasSomethingChanged();
    }


    // overriden base class method
    public override bool HasSomethingChanged()
    {
      // Each result is stored before testing, so all five sub-editors are queried every time.
      // Profile is not consulted.
      bool bMainDataChanged = m_MainDataControl.HasSomethingChanged();
      bool bPasswordChanged = m_PasswordControl.HasSomethingChanged();
      bool bSignaturePasswordChanged = m_SignaturePasswordControl.HasSomethingChanged();
      bool bAccessGroupsChanged = m_AccessGroupsControl.HasSomethingChanged();
      bool bRolesChanged = m_RolesControl.HasSomethingChanged();

      if( bMainDataChanged || bPasswordChanged || bSignaturePasswordChanged )
        return true;

      if( bAccessGroupsChanged || bRolesChanged )
        return true;

      return false;
    }


    // overriden base class method
    public override AskUserResult AskUserAndSaveChanges()
    {
      // Outcomes in order: no user gives NoChanges. Invalid input gives a discard prompt (Yes
      // gives ChangesDiscarded, No gives Canceled). Nothing changed gives NoChanges. Then
      // Yes/No/Cancel is asked, and a refused authorization also gives Canceled.
      if( m_FullUserData == null )
      {
        return AskUserResult.NoChanges;
      }

      if( !CheckAndUpdateInputOfCurrentTabPage() )
      {
        DialogResult response1 = MessageBox.Show( Resources.ASK_DISCARD_USER,
        Resources.NAME_APPLICATION, MessageBoxButtons.YesNo, MessageBoxIcon.Question );

        if( response1 == DialogResult.Yes )
        {
          // Reassigning the baseline through the setter reloads the record from storage unless it
          // is the reference already held, resetting every sub-editor.
          UserData = m_FullUserDataOriginal;
          return AskUserResult.ChangesDiscarded;
        }
        return AskUserResult.Canceled;
      }

      if( !HasSomethingChanged() )
        return AskUserResult.NoChanges;

      // The prompt uses the baseline name, so a pending rename is not shown.
      string question = string.Format( Resources.ASK_SAVE_USER_1, m_FullUserDataOriginal.Name );
      DialogResult response = MessageBox.Show( question, Resources.NAME_APPLICATION, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question );
      if( response == DialogResult.No )
      {
        UserData = m_FullUserDataOriginal;
        return AskUserResult.ChangesDiscarded;
      }
      if( response == DialogResult.Cancel )
        return AskUserResult.Canceled;

      // SaveChanges returns false only when authorization is refused; this reports Canceled so the
      // caller keeps the view open.
      if( !SaveChanges() )
        return AskUserResult.Canceled;

      return AskUserResult.ChangesSaved;
    }


    private bool SaveChanges()
    {
      // Authorization covers the baseline org unit and, when the working record names another one,
      // that one too. For example, an unchanged unit A gives [A], and a move from A to B gives [A,
      // B].
      Guid orgUnitId1 = m_FullUserDataOriginal.OrgUnit;
      Guid orgUnitId2 = m_FullUserData.OrgUnit;
      List<Guid> orgUnitIds = new List<Guid>() { orgUnitId1 };
      if( orgUnitId1 != orgUnitId2 )
        orgUnitIds.Add( orgUnitId2 );

      Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction.PrivilegedActionResult result = Helpers.AuthorizeAndComment( orgUnitIds, PrivilegedActions.AdminUserDatabaseUsers.Modify, null );
      // The result also carries the comment entered during authorization, which goes with the
      // change.
      if( !result.IsAuthorized )
        return false;

      DoSaveChanges( result.Comment );

      return true;
    }


    // overriden base class method
    public override void DoSaveChanges( string userComment )
    {
      // The base implementation runs before the new record is built.
      base.DoSaveChanges( userComment );

      // Building from a copy of the baseline means only what each sub-editor applies reaches the
      // saved record.
      FullUserData newData = new FullUserData( m_FullUserDataOriginal );

      m_MainDataControl.ApplyChangesTo( newData );
      m_PasswordControl.ApplyChangesTo( newData );
      m_SignaturePasswordControl.ApplyChangesTo( newData );
      m_AccessGroupsControl.ApplyChangesTo( newData );
      m_RolesControl.ApplyChangesTo( newData );

      UserManagementEditorContext ctx = new UserManagementEditorContext();
      ctx.UserComment = userComment;

      // The user returned by the editor goes through the setter, which refetches the full record
      // and makes it the new baseline for change detection.
      UserData = Editor.ChangeUser( newData, ctx );
    }


    // overriden base class method
    public override void OnActivate()
    {
      base.OnActivate();

      // Activation is passed on to the selected tab's sub-editor as well.
      ActiveEditControl.OnActivate();
    }


    // overriden base class method
    public override bool OnDeactivate()
    {
      // The user is dropped only when the base allows deactivation; clearing it releases both
      // records and disables the control.
      if( base.OnDeactivate() )
      {
        // Remove User data
        UserData = null;
        return true;
      }

      return false;
    }

    #endregion
    //--------------------------------
    #region Events

    private void toolStripButtonHelp_Click( object sender, EventArgs e )
    {
      ShowHelp();
    }

    private void toolStripButtonSave_Click( object sender, EventArgs e )
    {
      try
      {
        // Invalid input shows an error and stops. No changes means no action. A refused
        // authorization returns silently.
        if( !CheckAndUpdateInputOfCurrentTabPage() )
        {
          MessageBox.Show( this.ParentForm, Resources.ERR_CANNOT_SAVE_USER, LogonData.ApplicationName );
          return;
        }

        if( !HasSomethingChanged() )
          return;

        SaveChanges();
      }
      catch( System.ServiceModel.FaultException ex )
      {
        ChromeleonException.ReportError( ex, ErrorReportMode.MessageBox );
      }
      catch( UserManagementException ex )
      {
        ChromeleonException.ReportError( ex, ErrorReportMode.MessageBox );
      }
      catch( Exception ex )
      {
        ChromeleonException.ReportError( ex );
      }
    }


    /// <summary>
    /// Handles selected index changes on tabs.
    /// </summary>
    private void tabControlWithUserEditPages_SelectedIndexChanged( object sender, EventArgs e )
    {
      // Restoring the previous tab below raises this event again; this check ends that second call
      // because the stored tab then matches the selection.
      if( m_RecentlyActiveTabPage == tabControlWithUserEditPages.SelectedTab )
        return;

      EditUserControlBase recentEditControl = GetControlFromTabPage( m_RecentlyActiveTabPage );
      // The sub-editor being left can veto the switch, in which case the old tab is reselected.
      if( !recentEditControl.OnDeactivate() )
      {
        // an error occured.
        tabControlWithUserEditPages.SelectedTab = m_RecentlyActiveTabPage;
        return;
      }

      m_RecentlyActiveTabPage = tabControlWithUserEditPages.SelectedTab;

      EditUserControlBase currentEditControl = ActiveEditControl;
      currentEditControl.OnActivate();
    }


    /// <summary>
    /// Handles when the modified state changes in the sub control
    /// </summary>
    private void SubControl_ModifiedStateChanged(object sender, EventArgs e)
    {
      // Any sub-editor edit re-evaluates all five, so Save stays enabled while any of them differs
      // from the baseline.
      UpdateSaveButtonState();
    }

    private void toolStripButtonReport_Click( object sender, EventArgs e )
    {
      // The report is built for the baseline record's org unit.
      UserDatabaseReport report = new UserDatabaseReport();
      report.Create( OrgUnit.Id );
    }


    #endregion
    //--------------------------------
    #region Designer

    protected override void Dispose( bool disposing )
    {
      // Disposes designer components before the base releases the control.
      if( disposing && components != null )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }


    /// <summary>
    /// Designer layout: six tab pages in display order, plus a tool strip with Save, Report and a
    /// right-aligned, image-only Help button.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager( typeof( UserEditControl ) );
      tabControlWithUserEditPages = new TabControl();
      tabPageMainData = new TabPage();
      tabPagePassword = new TabPage();
      tabPageSignaturePassword = new TabPage();
      tabPageAccessGroups = new TabPage();
      tabPageRoles = new TabPage();
      tabPageProfile = new TabPage();
      toolStrip1 = new ToolStrip();
      toolStripButtonSave = new ToolStripButton();
      toolStripButtonReport = new ToolStripButton();
      toolStripButtonHelp = new ToolStripButton();
      tabControlWithUserEditPages.SuspendLayout();
      toolStrip1.SuspendLayout();
      SuspendLayout();
      //
      // tabControlWithUserEditPages
      //
      tabControlWithUserEditPages.AccessibleRole = AccessibleRole.OutlineButton;
      tabControlWithUserEditPages.Controls.Add( tabPageMainData );
      tabControlWithUserEditPages.Controls.Add( tabPagePassword );
      tabControlWithUserEditPages.Controls.Add( tabPageSignaturePassword );
      tabControlWithUserEditPages.Controls.Add( tabPageAccessGroups );
      tabControlWithUserEditPages.Controls.Add( tabPageRoles );
      tabControlWithUserEditPages.Controls.Add( tabPageProfile );
      resources.ApplyResources( tabControlWithUserEditPages, "tabControlWithUserEditPages" );
      tabControlWithUserEditPages.Name = "tabControlWithUserEditPages";
      tabControlWithUserEditPages.SelectedIndex = 0;
      //
      // tabPageMainData
      //
      resources.ApplyResources( tabPageMainData, "tabPageMainData" );
      tabPageMainData.Name = "tabPageMainData";
      tabPageMainData.UseVisualStyleBackColor = true;
      //
      // tabPagePassword
      //
      resources.ApplyResources( tabPagePassword, "tabPagePassword" );
      tabPagePassword.Name = "tabPagePassword";
      tabPagePassword.UseVisualStyleBackColor = true;
      //
      // tabPageSignaturePassword
      //
      resources.ApplyResources( tabPageSignaturePassword, "tabPageSignaturePassword" );
      tabPageSignaturePassword.Name = "tabPageSignaturePassword";
      tabPageSignaturePassword.UseVisualStyleBackColor = true;
      //
      // tabPageAccessGroups
      //
      resources.ApplyResources( tabPageAccessGroups, "tabPageAccessGroups" );
      tabPageAccessGroups.Name = "tabPageAccessGroups";
      tabPageAccessGroups.UseVisualStyleBackColor = true;
      //
      // tabPageRoles
      //
      resources.ApplyResources( tabPageRoles, "tabPageRoles" );
      tabPageRoles.Name = "tabPageRoles";
      tabPageRoles.UseVisualStyleBackColor = true;
      //
      // tabPageProfile
      //
      resources.ApplyResources( tabPageProfile, "tabPageProfile" );
      tabPageProfile.Name = "tabPageProfile";
      tabPageProfile.UseVisualStyleBackColor = true;
      //
      // toolStrip1
      //
      toolStrip1.Items.AddRange( new ToolStripItem[] { toolStripButtonSave, toolStripButtonReport, toolStripButtonHelp } );
      resources.ApplyResources( toolStrip1, "toolStrip1" );
      toolStrip1.Name = "toolStrip1";
      //
      // toolStripButtonSave
      //
      toolStripButtonSave.Image = Resources.Save_16x16;
      resources.ApplyResources( toolStripButtonSave, "toolStripButtonSave" );
      toolStripButtonSave.Name = "toolStripButtonSave";
      toolStripButtonSave.Click += new EventHandler( toolStripButtonSave_Click );
      //
      // toolStripButtonReport
      //
      toolStripButtonReport.Image = Resources.ReportDefinition_16x16;
      resources.ApplyResources( toolStripButtonReport, "toolStripButtonReport" );
      toolStripButtonReport.Name = "toolStripButtonReport";
      toolStripButtonReport.Click += new EventHandler( toolStripButtonReport_Click );
      //
      // toolStripButtonHelp
      //
      toolStripButtonHelp.Alignment = ToolStripItemAlignment.Right;
      toolStripButtonHelp.DisplayStyle = ToolStripItemDisplayStyle.Image;
      toolStripButtonHelp.Image = Resources.Help_16x16;
      resources.ApplyResources( toolStripButtonHelp, "toolStripButtonHelp" );
      toolStripButtonHelp.Name = "toolStripButtonHelp";
      toolStripButtonHelp.Click += new EventHandler( toolStripButtonHelp_Click );
      //
      // UserEditControl
      //
      resources.ApplyResources( this, "$this" );
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add( tabControlWithUserEditPages );
      Controls.Add( toolStrip1 );
      Name = "UserEditControl";
      tabControlWithUserEditPages.ResumeLayout( false );
      toolStrip1.ResumeLayout( false );
      toolStrip1.PerformLayout();
      ResumeLayout( false );
      PerformLayout();
    }

    #endregion
    //--------------------------------
    #region Data

    private UserData m_UserData;
    /// <summary>
    /// Working record handed to the sub-editors; null when no user is loaded.
    /// </summary>
    private FullUserData m_FullUserData;
    /// <summary>
    /// Baseline from the last load or save; null when no user is loaded.
    /// </summary>
    private FullUserData m_FullUserDataOriginal;

    private UserMainDataControl m_MainDataControl;
    private UserPasswordSettingsControl m_PasswordControl;
    private SignaturePasswordSettingsControl m_SignaturePasswordControl;
    private UserAccessGroupsControl m_AccessGroupsControl;
    private UserRolesControl m_RolesControl;
    private UserProfileControl m_ProfileControl;

    /// <summary>
    /// The tab shown before the current change; during SelectedIndexChanged it can differ from
    /// SelectedTab.
    /// </summary>
    TabPage m_RecentlyActiveTabPage;

    private IContainer components;
    private TabControl tabControlWithUserEditPages;
    private TabPage tabPageMainData;
    private TabPage tabPagePassword;
    private TabPage tabPageAccessGroups;
    private TabPage tabPageRoles;
    private TabPage tabPageSignaturePassword;
    private TabPage tabPageProfile;
    private ToolStrip toolStrip1;
    private ToolStripButton toolStripButtonSave;
    private ToolStripButton toolStripButtonReport;
    private ToolStripButton toolStripButtonHelp;
    #endregion

  }
}
