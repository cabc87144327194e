namespace Brimerel.TriPlusII.Controls
{
  partial class ITEXSyringeCtrl 
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    // NOTE: The following procedure is required by the Component Designer
    // It can be modified using the Component Designer.  
    // Do not modify it using the code editor.
    internal System.Windows.Forms.GroupBox _FrameHS_6;
    internal Brimerel.TriPlusII.Controls.AutoCompleteComboBox cboSyringeTemperature;
    internal System.Windows.Forms.GroupBox _FrameHS_8;
    internal Brimerel.TriPlusII.Controls.AutoCompleteComboBox cboInjectionDepth;
    internal System.Windows.Forms.Label _Label_16;
    internal Brimerel.TriPlusII.Controls.AutoCompleteComboBox cboInjectorSpeed;
    internal System.Windows.Forms.Label label2;
    internal System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label1;
    internal Brimerel.TriPlusII.Controls.AutoCompleteComboBox cboTrapPreCleaningTemp;
    internal System.Windows.Forms.Label _Label_4;
    private System.Windows.Forms.Label label6;
    internal Brimerel.TriPlusII.Controls.AutoCompleteComboBox cboTrapExtractionTemp;
    internal System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label label4;
    internal Brimerel.TriPlusII.Controls.AutoCompleteComboBox cboTrapPostCleaningTemp;
    internal System.Windows.Forms.Label label5;
    private Brimerel.GCMS.Controls.IntegerTextBox intTextboxTrapPostCleaningTime;
    private Brimerel.GCMS.Controls.IntegerTextBox intTextboxTrapPurgeTime;
    private Brimerel.GCMS.Controls.IntegerTextBox intTextboxTrapPreCleaningTime;
    internal Brimerel.TriPlusII.Controls.AutoCompleteComboBox cboInjectionSpeed;
    internal System.Windows.Forms.Label _Label_15;
    internal System.Windows.Forms.Label label8;
    internal Brimerel.TriPlusII.Controls.AutoCompleteComboBox cboInjectionTemperature;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    internal System.Windows.Forms.GroupBox groupBox1;
    private Brimerel.GCMS.Controls.IntegerTextBox intTextboxWaterPurgeTime;
    private System.Windows.Forms.Label label13;
    internal Brimerel.TriPlusII.Controls.AutoCompleteComboBox cboWaterRemovalTrapTemp;
    internal System.Windows.Forms.Label label14;
    internal System.Windows.Forms.CheckBox chkEnableWaterRemoval;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
      if( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ITEXSyringeCtrl));
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.chkEnableWaterRemoval = new System.Windows.Forms.CheckBox();
      this.intTextboxWaterPurgeTime = new Brimerel.GCMS.Controls.IntegerTextBox();
      this.label13 = new System.Windows.Forms.Label();
      this.cboWaterRemovalTrapTemp = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
      this.label14 = new System.Windows.Forms.Label();
      this._FrameHS_6 = new System.Windows.Forms.GroupBox();
      this.intTextboxTrapPostCleaningTime = new Brimerel.GCMS.Controls.IntegerTextBox();
      this.intTextboxTrapPurgeTime = new Brimerel.GCMS.Controls.IntegerTextBox();
      this.intTextboxTrapPreCleaningTime = new Brimerel.GCMS.Controls.IntegerTextBox();
      this.label6 = new System.Windows.Forms.Label();
      this.cboTrapExtractionTemp = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
      this.label7 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.cboTrapPostCleaningTemp = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
      this.label5 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.cboTrapPreCleaningTemp = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
      this._Label_4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.cboSyringeTemperature = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
      this._FrameHS_8 = new System.Windows.Forms.GroupBox();
      this.label8 = new System.Windows.Forms.Label();
      this.cboInjectionTemperature = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
      this.cboInjectionSpeed = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
      this._Label_15 = new System.Windows.Forms.Label();
      this.cboInjectorSpeed = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
      this.label2 = new System.Windows.Forms.Label();
      this.cboInjectionDepth = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
      this._Label_16 = new System.Windows.Forms.Label();
      this.tableLayoutPanel1.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this._FrameHS_6.SuspendLayout();
      this._FrameHS_8.SuspendLayout();
      this.SuspendLayout();
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // tableLayoutPanel2
      // 
      resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
      this.tableLayoutPanel2.Controls.Add(this.groupBox1, 0, 1);
      this.tableLayoutPanel2.Controls.Add(this._FrameHS_6, 0, 0);
      this.tableLayoutPanel2.Controls.Add(this._FrameHS_8, 1, 0);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      // 
      // groupBox1
      // 
      this.groupBox1.BackColor = System.Drawing.SystemColors.Control;
      this.groupBox1.Controls.Add(this.chkEnableWaterRemoval);
      this.groupBox1.Controls.Add(this.intTextboxWaterPurgeTime);
      this.groupBox1.Controls.Add(this.label13);
      this.groupBox1.Controls.Add(this.cboWaterRemovalTrapTemp);
      this.groupBox1.Controls.Add(this.label14);
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.ForeColor = System.Drawing.SystemColors.ControlText;
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // chkEnableWaterRemoval
      // 
      this.chkEnableWaterRemoval.BackColor = System.Drawing.SystemColors.Control;
      this.chkEnableWaterRemoval.Cursor = System.Windows.Forms.Cursors.Default;
      resources.ApplyResources(this.chkEnableWaterRemoval, "chkEnableWaterRemoval");
      this.chkEnableWaterRemoval.ForeColor = System.Drawing.SystemColors.ControlText;
      this.chkEnableWaterRemoval.Name = "chkEnableWaterRemoval";
      this.chkEnableWaterRemoval.UseVisualStyleBackColor = false;
      // 
      // intTextboxWaterPurgeTime
      // 
      resources.ApplyResources(this.intTextboxWaterPurgeTime, "intTextboxWaterPurgeTime");
      this.intTextboxWaterPurgeTime.DefaultValue = 0;
      this.intTextboxWaterPurgeTime.MaxValue = ((int)(0));
      this.intTextboxWaterPurgeTime.MinValue = ((int)(0));
      this.intTextboxWaterPurgeTime.Name = "intTextboxWaterPurgeTime";
      // 
      // label13
      // 
      resources.ApplyResources(this.label13, "label13");
      this.label13.Name = "label13";
      // 
      // cboWaterRemovalTrapTemp
      // 
      resources.ApplyResources(this.cboWaterRemovalTrapTemp, "cboWaterRemovalTrapTemp");
      this.cboWaterRemovalTrapTemp.BackColor = System.Drawing.SystemColors.Window;
      this.cboWaterRemovalTrapTemp.Cursor = System.Windows.Forms.Cursors.Default;
      this.cboWaterRemovalTrapTemp.ForeColor = System.Drawing.SystemColors.WindowText;
      this.cboWaterRemovalTrapTemp.Name = "cboWaterRemovalTrapTemp";
      // 
      // label14
      // 
      resources.ApplyResources(this.label14, "label14");
      this.label14.BackColor = System.Drawing.SystemColors.Control;
      this.label14.Cursor = System.Windows.Forms.Cursors.Default;
      this.label14.ForeColor = System.Drawing.SystemColors.ControlText;
      this.label14.Name = "label14";
      // 
      // _FrameHS_6
      // 
      this._FrameHS_6.BackColor = System.Drawing.SystemColors.Control;
      this._FrameHS_6.Controls.Add(this.intTextboxTrapPostCleaningTime);
      this._FrameHS_6.Controls.Add(this.intTextboxTrapPurgeTime);
      this._FrameHS_6.Controls.Add(this.intTextboxTrapPreCleaningTime);
      this._FrameHS_6.Controls.Add(this.label6);
      this._FrameHS_6.Controls.Add(this.cboTrapExtractionTemp);
      this._FrameHS_6.Controls.Add(this.label7);
      this._FrameHS_6.Controls.Add(this.label4);
      this._FrameHS_6.Controls.Add(this.cboTrapPostCleaningTemp);
      this._FrameHS_6.Controls.Add(this.label5);
      this._FrameHS_6.Controls.Add(this.label1);
      this._FrameHS_6.Controls.Add(this.cboTrapPreCleaningTemp);
      this._FrameHS_6.Controls.Add(this._Label_4);
      this._FrameHS_6.Controls.Add(this.label3);
      this._FrameHS_6.Controls.Add(this.cboSyringeTemperature);
      resources.ApplyResources(this._FrameHS_6, "_FrameHS_6");
      this._FrameHS_6.ForeColor = System.Drawing.SystemColors.ControlText;
      this._FrameHS_6.Name = "_FrameHS_6";
      this._FrameHS_6.TabStop = false;
      // 
      // intTextboxTrapPostCleaningTime
      // 
      resources.ApplyResources(this.intTextboxTrapPostCleaningTime, "intTextboxTrapPostCleaningTime");
      this.intTextboxTrapPostCleaningTime.DefaultValue = 0;
      this.intTextboxTrapPostCleaningTime.MaxValue = ((int)(0));
      this.intTextboxTrapPostCleaningTime.MinValue = ((int)(0));
      this.intTextboxTrapPostCleaningTime.Name = "intTextboxTrapPostCleaningTime";
      // 
      // intTextboxTrapPurgeTime
      // 
      resources.ApplyResources(this.intTextboxTrapPurgeTime, "intTextboxTrapPurgeTime");
      this.intTextboxTrapPurgeTime.DefaultValue = 0;
      this.intTextboxTrapPurgeTime.MaxValue = ((int)(0));
      this.intTextboxTrapPurgeTime.MinValue = ((int)(0));
      this.intTextboxTrapPurgeTime.Name = "intTextboxTrapPurgeTime";
      // 
      // intTextboxTrapPreCleaningTime
      // 
      resources.ApplyResources(this.intTextboxTrapPreCleaningTime, "intTextboxTrapPreCleaningTime");
      this.intTextboxTrapPreCleaningTime.DefaultValue = 0;
      this.intTextboxTrapPreCleaningTime.MaxValue = ((int)(0));
      this.intTextboxTrapPreCleaningTime.MinValue = ((int)(0));
      this.intTextboxTrapPreCleaningTime.Name = "intTextboxTrapPreCleaningTime";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // cboTrapExtractionTemp
      // 
      resources.ApplyResources(this.cboTrapExtractionTemp, "cboTrapExtractionTemp");
      this.cboTrapExtractionTemp.BackColor = System.Drawing.SystemColors.Window;
      this.cboTrapExtractionTemp.Cursor = System.Windows.Forms.Cursors.Default;
      this.cboTrapExtractionTemp.ForeColor = System.Drawing.SystemColors.WindowText;
      this.cboTrapExtractionTemp.Name = "cboTrapExtractionTemp";
      // 
      // label7
      // 
      resources.ApplyResources(this.label7, "label7");
      this.label7.BackColor = System.Drawing.SystemColors.Control;
      this.label7.Cursor = System.Windows.Forms.Cursors.Default;
      this.label7.ForeColor = System.Drawing.SystemColors.ControlText;
      this.label7.Name = "label7";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // cboTrapPostCleaningTemp
      // 
      resources.ApplyResources(this.cboTrapPostCleaningTemp, "cboTrapPostCleaningTemp");
      this.cboTrapPostCleaningTemp.BackColor = System.Drawing.SystemColors.Window;
      this.cboTrapPostCleaningTemp.Cursor = System.Windows.Forms.Cursors.Default;
      this.cboTrapPostCleaningTemp.ForeColor = System.Drawing.SystemColors.WindowText;
      this.cboTrapPostCleaningTemp.Name = "cboTrapPostCleaningTemp";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.BackColor = System.Drawing.SystemColors.Control;
      this.label5.Cursor = System.Windows.Forms.Cursors.Default;
      this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
      this.label5.Name = "label5";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // cboTrapPreCleaningTemp
      // 
      resources.ApplyResources(this.cboTrapPreCleaningTemp, "cboTrapPreCleaningTemp");
      this.cboTrapPreCleaningTemp.BackColor = System.Drawing.SystemColors.Window;
      this.cboTrapPreCleaningTemp.Cursor = System.Windows.Forms.Cursors.Default;
      this.cboTrapPreCleaningTemp.ForeColor = System.Drawing.SystemColors.WindowText;
      this.cboTrapPreCleaningTemp.Name = "cboTrapPreCleaningTemp";
      // 
      // _Label_4
      // 
      resources.ApplyResources(this._Label_4, "_Label_4");
      this._Label_4.BackColor = System.Drawing.SystemColors.Control;
      this._Label_4.Cursor = System.Windows.Forms.Cursors.Default;
      this._Label_4.ForeColor = System.Drawing.SystemColors.ControlText;
      this._Label_4.Name = "_Label_4";
      // 
      // label3
      // 
      this.label3.BackColor = System.Drawing.SystemColors.Control;
      this.label3.Cursor = System.Windows.Forms.Cursors.Default;
      resources.ApplyResources(this.label3, "label3");
      this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
      this.label3.Name = "label3";
      // 
      // cboSyringeTemperature
      // 
      resources.ApplyResources(this.cboSyringeTemperature, "cboSyringeTemperature");
      this.cboSyringeTemperature.BackColor = System.Drawing.SystemColors.Window;
      this.cboSyringeTemperature.Cursor = System.Windows.Forms.Cursors.Default;
      this.cboSyringeTemperature.ForeColor = System.Drawing.SystemColors.WindowText;
      this.cboSyringeTemperature.Name = "cboSyringeTemperature";
      // 
      // _FrameHS_8
      // 
      this._FrameHS_8.BackColor = System.Drawing.SystemColors.Control;
      this._FrameHS_8.Controls.Add(this.label8);
      this._FrameHS_8.Controls.Add(this.cboInjectionTemperature);
      this._FrameHS_8.Controls.Add(this.cboInjectionSpeed);
      this._FrameHS_8.Controls.Add(this._Label_15);
      this._FrameHS_8.Controls.Add(this.cboInjectorSpeed);
      this._FrameHS_8.Controls.Add(this.label2);
      this._FrameHS_8.Controls.Add(this.cboInjectionDepth);
      this._FrameHS_8.Controls.Add(this._Label_16);
      resources.ApplyResources(this._FrameHS_8, "_FrameHS_8");
      this._FrameHS_8.ForeColor = System.Drawing.SystemColors.ControlText;
      this._FrameHS_8.Name = "_FrameHS_8";
      this._FrameHS_8.TabStop = false;
      // 
      // label8
      // 
      this.label8.BackColor = System.Drawing.SystemColors.Control;
      this.label8.Cursor = System.Windows.Forms.Cursors.Default;
      resources.ApplyResources(this.label8, "label8");
      this.label8.ForeColor = System.Drawing.SystemColors.ControlText;
      this.label8.Name = "label8";
      // 
      // cboInjectionTemperature
      // 
      resources.ApplyResources(this.cboInjectionTemperature, "cboInjectionTemperature");
      this.cboInjectionTemperature.BackColor = System.Drawing.SystemColors.Window;
      this.cboInjectionTemperature.Cursor = System.Windows.Forms.Cursors.Default;
      this.cboInjectionTemperature.ForeColor = System.Drawing.SystemColors.WindowText;
      this.cboInjectionTemperature.Name = "cboInjectionTemperature";
      // 
      // cboInjectionSpeed
      // 
      resources.ApplyResources(this.cboInjectionSpeed, "cboInjectionSpeed");
      this.cboInjectionSpeed.BackColor = System.Drawing.SystemColors.Window;
      this.cboInjectionSpeed.Cursor = System.Windows.Forms.Cursors.Default;
      this.cboInjectionSpeed.ForeColor = System.Drawing.SystemColors.WindowText;
      this.cboInjectionSpeed.Name = "cboInjectionSpeed";
      // 
      // _Label_15
      // 
      resources.ApplyResources(this._Label_15, "_Label_15");
      this._Label_15.BackColor = System.Drawing.SystemColors.Control;
      this._Label_15.Cursor = System.Windows.Forms.Cursors.Default;
      this._Label_15.ForeColor = System.Drawing.SystemColors.ControlText;
      this._Label_15.Name = "_Label_15";
      // 
      // cboInjectorSpeed
      // 
      resources.ApplyResources(this.cboInjectorSpeed, "cboInjectorSpeed");
      this.cboInjectorSpeed.BackColor = System.Drawing.SystemColors.Window;
      this.cboInjectorSpeed.Cursor = System.Windows.Forms.Cursors.Default;
      this.cboInjectorSpeed.ForeColor = System.Drawing.SystemColors.WindowText;
      this.cboInjectorSpeed.Name = "cboInjectorSpeed";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.BackColor = System.Drawing.SystemColors.Control;
      this.label2.Cursor = System.Windows.Forms.Cursors.Default;
      this.label2.ForeColor = System.Drawing.Color.Black;
      this.label2.Name = "label2";
      // 
      // cboInjectionDepth
      // 
      resources.ApplyResources(this.cboInjectionDepth, "cboInjectionDepth");
      this.cboInjectionDepth.BackColor = System.Drawing.SystemColors.Window;
      this.cboInjectionDepth.Cursor = System.Windows.Forms.Cursors.Default;
      this.cboInjectionDepth.ForeColor = System.Drawing.SystemColors.WindowText;
      this.cboInjectionDepth.Name = "cboInjectionDepth";
      // 
      // _Label_16
      // 
      this._Label_16.BackColor = System.Drawing.SystemColors.Control;
      this._Label_16.Cursor = System.Windows.Forms.Cursors.Default;
      resources.ApplyResources(this._Label_16, "_Label_16");
      this._Label_16.ForeColor = System.Drawing.Color.Black;
      this._Label_16.Name = "_Label_16";
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "ITEXSyringeCtrl";
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel2.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this._FrameHS_6.ResumeLayout(false);
      this._FrameHS_6.PerformLayout();
      this._FrameHS_8.ResumeLayout(false);
      this._FrameHS_8.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion
  }
}
