/*
 * A WinForms detail panel for viewing and editing one organizational unit's name and description.
 * Assigning OrgUnit, directly or through Plugin, copies its values into the text boxes, refreshes
 * the Save button and locks editing for the common org unit. Each text change recomputes the Save
 * button and validates the name. Saving validates, builds a new OrgUnit carrying the edited
 * values, hands it to Editor.ChangeOrgUnit, keeps it as the new baseline and notifies the plugin
 * node. Deactivation and AskUserAndSaveChanges prompt the user while unsaved edits remain.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.AdminConsole.UserManager.Report;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Controls;

namespace Mivotor.AdminConsole.UserManager.OrgUnits
{
	//  This class is used to edit OrgUnit. It is the main control for the detail panel when an
	//  organizational unit node is selected in the navigation panel.
	//
	internal class SubOrgUnitControl : ViewObjectControl
	{
		#region Constructor

		public SubOrgUnitControl ()
		{
			InitializeComponent ();
		}

		#endregion

		#region Public Properties

		public OrgUnit OrgUnit
		{
			get
			{
				return m_OrgUnit;
			}
			set
			{
				m_OrgUnit = value;

				// Controls are filled first, so the Save button state and enabling that follow are
				// computed from the new unit's values.
				CopyDataToControls ();
				UpdateSaveButtonState ();
				EnableDisableControls ();
			}
		}

		public Guid OrgUnitId
		{
			get
			{
				// With no unit loaded, the id of the common org unit is returned instead of
				// failing.
				if (m_OrgUnit == null)
				{
					return OrgUnit.CommonOrgUnit.Id;
				}
				return m_OrgUnit.Id;
			}
		}

		public string NewOrgUnitName
		{
			get
			{
				// The name is trimmed, so "Lab " compares equal to a stored "Lab" in
				// HasSomethingChanged. The description below is not trimmed.
				return textBoxOrgUnitName.Text.Trim ();
			}
			set
			{
				// Null becomes empty. Setting Text raises TextChanged, and the explicit
				// UpdateErrorState call refreshes the error icon even when the text is unchanged.
				textBoxOrgUnitName.Text = value ?? string.Empty;
				UpdateErrorState ();
			}
		}

		public string NewOrgUnitDescription
		{
			get
			{
				return textBoxOrgUnitDescription.Text;
			}
			set
			{
				textBoxOrgUnitDescription.Text = value ?? string.Empty;
			}
		}

		internal SubOrgUnitNode Plugin
		{
			get
			{
				return m_Plugin;
			}
			set
			{
				m_Plugin = value;

				// A null node leaves the currently shown unit in place.
				if (m_Plugin != null)
				{
					OrgUnit = m_Plugin.OrgUnit;
				}
			}
		}

		public override HelpTopicId HelpTopic
		{
			get
			{
				return HelpTopicId.MANAG_CONFIG_MANAGE_SPECIFIC_ORG_UNIT;
			}
		}

		#endregion

		#region Private methods

		private void CopyDataToControls ()
		{
			if (m_OrgUnit == null)
			{
				return;
			}

			// Assigning through the property setters runs name validation and raises the
			// TextChanged handlers.
			NewOrgUnitName = m_OrgUnit == null ? string.Empty : m_OrgUnit.Name;
			NewOrgUnitDescription = m_OrgUnit == null ? string.Empty : m_OrgUnit.Description;
		}

		private void EnableDisableControls ()
		{
			// Editing is allowed only for a loaded unit that is not the common one. The two info
			// labels swap, so exactly one of them is visible.
			bool enabled = m_OrgUnit != null && !m_OrgUnit.IsCommonOrgUnit;

			textBoxOrgUnitName.Enabled = enabled;
			textBoxOrgUnitDescription.Enabled = enabled;

			if (enabled)
			{
				labelInfoTextName.Visible = true;
				labelInfoTextCommonOrgUnit.Visible = false;
			}
			else
			{
				labelInfoTextName.Visible = false;
				labelInfoTextCommonOrgUnit.Visible = true;
			}
		}

		public override bool HasSomethingChanged ()
		{
			// A missing unit or the common unit never counts as changed, because its fields cannot
			// be edited.
			if (m_OrgUnit == null)
			{
				return false;
			}
			if (m_OrgUnit.IsCommonOrgUnit)
			{
				return false;
			}

			// Compares the stored values with the edited ones, for example stored "Lab" against
			// the text box "Lab2", which reports a change.
			if (m_OrgUnit.Name != NewOrgUnitName)
			{
				return true;
			}
			if (m_OrgUnit.Description != NewOrgUnitDescription)
			{
				return true;
			}

			return false;
		}

		public override AskUserResult AskUserAndSaveChanges ()
		{
			// Without pending edits, no prompt is shown.
			if (!HasSomethingChanged())
				return AskUserResult.NoChanges;

			DialogResult result = ShowSaveChangesMessageBox ();
			if (result == DialogResult.No)
			{
				DiscardChanges ();
				return AskUserResult.ChangesDiscarded;
			}
			else if (result == DialogResult.Yes)
			{
				// A failed validation makes DoSaveChanges return without replacing m_OrgUnit, so
				// the edits still differ. That case is reported as Canceled, keeping the user on
				// this view.
				DoSaveChanges (null);
				if (HasSomethingChanged ())
				{
					return AskUserResult.Canceled;
				}
				return AskUserResult.ChangesSaved;
			}
			else
			{
				// Cancel, or closing the box, keeps the edits and reports Canceled.
				return AskUserResult.Canceled;
			}
		}

		/// <summary>
		/// Virtual, so a subclass can replace the dialog. It shows the stored name, not the edited
		/// one. It is only reached when HasSomethingChanged is true, so m_OrgUnit is set here.
		/// </summary>
		public virtual DialogResult ShowSaveChangesMessageBox ()
		{
			string message = string.Format (Resources.ASK_SAVE_ORGUNIT_1, m_OrgUnit.Name);
			DialogResult result = MessageBox.Show (
				message, Resources.NAME_APPLICATION, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

			return result;
		}

		/// <summary>
		/// Returns true when the name is invalid and shows only the first problem found, in this
		/// order: empty, rejected by IsValidOrgUnitName, already used by another unit.
		/// </summary>
		private bool UpdateErrorState ()
		{
			string newName = NewOrgUnitName;

			if (string.IsNullOrEmpty (newName))
			{
				errorProviderOrgUnitName.SetError (
					textBoxOrgUnitName, Resources.ERR_INVALID_ORGUNIT_NAME_EMPTY);

				return true;
			}

			if (!OrgUnit.IsValidOrgUnitName (newName))
			{
				errorProviderOrgUnitName.SetError (
					textBoxOrgUnitName, Resources.ERR_INVALID_ORGUNIT_NAME);

				return true;
			}

			foreach (OrgUnit orgUnit in Editor.OrgUnits)
			{
				// The id check excludes the unit itself, so keeping its own name passes, while
				// taking another unit's name is flagged.
				if (orgUnit.HasName (newName) && orgUnit.Id != m_OrgUnit.Id)
				{
					errorProviderOrgUnitName.SetError (
						textBoxOrgUnitName, Resources.ERR_DUPLICATE_ORGUNIT_NAME);

					return true;
				}
			}

			errorProviderOrgUnitName.Clear ();

			return false;
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Overriden from Mivotor.AdminConsole.UserManager.Common.ViewObjectControl
		/// </summary>
		public override bool OnDeactivate ()
		{
			// A true result from the base lets the view be left without asking.
			if (base.OnDeactivate ())
			{
				return true;
			}

			// Show a message box that allows the user to discard the changes.

			DialogResult result = MessageBox.Show (
				Resources.ASK_DISCARD_ORGUNIT,
				Resources.NAME_APPLICATION,
				MessageBoxButtons.YesNo);

			// Yes discards the edits and allows leaving. No keeps the user on this view.
			if (result == DialogResult.Yes)
			{
				DiscardChanges ();
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Overriden from Mivotor.AdminConsole.UserManager.Common.ViewObjectControl
		/// </summary>
		public override bool CheckForValidInputAndUpdateData ()
		{
			// Only a loaded, editable unit has input to validate. The result is the inverse of
			// UpdateErrorState.
			if (m_OrgUnit == null)
			{
				return true;
			}
			if (m_OrgUnit.IsCommonOrgUnit)
			{
				return true;
			}
			return !UpdateErrorState ();
		}

		public void UpdateSaveButtonState ()
		{
			UpdateModifiedState ();

			// The Save button follows the base class's ModifiedState, computed just before.
			toolStripButtonSave.Enabled = ModifiedState;
		}

		/// <summary>
		/// Overriden from Mivotor.AdminConsole.UserManager.Common.ViewObjectControl
		/// </summary>
		public override void DiscardChanges ()
		{
			// m_OrgUnit still holds the last saved values, so reloading the controls reverts the
			// edits.
			base.DiscardChanges ();

			CopyDataToControls ();
		}

		/// <summary>
		/// Overriden from Mivotor.AdminConsole.UserManager.Common.ViewObjectControl
		/// </summary>
		/// <param name="userComment"></param>
		public override void DoSaveChanges (string userComment)
		{
			// The base is called before any of the early returns below.
			base.DoSaveChanges (userComment);

			if (m_OrgUnit == null)
			{
				return;
			}
			if (m_OrgUnit.IsCommonOrgUnit)
			{
				return;
			}

			// On invalid input the stored unit is left unchanged, so the edits stay pending.
			if (!CheckForValidInputAndUpdateData ())
			{
				MessageBox.Show (ParentForm, Resources.ERR_CANNOT_SAVE_ORGUNIT, Chromeleon.Common.UserManagement.Logon.LogonData.ApplicationName);
				return;
			}

			// Update the object.
			OrgUnit orgUnit = new OrgUnit (OrgUnit);
			// The trimmed name is stored.
			orgUnit.Name = NewOrgUnitName;
			orgUnit.Description = NewOrgUnitDescription;

			Editor.ChangeOrgUnit (orgUnit);

			// The saved copy becomes the baseline for later change detection.
			m_OrgUnit = orgUnit;

			// Writes the trimmed name back, so " Lab " shows as "Lab" and matches the stored
			// value.
			NewOrgUnitName = orgUnit.Name;

			UpdateSaveButtonState ();

			if (m_Plugin != null)
			{
				// Lets the navigation node react to the renamed or redescribed unit.
				m_Plugin.NotifyOrgUnitDataChanged (m_OrgUnit);
			}
		}

		#endregion

		#region Event Handler

		private void toolStripButtonSave_Click (object sender, EventArgs e)
		{
			try
			{
				// Nothing is saved when no unit is loaded.
				if (m_OrgUnit == null)
				{
					return;
				}
				DoSaveChanges (null);
			}
			catch (Exception excep)
			{
				// Exceptions are reported here rather than escaping the click event.
				ChromeleonExceptionHandler.ReportError (excep);
			}
		}

		private void textBoxOrgUnitName_TextChanged (object sender, EventArgs e)
		{
			UpdateSaveButtonState ();
			UpdateErrorState ();
		}

		private void textBoxOrgUnitDescription_TextChanged (object sender, EventArgs e)
		{
			// The name is revalidated here too, so its error state stays current whenever either
			// box changes.
			UpdateSaveButtonState ();
			UpdateErrorState ();
		}

		private void toolStripButtonReport_Click (object sender, EventArgs e)
		{
			UserDatabaseReport report = new UserDatabaseReport ();
			report.Create (OrgUnitId);
		}

		private void toolStripButtonHelp_Click (object sender, EventArgs e)
		{
			ShowHelp ();
		}

		#endregion

		#region Private Members

		/// <summary>
		/// The last loaded or saved unit, used as the baseline for change detection and discarding.
		/// </summary>
		private OrgUnit m_OrgUnit = null;
		/// <summary>
		/// Navigation node that supplied the unit and receives change notifications after a save.
		/// </summary>
		private SubOrgUnitNode m_Plugin = null;

		#endregion

		#region Controls

		protected override void Dispose (bool disposing)
		{
			// Disposing the container also disposes the error provider, which was created inside
			// it.
			if (disposing && (components != null))
			{
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Creates the controls, applies localized layout and text from the resources, and wires
		/// the TextChanged and Click handlers.
		/// </summary>
		private void InitializeComponent ()
		{
			this.components = new System.ComponentModel.Container ();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (SubOrgUnitControl));
			this.textBoxOrgUnitName = new System.Windows.Forms.TextBox ();
			this.label1 = new System.Windows.Forms.Label ();
			this.errorProviderOrgUnitName = new System.Windows.Forms.ErrorProvider (this.components);
			this.textBoxOrgUnitDescription = new System.Windows.Forms.TextBox ();
			this.label2 = new System.Windows.Forms.Label ();
			this.labelInfoTextName = new System.Windows.Forms.Label ();
			this.labelInfoTextCommonOrgUnit = new System.Windows.Forms.Label ();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip ();
			this.toolStripButtonSave = new System.Windows.Forms.ToolStripButton ();
			this.toolStripButtonHelp = new System.Windows.Forms.ToolStripButton ();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderOrgUnitName)).BeginInit ();
			this.toolStrip1.SuspendLayout ();
			this.SuspendLayout ();
			// 
			// textBoxOrgUnitName
			// 
			resources.ApplyResources (this.textBoxOrgUnitName, "textBoxOrgUnitName");
			this.textBoxOrgUnitName.Name = "textBoxOrgUnitName";
			this.textBoxOrgUnitName.TextChanged += new System.EventHandler (this.textBoxOrgUnitName_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources (this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// errorProviderOrgUnitName
			// 
			this.errorProviderOrgUnitName.ContainerControl = this;
			// 
			// textBoxOrgUnitDescription
			// 
			resources.ApplyResources (this.textBoxOrgUnitDescription, "textBoxOrgUnitDescription");
			this.textBoxOrgUnitDescription.Name = "textBoxOrgUnitDescription";
			this.textBoxOrgUnitDescription.TextChanged += new System.EventHandler (this.textBoxOrgUnitDescription_TextChanged);
			// 
			// label2
			// 
			resources.ApplyResources (this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// labelInfoTextName
			// 
			resources.ApplyResources (this.labelInfoTextName, "labelInfoTextName");
			this.labelInfoTextName.BackColor = System.Drawing.SystemColors.Info;
			this.labelInfoTextName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelInfoTextName.Name = "labelInfoTextName";
			// 
			// labelInfoTextCommonOrgUnit
			// 
			resources.ApplyResources (this.labelInfoTextCommonOrgUnit, "labelInfoTextCommonOrgUnit");
			this.labelInfoTextCommonOrgUnit.BackColor = System.Drawing.SystemColors.Info;
			this.labelInfoTextCommonOrgUnit.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelInfoTextCommonOrgUnit.Name = "labelInfoTextCommonOrgUnit";
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange (new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonSave,
            this.toolStripButtonHelp});
			resources.ApplyResources (this.toolStrip1, "toolStrip1");
			this.toolStrip1.Name = "toolStrip1";
			// 
			// toolStripButtonSave
			// 
			this.toolStripButtonSave.Image = global::Mivotor.AdminConsole.UserManager.Properties.Resources.Save_16x16;
			resources.ApplyResources (this.toolStripButtonSave, "toolStripButtonSave");
			this.toolStripButtonSave.Name = "toolStripButtonSave";
			this.toolStripButtonSave.Click += new System.EventHandler (this.toolStripButtonSave_Click);
			// 
			// toolStripButtonHelp
			// 
			this.toolStripButtonHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonHelp.Image = global::Mivotor.AdminConsole.UserManager.Properties.Resources.Help_16x16;
			resources.ApplyResources (this.toolStripButtonHelp, "toolStripButtonHelp");
			this.toolStripButtonHelp.Name = "toolStripButtonHelp";
			this.toolStripButtonHelp.Click += new System.EventHandler (this.toolStripButtonHelp_Click);
			// 
			// SubOrgUnitControl
			// 
			resources.ApplyResources (this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add (this.toolStrip1);
			this.Controls.Add (this.labelInfoTextCommonOrgUnit);
			this.Controls.Add (this.labelInfoTextName);
			this.Controls.Add (this.textBoxOrgUnitDescription);
			this.Controls.Add (this.label2);
			this.Controls.Add (this.textBoxOrgUnitName);
			this.Controls.Add (this.label1);
			this.Name = "SubOrgUnitControl";
			((System.ComponentModel.ISupportInitialize)(this.errorProviderOrgUnitName)).EndInit ();
			this.toolStrip1.ResumeLayout (false);
			this.toolStrip1.PerformLayout ();
			this.ResumeLayout (false);
			this.PerformLayout ();

		}
		private IContainer components;
		private TextBox textBoxOrgUnitName;
		private Label label1;
		private ErrorProvider errorProviderOrgUnitName;
		private TextBox textBoxOrgUnitDescription;
		private Label label2;
		private Label labelInfoTextName;
		private Label labelInfoTextCommonOrgUnit;
		private ToolStrip toolStrip1;
		private ToolStripButton toolStripButtonSave;
		private ToolStripButton toolStripButtonHelp;
		#endregion
	}
}
