/*
 * Lets an administrator edit which roles a user holds and which checked logon role is their
 * default at logon, as one page of a user editor. Each load (first show, page activation or a
 * change of user) fills a checkbox list from Roles, filtered by DisplayThisRole. It then rebuilds
 * the default-role combo box from the checked logon roles plus an entry whose id is Guid.Empty.
 * While controls are filled, m_Initializing makes the check and selection handlers return early,
 * so only user actions recompute ModifiedState through HasSomethingChanged. Before changes are
 * copied into User, CheckNotLockingOut can refuse a role change that removes the
 * ManageUserDatabase privilege.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;

using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;

namespace Mivotor.AdminConsole.UserManager.Users
{
    //--------------------------------------------------------------------------
    internal class UserRolesControl : EditUserControlBase
    {
        /// <summary>
        /// True only while LoadDataToControls fills the controls, so check and selection events
        /// raised by that filling don't mark the page modified.
        /// </summary>
        private bool m_Initializing;
        /// <summary>
        /// Set in OnLoad; until then both handlers ignore events, including any raised while
        /// InitializeComponent builds the controls.
        /// </summary>
        private bool m_IsLoaded;
        /// <summary>
        /// Result of the server feature query; when false, CurrentlySelectedDefaultRoleId reads as
        /// Guid.Empty, ignores writes, and the combo box is hidden.
        /// </summary>
        private bool m_DefaultLogonRoleSupportedByServer;

        private IContainer components;
        private Label label1;
        private ItemCheckList listViewRoles;
        private ColumnHeader columnHeaderName;
        private ColumnHeader columnHeaderInfo;
        private Label labelDefaultLogonRole;
        private ComboBox comboBoxDefaultRole;
        private PictureBox pictureBoxDefaultRoleNotSupported;
        private Label labelDefaultRoleNotSupported;

        //--------------------------------------------------------------------------
        public UserRolesControl()
        {
            InitializeComponent();
        }

        //--------------------------------------------------------------------------
        public override HelpTopicId HelpTopic
        {
            get { return HelpTopicId.UserMgr_User_Roles; }
        }

        //--------------------------------------------------------------------------
		private Guid CurrentlySelectedDefaultRoleId
		{
			// Guid.Empty means feature unsupported, nothing selected, or the unassigned entry is
			// selected; callers such as ApplyChangesTo cannot tell these apart.
			get
			{
				if ( !m_DefaultLogonRoleSupportedByServer )
				{
					return Guid.Empty;
				}

				ItemCheckList.Item selectedItem = this.comboBoxDefaultRole.SelectedItem as ItemCheckList.Item;
				if ( selectedItem == null )
				{
					return Guid.Empty;
				}

				return selectedItem.Id;
			}
			set
			{
				if ( !m_DefaultLogonRoleSupportedByServer )
				{
					return;
				}

				// Linear search by id; a combo entry that is not an ItemCheckList.Item counts as
				// Guid.Empty. If no entry matches, the current selection is left unchanged.
				foreach ( object comboItem in this.comboBoxDefaultRole.Items )
				{
					ItemCheckList.Item item = comboItem as ItemCheckList.Item;
					Guid itemId = item == null ? Guid.Empty : item.Id;
					if ( itemId == value )
					{
						this.comboBoxDefaultRole.SelectedItem = comboItem;
						break;
					}
				}
			}
		}

        //--------------------------------------------------------------------------
        private void LoadDataToControls()
        {
            // Order matters: feature detection first so the default-role setter knows whether to
            // act, and the list before the combo because the combo is derived from the list's
            // checks. The finally block clears ModifiedState even if loading throws.
            m_Initializing = true;
            try
            {
	            DetectDefaultLogonRoleSupportedByServer();
				UpdateListItems();
				UpdateComboBoxItemsAfterRoleListChanged( true );
            }
            finally
            {
                m_Initializing = false;
                ModifiedState = false;
            }
        }
        
        //--------------------------------------------------------------------------
		private void UpdateListItems()
        {
            // Cleared before the null checks, so with no user or no roles the list is shown empty.
            listViewRoles.Items.Clear();
            if ( User == null )
            {
                return;
            }

            IEnumerable<Role> roles = Roles;
            if ( roles == null )
            {
                return;
            }

            List<ItemCheckList.Item> items = new List<ItemCheckList.Item>();
            foreach ( Role role in roles )
            {
                if ( DisplayThisRole( role ) )
                {
	                // A role's initial check state comes from the user's current membership, not
	                // from any earlier unsaved edit.
	                bool isMember = User.IsRoleMember( role.Id );
	                ItemCheckList.Item newItem = new ItemCheckList.Item( role.Id, RoleDisplayName( role ), role.Description, isMember, role );
                    items.Add( newItem );
                }
            }

			// Each item's Tag holds its Role; the combo rebuild and GetItemTagDictionary read
			// roles back from it.
			listViewRoles.CheckItems = items;
	        listViewRoles.Columns[0].AutoResize( ColumnHeaderAutoResizeStyle.HeaderSize );
        }
        
        //--------------------------------------------------------------------------
		public void UpdateComboBoxItemsAfterRoleListChanged( bool forceSelectUserDefaultRole )
        {
			// First, get all checked IDs -
			Dictionary<Guid, ItemCheckList.Item> checkedRolesMap = new Dictionary<Guid, ItemCheckList.Item>();
	        // Only checked items with a non-empty id whose Tag is a logon role can become the
	        // default; keying by id collapses duplicates.
	        foreach ( ItemCheckList.Item item in listViewRoles.CheckItems )
	        {
		        if ( item.Checked && (item.Id != Guid.Empty) )
		        {
			        Role role = item.Tag as Role;
			        if ( (role != null) && role.IsLogonRole )
			        {
				        checkedRolesMap[ item.Id ] = item;
			        }
		        }
	        }

			// Second, remove those no longer selected and keep track of existing ones.
			List<ItemCheckList.Item> candidates = new List<ItemCheckList.Item>( comboBoxDefaultRole.Items.Cast<ItemCheckList.Item>().Select( item => item ) );

			bool unassignedAlreadyInCombo = false;
			// Loops over a snapshot because entries are removed from comboBoxDefaultRole.Items
			// inside the loop.
			foreach ( ItemCheckList.Item candidate in candidates )
			{
				if ( candidate.Id == Guid.Empty )
				{
					unassignedAlreadyInCombo = true;
				}
				else if ( !checkedRolesMap.ContainsKey( candidate.Id ) )
				{
					comboBoxDefaultRole.Items.Remove( candidate );
				}
				else
				{
					// Dropping ids already in the combo leaves only newly checked roles for the
					// next step, and the existing entry objects stay, so their selection survives.
					checkedRolesMap.Remove( candidate.Id );
				}
			}

			// Third, add the new ones
			foreach ( ItemCheckList.Item checkedItem in checkedRolesMap.Values )
			{
				// New roles are appended at the end, so combo order follows the order in which
				// roles were checked rather than list order.
				comboBoxDefaultRole.Items.Add( checkedItem );
			}

			// Fourth, fill in the UNASSIGNED item if needed
			if ( !unassignedAlreadyInCombo )
			{
				// Added only when missing, and step two never removes it, so a single unassigned
				// entry persists across rebuilds.
				ItemCheckList.Item unassigned = new ItemCheckList.Item( Guid.Empty, UserData.RecentlyUsedLogonRoleName );
				comboBoxDefaultRole.Items.Add( unassigned );
			}

			if ( User != null )
			{
				// Forced on load; after a check change it applies only when nothing is selected.
				// For example, if the default role R is unchecked, R leaves the combo and the
				// selection can clear, so the stored default is tried again; R is gone, so the
				// fallback below picks the unassigned entry.
				if ( forceSelectUserDefaultRole || (comboBoxDefaultRole.SelectedIndex < 0) )
				{
					// Clearing first ensures that when the stored default is not in the combo, no
					// stale selection remains, letting the fallback below apply.
					comboBoxDefaultRole.SelectedIndex = -1;
					CurrentlySelectedDefaultRoleId = User.DefaultLogonRole;
				}
			}

			if ( comboBoxDefaultRole.SelectedIndex < 0 )
			{
				CurrentlySelectedDefaultRoleId = Guid.Empty;
			}
        }

        //--------------------------------------------------------------------------
        private string RoleDisplayName(Role role)
        {
            // Roles from another org unit are prefixed with that unit's name, e.g. role "Analyst"
            // in unit "Lab2" for a user in "Lab1" shows "Lab2\Analyst"; an unknown unit shows its
            // id instead.
            if ( User == null )
            {
                return role.Name;
            }

	        if ( User.OrgUnit == role.OrgUnit )
            {
                return role.Name;
            }

	        OrgUnit orgUnit = Editor.FindOrgUnit( role.OrgUnit );
	        string orgUnitName = orgUnit == null ? role.OrgUnit.ToString() : orgUnit.Name ?? string.Empty;

			return orgUnitName + "\\" + role.Name;
        }

        //--------------------------------------------------------------------------
		private bool DisplayThisRole( Role role )
        {
			// Common-unit roles are always shown, and users in the common unit see every role.
			// Other users see their own unit's roles plus any role they already hold, so existing
			// cross-unit memberships stay visible and can be unchecked.
			if ( role.OrgUnit == OrgUnit.CommonOrgUnit.Id )
			{
				return true;
			}

            if ( User != null )
            {
	            if ( User.OrgUnit == OrgUnit.CommonOrgUnit.Id )
	            {
		            return true;
	            }

	            if ( role.OrgUnit == User.OrgUnit )
	            {
		            return true;
	            }

	            if ( User.IsRoleMember( role.Id ) )
	            {
		            return true;
	            }
            }

			return false;
        }

        //--------------------------------------------------------------------------
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_IsLoaded = true;
            LoadDataToControls();
        }

        //--------------------------------------------------------------------------
		private void DetectDefaultLogonRoleSupportedByServer()
        {
			// The default-role feature depends on the server, so it is queried on every load
			// rather than once.
			m_DefaultLogonRoleSupportedByServer = CmUserAccess.IsFeatureSupported( "DefaultLogonRole" );
			labelDefaultLogonRole.Visible = m_DefaultLogonRoleSupportedByServer;
			comboBoxDefaultRole.Visible = m_DefaultLogonRoleSupportedByServer;
			pictureBoxDefaultRoleNotSupported.Visible = !m_DefaultLogonRoleSupportedByServer;
			labelDefaultRoleNotSupported.Visible = !m_DefaultLogonRoleSupportedByServer;
        }
        
        //--------------------------------------------------------------------------
        public override void OnActivate()
        {
            base.OnActivate();
			// Reloading rebuilds the list from User, so check changes not yet applied to User are
			// replaced by its stored state.
			LoadDataToControls();
        }

        //--------------------------------------------------------------------------
        protected override void OnUserChanged()
        {
            base.OnUserChanged();
            LoadDataToControls();
        }
        
        //--------------------------------------------------------------------------
        private bool CheckNotLockingOut()
		{
			// Returns false only when every condition holds: an existing user whose original roles
			// grant ManageUserDatabase, none of the checked roles grant it, the user is in the
			// common org unit, and Helpers.IsOverallAdminLeftExcept reports false for this user.
			if ( OriginalUser == null )
			{
				// If new user, no need to check.
				return true;
			}

			if ( !Helpers.IsPrivilegeSetInOneOf( OriginalUser.Roles, "ManageUserDatabase" ) )
			{
				return true;
			}

	        // Role tags of the list items keyed by role id; HasSomethingChanged treats the same
	        // call as the selected role set.
	        IDictionary<Guid, Role> selectedRoles =  listViewRoles.GetItemTagDictionary<Role>( true, false );
			if ( Helpers.IsPrivilegeSetInOneOf( selectedRoles.Values, "ManageUserDatabase" ) )
	        {
		        return true;
	        }

	        if ( OriginalUser.OrgUnit != OrgUnit.CommonOrgUnit.Id )
	        {
		        return true;
	        }

	        if ( Helpers.IsOverallAdminLeftExcept( OriginalUser.Id ) )
	        {
		        return true;
	        }

	        return false;
        }

        //--------------------------------------------------------------------------
        public override bool CheckForValidInputAndUpdateData()
        {
            if ( !CheckNotLockingOut() )
            {
                // The message shows the privilege's display name rather than its key.
                string privilegeName = Mivotor.Chromeleon.Common.UserManagement.Core.Privileges.GetPrivilegeName( "ManageUserDatabase" );
				MessageBox.Show( ParentForm, string.Format( Resources.ERR_LOCKED_OUT_BY_REMOVING_FROM_ROLE, privilegeName ), Resources.ERR_LOCKOUT_DIALOG_CAPTION );
                return false;
            }

            // User is only modified after the lockout check passes; a refusal returns false and
            // leaves User untouched.
            ApplyChangesTo( User );
            return base.CheckForValidInputAndUpdateData();
        }

		//--------------------------------------------------------------------------
		public override bool HasSomethingChanged()
		{
			IDictionary<Guid, Role> selectedRoles = listViewRoles.GetItemTagDictionary<Role>( true, false );

			if ( OriginalUser != null )
			{
				// For a new user (OriginalUser null) only the base comparison applies. Otherwise a
				// different default, a different role count, or any original role not selected
				// counts as a change; e.g. original {A,B} against selected {A,C} has equal counts
				// but B is missing, so the result is true.
				if ( OriginalUser.DefaultLogonRole != CurrentlySelectedDefaultRoleId )
				{
					return true;
				}

				List<Guid> origRolesList = new List<Guid>( OriginalUser.Roles );
				if ( origRolesList.Count != selectedRoles.Count )
				{
					return true;
				}
				foreach ( var roleId in origRolesList )
				{
					if ( !selectedRoles.ContainsKey( roleId ) )
					{
						return true;
					}
				}
			}

			return base.HasSomethingChanged();
		}

		//--------------------------------------------------------------------------
        public override void ApplyChangesTo(FullUserData user)
        {
            base.ApplyChangesTo(user);
            // Role membership comes from the list's checked ids and the default from the combo, so
            // an unsupported feature stores Guid.Empty.
            user.Roles = listViewRoles.CheckedIds;
			user.DefaultLogonRole = CurrentlySelectedDefaultRoleId;
        }

		//--------------------------------------------------------------------------
		private void listViewRoles_ItemChecked( object sender, ItemCheckedEventArgs e )
		{
			if ( !m_IsLoaded || m_Initializing )
			{
				return;
			}
			// The combo is rebuilt before ModifiedState is computed so the default-role comparison
			// sees the selection left after the rebuild.
			UpdateComboBoxItemsAfterRoleListChanged( false );
			ModifiedState = HasSomethingChanged();
		}

		//--------------------------------------------------------------------------
		private void comboBoxDefaultRole_SelectedIndexChanged( object sender, EventArgs e )
		{
			if ( !m_IsLoaded || m_Initializing )
			{
				return;
			}
			ModifiedState = HasSomethingChanged();
		}

        //--------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose, not during finalization.
            if ( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        //--------------------------------------------------------------------------
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager( typeof( UserRolesControl ) );
            this.label1 = new Label();
            this.listViewRoles = new ItemCheckList();
            this.columnHeaderName = new ColumnHeader();
            this.columnHeaderInfo = new ColumnHeader();
            this.labelDefaultLogonRole = new Label();
            this.comboBoxDefaultRole = new ComboBox();
            this.pictureBoxDefaultRoleNotSupported = new PictureBox();
            this.labelDefaultRoleNotSupported = new Label();
            ((ISupportInitialize)(this.pictureBoxDefaultRoleNotSupported)).BeginInit();
            this.SuspendLayout();
            //
            // label1
            //
            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name = "label1";
            //
            // listViewRoles
            //
            resources.ApplyResources( this.listViewRoles, "listViewRoles" );
            this.listViewRoles.CheckBoxes = true;
            this.listViewRoles.Columns.AddRange( new ColumnHeader[] { this.columnHeaderName, this.columnHeaderInfo } );
            this.listViewRoles.FullRowSelect = true;
            this.listViewRoles.Name = "listViewRoles";
            this.listViewRoles.UseCompatibleStateImageBehavior = false;
            this.listViewRoles.View = View.Details;
            this.listViewRoles.ItemChecked += new ItemCheckedEventHandler( this.listViewRoles_ItemChecked );
            //
            // columnHeaderName
            //
            resources.ApplyResources( this.columnHeaderName, "columnHeaderName" );
            //
            // columnHeaderInfo
            //
            resources.ApplyResources( this.columnHeaderInfo, "columnHeaderInfo" );
            //
            // labelDefaultLogonRole
            //
            resources.ApplyResources( this.labelDefaultLogonRole, "labelDefaultLogonRole" );
            this.labelDefaultLogonRole.Name = "labelDefaultLogonRole";
            //
            // comboBoxDefaultRole
            //
            resources.ApplyResources( this.comboBoxDefaultRole, "comboBoxDefaultRole" );
            this.comboBoxDefaultRole.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxDefaultRole.FormattingEnabled = true;
            this.comboBoxDefaultRole.Name = "comboBoxDefaultRole";
            this.comboBoxDefaultRole.SelectedIndexChanged += new EventHandler( this.comboBoxDefaultRole_SelectedIndexChanged );
            //
            // pictureBoxDefaultRoleNotSupported
            //
            this.pictureBoxDefaultRoleNotSupported.Image = Resources.Warning_16x16;
            resources.ApplyResources( this.pictureBoxDefaultRoleNotSupported, "pictureBoxDefaultRoleNotSupported" );
            this.pictureBoxDefaultRoleNotSupported.Name = "pictureBoxDefaultRoleNotSupported";
            this.pictureBoxDefaultRoleNotSupported.TabStop = false;
            //
            // labelDefaultRoleNotSupported
            //
            resources.ApplyResources( this.labelDefaultRoleNotSupported, "labelDefaultRoleNotSupported" );
            this.labelDefaultRoleNotSupported.Name = "labelDefaultRoleNotSupported";
            //
            // UserRolesControl
            //
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add( this.labelDefaultRoleNotSupported );
            this.Controls.Add( this.pictureBoxDefaultRoleNotSupported );
            this.Controls.Add( this.comboBoxDefaultRole );
            this.Controls.Add( this.labelDefaultLogonRole );
            this.Controls.Add( this.listViewRoles );
            this.Controls.Add( this.label1 );
            this.Name = "UserRolesControl";
            ((ISupportInitialize)(this.pictureBoxDefaultRoleNotSupported)).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        #endregion
	}
}
