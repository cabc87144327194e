/*
 * Adds a save-or-discard step to EditControlBase's deactivation. Derived views override
 * AskUserAndSaveChanges, DoSaveChanges and DiscardChanges. OnDeactivate calls them after the base
 * input check and refuses to deactivate when validation fails or the user cancels. Editor gives
 * derived views the UserManagementEditor service.
 */
using System.ServiceModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Common.Controls;
using Mivotor.AdminConsole.UserManager.Properties;
using System.ComponentModel;

namespace Mivotor.AdminConsole.UserManager.Common
{
    class ViewObjectControl : EditControlBase
    {
        //----------------------------------------------------------------------

        private IContainer components;

        //----------------------------------------------------------------------

        public ViewObjectControl()
        {
            InitializeComponent();
        }

        //----------------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        //----------------------------------------------------------------------

        #region Public Methods

        //----------------------------------------------------------------------

        public virtual AskUserResult AskUserAndSaveChanges()
        {
            // The default reports no changes, so deactivation proceeds without a prompt.
            return AskUserResult.NoChanges;
        }

        //----------------------------------------------------------------------

        public virtual void DoSaveChanges(string userComment)
        {}

        //----------------------------------------------------------------------

        public virtual void DiscardChanges()
        {}

        //----------------------------------------------------------------------

        public override bool OnDeactivate()
        {
            // Input is validated before the user is asked anything; invalid input keeps the view
            // active.
            if(!base.OnDeactivate())
                return false;

            // NoChanges, ChangesDiscarded and ChangesSaved all let deactivation proceed; only
            // Canceled blocks it.
            return (AskUserAndSaveChanges() != AskUserResult.Canceled);
        }

        //----------------------------------------------------------------------

        //----------------------------------------------------------------------

        #endregion

        //----------------------------------------------------------------------

        #region Protected Properties

        //----------------------------------------------------------------------

        protected UserManagementEditor Editor
        {
            get
            {
                // Looked up through AdminConsoleServices on every access.
                return AdminConsoleServices.GetService<UserManagementEditor>();
            }
        }

        //----------------------------------------------------------------------

        #endregion

        //----------------------------------------------------------------------

        #region Component Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ViewObjectControl));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "ViewObjectControl";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
