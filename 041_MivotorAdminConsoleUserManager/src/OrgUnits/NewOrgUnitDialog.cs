/*
 * Collects the name and description for a new organizational unit and checks the name both when it
 * is set and when OK is clicked. A name is rejected if it is empty, fails
 * OrgUnit.IsValidOrgUnitName, or matches an org unit the UserManagementEditor service already
 * finds. A rejected name is shown through the error provider and the dialog stays open. Both the
 * title-bar help button and F1 open the same help topic.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Help;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;

namespace Mivotor.AdminConsole.UserManager.OrgUnits
{
	/// <summary>
	/// Dialog for specifying a new organizational unit.
	/// </summary>
	internal class NewOrgUnitDialog : Form
	{
		private System.ComponentModel.IContainer components;
		private TextBox textBoxOrgUnitName;
		private Label label1;
		private Button buttonCancel;
		private Button buttonOK;
		private ErrorProvider errorProviderOrgUnitName;
		private TextBox textBoxDescription;
		private Label label2;
		private Label label4;

		/// <summary>
		/// Initializes a new instance of the NewOrgUnitDialog
		/// class.
		/// </summary>
		public NewOrgUnitDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Gets or sets the name of the organizational unit.
		/// </summary>
		public string OrgUnitName {
			// Trimmed on read, so "  Sales " is validated and returned as "Sales".
			get { return textBoxOrgUnitName.Text.Trim(); }
			set {
				textBoxOrgUnitName.Text = value ?? String.Empty;
				// Validates right away, so setting an empty or taken name shows the error icon
				// before the user types anything.
				UpdateErrorState();
			}
		}

		/// <summary>
		/// Gets or sets the description of the organizational unit.
		/// </summary>
		public string OrgUnitDescription {
			get { return textBoxDescription.Text.Trim(); }
			set { textBoxDescription.Text = value ?? String.Empty; }
		}

		/// <summary>
		/// Updates the error state of the textbox with the organizational unit name.
		/// </summary>
		/// <returns>
		/// True, if the state is invalid - false otherwise.
		/// </returns>
		private bool UpdateErrorState()
		{
			string userName = OrgUnitName;
			if (String.IsNullOrEmpty(userName)) {
				errorProviderOrgUnitName.SetError(textBoxOrgUnitName, Resources.ERR_INVALID_ORGUNIT_NAME_EMPTY);
				return true;
			}
			// The checks run in order and stop at the first failure, so an empty name reports only
			// the empty-name message.
			if (!OrgUnit.IsValidOrgUnitName(userName)) {
				errorProviderOrgUnitName.SetError(textBoxOrgUnitName, Resources.ERR_INVALID_ORGUNIT_NAME);
				return true;
			}

			var editor = AdminConsoleServices.GetService<UserManagementEditor>();
			// The duplicate check looks at the org units the editor service can find, using the
			// trimmed name.
			if (editor.FindOrgUnit(userName) != null) {
				errorProviderOrgUnitName.SetError(textBoxOrgUnitName, Resources.ERR_DUPLICATE_ORGUNIT_NAME);
				return true;
			}

			// Removes any earlier error icon once all three checks pass.
			errorProviderOrgUnitName.Clear();
			return false;
		}

		/// <summary>
		/// Occurs when the user clicks on the OK button of this dialog.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			// A true result means the name is invalid. Returning leaves the dialog open with the
			// error shown.
			if (UpdateErrorState())
				return;

			DialogResult = DialogResult.OK;
		}

		private void NewOrgUnitDialog_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling stops the default context-help mode, and the help topic is opened
			// directly instead.
			e.Cancel = true;
			AdminConsoleCommands.ShowHelp(this, HelpTopicId.NewOrgUnitDialog);
		}

		private void NewOrgUnitDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// Marking the event handled keeps it from passing on to the parent control.
			hlpevent.Handled = true;
			AdminConsoleCommands.ShowHelp(this, HelpTopicId.NewOrgUnitDialog);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewOrgUnitDialog));
			this.textBoxOrgUnitName = new TextBox();
			this.label1 = new Label();
			this.buttonCancel = new Button();
			this.buttonOK = new Button();
			this.errorProviderOrgUnitName = new ErrorProvider(this.components);
			this.textBoxDescription = new TextBox();
			this.label2 = new Label();
			this.label4 = new Label();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderOrgUnitName)).BeginInit();
			this.SuspendLayout();
			// 
			// textBoxOrgUnitName
			// 
			resources.ApplyResources(this.textBoxOrgUnitName, "textBoxOrgUnitName");
			this.textBoxOrgUnitName.Name = "textBoxOrgUnitName";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// 
			// errorProviderOrgUnitName
			// 
			this.errorProviderOrgUnitName.ContainerControl = this;
			// 
			// textBoxDescription
			// 
			resources.ApplyResources(this.textBoxDescription, "textBoxDescription");
			this.textBoxDescription.Name = "textBoxDescription";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.BackColor = SystemColors.Info;
			this.label4.BorderStyle = BorderStyle.Fixed3D;
			this.label4.Name = "label4";
			// 
			// NewOrgUnitDialog
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBoxDescription);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.textBoxOrgUnitName);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewOrgUnitDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.NewOrgUnitDialog_HelpButtonClicked);
			this.HelpRequested += new HelpEventHandler(this.NewOrgUnitDialog_HelpRequested);
			((System.ComponentModel.ISupportInitialize)(this.errorProviderOrgUnitName)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
