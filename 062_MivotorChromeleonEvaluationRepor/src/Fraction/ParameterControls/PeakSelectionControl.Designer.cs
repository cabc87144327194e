namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction.ParameterControls
{
	partial class PeakSelectionControl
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PeakSelectionControl));
			this.m_ChannelGroupBox = new System.Windows.Forms.GroupBox();
			this.m_ChannelComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
			this.m_PeakGroupBox = new System.Windows.Forms.GroupBox();
			this.m_GreatestComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
			this.m_GreatestRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
			this.m_ClosestRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
			this.m_PeakDescriptionLabel = new System.Windows.Forms.Label();
			this.m_ChannelGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ChannelComboBox)).BeginInit();
			this.m_PeakGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_GreatestComboBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_GreatestRadioButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ClosestRadioButton)).BeginInit();
			this.SuspendLayout();
			// 
			// m_ChannelGroupBox
			// 
			resources.ApplyResources(this.m_ChannelGroupBox, "m_ChannelGroupBox");
			this.m_ChannelGroupBox.Controls.Add(this.m_ChannelComboBox);
			this.m_ChannelGroupBox.Name = "m_ChannelGroupBox";
			this.m_ChannelGroupBox.TabStop = false;
			// 
			// m_ChannelComboBox
			// 
			this.m_ChannelComboBox.AllowNewText = false;
			resources.ApplyResources(this.m_ChannelComboBox, "m_ChannelComboBox");
			this.m_ChannelComboBox.AutoComplete = false;
			this.m_ChannelComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.m_ChannelComboBox.DisplayMember = "DisplayValue";
			this.m_ChannelComboBox.Name = "m_ChannelComboBox";
			this.m_ChannelComboBox.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			this.m_ChannelComboBox.Style = ((Syncfusion.Windows.Forms.VisualStyle)(4));
			this.m_ChannelComboBox.Validated += new System.EventHandler(this.OnChannelComboBoxValidated);
			// 
			// m_PeakGroupBox
			// 
			resources.ApplyResources(this.m_PeakGroupBox, "m_PeakGroupBox");
			this.m_PeakGroupBox.Controls.Add(this.m_GreatestComboBox);
			this.m_PeakGroupBox.Controls.Add(this.m_GreatestRadioButton);
			this.m_PeakGroupBox.Controls.Add(this.m_ClosestRadioButton);
			this.m_PeakGroupBox.Controls.Add(this.m_PeakDescriptionLabel);
			this.m_PeakGroupBox.Name = "m_PeakGroupBox";
			this.m_PeakGroupBox.TabStop = false;
			// 
			// m_GreatestComboBox
			// 
			this.m_GreatestComboBox.AllowNewText = false;
			resources.ApplyResources(this.m_GreatestComboBox, "m_GreatestComboBox");
			this.m_GreatestComboBox.AutoComplete = false;
			this.m_GreatestComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.m_GreatestComboBox.DisplayMember = "DisplayValue";
			this.m_GreatestComboBox.Name = "m_GreatestComboBox";
			this.m_GreatestComboBox.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			this.m_GreatestComboBox.Style = ((Syncfusion.Windows.Forms.VisualStyle)(4));
			this.m_GreatestComboBox.Validated += new System.EventHandler(this.OnGreatestComboBoxValidated);
			// 
			// m_GreatestRadioButton
			// 
			resources.ApplyResources(this.m_GreatestRadioButton, "m_GreatestRadioButton");
			this.m_GreatestRadioButton.MetroColor = System.Drawing.Color.Empty;
			this.m_GreatestRadioButton.Name = "m_GreatestRadioButton";
			this.m_GreatestRadioButton.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			this.m_GreatestRadioButton.Style = ((Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle)(1));
			this.m_GreatestRadioButton.ThemesEnabled = false;
			this.m_GreatestRadioButton.CheckChanged += new System.EventHandler(this.OnPeakRadioButtonCheckChanged);
			// 
			// m_ClosestRadioButton
			// 
			resources.ApplyResources(this.m_ClosestRadioButton, "m_ClosestRadioButton");
			this.m_ClosestRadioButton.MetroColor = System.Drawing.Color.Empty;
			this.m_ClosestRadioButton.Name = "m_ClosestRadioButton";
			this.m_ClosestRadioButton.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			this.m_ClosestRadioButton.Style = ((Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle)(1));
			this.m_ClosestRadioButton.ThemesEnabled = false;
			this.m_ClosestRadioButton.CheckChanged += new System.EventHandler(this.OnPeakRadioButtonCheckChanged);
			// 
			// m_PeakDescriptionLabel
			// 
			resources.ApplyResources(this.m_PeakDescriptionLabel, "m_PeakDescriptionLabel");
			this.m_PeakDescriptionLabel.Name = "m_PeakDescriptionLabel";
			// 
			// PeakSelectionControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_PeakGroupBox);
			this.Controls.Add(this.m_ChannelGroupBox);
			this.MinimumSize = new System.Drawing.Size(400, 155);
			this.Name = "PeakSelectionControl";
			this.m_ChannelGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_ChannelComboBox)).EndInit();
			this.m_PeakGroupBox.ResumeLayout(false);
			this.m_PeakGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_GreatestComboBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_GreatestRadioButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ClosestRadioButton)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.GroupBox m_ChannelGroupBox;
		private System.Windows.Forms.GroupBox m_PeakGroupBox;
		private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_GreatestComboBox;
		private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_GreatestRadioButton;
		private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ChannelComboBox;
		protected Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_ClosestRadioButton;
		protected System.Windows.Forms.Label m_PeakDescriptionLabel;
	}
}
