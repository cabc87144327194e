using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Users
{
    /// <summary>
    /// Provides a base class to edit a user.
    /// </summary>
    internal class EditUserControlBase : EditControlBase
    {
        private FullUserData m_User;
        private FullUserData m_OriginalUser;
        private IContainer components;

        public EditUserControlBase()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// The list of access groups known by the user management.
        /// </summary>
        protected IEnumerable<AccessGroup> AccessGroups
        {
            get { return Editor.AccessGroupList; }
        }

        /// <summary>
        /// The list of roles known by the user management.
        /// </summary>
        protected IEnumerable<Role> Roles
        {
            get { return Editor.RoleList; }
        }

        /// <summary>
        /// The user this control is editing.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FullUserData User
        {
            get { return m_User; }
            set
            {
                // Assigning the same reference again is ignored, so OnUserChanged runs only when
                // the user object actually changes.
                if (m_User == value)
                {
                    return;
                }

                m_User = value;
                OnUserChanged();
            }
        }

        /// <summary>
        /// The user without modifications
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FullUserData OriginalUser
        {
            get { return m_OriginalUser; }
            // Unlike User, setting this raises no notification, so derived controls see the new
            // value only when they read it.
            set { m_OriginalUser = value; }
        }

        /// <summary>
        /// The user management editor.
        /// </summary>
        protected UserManagementEditor Editor
        {
            // The editor is looked up from the services on every access rather than cached, so it
            // must be registered before AccessGroups, Roles or Editor are read.
            get { return AdminConsoleServices.GetService<UserManagementEditor>(); }
        }
        #endregion

        /// <summary>
        /// Called when the user changed.
        /// </summary>
        protected virtual void OnUserChanged()
        {
        }

        /// <summary>
        /// Called to apply changes to an actual user object.
        /// </summary>
        /// <param name="user">The user to apply the changes to.</param>
        public virtual void ApplyChangesTo(FullUserData user)
        {
        }

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditUserControlBase));
            SuspendLayout();
            // 
            // EditUserControlBase
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "EditUserControlBase";
            ResumeLayout(false);
        }
    }
}
