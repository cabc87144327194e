using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.OrgUnits {

	/// <summary>
	/// Dialog for showing mountable org units.
	/// </summary>
	public class MountOrgUnitSelectionDialog : Form {
		/// <summary>
		/// Private copy of the assigned sequence, so later changes to the caller's collection do
		/// not reach the combo box.
		/// </summary>
		private List<MountOrgUnitContext> m_UnmountedOrgUnits;
		private System.ComponentModel.IContainer components;
		private ComboBox comboBoxMountableOrgUnits;
		private Label label1;
		private Button buttonMount;
		private Button buttonCancel;

		/// <summary>
		/// Initializes a new instance of the MountOrgUnitSelectionDialog
		/// class.
		/// </summary>
		public MountOrgUnitSelectionDialog() {
			InitializeComponent();
		}

		/// <summary>
		/// Gets or sets a collection containing all umounted org units that can
		/// be selected in the combobox.
		/// </summary>
		public IEnumerable<MountOrgUnitContext> UnmountedOrgUnits {
			get {
				// Never returns null; with nothing assigned, an empty list is created and kept.
				if (m_UnmountedOrgUnits == null)
					m_UnmountedOrgUnits = new List<MountOrgUnitContext>();
				return m_UnmountedOrgUnits;
			}
			set {
				// Null clears the combo box; otherwise the sequence is copied and the combo box
				// rebuilt.
				m_UnmountedOrgUnits = value == null ? null : new List<MountOrgUnitContext>(value);
				FillComboBox();
			}
		}

		/// <summary>
		/// Gets the selected org unit from combo box
		/// </summary>
		public MountOrgUnitContext SelectedOrgUnit {
			get {
				ComboItem item = comboBoxMountableOrgUnits.SelectedItem as ComboItem;
				if (item == null)
					return null;
				return item.Context;
			}
		}

		/// <summary>
		/// Fills combobox with items from umounted org units list
		/// </summary>
		private void FillComboBox() {
			comboBoxMountableOrgUnits.Items.Clear();
			if (m_UnmountedOrgUnits == null)
				return;

			foreach (MountOrgUnitContext context in m_UnmountedOrgUnits) {
				ComboItem item = new ComboItem(context);
				comboBoxMountableOrgUnits.Items.Add(item);
			}
			// Preselects the first entry so Mount works without a choice; an empty list leaves
			// nothing selected.
			if (comboBoxMountableOrgUnits.Items.Count > 0)
				comboBoxMountableOrgUnits.SelectedIndex = 0;
		}

		/// <summary>
		/// Occurs when user clicks the mount button
		/// </summary>
		/// <param name="sender">Not used</param>
		/// <param name="e">Not used</param>
		private void buttonMount_Click(object sender, EventArgs e) {
			// With nothing selected the dialog stays open.
			if (this.SelectedOrgUnit == null)
				return;
			this.DialogResult = DialogResult.OK;
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MountOrgUnitSelectionDialog));
			this.comboBoxMountableOrgUnits = new ComboBox();
			this.label1 = new Label();
			this.buttonMount = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// 
			// comboBoxMountableOrgUnits
			// 
			resources.ApplyResources(this.comboBoxMountableOrgUnits, "comboBoxMountableOrgUnits");
			this.comboBoxMountableOrgUnits.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxMountableOrgUnits.FormattingEnabled = true;
			this.comboBoxMountableOrgUnits.Name = "comboBoxMountableOrgUnits";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// buttonMount
			// 
			resources.ApplyResources(this.buttonMount, "buttonMount");
			this.buttonMount.Name = "buttonMount";
			this.buttonMount.UseVisualStyleBackColor = true;
			this.buttonMount.Click += new EventHandler(this.buttonMount_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// MountOrgUnitSelectionDialog
			// 
			this.AcceptButton = this.buttonMount;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonMount);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBoxMountableOrgUnits);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MountOrgUnitSelectionDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Item shown in the combobox for a mountable org unit.
		/// </summary>
		private class ComboItem {
			public ComboItem(MountOrgUnitContext ctx) {
				Context = ctx;
			}

			public MountOrgUnitContext Context { get; set; }

			public override string ToString() {
				// Entries missing the context, its mount info or its org unit show as blank text.
				if (Context == null || Context.MountInfo == null || Context.MountInfo.OrgUnit == null)
					return String.Empty;
				if (String.IsNullOrEmpty(Context.MountInfo.DirectoryName))
					return Context.OrgUnitName;
				// Example: name "Lab A" with directory "LabA" shows "Lab A (LabA)".
				return Context.OrgUnitName + " (" + Context.MountInfo.DirectoryName + ")";
			}
		}

	}
}
