namespace Mivotor.BackupRestore.UI
{
	partial class RestoreProcedureForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestoreProcedureForm));
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblDateCreated = new System.Windows.Forms.Label();
			this.m_NamePanel = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.m_ProcedureName = new System.Windows.Forms.Label();
			this.grDestination = new System.Windows.Forms.GroupBox();
			this.m_OriginalLocation = new System.Windows.Forms.TextBox();
			this.m_DataVaultPickerControl = new Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker.DataVaultPicker.DataVaultPickerControl();
			this.rbOther = new System.Windows.Forms.RadioButton();
			this.rbOriginalLocation = new System.Windows.Forms.RadioButton();
			this.buttonRestore = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.m_Comment = new System.Windows.Forms.TextBox();
			this.m_TotalFileSize = new System.Windows.Forms.Label();
			this.lblDateCreatedValue = new System.Windows.Forms.Label();
			this.m_TotalFileSizeValue = new System.Windows.Forms.Label();
			this.labelTags = new System.Windows.Forms.Label();
			this.m_ComboBoxTags = new Mivotor.Common.Controls.CheckedComboBox();
			this.m_NamePanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.grDestination.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblDescription
			// 
			resources.ApplyResources(this.lblDescription, "lblDescription");
			this.lblDescription.Name = "lblDescription";
			// 
			// lblDateCreated
			// 
			resources.ApplyResources(this.lblDateCreated, "lblDateCreated");
			this.lblDateCreated.Name = "lblDateCreated";
			// 
			// m_NamePanel
			// 
			this.m_NamePanel.Controls.Add(this.pictureBox1);
			this.m_NamePanel.Controls.Add(this.m_ProcedureName);
			resources.ApplyResources(this.m_NamePanel, "m_NamePanel");
			this.m_NamePanel.Name = "m_NamePanel";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::Mivotor.BackupRestore.UI.Properties.Resources.Procedure_16x16;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// m_ProcedureName
			// 
			resources.ApplyResources(this.m_ProcedureName, "m_ProcedureName");
			this.m_ProcedureName.Name = "m_ProcedureName";
			this.m_ProcedureName.UseMnemonic = false;
			// 
			// grDestination
			// 
			resources.ApplyResources(this.grDestination, "grDestination");
			this.grDestination.Controls.Add(this.m_OriginalLocation);
			this.grDestination.Controls.Add(this.m_DataVaultPickerControl);
			this.grDestination.Controls.Add(this.rbOther);
			this.grDestination.Controls.Add(this.rbOriginalLocation);
			this.grDestination.Name = "grDestination";
			this.grDestination.TabStop = false;
			// 
			// m_OriginalLocation
			// 
			resources.ApplyResources(this.m_OriginalLocation, "m_OriginalLocation");
			this.m_OriginalLocation.Name = "m_OriginalLocation";
			this.m_OriginalLocation.ReadOnly = true;
			// 
			// m_DataVaultPickerControl
			// 
			resources.ApplyResources(this.m_DataVaultPickerControl, "m_DataVaultPickerControl");
			this.m_DataVaultPickerControl.BackColor = System.Drawing.SystemColors.Control;
			this.m_DataVaultPickerControl.MaximumDropDownItems = 8;
			this.m_DataVaultPickerControl.Name = "m_DataVaultPickerControl";
			this.m_DataVaultPickerControl.ShowCm6DataSources = false;
			this.m_DataVaultPickerControl.ShowControllerVaults = false;
			this.m_DataVaultPickerControl.ShowFavoriteFilter = false;
			this.m_DataVaultPickerControl.ShowLockedDataSources = true;
			// 
			// rbOther
			// 
			resources.ApplyResources(this.rbOther, "rbOther");
			this.rbOther.Name = "rbOther";
			this.rbOther.UseVisualStyleBackColor = true;
			this.rbOther.CheckedChanged += new System.EventHandler(this.OnRbOtherCheckedChanged);
			// 
			// rbOriginalLocation
			// 
			resources.ApplyResources(this.rbOriginalLocation, "rbOriginalLocation");
			this.rbOriginalLocation.Checked = true;
			this.rbOriginalLocation.Name = "rbOriginalLocation";
			this.rbOriginalLocation.TabStop = true;
			this.rbOriginalLocation.UseVisualStyleBackColor = true;
			this.rbOriginalLocation.CheckedChanged += new System.EventHandler(this.OnRbOriginalLocationCheckedChanged);
			// 
			// buttonRestore
			// 
			resources.ApplyResources(this.buttonRestore, "buttonRestore");
			this.buttonRestore.Name = "buttonRestore";
			this.buttonRestore.UseVisualStyleBackColor = true;
			this.buttonRestore.Click += new System.EventHandler(this.OnButtonRestoreClick);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// m_Comment
			// 
			resources.ApplyResources(this.m_Comment, "m_Comment");
			this.m_Comment.Name = "m_Comment";
			this.m_Comment.ReadOnly = true;
			// 
			// m_TotalFileSize
			// 
			resources.ApplyResources(this.m_TotalFileSize, "m_TotalFileSize");
			this.m_TotalFileSize.Name = "m_TotalFileSize";
			// 
			// lblDateCreatedValue
			// 
			resources.ApplyResources(this.lblDateCreatedValue, "lblDateCreatedValue");
			this.lblDateCreatedValue.Name = "lblDateCreatedValue";
			// 
			// m_TotalFileSizeValue
			// 
			resources.ApplyResources(this.m_TotalFileSizeValue, "m_TotalFileSizeValue");
			this.m_TotalFileSizeValue.Name = "m_TotalFileSizeValue";
			// 
			// labelTags
			// 
			resources.ApplyResources(this.labelTags, "labelTags");
			this.labelTags.Name = "labelTags";
			// 
			// m_ComboBoxTags
			// 
			this.m_ComboBoxTags.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxTags, "m_ComboBoxTags");
			this.m_ComboBoxTags.Name = "m_ComboBoxTags";
			// 
			// RestoreProcedureForm
			// 
			this.AcceptButton = this.buttonRestore;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.m_ComboBoxTags);
			this.Controls.Add(this.labelTags);
			this.Controls.Add(this.m_TotalFileSizeValue);
			this.Controls.Add(this.lblDateCreatedValue);
			this.Controls.Add(this.grDestination);
			this.Controls.Add(this.m_Comment);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.buttonRestore);
			this.Controls.Add(this.m_NamePanel);
			this.Controls.Add(this.m_TotalFileSize);
			this.Controls.Add(this.lblDateCreated);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RestoreProcedureForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnRestoreProcedureFormHelpButtonClicked);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnRestoreProcedureFormClosing);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnRestoreProcedureFormHelpRequested);
			this.m_NamePanel.ResumeLayout(false);
			this.m_NamePanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.grDestination.ResumeLayout(false);
			this.grDestination.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.Label lblDateCreated;
		private System.Windows.Forms.Button buttonRestore;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.GroupBox grDestination;
		private System.Windows.Forms.RadioButton rbOther;
		private System.Windows.Forms.RadioButton rbOriginalLocation;
		private System.Windows.Forms.Panel m_NamePanel;
		private Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker.DataVaultPicker.DataVaultPickerControl m_DataVaultPickerControl;
		private System.Windows.Forms.Label m_TotalFileSize;
		private System.Windows.Forms.Label m_ProcedureName;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.TextBox m_Comment;
		private System.Windows.Forms.TextBox m_OriginalLocation;
		private System.Windows.Forms.Label lblDateCreatedValue;
		private System.Windows.Forms.Label m_TotalFileSizeValue;
		private System.Windows.Forms.Label labelTags;
		private Mivotor.Common.Controls.CheckedComboBox m_ComboBoxTags;
	}
}
