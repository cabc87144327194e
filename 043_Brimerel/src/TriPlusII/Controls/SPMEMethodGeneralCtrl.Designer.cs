namespace Brimerel.TriPlusII.Controls
{
    partial class SPMEMethodGeneralCtrl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        internal System.Windows.Forms.GroupBox groupBox1;
        internal System.Windows.Forms.ComboBox comboBoxSPMESynchroMode;
        internal System.Windows.Forms.Label _Label_46;
        internal System.Windows.Forms.GroupBox groupBox2;
        internal AutoCompleteComboBox cboAnalysisTime;
        internal System.Windows.Forms.Label _Label_2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        internal System.Windows.Forms.GroupBox _FrameHS_1;
        internal System.Windows.Forms.ComboBox cboIncubationMode;
        internal System.Windows.Forms.Label _Label_1;
        internal System.Windows.Forms.GroupBox _FrameHS_0;
        internal System.Windows.Forms.ComboBox comboBoxInjectionPort;
        internal System.Windows.Forms.Label _Label_0;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        internal System.Windows.Forms.GroupBox _Frame_17;
        internal AutoCompleteComboBox comboBoxSPMEInjectorSpeed;
        internal System.Windows.Forms.Label label2;
        internal AutoCompleteComboBox comboBoxSPMEInjectorDepth;
        internal AutoCompleteComboBox comboBoxSPMEDesorbTime;
        internal System.Windows.Forms.Label _Label_31;
        internal System.Windows.Forms.Label _Label_30;
        internal System.Windows.Forms.GroupBox _FrameHS_4;
        internal AutoCompleteComboBox cboSamplingDepth;
        internal System.Windows.Forms.ComboBox cboSamplingDepthMode;
        internal System.Windows.Forms.Label _Label_47;
        internal System.Windows.Forms.Label lblSamplingDepth;
        internal System.Windows.Forms.GroupBox _FrameHS_3;
        internal System.Windows.Forms.CheckBox chkAgitatorStandbyTempFlag;
        private System.Windows.Forms.Label label4;
        internal AutoCompleteComboBox cboAgitatorStandbyTemp;
        internal System.Windows.Forms.CheckBox chkHeatAgitatorFlag;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        internal System.Windows.Forms.CheckBox chkAgitatorWaitForReadinessFlag;
        internal AutoCompleteComboBox cboAgitatorTemperature;
        internal AutoCompleteComboBox cboIncubationTime;
        internal AutoCompleteComboBox cboAgitatorOn;
        internal AutoCompleteComboBox cboAgitatorOff;
        internal System.Windows.Forms.Label _Label_6;
        internal System.Windows.Forms.Label _Label_5;
        internal System.Windows.Forms.Label _Label_4;
        internal System.Windows.Forms.GroupBox _FrameHS_2;
        internal AutoCompleteComboBox cboProgressiveIncubationTime;
        internal System.Windows.Forms.Label lblProgressiveExtractTime;
        internal AutoCompleteComboBox comboBoxSPMEExtractTime;
        internal AutoCompleteComboBox comboBoxNeedleSpeedInVial;
        internal System.Windows.Forms.Label _Label_36;
        internal System.Windows.Forms.Label _Label_35;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SPMEMethodGeneralCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxSPMESynchroMode = new System.Windows.Forms.ComboBox();
            this._Label_46 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cboAnalysisTime = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this._Label_2 = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._FrameHS_1 = new System.Windows.Forms.GroupBox();
            this.cboIncubationMode = new System.Windows.Forms.ComboBox();
            this._Label_1 = new System.Windows.Forms.Label();
            this._FrameHS_0 = new System.Windows.Forms.GroupBox();
            this.comboBoxInjectionPort = new System.Windows.Forms.ComboBox();
            this._Label_0 = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this._Frame_17 = new System.Windows.Forms.GroupBox();
            this.comboBoxSPMEInjectorSpeed = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxSPMEInjectorDepth = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.comboBoxSPMEDesorbTime = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this._Label_31 = new System.Windows.Forms.Label();
            this._Label_30 = new System.Windows.Forms.Label();
            this._FrameHS_4 = new System.Windows.Forms.GroupBox();
            this.cboSamplingDepth = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.cboSamplingDepthMode = new System.Windows.Forms.ComboBox();
            this._Label_47 = new System.Windows.Forms.Label();
            this.lblSamplingDepth = new System.Windows.Forms.Label();
            this._FrameHS_3 = new System.Windows.Forms.GroupBox();
            this.chkAgitatorStandbyTempFlag = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cboAgitatorStandbyTemp = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.chkHeatAgitatorFlag = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.chkAgitatorWaitForReadinessFlag = new System.Windows.Forms.CheckBox();
            this.cboAgitatorTemperature = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.cboIncubationTime = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.cboAgitatorOn = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.cboAgitatorOff = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this._Label_6 = new System.Windows.Forms.Label();
            this._Label_5 = new System.Windows.Forms.Label();
            this._Label_4 = new System.Windows.Forms.Label();
            this._FrameHS_2 = new System.Windows.Forms.GroupBox();
            this.cboProgressiveIncubationTime = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.lblProgressiveExtractTime = new System.Windows.Forms.Label();
            this.comboBoxSPMEExtractTime = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.comboBoxNeedleSpeedInVial = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this._Label_36 = new System.Windows.Forms.Label();
            this._Label_35 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this._FrameHS_1.SuspendLayout();
            this._FrameHS_0.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this._Frame_17.SuspendLayout();
            this._FrameHS_4.SuspendLayout();
            this._FrameHS_3.SuspendLayout();
            this._FrameHS_2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel4, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.groupBox1, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.groupBox2, 0, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox1.Controls.Add(this.comboBoxSPMESynchroMode);
            this.groupBox1.Controls.Add(this._Label_46);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // comboBoxSPMESynchroMode
            // 
            resources.ApplyResources(this.comboBoxSPMESynchroMode, "comboBoxSPMESynchroMode");
            this.comboBoxSPMESynchroMode.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxSPMESynchroMode.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxSPMESynchroMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSPMESynchroMode.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxSPMESynchroMode.Items.AddRange(new object[] {
            resources.GetString("comboBoxSPMESynchroMode.Items"),
            resources.GetString("comboBoxSPMESynchroMode.Items1")});
            this.comboBoxSPMESynchroMode.Name = "comboBoxSPMESynchroMode";
            // 
            // _Label_46
            // 
            this._Label_46.BackColor = System.Drawing.SystemColors.Control;
            this._Label_46.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_46, "_Label_46");
            this._Label_46.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_46.Name = "_Label_46";
            // 
            // groupBox2
            // 
            this.groupBox2.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox2.Controls.Add(this.cboAnalysisTime);
            this.groupBox2.Controls.Add(this._Label_2);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // cboAnalysisTime
            // 
            resources.ApplyResources(this.cboAnalysisTime, "cboAnalysisTime");
            this.cboAnalysisTime.BackColor = System.Drawing.SystemColors.Window;
            this.cboAnalysisTime.Cursor = System.Windows.Forms.Cursors.Default;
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
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_0, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _FrameHS_1
            // 
            this._FrameHS_1.BackColor = System.Drawing.SystemColors.Control;
            this._FrameHS_1.Controls.Add(this.cboIncubationMode);
            this._FrameHS_1.Controls.Add(this._Label_1);
            resources.ApplyResources(this._FrameHS_1, "_FrameHS_1");
            this._FrameHS_1.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FrameHS_1.Name = "_FrameHS_1";
            this._FrameHS_1.TabStop = false;
            // 
            // cboIncubationMode
            // 
            resources.ApplyResources(this.cboIncubationMode, "cboIncubationMode");
            this.cboIncubationMode.BackColor = System.Drawing.SystemColors.Window;
            this.cboIncubationMode.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboIncubationMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboIncubationMode.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboIncubationMode.Name = "cboIncubationMode";
            this.cboIncubationMode.SelectedIndexChanged += new System.EventHandler(this.cboIncubationMode_SelectedIndexChanged);
            // 
            // _Label_1
            // 
            this._Label_1.BackColor = System.Drawing.SystemColors.Control;
            this._Label_1.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_1, "_Label_1");
            this._Label_1.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_1.Name = "_Label_1";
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
            resources.ApplyResources(this.comboBoxInjectionPort, "comboBoxInjectionPort");
            this.comboBoxInjectionPort.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxInjectionPort.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxInjectionPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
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
            this.tableLayoutPanel3.Controls.Add(this._Frame_17, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this._FrameHS_4, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this._FrameHS_3, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this._FrameHS_2, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _Frame_17
            // 
            this._Frame_17.BackColor = System.Drawing.SystemColors.Control;
            this._Frame_17.Controls.Add(this.comboBoxSPMEInjectorSpeed);
            this._Frame_17.Controls.Add(this.label2);
            this._Frame_17.Controls.Add(this.comboBoxSPMEInjectorDepth);
            this._Frame_17.Controls.Add(this.comboBoxSPMEDesorbTime);
            this._Frame_17.Controls.Add(this._Label_31);
            this._Frame_17.Controls.Add(this._Label_30);
            resources.ApplyResources(this._Frame_17, "_Frame_17");
            this._Frame_17.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Frame_17.Name = "_Frame_17";
            this._Frame_17.TabStop = false;
            // 
            // comboBoxSPMEInjectorSpeed
            // 
            resources.ApplyResources(this.comboBoxSPMEInjectorSpeed, "comboBoxSPMEInjectorSpeed");
            this.comboBoxSPMEInjectorSpeed.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxSPMEInjectorSpeed.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxSPMEInjectorSpeed.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxSPMEInjectorSpeed.Name = "comboBoxSPMEInjectorSpeed";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.SystemColors.Control;
            this.label2.Cursor = System.Windows.Forms.Cursors.Default;
            this.label2.ForeColor = System.Drawing.Color.Black;
            this.label2.Name = "label2";
            // 
            // comboBoxSPMEInjectorDepth
            // 
            resources.ApplyResources(this.comboBoxSPMEInjectorDepth, "comboBoxSPMEInjectorDepth");
            this.comboBoxSPMEInjectorDepth.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxSPMEInjectorDepth.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxSPMEInjectorDepth.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxSPMEInjectorDepth.Name = "comboBoxSPMEInjectorDepth";
            // 
            // comboBoxSPMEDesorbTime
            // 
            resources.ApplyResources(this.comboBoxSPMEDesorbTime, "comboBoxSPMEDesorbTime");
            this.comboBoxSPMEDesorbTime.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxSPMEDesorbTime.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxSPMEDesorbTime.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxSPMEDesorbTime.Name = "comboBoxSPMEDesorbTime";
            // 
            // _Label_31
            // 
            this._Label_31.BackColor = System.Drawing.SystemColors.Control;
            this._Label_31.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_31, "_Label_31");
            this._Label_31.ForeColor = System.Drawing.Color.Black;
            this._Label_31.Name = "_Label_31";
            // 
            // _Label_30
            // 
            this._Label_30.BackColor = System.Drawing.SystemColors.Control;
            this._Label_30.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_30, "_Label_30");
            this._Label_30.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_30.Name = "_Label_30";
            // 
            // _FrameHS_4
            // 
            this._FrameHS_4.BackColor = System.Drawing.SystemColors.Control;
            this._FrameHS_4.Controls.Add(this.cboSamplingDepth);
            this._FrameHS_4.Controls.Add(this.cboSamplingDepthMode);
            this._FrameHS_4.Controls.Add(this._Label_47);
            this._FrameHS_4.Controls.Add(this.lblSamplingDepth);
            resources.ApplyResources(this._FrameHS_4, "_FrameHS_4");
            this._FrameHS_4.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FrameHS_4.Name = "_FrameHS_4";
            this._FrameHS_4.TabStop = false;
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
            resources.ApplyResources(this.cboSamplingDepthMode, "cboSamplingDepthMode");
            this.cboSamplingDepthMode.BackColor = System.Drawing.SystemColors.Window;
            this.cboSamplingDepthMode.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboSamplingDepthMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSamplingDepthMode.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboSamplingDepthMode.Items.AddRange(new object[] {
            resources.GetString("cboSamplingDepthMode.Items"),
            resources.GetString("cboSamplingDepthMode.Items1")});
            this.cboSamplingDepthMode.Name = "cboSamplingDepthMode";
            this.cboSamplingDepthMode.SelectedIndexChanged += new System.EventHandler(this.cboSamplingDepthMode_SelectedIndexChanged);
            // 
            // _Label_47
            // 
            this._Label_47.BackColor = System.Drawing.SystemColors.Control;
            this._Label_47.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_47, "_Label_47");
            this._Label_47.ForeColor = System.Drawing.Color.Black;
            this._Label_47.Name = "_Label_47";
            // 
            // lblSamplingDepth
            // 
            this.lblSamplingDepth.BackColor = System.Drawing.SystemColors.Control;
            this.lblSamplingDepth.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.lblSamplingDepth, "lblSamplingDepth");
            this.lblSamplingDepth.ForeColor = System.Drawing.Color.Black;
            this.lblSamplingDepth.Name = "lblSamplingDepth";
            // 
            // _FrameHS_3
            // 
            this._FrameHS_3.BackColor = System.Drawing.SystemColors.Control;
            this._FrameHS_3.Controls.Add(this.chkAgitatorStandbyTempFlag);
            this._FrameHS_3.Controls.Add(this.label4);
            this._FrameHS_3.Controls.Add(this.cboAgitatorStandbyTemp);
            this._FrameHS_3.Controls.Add(this.chkHeatAgitatorFlag);
            this._FrameHS_3.Controls.Add(this.label3);
            this._FrameHS_3.Controls.Add(this.label1);
            this._FrameHS_3.Controls.Add(this.chkAgitatorWaitForReadinessFlag);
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
            this.tableLayoutPanel3.SetRowSpan(this._FrameHS_3, 3);
            this._FrameHS_3.TabStop = false;
            // 
            // chkAgitatorStandbyTempFlag
            // 
            resources.ApplyResources(this.chkAgitatorStandbyTempFlag, "chkAgitatorStandbyTempFlag");
            this.chkAgitatorStandbyTempFlag.BackColor = System.Drawing.SystemColors.Control;
            this.chkAgitatorStandbyTempFlag.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkAgitatorStandbyTempFlag.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkAgitatorStandbyTempFlag.Name = "chkAgitatorStandbyTempFlag";
            this.chkAgitatorStandbyTempFlag.UseVisualStyleBackColor = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // cboAgitatorStandbyTemp
            // 
            resources.ApplyResources(this.cboAgitatorStandbyTemp, "cboAgitatorStandbyTemp");
            this.cboAgitatorStandbyTemp.BackColor = System.Drawing.SystemColors.Window;
            this.cboAgitatorStandbyTemp.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboAgitatorStandbyTemp.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboAgitatorStandbyTemp.Name = "cboAgitatorStandbyTemp";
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
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // chkAgitatorWaitForReadinessFlag
            // 
            resources.ApplyResources(this.chkAgitatorWaitForReadinessFlag, "chkAgitatorWaitForReadinessFlag");
            this.chkAgitatorWaitForReadinessFlag.BackColor = System.Drawing.SystemColors.Control;
            this.chkAgitatorWaitForReadinessFlag.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkAgitatorWaitForReadinessFlag.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkAgitatorWaitForReadinessFlag.Name = "chkAgitatorWaitForReadinessFlag";
            this.chkAgitatorWaitForReadinessFlag.UseVisualStyleBackColor = false;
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
            this._FrameHS_2.Controls.Add(this.cboProgressiveIncubationTime);
            this._FrameHS_2.Controls.Add(this.lblProgressiveExtractTime);
            this._FrameHS_2.Controls.Add(this.comboBoxSPMEExtractTime);
            this._FrameHS_2.Controls.Add(this.comboBoxNeedleSpeedInVial);
            this._FrameHS_2.Controls.Add(this._Label_36);
            this._FrameHS_2.Controls.Add(this._Label_35);
            resources.ApplyResources(this._FrameHS_2, "_FrameHS_2");
            this._FrameHS_2.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FrameHS_2.Name = "_FrameHS_2";
            this._FrameHS_2.TabStop = false;
            // 
            // cboProgressiveIncubationTime
            // 
            resources.ApplyResources(this.cboProgressiveIncubationTime, "cboProgressiveIncubationTime");
            this.cboProgressiveIncubationTime.BackColor = System.Drawing.SystemColors.Window;
            this.cboProgressiveIncubationTime.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboProgressiveIncubationTime.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboProgressiveIncubationTime.Name = "cboProgressiveIncubationTime";
            // 
            // lblProgressiveExtractTime
            // 
            this.lblProgressiveExtractTime.BackColor = System.Drawing.SystemColors.Control;
            this.lblProgressiveExtractTime.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.lblProgressiveExtractTime, "lblProgressiveExtractTime");
            this.lblProgressiveExtractTime.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblProgressiveExtractTime.Name = "lblProgressiveExtractTime";
            // 
            // comboBoxSPMEExtractTime
            // 
            resources.ApplyResources(this.comboBoxSPMEExtractTime, "comboBoxSPMEExtractTime");
            this.comboBoxSPMEExtractTime.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxSPMEExtractTime.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxSPMEExtractTime.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxSPMEExtractTime.Name = "comboBoxSPMEExtractTime";
            // 
            // comboBoxNeedleSpeedInVial
            // 
            resources.ApplyResources(this.comboBoxNeedleSpeedInVial, "comboBoxNeedleSpeedInVial");
            this.comboBoxNeedleSpeedInVial.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxNeedleSpeedInVial.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxNeedleSpeedInVial.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxNeedleSpeedInVial.Name = "comboBoxNeedleSpeedInVial";
            // 
            // _Label_36
            // 
            this._Label_36.BackColor = System.Drawing.SystemColors.Control;
            this._Label_36.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_36, "_Label_36");
            this._Label_36.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_36.Name = "_Label_36";
            // 
            // _Label_35
            // 
            resources.ApplyResources(this._Label_35, "_Label_35");
            this._Label_35.BackColor = System.Drawing.SystemColors.Control;
            this._Label_35.Cursor = System.Windows.Forms.Cursors.Default;
            this._Label_35.ForeColor = System.Drawing.Color.Black;
            this._Label_35.Name = "_Label_35";
            // 
            // SPMEMethodGeneralCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SPMEMethodGeneralCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this._FrameHS_1.ResumeLayout(false);
            this._FrameHS_0.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this._Frame_17.ResumeLayout(false);
            this._Frame_17.PerformLayout();
            this._FrameHS_4.ResumeLayout(false);
            this._FrameHS_3.ResumeLayout(false);
            this._FrameHS_3.PerformLayout();
            this._FrameHS_2.ResumeLayout(false);
            this._FrameHS_2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
