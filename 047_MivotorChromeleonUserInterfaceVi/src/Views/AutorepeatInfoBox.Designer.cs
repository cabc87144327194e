namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	partial class AutorepeatInfoBox
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutorepeatInfoBox));
			this.pictureBoxInfoIcon = new System.Windows.Forms.PictureBox();
			this.labelInfoText = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxInfoIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBoxInfoIcon
			// 
			this.pictureBoxInfoIcon.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Info_16x16;
			resources.ApplyResources(this.pictureBoxInfoIcon, "pictureBoxInfoIcon");
			this.pictureBoxInfoIcon.Name = "pictureBoxInfoIcon";
			this.pictureBoxInfoIcon.TabStop = false;
			// 
			// labelInfoText
			// 
			resources.ApplyResources(this.labelInfoText, "labelInfoText");
			this.labelInfoText.Name = "labelInfoText";
			// 
			// AutorepeatInfoBox
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.labelInfoText);
			this.Controls.Add(this.pictureBoxInfoIcon);
			this.Name = "AutorepeatInfoBox";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxInfoIcon)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.PictureBox pictureBoxInfoIcon;
		private System.Windows.Forms.Label labelInfoText;
	}
}
