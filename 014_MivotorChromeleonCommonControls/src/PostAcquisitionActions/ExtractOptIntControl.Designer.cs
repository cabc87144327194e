namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
	partial class ExtractOptIntControl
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtractOptIntControl));
			Mivotor.Chromeleon.Common.DataTypes.StringValue stringValue1 = new Mivotor.Chromeleon.Common.DataTypes.StringValue();
			Mivotor.Chromeleon.Common.DataTypes.TypeString typeString1 = new Mivotor.Chromeleon.Common.DataTypes.TypeString();
			Mivotor.Chromeleon.Common.DataTypes.StringFormatInfo stringFormatInfo1 = new Mivotor.Chromeleon.Common.DataTypes.StringFormatInfo();
			this.m_LabelBandwidthUnit = new System.Windows.Forms.Label();
			this.m_OriginalChannelControl = new OriginalChannelControl();
			this.m_SpectralFieldNameControl = new SpectralFieldNameControl();
			this.label5 = new System.Windows.Forms.Label();
			this.m_nudBandwidth = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
			this.label3 = new System.Windows.Forms.Label();
			this.m_tbResultChannel = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_nudBandwidth)).BeginInit();
			this.SuspendLayout();
			// 
			// m_LabelBandwidthUnit
			// 
			resources.ApplyResources(this.m_LabelBandwidthUnit, "m_LabelBandwidthUnit");
			this.m_LabelBandwidthUnit.Name = "m_LabelBandwidthUnit";
			// 
			// m_OriginalChannelControl
			// 
			resources.ApplyResources(this.m_OriginalChannelControl, "m_OriginalChannelControl");
			this.m_OriginalChannelControl.IsManualStep = false;
			this.m_OriginalChannelControl.Name = "m_OriginalChannelControl";
			stringValue1.BindingValue = "";
			typeString1.AllowEmptyString = true;
			typeString1.AllowNullValue = false;
			typeString1.Default = "";
			typeString1.IsValueReadOnly = true;
			typeString1.MaxLength = 255;
			stringValue1.ChromeleonType = typeString1;
			stringFormatInfo1.CultureInvariant = false;
			stringFormatInfo1.UseNames = true;
			stringValue1.DefaultFormatInfo = stringFormatInfo1;
			stringValue1.UncheckedValue = "";
			stringValue1.Value = "";
			this.m_OriginalChannelControl.OriginalChannel = stringValue1;
			this.m_OriginalChannelControl.OriginalChannelNameChanged += new System.EventHandler(this.OnOriginalChannelNameChanged);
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
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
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
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// m_tbResultChannel
			// 
			resources.ApplyResources(this.m_tbResultChannel, "m_tbResultChannel");
			this.m_tbResultChannel.Name = "m_tbResultChannel";
			this.m_tbResultChannel.TextChanged += new System.EventHandler(this.OnResultChannelNameChanged);
			this.m_tbResultChannel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnResultChannelKeyPress);
			this.m_tbResultChannel.Validating += new System.ComponentModel.CancelEventHandler(this.OnResultChannelNameValidating);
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
			// ExtractOptIntControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_LabelBandwidthUnit);
			this.Controls.Add(this.m_OriginalChannelControl);
			this.Controls.Add(this.m_SpectralFieldNameControl);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.m_nudBandwidth);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.m_tbResultChannel);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "ExtractOptIntControl";
			((System.ComponentModel.ISupportInitialize)(this.m_nudBandwidth)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox m_tbResultChannel;
		private System.Windows.Forms.Label label3;
		private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_nudBandwidth;
		private SpectralFieldNameControl m_SpectralFieldNameControl;
		private System.Windows.Forms.Label label5;
		private OriginalChannelControl m_OriginalChannelControl;
		private System.Windows.Forms.Label m_LabelBandwidthUnit;
	}
}
