namespace Brimerel.TriPlusII.Controls
{
    partial class HSMethodGeneralCtrl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HSMethodGeneralCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxSyringeType = new System.Windows.Forms.GroupBox();
            this.comboBoxSyringeNeedleLength = new System.Windows.Forms.ComboBox();
            this.labelNeedleLength = new System.Windows.Forms.Label();
            this.comboBoxSyringeVolume = new System.Windows.Forms.ComboBox();
            this.labelSyringVolume = new System.Windows.Forms.Label();
            this.FrameDoublePro = new System.Windows.Forms.GroupBox();
            this.comboBoxSampleDelta = new AutoCompleteComboBox();
            this.comboBoxInjectionPort2 = new System.Windows.Forms.ComboBox();
            this.comboBoxTimeBetweenInjections = new AutoCompleteComboBox();
            this._Label_9 = new System.Windows.Forms.Label();
            this._Label_8 = new System.Windows.Forms.Label();
            this._Label_7 = new System.Windows.Forms.Label();
            this._FrameHS_5 = new System.Windows.Forms.GroupBox();
            this.cboSamplingDepth = new AutoCompleteComboBox();
            this.cboSamplingDepthMode = new System.Windows.Forms.ComboBox();
            this.lblSamplingDepth = new System.Windows.Forms.Label();
            this._Label_41 = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._FrameHS_1 = new System.Windows.Forms.GroupBox();
            this.cboIncubationMode = new System.Windows.Forms.ComboBox();
            this._Label_1 = new System.Windows.Forms.Label();
            this._FrameHS_0 = new System.Windows.Forms.GroupBox();
            this.comboBoxInjectionPort = new System.Windows.Forms.ComboBox();
            this._Label_0 = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this._FrameHS_4 = new System.Windows.Forms.GroupBox();
            this.cboEnrichmentDelay = new AutoCompleteComboBox();
            this.cboEnrichmentCounts = new AutoCompleteComboBox();
            this.comboBoxSampleVolume = new AutoCompleteComboBox();
            this.lblEnrichmentDelay = new System.Windows.Forms.Label();
            this.lblEnrichmentCount = new System.Windows.Forms.Label();
            this._Label_3 = new System.Windows.Forms.Label();
            this._FrameHS_3 = new System.Windows.Forms.GroupBox();
            this.chkHeatAgitatorFlag = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cboMHEVentingTime = new AutoCompleteComboBox();
            this.cboAgitatorTemperature = new AutoCompleteComboBox();
            this.cboIncubationTime = new AutoCompleteComboBox();
            this.cboAgitatorOn = new AutoCompleteComboBox();
            this.cboProgressiveIncubationTime = new AutoCompleteComboBox();
            this.cboAgitatorOff = new AutoCompleteComboBox();
            this.lblMHEVentingTime = new System.Windows.Forms.Label();
            this._Label_6 = new System.Windows.Forms.Label();
            this._Label_5 = new System.Windows.Forms.Label();
            this.lblProgressiveIncubationTime = new System.Windows.Forms.Label();
            this._Label_4 = new System.Windows.Forms.Label();
            this._FrameHS_2 = new System.Windows.Forms.GroupBox();
            this.cboAnalysisTime = new AutoCompleteComboBox();
            this._Label_2 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBoxSyringeType.SuspendLayout();
            this.FrameDoublePro.SuspendLayout();
            this._FrameHS_5.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this._FrameHS_1.SuspendLayout();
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
            this.tableLayoutPanel1.Controls.Add(this.groupBoxSyringeType, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.FrameDoublePro, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this._FrameHS_5, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // groupBoxSyringeType
            // 
            this.groupBoxSyringeType.Controls.Add(this.comboBoxSyringeNeedleLength);
            this.groupBoxSyringeType.Controls.Add(this.labelNeedleLength);
            this.groupBoxSyringeType.Controls.Add(this.comboBoxSyringeVolume);
            this.groupBoxSyringeType.Controls.Add(this.labelSyringVolume);
            resources.ApplyResources(this.groupBoxSyringeType, "groupBoxSyringeType");
            this.groupBoxSyringeType.Name = "groupBoxSyringeType";
            this.groupBoxSyringeType.TabStop = false;
            // 
            // comboBoxSyringeNeedleLength
            // 
            resources.ApplyResources(this.comboBoxSyringeNeedleLength, "comboBoxSyringeNeedleLength");
            this.comboBoxSyringeNeedleLength.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSyringeNeedleLength.FormattingEnabled = true;
            this.comboBoxSyringeNeedleLength.Name = "comboBoxSyringeNeedleLength";
            this.comboBoxSyringeNeedleLength.SelectedIndexChanged += new System.EventHandler(this.comboBoxSyringeNeedleLength_SelectedIndexChanged);
            // 
            // labelNeedleLength
            // 
            resources.ApplyResources(this.labelNeedleLength, "labelNeedleLength");
            this.labelNeedleLength.Name = "labelNeedleLength";
            // 
            // comboBoxSyringeVolume
            // 
            this.comboBoxSyringeVolume.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSyringeVolume.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxSyringeVolume, "comboBoxSyringeVolume");
            this.comboBoxSyringeVolume.Name = "comboBoxSyringeVolume";
            this.comboBoxSyringeVolume.SelectedIndexChanged += new System.EventHandler(this.comboBoxSyringeVolume_SelectedIndexChanged);
            // 
            // labelSyringVolume
            // 
            resources.ApplyResources(this.labelSyringVolume, "labelSyringVolume");
            this.labelSyringVolume.Name = "labelSyringVolume";
            // 
            // FrameDoublePro
            // 
            this.FrameDoublePro.BackColor = System.Drawing.SystemColors.Control;
            this.FrameDoublePro.Controls.Add(this.comboBoxSampleDelta);
            this.FrameDoublePro.Controls.Add(this.comboBoxInjectionPort2);
            this.FrameDoublePro.Controls.Add(this.comboBoxTimeBetweenInjections);
            this.FrameDoublePro.Controls.Add(this._Label_9);
            this.FrameDoublePro.Controls.Add(this._Label_8);
            this.FrameDoublePro.Controls.Add(this._Label_7);
            resources.ApplyResources(this.FrameDoublePro, "FrameDoublePro");
            this.FrameDoublePro.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FrameDoublePro.Name = "FrameDoublePro";
            this.FrameDoublePro.TabStop = false;
            // 
            // comboBoxSampleDelta
            // 
            resources.ApplyResources(this.comboBoxSampleDelta, "comboBoxSampleDelta");
            this.comboBoxSampleDelta.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxSampleDelta.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxSampleDelta.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxSampleDelta.Name = "comboBoxSampleDelta";
            // 
            // comboBoxInjectionPort2
            // 
            this.comboBoxInjectionPort2.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxInjectionPort2.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxInjectionPort2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxInjectionPort2, "comboBoxInjectionPort2");
            this.comboBoxInjectionPort2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxInjectionPort2.Items.AddRange(new object[] {
            resources.GetString("comboBoxInjectionPort2.Items"),
            resources.GetString("comboBoxInjectionPort2.Items1"),
            resources.GetString("comboBoxInjectionPort2.Items2"),
            resources.GetString("comboBoxInjectionPort2.Items3")});
            this.comboBoxInjectionPort2.Name = "comboBoxInjectionPort2";
            // 
            // comboBoxTimeBetweenInjections
            // 
            this.comboBoxTimeBetweenInjections.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxTimeBetweenInjections.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.comboBoxTimeBetweenInjections, "comboBoxTimeBetweenInjections");
            this.comboBoxTimeBetweenInjections.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxTimeBetweenInjections.Name = "comboBoxTimeBetweenInjections";
            // 
            // _Label_9
            // 
            this._Label_9.BackColor = System.Drawing.SystemColors.Control;
            this._Label_9.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_9, "_Label_9");
            this._Label_9.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_9.Name = "_Label_9";
            // 
            // _Label_8
            // 
            resources.ApplyResources(this._Label_8, "_Label_8");
            this._Label_8.BackColor = System.Drawing.SystemColors.Control;
            this._Label_8.Cursor = System.Windows.Forms.Cursors.Default;
            this._Label_8.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_8.Name = "_Label_8";
            // 
            // _Label_7
            // 
            this._Label_7.BackColor = System.Drawing.SystemColors.Control;
            this._Label_7.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_7, "_Label_7");
            this._Label_7.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_7.Name = "_Label_7";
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
            this._FrameHS_4.Controls.Add(this.cboEnrichmentDelay);
            this._FrameHS_4.Controls.Add(this.cboEnrichmentCounts);
            this._FrameHS_4.Controls.Add(this.comboBoxSampleVolume);
            this._FrameHS_4.Controls.Add(this.lblEnrichmentDelay);
            this._FrameHS_4.Controls.Add(this.lblEnrichmentCount);
            this._FrameHS_4.Controls.Add(this._Label_3);
            resources.ApplyResources(this._FrameHS_4, "_FrameHS_4");
            this._FrameHS_4.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FrameHS_4.Name = "_FrameHS_4";
            this._FrameHS_4.TabStop = false;
            // 
            // cboEnrichmentDelay
            // 
            this.cboEnrichmentDelay.BackColor = System.Drawing.SystemColors.Window;
            this.cboEnrichmentDelay.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.cboEnrichmentDelay, "cboEnrichmentDelay");
            this.cboEnrichmentDelay.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboEnrichmentDelay.Name = "cboEnrichmentDelay";
            // 
            // cboEnrichmentCounts
            // 
            this.cboEnrichmentCounts.BackColor = System.Drawing.SystemColors.Window;
            this.cboEnrichmentCounts.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.cboEnrichmentCounts, "cboEnrichmentCounts");
            this.cboEnrichmentCounts.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboEnrichmentCounts.Name = "cboEnrichmentCounts";
            // 
            // comboBoxSampleVolume
            // 
            this.comboBoxSampleVolume.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxSampleVolume.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.comboBoxSampleVolume, "comboBoxSampleVolume");
            this.comboBoxSampleVolume.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxSampleVolume.Name = "comboBoxSampleVolume";
            // 
            // lblEnrichmentDelay
            // 
            this.lblEnrichmentDelay.BackColor = System.Drawing.SystemColors.Control;
            this.lblEnrichmentDelay.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.lblEnrichmentDelay, "lblEnrichmentDelay");
            this.lblEnrichmentDelay.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblEnrichmentDelay.Name = "lblEnrichmentDelay";
            // 
            // lblEnrichmentCount
            // 
            this.lblEnrichmentCount.BackColor = System.Drawing.SystemColors.Control;
            this.lblEnrichmentCount.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.lblEnrichmentCount, "lblEnrichmentCount");
            this.lblEnrichmentCount.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblEnrichmentCount.Name = "lblEnrichmentCount";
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
            this._FrameHS_3.Controls.Add(this.cboMHEVentingTime);
            this._FrameHS_3.Controls.Add(this.cboAgitatorTemperature);
            this._FrameHS_3.Controls.Add(this.cboIncubationTime);
            this._FrameHS_3.Controls.Add(this.cboAgitatorOn);
            this._FrameHS_3.Controls.Add(this.cboProgressiveIncubationTime);
            this._FrameHS_3.Controls.Add(this.cboAgitatorOff);
            this._FrameHS_3.Controls.Add(this.lblMHEVentingTime);
            this._FrameHS_3.Controls.Add(this._Label_6);
            this._FrameHS_3.Controls.Add(this._Label_5);
            this._FrameHS_3.Controls.Add(this.lblProgressiveIncubationTime);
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
            // cboMHEVentingTime
            // 
            resources.ApplyResources(this.cboMHEVentingTime, "cboMHEVentingTime");
            this.cboMHEVentingTime.BackColor = System.Drawing.SystemColors.Window;
            this.cboMHEVentingTime.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboMHEVentingTime.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboMHEVentingTime.Name = "cboMHEVentingTime";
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
            // cboProgressiveIncubationTime
            // 
            resources.ApplyResources(this.cboProgressiveIncubationTime, "cboProgressiveIncubationTime");
            this.cboProgressiveIncubationTime.BackColor = System.Drawing.SystemColors.Window;
            this.cboProgressiveIncubationTime.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboProgressiveIncubationTime.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboProgressiveIncubationTime.Name = "cboProgressiveIncubationTime";
            // 
            // cboAgitatorOff
            // 
            resources.ApplyResources(this.cboAgitatorOff, "cboAgitatorOff");
            this.cboAgitatorOff.BackColor = System.Drawing.SystemColors.Window;
            this.cboAgitatorOff.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboAgitatorOff.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboAgitatorOff.Name = "cboAgitatorOff";
            // 
            // lblMHEVentingTime
            // 
            resources.ApplyResources(this.lblMHEVentingTime, "lblMHEVentingTime");
            this.lblMHEVentingTime.BackColor = System.Drawing.SystemColors.Control;
            this.lblMHEVentingTime.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblMHEVentingTime.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMHEVentingTime.Name = "lblMHEVentingTime";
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
            // lblProgressiveIncubationTime
            // 
            this.lblProgressiveIncubationTime.BackColor = System.Drawing.SystemColors.Control;
            this.lblProgressiveIncubationTime.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.lblProgressiveIncubationTime, "lblProgressiveIncubationTime");
            this.lblProgressiveIncubationTime.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblProgressiveIncubationTime.Name = "lblProgressiveIncubationTime";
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
            // HSMethodGeneralCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "HSMethodGeneralCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.groupBoxSyringeType.ResumeLayout(false);
            this.groupBoxSyringeType.PerformLayout();
            this.FrameDoublePro.ResumeLayout(false);
            this.FrameDoublePro.PerformLayout();
            this._FrameHS_5.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this._FrameHS_1.ResumeLayout(false);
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
        internal System.Windows.Forms.GroupBox _FrameHS_1;
        internal System.Windows.Forms.ComboBox cboIncubationMode;
        internal System.Windows.Forms.Label _Label_1;
        internal System.Windows.Forms.GroupBox _FrameHS_0;
        internal System.Windows.Forms.ComboBox comboBoxInjectionPort;
        internal System.Windows.Forms.Label _Label_0;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        internal System.Windows.Forms.GroupBox _FrameHS_3;
        internal AutoCompleteComboBox cboMHEVentingTime;
        internal AutoCompleteComboBox cboAgitatorTemperature;
        internal AutoCompleteComboBox cboIncubationTime;
        internal AutoCompleteComboBox cboAgitatorOn;
        internal AutoCompleteComboBox cboProgressiveIncubationTime;
        internal AutoCompleteComboBox cboAgitatorOff;
        internal System.Windows.Forms.Label lblMHEVentingTime;
        internal System.Windows.Forms.Label _Label_6;
        internal System.Windows.Forms.Label _Label_5;
        internal System.Windows.Forms.Label lblProgressiveIncubationTime;
        internal System.Windows.Forms.Label _Label_4;
        internal System.Windows.Forms.GroupBox FrameDoublePro;
        internal AutoCompleteComboBox comboBoxSampleDelta;
        internal System.Windows.Forms.ComboBox comboBoxInjectionPort2;
        internal AutoCompleteComboBox comboBoxTimeBetweenInjections;
        internal System.Windows.Forms.Label _Label_9;
        internal System.Windows.Forms.Label _Label_8;
        internal System.Windows.Forms.Label _Label_7;
        internal System.Windows.Forms.GroupBox _FrameHS_5;
        internal System.Windows.Forms.GroupBox _FrameHS_4;
        internal AutoCompleteComboBox cboEnrichmentDelay;
        internal AutoCompleteComboBox cboEnrichmentCounts;
        internal AutoCompleteComboBox comboBoxSampleVolume;
        internal System.Windows.Forms.Label lblEnrichmentDelay;
        internal System.Windows.Forms.Label lblEnrichmentCount;
        internal System.Windows.Forms.Label _Label_3;
        internal System.Windows.Forms.GroupBox _FrameHS_2;
        internal AutoCompleteComboBox cboAnalysisTime;
        internal System.Windows.Forms.Label _Label_2;
        private System.Windows.Forms.GroupBox groupBoxSyringeType;
        private System.Windows.Forms.ComboBox comboBoxSyringeNeedleLength;
        private System.Windows.Forms.Label labelNeedleLength;
        private System.Windows.Forms.ComboBox comboBoxSyringeVolume;
        private System.Windows.Forms.Label labelSyringVolume;
        internal AutoCompleteComboBox cboSamplingDepth;
        internal System.Windows.Forms.ComboBox cboSamplingDepthMode;
        internal System.Windows.Forms.Label lblSamplingDepth;
        internal System.Windows.Forms.Label _Label_41;
        private System.Windows.Forms.Label label3;
        internal System.Windows.Forms.CheckBox chkHeatAgitatorFlag;
    }
}
