namespace Brimerel.TriPlusII.Controls
{
    partial class ITEXSyncCtrl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        internal System.Windows.Forms.GroupBox _FrameHS_10;
        internal System.Windows.Forms.CheckBox chkAgitatorWaitForReadinessFlag;
        internal System.Windows.Forms.CheckBox chkSyringeWaitForReadinessFlag;
        internal System.Windows.Forms.GroupBox _FrameHS_11;
        internal System.Windows.Forms.ComboBox cbo_ITEXStartSync;
        internal System.Windows.Forms.Label _lbl_Title_40;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        internal System.Windows.Forms.GroupBox _FrameHS_13;
        internal AutoCompleteComboBox cboAnticipatedEndIncubationTime;
        internal System.Windows.Forms.Label _Label_25;
        internal System.Windows.Forms.GroupBox _FrameHS_3;
        internal System.Windows.Forms.CheckBox chkAgitatorStandbyTempFlag;
        private System.Windows.Forms.Label label3;
        internal AutoCompleteComboBox cboAgitatorStandbyTemp;
        internal System.Windows.Forms.CheckBox chkTrapStandbyTempFlag;
        private System.Windows.Forms.Label label5;
        internal AutoCompleteComboBox cboTrapStandbyTemp;
        internal System.Windows.Forms.CheckBox chkSyringeStandbyTempFlag;
        private System.Windows.Forms.Label label4;
        internal AutoCompleteComboBox cboSyringeStandbyTemp;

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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ITEXSyncCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._FrameHS_3 = new System.Windows.Forms.GroupBox();
            this.chkTrapStandbyTempFlag = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cboTrapStandbyTemp = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.chkSyringeStandbyTempFlag = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cboSyringeStandbyTemp = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.chkAgitatorStandbyTempFlag = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cboAgitatorStandbyTemp = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this._FrameHS_13 = new System.Windows.Forms.GroupBox();
            this.cboAnticipatedEndIncubationTime = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this._Label_25 = new System.Windows.Forms.Label();
            this._FrameHS_10 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.chkAgitatorWaitForReadinessFlag = new System.Windows.Forms.CheckBox();
            this.chkSyringeWaitForReadinessFlag = new System.Windows.Forms.CheckBox();
            this._FrameHS_11 = new System.Windows.Forms.GroupBox();
            this.cbo_ITEXStartSync = new System.Windows.Forms.ComboBox();
            this._lbl_Title_40 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this._FrameHS_3.SuspendLayout();
            this._FrameHS_13.SuspendLayout();
            this._FrameHS_10.SuspendLayout();
            this._FrameHS_11.SuspendLayout();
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
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_3, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_13, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_10, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_11, 1, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _FrameHS_3
            // 
            this._FrameHS_3.BackColor = System.Drawing.SystemColors.Control;
            this._FrameHS_3.Controls.Add(this.chkTrapStandbyTempFlag);
            this._FrameHS_3.Controls.Add(this.label5);
            this._FrameHS_3.Controls.Add(this.cboTrapStandbyTemp);
            this._FrameHS_3.Controls.Add(this.chkSyringeStandbyTempFlag);
            this._FrameHS_3.Controls.Add(this.label4);
            this._FrameHS_3.Controls.Add(this.cboSyringeStandbyTemp);
            this._FrameHS_3.Controls.Add(this.chkAgitatorStandbyTempFlag);
            this._FrameHS_3.Controls.Add(this.label3);
            this._FrameHS_3.Controls.Add(this.cboAgitatorStandbyTemp);
            resources.ApplyResources(this._FrameHS_3, "_FrameHS_3");
            this._FrameHS_3.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FrameHS_3.Name = "_FrameHS_3";
            this._FrameHS_3.TabStop = false;
            // 
            // chkTrapStandbyTempFlag
            // 
            resources.ApplyResources(this.chkTrapStandbyTempFlag, "chkTrapStandbyTempFlag");
            this.chkTrapStandbyTempFlag.BackColor = System.Drawing.SystemColors.Control;
            this.chkTrapStandbyTempFlag.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkTrapStandbyTempFlag.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkTrapStandbyTempFlag.Name = "chkTrapStandbyTempFlag";
            this.chkTrapStandbyTempFlag.UseVisualStyleBackColor = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cboTrapStandbyTemp
            // 
            resources.ApplyResources(this.cboTrapStandbyTemp, "cboTrapStandbyTemp");
            this.cboTrapStandbyTemp.BackColor = System.Drawing.SystemColors.Window;
            this.cboTrapStandbyTemp.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboTrapStandbyTemp.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboTrapStandbyTemp.Name = "cboTrapStandbyTemp";
            // 
            // chkSyringeStandbyTempFlag
            // 
            resources.ApplyResources(this.chkSyringeStandbyTempFlag, "chkSyringeStandbyTempFlag");
            this.chkSyringeStandbyTempFlag.BackColor = System.Drawing.SystemColors.Control;
            this.chkSyringeStandbyTempFlag.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkSyringeStandbyTempFlag.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkSyringeStandbyTempFlag.Name = "chkSyringeStandbyTempFlag";
            this.chkSyringeStandbyTempFlag.UseVisualStyleBackColor = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // cboSyringeStandbyTemp
            // 
            resources.ApplyResources(this.cboSyringeStandbyTemp, "cboSyringeStandbyTemp");
            this.cboSyringeStandbyTemp.BackColor = System.Drawing.SystemColors.Window;
            this.cboSyringeStandbyTemp.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboSyringeStandbyTemp.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboSyringeStandbyTemp.Name = "cboSyringeStandbyTemp";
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
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cboAgitatorStandbyTemp
            // 
            resources.ApplyResources(this.cboAgitatorStandbyTemp, "cboAgitatorStandbyTemp");
            this.cboAgitatorStandbyTemp.BackColor = System.Drawing.SystemColors.Window;
            this.cboAgitatorStandbyTemp.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboAgitatorStandbyTemp.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboAgitatorStandbyTemp.Name = "cboAgitatorStandbyTemp";
            // 
            // _FrameHS_13
            // 
            this._FrameHS_13.BackColor = System.Drawing.SystemColors.Control;
            this._FrameHS_13.Controls.Add(this.cboAnticipatedEndIncubationTime);
            this._FrameHS_13.Controls.Add(this._Label_25);
            resources.ApplyResources(this._FrameHS_13, "_FrameHS_13");
            this._FrameHS_13.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FrameHS_13.Name = "_FrameHS_13";
            this._FrameHS_13.TabStop = false;
            // 
            // cboAnticipatedEndIncubationTime
            // 
            resources.ApplyResources(this.cboAnticipatedEndIncubationTime, "cboAnticipatedEndIncubationTime");
            this.cboAnticipatedEndIncubationTime.BackColor = System.Drawing.SystemColors.Window;
            this.cboAnticipatedEndIncubationTime.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboAnticipatedEndIncubationTime.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboAnticipatedEndIncubationTime.Items.AddRange(new object[] {
            resources.GetString("cboAnticipatedEndIncubationTime.Items"),
            resources.GetString("cboAnticipatedEndIncubationTime.Items1"),
            resources.GetString("cboAnticipatedEndIncubationTime.Items2")});
            this.cboAnticipatedEndIncubationTime.Name = "cboAnticipatedEndIncubationTime";
            // 
            // _Label_25
            // 
            this._Label_25.BackColor = System.Drawing.SystemColors.Control;
            this._Label_25.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_25, "_Label_25");
            this._Label_25.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_25.Name = "_Label_25";
            // 
            // _FrameHS_10
            // 
            this._FrameHS_10.BackColor = System.Drawing.SystemColors.Control;
            this._FrameHS_10.Controls.Add(this.label2);
            this._FrameHS_10.Controls.Add(this.label1);
            this._FrameHS_10.Controls.Add(this.chkAgitatorWaitForReadinessFlag);
            this._FrameHS_10.Controls.Add(this.chkSyringeWaitForReadinessFlag);
            resources.ApplyResources(this._FrameHS_10, "_FrameHS_10");
            this._FrameHS_10.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FrameHS_10.Name = "_FrameHS_10";
            this._FrameHS_10.TabStop = false;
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
            // chkAgitatorWaitForReadinessFlag
            // 
            resources.ApplyResources(this.chkAgitatorWaitForReadinessFlag, "chkAgitatorWaitForReadinessFlag");
            this.chkAgitatorWaitForReadinessFlag.BackColor = System.Drawing.SystemColors.Control;
            this.chkAgitatorWaitForReadinessFlag.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkAgitatorWaitForReadinessFlag.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkAgitatorWaitForReadinessFlag.Name = "chkAgitatorWaitForReadinessFlag";
            this.chkAgitatorWaitForReadinessFlag.UseVisualStyleBackColor = false;
            // 
            // chkSyringeWaitForReadinessFlag
            // 
            resources.ApplyResources(this.chkSyringeWaitForReadinessFlag, "chkSyringeWaitForReadinessFlag");
            this.chkSyringeWaitForReadinessFlag.BackColor = System.Drawing.SystemColors.Control;
            this.chkSyringeWaitForReadinessFlag.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkSyringeWaitForReadinessFlag.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkSyringeWaitForReadinessFlag.Name = "chkSyringeWaitForReadinessFlag";
            this.chkSyringeWaitForReadinessFlag.UseVisualStyleBackColor = false;
            // 
            // _FrameHS_11
            // 
            this._FrameHS_11.BackColor = System.Drawing.SystemColors.Control;
            this._FrameHS_11.Controls.Add(this.cbo_ITEXStartSync);
            this._FrameHS_11.Controls.Add(this._lbl_Title_40);
            resources.ApplyResources(this._FrameHS_11, "_FrameHS_11");
            this._FrameHS_11.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FrameHS_11.Name = "_FrameHS_11";
            this._FrameHS_11.TabStop = false;
            // 
            // cbo_ITEXStartSync
            // 
            resources.ApplyResources(this.cbo_ITEXStartSync, "cbo_ITEXStartSync");
            this.cbo_ITEXStartSync.BackColor = System.Drawing.SystemColors.Window;
            this.cbo_ITEXStartSync.Cursor = System.Windows.Forms.Cursors.Default;
            this.cbo_ITEXStartSync.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbo_ITEXStartSync.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cbo_ITEXStartSync.Items.AddRange(new object[] {
            resources.GetString("cbo_ITEXStartSync.Items"),
            resources.GetString("cbo_ITEXStartSync.Items1")});
            this.cbo_ITEXStartSync.Name = "cbo_ITEXStartSync";
            // 
            // _lbl_Title_40
            // 
            this._lbl_Title_40.BackColor = System.Drawing.SystemColors.Control;
            this._lbl_Title_40.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._lbl_Title_40, "_lbl_Title_40");
            this._lbl_Title_40.ForeColor = System.Drawing.Color.Black;
            this._lbl_Title_40.Name = "_lbl_Title_40";
            // 
            // ITEXSyncCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ITEXSyncCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this._FrameHS_3.ResumeLayout(false);
            this._FrameHS_3.PerformLayout();
            this._FrameHS_13.ResumeLayout(false);
            this._FrameHS_10.ResumeLayout(false);
            this._FrameHS_10.PerformLayout();
            this._FrameHS_11.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
