namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Injection
{
	partial class SelectChromatogramParameterEditorControl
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectChromatogramParameterEditorControl));
			this.m_ChannelComboBox = new Mivotor.Common.Controls.SpecialCaseComboBox();
			this.m_ComponentComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
			this.m_SeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
			this.m_ComponentSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
			((System.ComponentModel.ISupportInitialize)(this.m_ChannelComboBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ComponentComboBox)).BeginInit();
			this.SuspendLayout();
			// 
			// m_ChannelComboBox
			// 
			resources.ApplyResources(this.m_ChannelComboBox, "m_ChannelComboBox");
			this.m_ChannelComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.m_ChannelComboBox.Name = "m_ChannelComboBox";
			this.m_ChannelComboBox.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			this.m_ChannelComboBox.Style = ((Syncfusion.Windows.Forms.VisualStyle)(4));
			this.m_ChannelComboBox.TextValue = null;
			this.m_ChannelComboBox.TrimLeadingWhitespace = true;
			this.m_ChannelComboBox.TrimTrailingWhitespace = true;
			// 
			// m_ComponentComboBox
			// 
			resources.ApplyResources(this.m_ComponentComboBox, "m_ComponentComboBox");
			this.m_ComponentComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.m_ComponentComboBox.Name = "m_ComponentComboBox";
			this.m_ComponentComboBox.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			this.m_ComponentComboBox.Style = ((Syncfusion.Windows.Forms.VisualStyle)(4));
			// 
			// m_SeparatorLine
			// 
			this.m_SeparatorLine.BackColor = System.Drawing.Color.Transparent;
			this.m_SeparatorLine.Image = null;
			this.m_SeparatorLine.LineColor = System.Drawing.Color.LightGray;
			resources.ApplyResources(this.m_SeparatorLine, "m_SeparatorLine");
			this.m_SeparatorLine.Name = "m_SeparatorLine";
			this.m_SeparatorLine.TabStop = false;
			// 
			// m_ComponentSeparatorLine
			// 
			this.m_ComponentSeparatorLine.BackColor = System.Drawing.Color.Transparent;
			this.m_ComponentSeparatorLine.Image = null;
			this.m_ComponentSeparatorLine.LineColor = System.Drawing.Color.LightGray;
			resources.ApplyResources(this.m_ComponentSeparatorLine, "m_ComponentSeparatorLine");
			this.m_ComponentSeparatorLine.Name = "m_ComponentSeparatorLine";
			this.m_ComponentSeparatorLine.TabStop = false;
			// 
			// SelectChromatogramParameterEditorControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_ComponentSeparatorLine);
			this.Controls.Add(this.m_SeparatorLine);
			this.Controls.Add(this.m_ComponentComboBox);
			this.Controls.Add(this.m_ChannelComboBox);
			this.Name = "SelectChromatogramParameterEditorControl";
			((System.ComponentModel.ISupportInitialize)(this.m_ChannelComboBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ComponentComboBox)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private Mivotor.Common.Controls.SpecialCaseComboBox m_ChannelComboBox;
		private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComponentComboBox;
		private Mivotor.Common.Controls.SeparatorLine m_SeparatorLine;
		private Mivotor.Common.Controls.SeparatorLine m_ComponentSeparatorLine;
	}
}
