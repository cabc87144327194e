namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	partial class TemplateSelectionControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateSelectionControl));
			this.panelSource = new System.Windows.Forms.Panel();
			this.separatorLine = new Mivotor.Common.Controls.SeparatorLine();
			this.comboBoxTemplates = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
			this.labelTemplateCategory = new System.Windows.Forms.Label();
			this.panelSource.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxTemplates)).BeginInit();
			this.SuspendLayout();
			// 
			// panelSource
			// 
			this.panelSource.Controls.Add(this.separatorLine);
			this.panelSource.Controls.Add(this.comboBoxTemplates);
			this.panelSource.Controls.Add(this.labelTemplateCategory);
			resources.ApplyResources(this.panelSource, "panelSource");
			this.panelSource.Name = "panelSource";
			// 
			// separatorLine
			// 
			resources.ApplyResources(this.separatorLine, "separatorLine");
			this.separatorLine.BackColor = System.Drawing.Color.Transparent;
			this.separatorLine.Image = null;
			this.separatorLine.LineColor = System.Drawing.Color.LightGray;
			this.separatorLine.Name = "separatorLine";
			this.separatorLine.TabStop = false;
			// 
			// comboBoxTemplates
			// 
			resources.ApplyResources(this.comboBoxTemplates, "comboBoxTemplates");
			this.comboBoxTemplates.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
			this.comboBoxTemplates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTemplates.MetroColor = System.Drawing.Color.FromArgb(17, 158, 218);
			this.comboBoxTemplates.Name = "comboBoxTemplates";
			this.comboBoxTemplates.Office2007ColorTheme = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
			this.comboBoxTemplates.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
			this.comboBoxTemplates.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
			// 
			// labelTemplateCategory
			// 
			resources.ApplyResources(this.labelTemplateCategory, "labelTemplateCategory");
			this.labelTemplateCategory.Name = "labelTemplateCategory";
			// 
			// TemplateSelectionControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelSource);
			this.Name = "TemplateSelectionControl";
			this.panelSource.ResumeLayout(false);
			this.panelSource.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxTemplates)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Panel panelSource;
		private Mivotor.Common.Controls.SeparatorLine separatorLine;
		private Syncfusion.Windows.Forms.Tools.ComboBoxAdv comboBoxTemplates;
		private System.Windows.Forms.Label labelTemplateCategory;
	}
}
