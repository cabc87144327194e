namespace Mivotor.BackupRestore.UI.UserControls
{
	partial class ExceptionDetails
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExceptionDetails));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnDetails = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.m_ErrorIcon = new System.Windows.Forms.PictureBox();
			this.lblShortErrorMessage = new System.Windows.Forms.Label();
			this.panelErrorDetails = new System.Windows.Forms.Panel();
			this.errorMessage = new System.Windows.Forms.TextBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.btnCopy = new System.Windows.Forms.Button();
			this.tableLayoutPanel1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorIcon)).BeginInit();
			this.panelErrorDetails.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.panelErrorDetails, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.panel3, 0, 2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.Add(this.btnDetails);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// btnDetails
			// 
			resources.ApplyResources(this.btnDetails, "btnDetails");
			this.btnDetails.Name = "btnDetails";
			this.btnDetails.UseVisualStyleBackColor = true;
			this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.m_ErrorIcon);
			this.panel2.Controls.Add(this.lblShortErrorMessage);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// m_ErrorIcon
			// 
			resources.ApplyResources(this.m_ErrorIcon, "m_ErrorIcon");
			this.m_ErrorIcon.Name = "m_ErrorIcon";
			this.m_ErrorIcon.TabStop = false;
			// 
			// lblShortErrorMessage
			// 
			resources.ApplyResources(this.lblShortErrorMessage, "lblShortErrorMessage");
			this.lblShortErrorMessage.Name = "lblShortErrorMessage";
			// 
			// panelErrorDetails
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.panelErrorDetails, 2);
			this.panelErrorDetails.Controls.Add(this.errorMessage);
			resources.ApplyResources(this.panelErrorDetails, "panelErrorDetails");
			this.panelErrorDetails.Name = "panelErrorDetails";
			// 
			// errorMessage
			// 
			resources.ApplyResources(this.errorMessage, "errorMessage");
			this.errorMessage.Name = "errorMessage";
			// 
			// panel3
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.panel3, 2);
			this.panel3.Controls.Add(this.btnCopy);
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// btnCopy
			// 
			resources.ApplyResources(this.btnCopy, "btnCopy");
			this.btnCopy.Name = "btnCopy";
			this.btnCopy.UseVisualStyleBackColor = true;
			this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
			// 
			// ExceptionDetails
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "ExceptionDetails";
			this.Load += new System.EventHandler(this.ErrorDetails_Load);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorIcon)).EndInit();
			this.panelErrorDetails.ResumeLayout(false);
			this.panelErrorDetails.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnDetails;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label lblShortErrorMessage;
		private System.Windows.Forms.Panel panelErrorDetails;
		private System.Windows.Forms.TextBox errorMessage;
		private System.Windows.Forms.Button btnCopy;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.PictureBox m_ErrorIcon;
	}
}
