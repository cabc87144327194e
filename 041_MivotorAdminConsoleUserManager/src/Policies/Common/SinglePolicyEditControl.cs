using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.Common
{
    /// <summary>
    /// Provides the UI to edit policy settings for setting groups, that are completely contained within one policy,
    /// e.g. UserContractPolicy.
    /// </summary>
    internal class SinglePolicyEditControl : UserControl
    {
        private UserServerInfo m_UserServerInfo;
        private IEditPoliciesContext m_Context;
        private bool m_Initializing;
        private bool m_ReadOnly;
        private IContainer components;

        public SinglePolicyEditControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the user server info object used to read and save all user management data
        /// </summary>
        protected UserServerInfo UserServerInfo
        {
            get { return m_UserServerInfo; }
            set { m_UserServerInfo = value; }
        }

        /// <summary>
        /// ID of the org unit currently edited.
        /// </summary>
        public Guid OrgUnitId
        {
            get
            {
                // Before InitializePolicyControl has run there is no context. The control then
                // reports the common org unit, so IsCommonOrgUnit is true until a context is
                // supplied.
                if (m_Context == null)
                {
                    return OrgUnit.CommonOrgUnit.Id;
                }
                return m_Context.OrgUnitId;
            }
        }

        /// <summary>
        /// Gets boolen value indicating if the common org units is currently edited.
        /// </summary>
        public bool IsCommonOrgUnit
        {
            get
            {
                return OrgUnitId == OrgUnit.CommonOrgUnit.Id;
            }
        }

        /// <summary>
        /// Gets or sets boolean value indicating if the curretn control is initializing and 
        /// therefore pending events should be suppressed.
        /// </summary>
        protected bool Initializing
        {
            get { return m_Initializing; }
            set { m_Initializing = value; }
        }

        /// <summary>
        /// Returns the reference to <see cref="UserManagementEditor"/>
        /// </summary>
        protected UserManagementEditor Editor
        {
            // The editor is looked up through AdminConsoleServices on every access and is not
            // cached here.
            get { return AdminConsoleServices.GetService<UserManagementEditor>(); }
        }

        /// <summary>
        /// Provides quick access to the <see cref="PoliciesSet"/> object that is currently 
        /// edited if it exists.
        /// </summary>
        protected PoliciesSet  CurrentPoliciesSet
        {
            get
            {
                // This is null until InitializePolicyControl has run, so derived code reached
                // before that point must handle a missing set.
                if (m_Context == null)
                {
                    return null; 
                }

                return m_Context.CurrentPoliciesSet;
            }
        }

        /// <summary>
        /// Provides quick access to the <see cref="PoliciesSet"/> object for common org unit that is 
        /// if it exists. This object is only avialable if user manager is editing non common org unit.
        /// </summary>
        protected PoliciesSet CommonPoliciesSet
        {
            get
            {
                if(m_Context == null)
                {
                    return null; 
                }

                return m_Context.CommonPoliciesSet;
            }
        }

        /// <summary>
        /// Provides quick access to the <see cref="PoliciesSet"/> object that is currently 
        /// loaded from user database.
        /// </summary>
        protected PoliciesSet OriginalPoliciesSet
        {
            get 
            {
                if(m_Context == null)
                {
                    return null; 
                }

                return m_Context.OriginalPoliciesSet; 
            }
        }

        /// <summary>
        /// Gets a reference to the current context object used for editing the current OU.
        /// </summary>
        protected IEditPoliciesContext EditPoliciesContext
        {
            get { return m_Context; }
        }

        /// <summary>
        /// Gets or sets boolean value indicating if the policy settings editing control is in read 
        /// only mode. Default is False.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return m_ReadOnly;
            }
            set
            {
                // Assigning the current value again raises nothing and leaves the Enabled state
                // untouched.
                if(m_ReadOnly == value)
                {
                    return; 
                }

                m_ReadOnly = value;

                // The field is assigned before the notification, so UpdateControlReadonlyState and
                // the handlers see the new value.
                OnReadOnlyChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Object implements this method in order to load policy settings from the 
        /// <see cref="PoliciesSet"/> to the controls on the form.
        /// </summary>
        protected virtual void LoadSettingsToControls()
        { }

        /// <summary>
        /// Method that needs to be called on the object in order to hook up its functioanlity
        /// to the editor.
        /// </summary>
        /// <param name="userServerInfo">The <see cref="UserServerInfo"/> object that was loaded from
        /// the user database server</param>
        /// <param name="context">The context object allowing the control to query information
        /// about the current state of the edited org unit.</param>
        /// <exception cref="ArgumentNullException">If any of the paraemters is null value</exception>
        public void InitializePolicyControl(UserServerInfo userServerInfo, IEditPoliciesContext context)
        {
            // The cast to object forces a reference comparison, so any equality operator defined
            // on UserServerInfo is bypassed.
            if ((object)userServerInfo == null)
            {
                throw new ArgumentNullException("userServerInfo");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            // Both arguments are checked before either field is assigned, so a rejected call
            // leaves the earlier context and server info in place.
            m_Context = context;

            m_UserServerInfo = userServerInfo;

            // While the flag is set, RaisePolicySettingsChangedEvent does nothing. Values pushed
            // into the controls during loading are therefore not reported as edits.
            try
            {
                m_Initializing = true;

                LoadSettingsToControls();
            }
            finally
            {
                // The flag is cleared in finally so that an exception from LoadSettingsToControls
                // cannot leave change notifications suppressed.
                m_Initializing = false;
            }
        }

        /// <summary>
        /// Store input from the controls to the <see cref="IEditPoliciesContext"/> object.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public virtual bool StoreInputTo(IEditPoliciesContext context)
        {
            // The base stores nothing and reports success. Overrides that call it still get the
            // null check on context.
            if (context == null)
                throw new ArgumentNullException("context");
            return true;
        }

        /// <summary>
        /// Object implements this method in order to correct  dependencies 
        /// on policy settings among different controls. Calles before
        /// requesting changes from the user.
        /// </summary>
        public virtual void MakeInputCorrections()
        {
        }

        /// <summary>
        /// Object implements this method in order to ask for confirmation before saving changes
        /// </summary>
        /// <returns><see cref="ConfirmChangesResult"/></returns>
        public virtual ConfirmChangesResult ConfirmChangesBeforeSaving()
        {
            // By default a control has nothing that needs the user's confirmation before saving.
            return ConfirmChangesResult.NothingToConfirm;
        }


        /// <summary>
        /// Converts the given uri to a string used for multiline textboxes.
        /// If the uri consists only of "/", it is converted to an empty string.
        /// </summary>
        protected static string UriToString(Uri uri)
        {
            return EditControlBase.UriToString(uri);
        }

        /// <summary>
        /// Converts the given uri to a string used for multiline textboxes.
        /// If the uri consists only of "/", it is converted to an empty string.
        /// </summary>
        protected static string UriToString(string text)
        {
            return EditControlBase.UriToString(text);
        }

        /// <summary>
        /// Converts the given string to an URI.
        /// If the string is only empty after trimming, the URI "/" is returned.
        /// </summary>
        protected static Uri StringToUri(string text)
        {
            // For example, text made only of spaces becomes the URI "/", and UriToString turns
            // that back into an empty string, so a cleared textbox survives a round trip.
            return EditControlBase.StringToUri(text);
        }

        #region PolicySettingsChanged EventHandling

        event EventHandler m_PolicySettingsChanged;
        /// <summary>
        /// Is fired whenever the policy settings of this control have changed,
        /// this is not the case when only the state of the EditStatusControl is changed.
        /// </summary>
        public event EventHandler PolicySettingsChanged
        {
            add
            {
                m_PolicySettingsChanged += value;
            }
            remove
            {
                m_PolicySettingsChanged -= value;
            }
        }

        /// <summary>
        /// Will be called whenever a control specific policy setting changed.
        /// Raises the PolicySettingsChanged event.
        /// </summary>
        /// <param name="e">Empty event args</param>
        protected virtual void OnPolicySettingsChanged(EventArgs e)
        {
            // Handlers run synchronously with this control as the sender. Nothing is raised when
            // there are no subscribers.
            if (m_PolicySettingsChanged != null)
                m_PolicySettingsChanged(this, e);
        }

        /// <summary>
        /// Helper function for inherited classes to inform about settings changes.
        /// Raises PolicySettingsChanged event if not initializing.
        /// </summary>
        protected void RaisePolicySettingsChangedEvent()
        {
            // Changes made while Initializing is true, such as during InitializePolicyControl,
            // never reach PolicySettingsChanged subscribers.
            if (this.Initializing)
                return;
            this.OnPolicySettingsChanged(EventArgs.Empty);
        }

        #endregion

        #region ReadOnlyModeChanged Event and Event Handling

        event EventHandler m_ReadOnlyChanged;
        /// <summary>
        /// Is fired whenever the read-only mode is changed.
        /// </summary>
        public event EventHandler ReadOnlyChanged
        {
            add
            {
                m_ReadOnlyChanged += value;
            }
            remove
            {
                m_ReadOnlyChanged -= value;
            }
        }

        /// <summary>
        /// Will be called whenever the readonly mode changed.
        /// Raises the ReadOnlyChanged event.
        /// </summary>
        /// <param name="e">Empty event args</param>
        protected virtual void OnReadOnlyChanged(EventArgs e)
        {
            //Update enabled state of underlying form
            UpdateControlReadonlyState();

            // The base UpdateControlReadonlyState runs before the handlers, so they already see
            // the Enabled state that matches ReadOnly.
            if (m_ReadOnlyChanged != null)
                m_ReadOnlyChanged(this, e);
        }

        /// <summary>
        /// Updates Enabled state of underlying form according 
        /// to the current value of the ReadOnly property.
        /// </summary>
        protected virtual void UpdateControlReadonlyState()
        {
            // In Windows Forms, disabling the container also disables every child control it
            // hosts.
            this.Enabled = !this.ReadOnly;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so this guard is what keeps Dispose
            // from failing on null.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SinglePolicyEditControl));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "PolicyEditorControl";
            this.ResumeLayout(false);
        }
    }
}
