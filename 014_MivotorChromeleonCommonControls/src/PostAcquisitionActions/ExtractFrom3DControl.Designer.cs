namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
	partial class ExtractFrom3DControl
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtractFrom3DControl));
			this.m_LabelBandwidthUnit = new System.Windows.Forms.Label();
			this.m_LabelWavelengthUnit = new System.Windows.Forms.Label();
			this.m_SpectralFieldNameControl = new SpectralFieldNameControl();
			this.m_chkInterpolation = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			this.m_nudBandwidth = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
			this.label4 = new System.Windows.Forms.Label();
			this.m_nudWavelength = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
			this.m_tbResultChannel = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_chkInterpolation)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_nudBandwidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_nudWavelength)).BeginInit();
			this.SuspendLayout();
			// 
			// m_LabelBandwidthUnit
			// 
			resources.ApplyResources(this.m_LabelBandwidthUnit, "m_LabelBandwidthUnit");
			this.m_LabelBandwidthUnit.Name = "m_LabelBandwidthUnit";
			// 
			// m_LabelWavelengthUnit
			// 
			resources.ApplyResources(this.m_LabelWavelengthUnit, "m_LabelWavelengthUnit");
			this.m_LabelWavelengthUnit.Name = "m_LabelWavelengthUnit";
			// 
			// m_SpectralFieldNameControl
			// 
			resources.ApplyResources(this.m_SpectralFieldNameControl, "m_SpectralFieldNameControl");
			this.m_SpectralFieldNameControl.Injection = null;
			this.m_SpectralFieldNameControl.IsManualStep = false;
			this.m_SpectralFieldNameControl.Name = "m_SpectralFieldNameControl";
			this.m_SpectralFieldNameControl.OriginalSpectralFieldName = "";
			this.m_SpectralFieldNameControl.SpectralFieldNameChanged += new System.EventHandler(this.OnSpectralFieldNameChanged);
			// 
			// m_chkInterpolation
			// 
			resources.ApplyResources(this.m_chkInterpolation, "m_chkInterpolation");
			this.m_chkInterpolation.MetroColor = System.Drawing.Color.Empty;
			this.m_chkInterpolation.Name = "m_chkInterpolation";
			this.m_chkInterpolation.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
			this.m_chkInterpolation.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
			this.m_chkInterpolation.ThemesEnabled = false;
			this.m_chkInterpolation.CheckStateChanged += new System.EventHandler(this.OnUseInterpolationChanged);
			// 
			// m_nudBandwidth
			// 
			this.m_nudBandwidth.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.m_nudBandwidth.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
			this.m_nudBandwidth.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
			resources.ApplyResources(this.m_nudBandwidth, "m_nudBandwidth");
			this.m_nudBandwidth.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.m_nudBandwidth.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
			this.m_nudBandwidth.Name = "m_nudBandwidth";
			this.m_nudBandwidth.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2007;
			this.m_nudBandwidth.ValueChanged += new System.EventHandler(this.OnBandwidthValueChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// m_nudWavelength
			// 
			this.m_nudWavelength.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.m_nudWavelength.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
			this.m_nudWavelength.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
			resources.ApplyResources(this.m_nudWavelength, "m_nudWavelength");
			this.m_nudWavelength.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.m_nudWavelength.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
			this.m_nudWavelength.Name = "m_nudWavelength";
			this.m_nudWavelength.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2007;
			this.m_nudWavelength.ValueChanged += new System.EventHandler(this.OnWavelengthValueChanged);
			// 
			// m_tbResultChannel
			// 
			resources.ApplyResources(this.m_tbResultChannel, "m_tbResultChannel");
			this.m_tbResultChannel.Name = "m_tbResultChannel";
			this.m_tbResultChannel.TextChanged += new System.EventHandler(this.OnResultChannelNameChanged);
			this.m_tbResultChannel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnResultChannelKeyPress);
			this.m_tbResultChannel.Validating += new System.ComponentModel.CancelEventHandler(this.OnResultChannelNameValidating);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// ExtractFrom3DControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_LabelBandwidthUnit);
			this.Controls.Add(this.m_LabelWavelengthUnit);
			this.Controls.Add(this.m_SpectralFieldNameControl);
			this.Controls.Add(this.m_chkInterpolation);
			this.Controls.Add(this.m_nudBandwidth);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.m_nudWavelength);
			this.Controls.Add(this.m_tbResultChannel);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "ExtractFrom3DControl";
			((System.ComponentModel.ISupportInitialize)(this.m_chkInterpolation)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_nudBandwidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_nudWavelength)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.TextBox m_tbResultChannel;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_nudWavelength;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_chkInterpolation;
		private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_nudBandwidth;
		private System.Windows.Forms.Label label4;
		private SpectralFieldNameControl m_SpectralFieldNameControl;
		private System.Windows.Forms.Label m_LabelWavelengthUnit;
		private System.Windows.Forms.Label m_LabelBandwidthUnit;
	}
}
