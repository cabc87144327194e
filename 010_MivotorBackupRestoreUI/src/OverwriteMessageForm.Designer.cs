namespace Mivotor.BackupRestore.UI
{
	internal partial class OverwriteMessageForm
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.CheckBox chkBoxApplyToAll;
		private System.Windows.Forms.Label labelOverwriteItem;
		private System.Windows.Forms.Button btnOverwrite;
		private System.Windows.Forms.Button btnSkip;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label labelOverwriteQuestion;
		private System.Windows.Forms.Label labelItemLocation;
		private System.Windows.Forms.TextBox txtLocation;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OverwriteMessageForm));
			this.labelOverwriteItem = new System.Windows.Forms.Label();
			this.labelOverwriteQuestion = new System.Windows.Forms.Label();
			this.chkBoxApplyToAll = new System.Windows.Forms.CheckBox();
			this.btnOverwrite = new System.Windows.Forms.Button();
			this.btnSkip = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.labelItemLocation = new System.Windows.Forms.Label();
			this.txtLocation = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// labelOverwriteItem
			// 
			this.labelOverwriteItem.AutoEllipsis = true;
			resources.ApplyResources(this.labelOverwriteItem, "labelOverwriteItem");
			this.labelOverwriteItem.Name = "labelOverwriteItem";
			// 
			// labelOverwriteQuestion
			// 
			resources.ApplyResources(this.labelOverwriteQuestion, "labelOverwriteQuestion");
			this.labelOverwriteQuestion.Name = "labelOverwriteQuestion";
			// 
			// chkBoxApplyToAll
			// 
			resources.ApplyResources(this.chkBoxApplyToAll, "chkBoxApplyToAll");
			this.chkBoxApplyToAll.Name = "chkBoxApplyToAll";
			this.chkBoxApplyToAll.UseVisualStyleBackColor = true;
			// 
			// btnOverwrite
			// 
			resources.ApplyResources(this.btnOverwrite, "btnOverwrite");
			this.btnOverwrite.Name = "btnOverwrite";
			this.btnOverwrite.UseVisualStyleBackColor = true;
			this.btnOverwrite.Click += new System.EventHandler(this.OnBtnYesClick);
			// 
			// btnSkip
			// 
			resources.ApplyResources(this.btnSkip, "btnSkip");
			this.btnSkip.Name = "btnSkip";
			this.btnSkip.UseVisualStyleBackColor = true;
			this.btnSkip.Click += new System.EventHandler(this.OnBtnNoClick);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.OnBtnCancelClick);
			// 
			// labelItemLocation
			// 
			this.labelItemLocation.AutoEllipsis = true;
			resources.ApplyResources(this.labelItemLocation, "labelItemLocation");
			this.labelItemLocation.Name = "labelItemLocation";
			// 
			// txtLocation
			// 
			resources.ApplyResources(this.txtLocation, "txtLocation");
			this.txtLocation.BackColor = System.Drawing.SystemColors.Control;
			this.txtLocation.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtLocation.Name = "txtLocation";
			this.txtLocation.ReadOnly = true;
			this.txtLocation.TabStop = false;
			// 
			// OverwriteMessageForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.txtLocation);
			this.Controls.Add(this.labelOverwriteItem);
			this.Controls.Add(this.labelItemLocation);
			this.Controls.Add(this.labelOverwriteQuestion);
			this.Controls.Add(this.chkBoxApplyToAll);
			this.Controls.Add(this.btnOverwrite);
			this.Controls.Add(this.btnSkip);
			this.Controls.Add(this.btnCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OverwriteMessageForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.OnOverwriteMessageFormLoad);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
