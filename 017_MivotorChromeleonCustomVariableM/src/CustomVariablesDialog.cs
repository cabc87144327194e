using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.CustomVariableManager.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.CustomVariableManager
{
    /// <summary>
    /// Define the custom variable dialog
    /// </summary>
    public partial class CustomVariablesDialog : Form
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomVariablesDialog"/> class.
        /// </summary>
        /// <param name="dataSource">The datasource for the display</param>
        /// <param name="customFieldContext">The context for the dislay</param>
        public CustomVariablesDialog(Data.IDataSource dataSource, CustomFieldContext customFieldContext)
        {
            this.InitializeComponent();
            this.m_CustomVariableManagerControl.AssignFieldCollections(dataSource, customFieldContext);
            this.m_CustomVariableManagerControl.CustomVariableListChanged += new EventHandler(this.OnCustomVariableListChanged);
            // This subscribes to a static event; Dispose removes the handler so the closed dialog
            // is not kept alive by it.
            CustomVariableManagerHelper.StateChanged += new EventHandler<DataEventArgs<bool>>(this.OnStateChanged);
            this.SetCaption();
        }

        /// <summary>
        /// Handles the work to be performed being the control is displayed.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Event parameters.</param>
        private void OnLoad(object sender, EventArgs e)
        {
            if (!this.DesignMode)
            {
                // Add and Delete depend on the privilege; OnStateChanged can change them again
                // later.
                this.m_ButtonAdd.Enabled = Chromeleon.Common.UserManagement.Logon.LogonData.HasPrivilege("ModifyDataVaultCustomVariables");
                this.m_ButtonDelete.Enabled = Chromeleon.Common.UserManagement.Logon.LogonData.HasPrivilege("ModifyDataVaultCustomVariables");
            }
        }

        /// <summary>
        /// Local event handler for the CustomVariableListChanged event of the CustomVariableManager control
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The new arguments</param>
        private void OnCustomVariableListChanged(object sender, EventArgs e)
        {
            this.SetCaption();
        }

        /// <summary>
        /// Respond to Add button being clicked.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Event parameters.</param>
        private void OnAdd(object sender, EventArgs e)
        {
            try
            {
                // The handler is taken off while the row is appended so state events raised by
                // AppendRow cannot change the buttons midway; the finally block always adds it
                // back.
                CustomVariableManagerHelper.StateChanged -= new EventHandler<DataEventArgs<bool>>(this.OnStateChanged);
                this.m_CustomVariableManagerControl.AppendRow();

                this.m_ButtonDelete.Enabled = this.m_CustomVariableManagerControl.Count > 0;
            }
            finally
            {
                CustomVariableManagerHelper.StateChanged += new EventHandler<DataEventArgs<bool>>(this.OnStateChanged);
            }
        }

        /// <summary>
        /// Respond to Delete button being clicked.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Event parameters.</param>
        private void OnDelete(object sender, EventArgs e)
        {
            this.m_CustomVariableManagerControl.Delete();
            this.m_ButtonDelete.Enabled = this.m_CustomVariableManagerControl.Count > 0;
        }

        /// <summary>
        /// Respond to Ok button being clicked.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Event parameters.</param>
        private void OnOk(object sender, EventArgs e)
        {
            // The dialog closes with OK only when Save succeeds; otherwise it stays open so the
            // user can correct the entries.
            bool result = this.m_CustomVariableManagerControl.Save();

            if (result)
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Local event handler for the ValidationChanged event of the CustomVariableManagerHelper 
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event argument</param>
        private void OnStateChanged(object sender, DataEventArgs<bool> e)
        {
            if (e != null)
            {
                this.m_ButtonOk.Enabled = e.Data;
                // For a user with the modify privilege, Add stays enabled while the list is empty,
                // even when the state is invalid, so the user can still create a first variable.
                bool canModify = Chromeleon.Common.UserManagement.Logon.LogonData.HasPrivilege("ModifyDataVaultCustomVariables");
                this.m_ButtonAdd.Enabled = canModify && ((this.m_CustomVariableManagerControl.Count <= 0) || e.Data);
                this.m_ButtonDelete.Enabled = canModify && e.Data;
            }
        }

        /// <summary>
        /// Respond to dialog closing.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Event parameters.</param>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is only blocked when the control refuses to cancel; when the result is OK
            // the control is not asked.
            if (this.DialogResult == DialogResult.Cancel && !this.m_CustomVariableManagerControl.Cancel())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Set the caption of the dialog
        /// </summary>
        private void SetCaption()
        {
            this.Text = string.Format(
                CultureInfo.CurrentCulture,
                "{0} {1} - {2} {3}", 
                Resources.Caption,
                DataVaultFavorites.DisplayName(this.m_CustomVariableManagerControl.DataSource), 
                this.m_CustomVariableManagerControl.Count,
                Resources.CustomVariableCount);
        }
    }
}
