namespace Brimerel.TriPlusII.Controls
{
    partial class ITEXConditioningCtrl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ITEXConditioningCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._FrameHS_6 = new System.Windows.Forms.GroupBox();
            this.comboBoxSyringID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.intTextboxTrapConditioningTime = new Brimerel.GCMS.Controls.IntegerTextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cboTrapConditioningTemp = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cboSyringeTemperature = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this._FrameHS_6.SuspendLayout();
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
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_6, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _FrameHS_6
            // 
            this._FrameHS_6.BackColor = System.Drawing.SystemColors.Control;
            this._FrameHS_6.Controls.Add(this.comboBoxSyringID);
            this._FrameHS_6.Controls.Add(this.label2);
            this._FrameHS_6.Controls.Add(this.intTextboxTrapConditioningTime);
            this._FrameHS_6.Controls.Add(this.label6);
            this._FrameHS_6.Controls.Add(this.cboTrapConditioningTemp);
            this._FrameHS_6.Controls.Add(this.label7);
            this._FrameHS_6.Controls.Add(this.label3);
            this._FrameHS_6.Controls.Add(this.cboSyringeTemperature);
            resources.ApplyResources(this._FrameHS_6, "_FrameHS_6");
            this._FrameHS_6.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FrameHS_6.Name = "_FrameHS_6";
            this._FrameHS_6.TabStop = false;
            // 
            // comboBoxSyringID
            // 
            resources.ApplyResources(this.comboBoxSyringID, "comboBoxSyringID");
            this.comboBoxSyringID.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxSyringID.InActiveColor = System.Drawing.SystemColors.Control;
            this.comboBoxSyringID.Name = "comboBoxSyringID";
            this.comboBoxSyringID.SelectedIndex = -1;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // intTextboxTrapConditioningTime
            // 
            resources.ApplyResources(this.intTextboxTrapConditioningTime, "intTextboxTrapConditioningTime");
            this.intTextboxTrapConditioningTime.DefaultValue = 0;
            this.intTextboxTrapConditioningTime.MaxValue = 0;
            this.intTextboxTrapConditioningTime.MinValue = 0;
            this.intTextboxTrapConditioningTime.Name = "intTextboxTrapConditioningTime";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // cboTrapConditioningTemp
            // 
            resources.ApplyResources(this.cboTrapConditioningTemp, "cboTrapConditioningTemp");
            this.cboTrapConditioningTemp.BackColor = System.Drawing.SystemColors.Window;
            this.cboTrapConditioningTemp.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboTrapConditioningTemp.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboTrapConditioningTemp.Name = "cboTrapConditioningTemp";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.BackColor = System.Drawing.SystemColors.Control;
            this.label7.Cursor = System.Windows.Forms.Cursors.Default;
            this.label7.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label7.Name = "label7";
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
            // ITEXConditioningCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ITEXConditioningCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this._FrameHS_6.ResumeLayout(false);
            this._FrameHS_6.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        internal System.Windows.Forms.GroupBox _FrameHS_6;
        private Brimerel.GCMS.Controls.IntegerTextBox intTextboxTrapConditioningTime;
        private System.Windows.Forms.Label label6;
        internal AutoCompleteComboBox cboTrapConditioningTemp;
        internal System.Windows.Forms.Label label7;
        internal System.Windows.Forms.Label label3;
        internal AutoCompleteComboBox cboSyringeTemperature;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxSyringID;
        private System.Windows.Forms.Label label2;
    }
}
