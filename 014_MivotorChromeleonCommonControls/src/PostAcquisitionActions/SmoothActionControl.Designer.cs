namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
  partial class SmoothActionControl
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
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmoothActionControl));
      Mivotor.Chromeleon.Common.DataTypes.StringValue stringValue1 = new Mivotor.Chromeleon.Common.DataTypes.StringValue();
      Mivotor.Chromeleon.Common.DataTypes.TypeString typeString1 = new Mivotor.Chromeleon.Common.DataTypes.TypeString();
      Mivotor.Chromeleon.Common.DataTypes.StringFormatInfo stringFormatInfo1 = new Mivotor.Chromeleon.Common.DataTypes.StringFormatInfo();
      this.m_OriginalChannelControl = new OriginalChannelControl();
      this.m_cbFilterSize = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
      this.m_cbFilterType = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
      this.m_tbResultChannel = new System.Windows.Forms.TextBox();
      this.label5 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.m_cbFilterSize)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_cbFilterType)).BeginInit();
      this.SuspendLayout();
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
      // m_cbFilterSize
      // 
      resources.ApplyResources(this.m_cbFilterSize, "m_cbFilterSize");
      this.m_cbFilterSize.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
      this.m_cbFilterSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_cbFilterSize.Name = "m_cbFilterSize";
      this.m_cbFilterSize.SelectedIndexChanged += new System.EventHandler(this.m_cbFilterSize_SelectedIndexChanged);
      // 
      // m_cbFilterType
      // 
      resources.ApplyResources(this.m_cbFilterType, "m_cbFilterType");
      this.m_cbFilterType.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
      this.m_cbFilterType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_cbFilterType.Name = "m_cbFilterType";
      this.m_cbFilterType.SelectedIndexChanged += new System.EventHandler(this.m_cbFilterType_SelectedIndexChanged);
      // 
      // m_tbResultChannel
      // 
      resources.ApplyResources(this.m_tbResultChannel, "m_tbResultChannel");
      this.m_tbResultChannel.Name = "m_tbResultChannel";
      this.m_tbResultChannel.TextChanged += new System.EventHandler(this.OnResultChannelNameChanged);
      this.m_tbResultChannel.Validating += new System.ComponentModel.CancelEventHandler(this.OnResultChannelNameValidating);
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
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
      // SmoothActionControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_OriginalChannelControl);
      this.Controls.Add(this.m_cbFilterSize);
      this.Controls.Add(this.m_cbFilterType);
      this.Controls.Add(this.m_tbResultChannel);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Name = "SmoothActionControl";
      ((System.ComponentModel.ISupportInitialize)(this.m_cbFilterSize)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_cbFilterType)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_cbFilterSize;
    private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_cbFilterType;
    private System.Windows.Forms.TextBox m_tbResultChannel;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private OriginalChannelControl m_OriginalChannelControl;
  }
}
