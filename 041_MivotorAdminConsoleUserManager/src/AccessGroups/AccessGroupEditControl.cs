/*
 * Edits one access group through two tabs, a basics tab and a member list tab, and hands both tabs
 * the same group whenever the AccessGroup property changes. Saving first validates the basics tab,
 * then asks for authorization covering the group's old and new org units. It then builds the
 * removed and added member lists from the member tab's old and new lists and passes everything to
 * the editor service in a single ChangeAccessGroup call. Leaving the control with unsaved changes
 * asks the user whether to discard them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;

namespace Mivotor.AdminConsole.UserManager.AccessGroups
{
  internal class AccessGroupEditControl : MultiTabViewObjectControl
  {
    private IContainer components = null;
    private AccessGroup m_AccessGroup;
    private AccessGroupBasicsControl m_BasicsControl;
    private AccessGroupMemberListControl m_MemberListControl;


    public AccessGroupEditControl()
    {
      this.InitializeComponent();

      m_BasicsControl = new AccessGroupBasicsControl();
      m_MemberListControl = new AccessGroupMemberListControl();

      List<EditControlBase> list = new List<EditControlBase>();
      list.Add( m_BasicsControl );
      list.Add( m_MemberListControl );

      this.SubControls = list;
    }


    public AccessGroup AccessGroup
    {
      get
      {
        return m_AccessGroup;
      }
      set
      {
        // Compares by reference, so assigning the instance already held skips rebinding the tabs
        // and skips the save button update.
        if( m_AccessGroup == value )
          return;

        m_AccessGroup = value;

        m_BasicsControl.AccessGroup = m_AccessGroup;
        m_MemberListControl.AccessGroup = m_AccessGroup;

        UpdateSaveButtonState();
      }
    }

    public override string SaveMessageText
    {
      get
      {
        if( m_AccessGroup == null )
          return string.Format(Resources.ASK_SAVE_ACCESS_GROUP_1, string.Empty);
        return string.Format(Resources.ASK_SAVE_ACCESS_GROUP_1, m_AccessGroup.Name);
      }
    }


    private OrgUnit OrgUnit
    {
      get
      {
        if( m_AccessGroup == null )
          return null;

        return Editor.FindOrgUnit( m_AccessGroup.OrgUnit );
      }
    }


    public override bool OnDeactivate()
    {
      // A true result from the base lets deactivation go ahead without a prompt; otherwise Yes
      // discards the changes and returns true, and No returns false.
      if( base.OnDeactivate() )
        return true;

      DialogResult result = MessageBox.Show( Resources.ASK_DISCARD_ACCESS_GROUP,
        Resources.NAME_APPLICATION, MessageBoxButtons.YesNo );

      if( result == DialogResult.Yes )
      {
        DiscardChanges();
        return true;
      }

      return false;
    }


    public override void DoSaveChanges( string userComment )
    {
      base.DoSaveChanges( userComment );  //dispatch to subcontrols

      //Check the basic data tab for valid input, update data sources if necessary.
      if( ! m_BasicsControl.CheckForValidInputAndUpdateData() )
      {
        MessageBox.Show( this.ParentForm, 
            Resources.ERR_CANNOT_SAVE_ACCESS_GROUP,
            LogonData.ApplicationName);
        return;
      }

      //now get the data again
      AccessGroup accessGroup = m_BasicsControl.ModifiedAccessGroup;
      if( accessGroup == null )
        return;
      // The stored version is looked up by Id to learn the group's org unit before the edit; if no
      // stored group is found, nothing is saved.
      AccessGroup oldAccessGroup =
        Editor.FindAccessGroup( accessGroup.Id );
      if( oldAccessGroup == null )
        return;

      // Authorization must cover both the unit the group leaves and the unit it moves to, so
      // moving from unit A to unit B asks for Modify rights on A and B. When the unit is
      // unchanged, the set holds one id.
      HashSet<Guid> orgUnitIds = new HashSet<Guid>();
      orgUnitIds.Add( oldAccessGroup.OrgUnit );
      if( ! orgUnitIds.Contains( accessGroup.OrgUnit ) )
        orgUnitIds.Add( accessGroup.OrgUnit );

      PrivilegedActionResult result =
        Helpers.AuthorizeAndComment( orgUnitIds,
        PrivilegedActions.AdminUserDatabaseAccessGroups.Modify, null );

      if( ! result.IsAuthorized )
        return;

      IEnumerable<Guid> oldMemberList = m_MemberListControl.OldMemberList;
      IEnumerable<Guid> newMemberList = m_MemberListControl.NewMemberList;

      AccessGroupMemberList removedMembers = null;
      AccessGroupMemberList addedMembers = null;

      // If either list is null, both member arguments stay null and ChangeAccessGroup receives
      // only the group data.
      if( oldMemberList != null && newMemberList != null )
      {
        removedMembers =
        new AccessGroupMemberList( Helpers.Remove( newMemberList, oldMemberList ), m_AccessGroup.Id );

        addedMembers =
          new AccessGroupMemberList( Helpers.Remove( oldMemberList, newMemberList ), m_AccessGroup.Id );
      }

      UserManagementEditorContext context = new UserManagementEditorContext();
      // The comment saved with the change comes from the authorization result, not from the
      // userComment parameter.
      context.UserComment = result.Comment;

      Editor.ChangeAccessGroup( accessGroup, removedMembers, addedMembers, context );

      // Rebinds both tabs to the saved instance; if that is already the current reference the
      // setter returns early, which is why UpdateSaveButtonState is called again below.
      AccessGroup = accessGroup;

      UpdateSaveButtonState();
    }


    public override void DiscardChanges()
    {
      // The copy is a new reference, so the setter does not return early and rebinds both tabs
      // before the base discards their edits.
      if( m_AccessGroup != null )
        AccessGroup = new AccessGroup( m_AccessGroup );

      base.DiscardChanges();

      UpdateSaveButtonState();
    }


    protected override void GenerateReport()
    {
      var report = new Report.UserDatabaseReport();
      report.Create( OrgUnit.Id );
    }


    public override bool CheckForValidInputAndUpdateData()
    {
      return m_BasicsControl.CheckForValidInputAndUpdateData();
    }

    private void buttonSave_Click( object sender, System.EventArgs e )
    {
      // Saves only when the current tab's input is valid and something has changed; the null
      // comment is replaced during authorization.
      if( this.CheckAndUpdateInputOfCurrentTabPage() && this.HasSomethingChanged() )
      {
        string userComment = null;
        this.DoSaveChanges( userComment );
      }
    }


    #region DISPOSE / INITIALIZE COMPONENTS

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing && ( components != null ) )
        components.Dispose();

      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( AccessGroupEditControl ) );
      this.SuspendLayout();
      // 
      // AccessGroupEditControl
      // 
      resources.ApplyResources( this, "$this" );
      this.Name = "AccessGroupEditControl";
      this.ResumeLayout( false );
      this.PerformLayout();
    }
    #endregion
  }
}
