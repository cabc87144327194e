using System;
namespace Brimerel.TriPlusII.Controls
{
	partial class ITEXMethodGeneralCtrl
	{

		
        internal System.Windows.Forms.ComboBox comboBoxInjectionPort;
        
        internal System.Windows.Forms.Label _Label_0;
        
        
        internal AutoCompleteComboBox cboAgitatorTemperature;
        internal AutoCompleteComboBox cboIncubationTime;
        internal AutoCompleteComboBox cboAgitatorOn;
        internal AutoCompleteComboBox cboAgitatorOff;
        internal System.Windows.Forms.Label _Label_6;
        internal System.Windows.Forms.Label _Label_5;
        internal System.Windows.Forms.Label _Label_4;
        internal System.Windows.Forms.GroupBox FrameDoublePro;
        
        
        internal AutoCompleteComboBox comboBoxSampleVolume;
        internal System.Windows.Forms.Label _Label_3;
        
        
        internal AutoCompleteComboBox cboAnalysisTime;
        internal System.Windows.Forms.Label _Label_2;
        
        internal AutoCompleteComboBox cboSamplingDepth;
        internal System.Windows.Forms.ComboBox cboSamplingDepthMode;
        internal System.Windows.Forms.Label lblSamplingDepth;
        internal System.Windows.Forms.Label _Label_41;
        
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ITEXMethodGeneralCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.FrameDoublePro = new System.Windows.Forms.GroupBox();
            this.intTextBoxPrefillRatio = new Brimerel.GCMS.Controls.IntegerTextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.intTextBoxNumberOfStrokes = new Brimerel.GCMS.Controls.IntegerTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.intTextboxPullupDelay = new Brimerel.GCMS.Controls.IntegerTextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.comboBoxExtractionVolume = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.dblTextBoxExtDispenseFlow = new Brimerel.GCMS.Controls.DoubleTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.dblTextBoxExtAspirateFlow = new Brimerel.GCMS.Controls.DoubleTextBox();
            this.label14 = new System.Windows.Forms.Label();
            this._FrameHS_5 = new System.Windows.Forms.GroupBox();
            this.cboSamplingDepth = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.cboSamplingDepthMode = new System.Windows.Forms.ComboBox();
            this.lblSamplingDepth = new System.Windows.Forms.Label();
            this._Label_41 = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._FrameHS_0 = new System.Windows.Forms.GroupBox();
            this.comboBoxInjectionPort = new System.Windows.Forms.ComboBox();
            this._Label_0 = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this._FrameHS_4 = new System.Windows.Forms.GroupBox();
            this.comboBoxSampleVolume = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this._Label_3 = new System.Windows.Forms.Label();
            this._FrameHS_3 = new System.Windows.Forms.GroupBox();
            this.chkHeatAgitatorFlag = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cboAgitatorTemperature = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.cboIncubationTime = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.cboAgitatorOn = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.cboAgitatorOff = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this._Label_6 = new System.Windows.Forms.Label();
            this._Label_5 = new System.Windows.Forms.Label();
            this._Label_4 = new System.Windows.Forms.Label();
            this._FrameHS_2 = new System.Windows.Forms.GroupBox();
            this.cboAnalysisTime = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this._Label_2 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.FrameDoublePro.SuspendLayout();
            this._FrameHS_5.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this._FrameHS_0.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this._FrameHS_4.SuspendLayout();
            this._FrameHS_3.SuspendLayout();
            this._FrameHS_2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.FrameDoublePro, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this._FrameHS_5, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // FrameDoublePro
            // 
            this.FrameDoublePro.BackColor = System.Drawing.SystemColors.Control;
            this.FrameDoublePro.Controls.Add(this.intTextBoxPrefillRatio);
            this.FrameDoublePro.Controls.Add(this.label5);
            this.FrameDoublePro.Controls.Add(this.intTextBoxNumberOfStrokes);
            this.FrameDoublePro.Controls.Add(this.label4);
            this.FrameDoublePro.Controls.Add(this.intTextboxPullupDelay);
            this.FrameDoublePro.Controls.Add(this.label7);
            this.FrameDoublePro.Controls.Add(this.comboBoxExtractionVolume);
            this.FrameDoublePro.Controls.Add(this.label2);
            this.FrameDoublePro.Controls.Add(this.dblTextBoxExtDispenseFlow);
            this.FrameDoublePro.Controls.Add(this.label1);
            this.FrameDoublePro.Controls.Add(this.dblTextBoxExtAspirateFlow);
            this.FrameDoublePro.Controls.Add(this.label14);
            resources.ApplyResources(this.FrameDoublePro, "FrameDoublePro");
            this.FrameDoublePro.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FrameDoublePro.Name = "FrameDoublePro";
            this.FrameDoublePro.TabStop = false;
            // 
            // intTextBoxPrefillRatio
            // 
            resources.ApplyResources(this.intTextBoxPrefillRatio, "intTextBoxPrefillRatio");
            this.intTextBoxPrefillRatio.DefaultValue = 0;
            this.intTextBoxPrefillRatio.MaxValue = 0;
            this.intTextBoxPrefillRatio.MinValue = 0;
            this.intTextBoxPrefillRatio.Name = "intTextBoxPrefillRatio";
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.SystemColors.Control;
            this.label5.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.label5, "label5");
            this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label5.Name = "label5";
            // 
            // intTextBoxNumberOfStrokes
            // 
            resources.ApplyResources(this.intTextBoxNumberOfStrokes, "intTextBoxNumberOfStrokes");
            this.intTextBoxNumberOfStrokes.DefaultValue = 0;
            this.intTextBoxNumberOfStrokes.MaxValue = 0;
            this.intTextBoxNumberOfStrokes.MinValue = 0;
            this.intTextBoxNumberOfStrokes.Name = "intTextBoxNumberOfStrokes";
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.SystemColors.Control;
            this.label4.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label4.Name = "label4";
            // 
            // intTextboxPullupDelay
            // 
            resources.ApplyResources(this.intTextboxPullupDelay, "intTextboxPullupDelay");
            this.intTextboxPullupDelay.DefaultValue = 0;
            this.intTextboxPullupDelay.MaxValue = 0;
            this.intTextboxPullupDelay.MinValue = 0;
            this.intTextboxPullupDelay.Name = "intTextboxPullupDelay";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.BackColor = System.Drawing.SystemColors.Control;
            this.label7.Cursor = System.Windows.Forms.Cursors.Default;
            this.label7.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label7.Name = "label7";
            // 
            // comboBoxExtractionVolume
            // 
            this.comboBoxExtractionVolume.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxExtractionVolume.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.comboBoxExtractionVolume, "comboBoxExtractionVolume");
            this.comboBoxExtractionVolume.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxExtractionVolume.Name = "comboBoxExtractionVolume";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.Control;
            this.label2.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label2.Name = "label2";
            // 
            // dblTextBoxExtDispenseFlow
            // 
            this.dblTextBoxExtDispenseFlow.DefaultValue = 0D;
            resources.ApplyResources(this.dblTextBoxExtDispenseFlow, "dblTextBoxExtDispenseFlow");
            this.dblTextBoxExtDispenseFlow.MaxValue = 0D;
            this.dblTextBoxExtDispenseFlow.MinValue = 0D;
            this.dblTextBoxExtDispenseFlow.Name = "dblTextBoxExtDispenseFlow";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // dblTextBoxExtAspirateFlow
            // 
            this.dblTextBoxExtAspirateFlow.DefaultValue = 0D;
            resources.ApplyResources(this.dblTextBoxExtAspirateFlow, "dblTextBoxExtAspirateFlow");
            this.dblTextBoxExtAspirateFlow.MaxValue = 0D;
            this.dblTextBoxExtAspirateFlow.MinValue = 0D;
            this.dblTextBoxExtAspirateFlow.Name = "dblTextBoxExtAspirateFlow";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // _FrameHS_5
            // 
            this._FrameHS_5.BackColor = System.Drawing.SystemColors.Control;
            this._FrameHS_5.Controls.Add(this.cboSamplingDepth);
            this._FrameHS_5.Controls.Add(this.cboSamplingDepthMode);
            this._FrameHS_5.Controls.Add(this.lblSamplingDepth);
            this._FrameHS_5.Controls.Add(this._Label_41);
            resources.ApplyResources(this._FrameHS_5, "_FrameHS_5");
            this._FrameHS_5.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FrameHS_5.Name = "_FrameHS_5";
            this._FrameHS_5.TabStop = false;
            // 
            // cboSamplingDepth
            // 
            resources.ApplyResources(this.cboSamplingDepth, "cboSamplingDepth");
            this.cboSamplingDepth.BackColor = System.Drawing.SystemColors.Window;
            this.cboSamplingDepth.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboSamplingDepth.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboSamplingDepth.Name = "cboSamplingDepth";
            // 
            // cboSamplingDepthMode
            // 
            this.cboSamplingDepthMode.BackColor = System.Drawing.SystemColors.Window;
            this.cboSamplingDepthMode.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboSamplingDepthMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboSamplingDepthMode, "cboSamplingDepthMode");
            this.cboSamplingDepthMode.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboSamplingDepthMode.Items.AddRange(new object[] {
            resources.GetString("cboSamplingDepthMode.Items"),
            resources.GetString("cboSamplingDepthMode.Items1")});
            this.cboSamplingDepthMode.Name = "cboSamplingDepthMode";
            this.cboSamplingDepthMode.SelectedIndexChanged += new System.EventHandler(this.cboSamplingDepthMode_SelectedIndexChanged);
            // 
            // lblSamplingDepth
            // 
            this.lblSamplingDepth.BackColor = System.Drawing.SystemColors.Control;
            this.lblSamplingDepth.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.lblSamplingDepth, "lblSamplingDepth");
            this.lblSamplingDepth.ForeColor = System.Drawing.Color.Black;
            this.lblSamplingDepth.Name = "lblSamplingDepth";
            // 
            // _Label_41
            // 
            this._Label_41.BackColor = System.Drawing.SystemColors.Control;
            this._Label_41.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_41, "_Label_41");
            this._Label_41.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_41.Name = "_Label_41";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_0, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _FrameHS_0
            // 
            this._FrameHS_0.BackColor = System.Drawing.SystemColors.Control;
            this._FrameHS_0.Controls.Add(this.comboBoxInjectionPort);
            this._FrameHS_0.Controls.Add(this._Label_0);
            resources.ApplyResources(this._FrameHS_0, "_FrameHS_0");
            this._FrameHS_0.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FrameHS_0.Name = "_FrameHS_0";
            this._FrameHS_0.TabStop = false;
            // 
            // comboBoxInjectionPort
            // 
            this.comboBoxInjectionPort.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxInjectionPort.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxInjectionPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxInjectionPort, "comboBoxInjectionPort");
            this.comboBoxInjectionPort.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxInjectionPort.Items.AddRange(new object[] {
            resources.GetString("comboBoxInjectionPort.Items"),
            resources.GetString("comboBoxInjectionPort.Items1"),
            resources.GetString("comboBoxInjectionPort.Items2"),
            resources.GetString("comboBoxInjectionPort.Items3")});
            this.comboBoxInjectionPort.Name = "comboBoxInjectionPort";
            // 
            // _Label_0
            // 
            this._Label_0.BackColor = System.Drawing.SystemColors.Control;
            this._Label_0.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_0, "_Label_0");
            this._Label_0.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_0.Name = "_Label_0";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this._FrameHS_4, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this._FrameHS_3, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this._FrameHS_2, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _FrameHS_4
            // 
            this._FrameHS_4.BackColor = System.Drawing.SystemColors.Control;
            this._FrameHS_4.Controls.Add(this.comboBoxSampleVolume);
            this._FrameHS_4.Controls.Add(this._Label_3);
            resources.ApplyResources(this._FrameHS_4, "_FrameHS_4");
            this._FrameHS_4.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FrameHS_4.Name = "_FrameHS_4";
            this._FrameHS_4.TabStop = false;
            // 
            // comboBoxSampleVolume
            // 
            this.comboBoxSampleVolume.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxSampleVolume.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.comboBoxSampleVolume, "comboBoxSampleVolume");
            this.comboBoxSampleVolume.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxSampleVolume.Name = "comboBoxSampleVolume";
            // 
            // _Label_3
            // 
            this._Label_3.BackColor = System.Drawing.SystemColors.Control;
            this._Label_3.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_3, "_Label_3");
            this._Label_3.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_3.Name = "_Label_3";
            // 
            // _FrameHS_3
            // 
            this._FrameHS_3.BackColor = System.Drawing.SystemColors.Control;
            this._FrameHS_3.Controls.Add(this.chkHeatAgitatorFlag);
            this._FrameHS_3.Controls.Add(this.label3);
            this._FrameHS_3.Controls.Add(this.cboAgitatorTemperature);
            this._FrameHS_3.Controls.Add(this.cboIncubationTime);
            this._FrameHS_3.Controls.Add(this.cboAgitatorOn);
            this._FrameHS_3.Controls.Add(this.cboAgitatorOff);
            this._FrameHS_3.Controls.Add(this._Label_6);
            this._FrameHS_3.Controls.Add(this._Label_5);
            this._FrameHS_3.Controls.Add(this._Label_4);
            resources.ApplyResources(this._FrameHS_3, "_FrameHS_3");
            this._FrameHS_3.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FrameHS_3.Name = "_FrameHS_3";
            this.tableLayoutPanel3.SetRowSpan(this._FrameHS_3, 2);
            this._FrameHS_3.TabStop = false;
            // 
            // chkHeatAgitatorFlag
            // 
            resources.ApplyResources(this.chkHeatAgitatorFlag, "chkHeatAgitatorFlag");
            this.chkHeatAgitatorFlag.BackColor = System.Drawing.SystemColors.Control;
            this.chkHeatAgitatorFlag.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkHeatAgitatorFlag.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkHeatAgitatorFlag.Name = "chkHeatAgitatorFlag";
            this.chkHeatAgitatorFlag.UseVisualStyleBackColor = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cboAgitatorTemperature
            // 
            resources.ApplyResources(this.cboAgitatorTemperature, "cboAgitatorTemperature");
            this.cboAgitatorTemperature.BackColor = System.Drawing.SystemColors.Window;
            this.cboAgitatorTemperature.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboAgitatorTemperature.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboAgitatorTemperature.Name = "cboAgitatorTemperature";
            // 
            // cboIncubationTime
            // 
            resources.ApplyResources(this.cboIncubationTime, "cboIncubationTime");
            this.cboIncubationTime.BackColor = System.Drawing.SystemColors.Window;
            this.cboIncubationTime.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboIncubationTime.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboIncubationTime.Name = "cboIncubationTime";
            // 
            // cboAgitatorOn
            // 
            resources.ApplyResources(this.cboAgitatorOn, "cboAgitatorOn");
            this.cboAgitatorOn.BackColor = System.Drawing.SystemColors.Window;
            this.cboAgitatorOn.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboAgitatorOn.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboAgitatorOn.Name = "cboAgitatorOn";
            // 
            // cboAgitatorOff
            // 
            resources.ApplyResources(this.cboAgitatorOff, "cboAgitatorOff");
            this.cboAgitatorOff.BackColor = System.Drawing.SystemColors.Window;
            this.cboAgitatorOff.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboAgitatorOff.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboAgitatorOff.Name = "cboAgitatorOff";
            // 
            // _Label_6
            // 
            resources.ApplyResources(this._Label_6, "_Label_6");
            this._Label_6.BackColor = System.Drawing.SystemColors.Control;
            this._Label_6.Cursor = System.Windows.Forms.Cursors.Default;
            this._Label_6.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_6.Name = "_Label_6";
            // 
            // _Label_5
            // 
            resources.ApplyResources(this._Label_5, "_Label_5");
            this._Label_5.BackColor = System.Drawing.SystemColors.Control;
            this._Label_5.Cursor = System.Windows.Forms.Cursors.Default;
            this._Label_5.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_5.Name = "_Label_5";
            // 
            // _Label_4
            // 
            this._Label_4.BackColor = System.Drawing.SystemColors.Control;
            this._Label_4.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_4, "_Label_4");
            this._Label_4.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_4.Name = "_Label_4";
            // 
            // _FrameHS_2
            // 
            this._FrameHS_2.BackColor = System.Drawing.SystemColors.Control;
            this._FrameHS_2.Controls.Add(this.cboAnalysisTime);
            this._FrameHS_2.Controls.Add(this._Label_2);
            resources.ApplyResources(this._FrameHS_2, "_FrameHS_2");
            this._FrameHS_2.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FrameHS_2.Name = "_FrameHS_2";
            this._FrameHS_2.TabStop = false;
            // 
            // cboAnalysisTime
            // 
            this.cboAnalysisTime.BackColor = System.Drawing.SystemColors.Window;
            this.cboAnalysisTime.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.cboAnalysisTime, "cboAnalysisTime");
            this.cboAnalysisTime.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboAnalysisTime.Name = "cboAnalysisTime";
            // 
            // _Label_2
            // 
            this._Label_2.BackColor = System.Drawing.SystemColors.Control;
            this._Label_2.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_2, "_Label_2");
            this._Label_2.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_2.Name = "_Label_2";
            // 
            // ITEXMethodGeneralCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ITEXMethodGeneralCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.FrameDoublePro.ResumeLayout(false);
            this.FrameDoublePro.PerformLayout();
            this._FrameHS_5.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this._FrameHS_0.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this._FrameHS_4.ResumeLayout(false);
            this._FrameHS_3.ResumeLayout(false);
            this._FrameHS_3.PerformLayout();
            this._FrameHS_2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion


        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        internal System.Windows.Forms.GroupBox _FrameHS_0;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        internal System.Windows.Forms.GroupBox _FrameHS_3;
        internal System.Windows.Forms.GroupBox _FrameHS_5;
        internal System.Windows.Forms.GroupBox _FrameHS_4;
        internal System.Windows.Forms.GroupBox _FrameHS_2;
        private System.Windows.Forms.Label label3;
        internal System.Windows.Forms.CheckBox chkHeatAgitatorFlag;
        private System.Windows.Forms.Label label14;
        private Brimerel.GCMS.Controls.DoubleTextBox dblTextBoxExtAspirateFlow;
        internal AutoCompleteComboBox comboBoxExtractionVolume;
        internal System.Windows.Forms.Label label2;
        private Brimerel.GCMS.Controls.DoubleTextBox dblTextBoxExtDispenseFlow;
        private System.Windows.Forms.Label label1;
        private Brimerel.GCMS.Controls.IntegerTextBox intTextBoxNumberOfStrokes;
        internal System.Windows.Forms.Label label4;
        private Brimerel.GCMS.Controls.IntegerTextBox intTextboxPullupDelay;
        internal System.Windows.Forms.Label label7;
        private Brimerel.GCMS.Controls.IntegerTextBox intTextBoxPrefillRatio;
        internal System.Windows.Forms.Label label5;
	}
}
