namespace Brimerel.TriPlusII.Controls
{
    partial class BarcodeVialCtrl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BarcodeVialCtrl));
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.Frame_VialInfo = new System.Windows.Forms.GroupBox();
            this.comboBoxSyringID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxRackID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.labelStation = new System.Windows.Forms.Label();
            this.comboBoxTrayPosition = new AutoCompleteComboBox();
            this.Label_First = new System.Windows.Forms.Label();
            this.tableLayoutPanel.SuspendLayout();
            this.Frame_VialInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.Controls.Add(this.Frame_VialInfo, 0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // Frame_VialInfo
            // 
            this.Frame_VialInfo.BackColor = System.Drawing.SystemColors.Control;
            this.Frame_VialInfo.Controls.Add(this.comboBoxSyringID);
            this.Frame_VialInfo.Controls.Add(this.label1);
            this.Frame_VialInfo.Controls.Add(this.comboBoxRackID);
            this.Frame_VialInfo.Controls.Add(this.labelStation);
            this.Frame_VialInfo.Controls.Add(this.comboBoxTrayPosition);
            this.Frame_VialInfo.Controls.Add(this.Label_First);
            resources.ApplyResources(this.Frame_VialInfo, "Frame_VialInfo");
            this.Frame_VialInfo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Frame_VialInfo.Name = "Frame_VialInfo";
            this.Frame_VialInfo.TabStop = false;
            // 
            // comboBoxSyringID
            // 
            this.comboBoxSyringID.HighLightColor = System.Drawing.Color.FromArgb(235, 237, 249);
            this.comboBoxSyringID.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxSyringID, "comboBoxSyringID");
            this.comboBoxSyringID.Name = "comboBoxSyringID";
            this.comboBoxSyringID.SelectedIndex = -1;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxRackID
            // 
            this.comboBoxRackID.HighLightColor = System.Drawing.Color.FromArgb(235, 237, 249);
            this.comboBoxRackID.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxRackID, "comboBoxRackID");
            this.comboBoxRackID.Name = "comboBoxRackID";
            this.comboBoxRackID.SelectedIndex = -1;
            // 
            // labelStation
            // 
            resources.ApplyResources(this.labelStation, "labelStation");
            this.labelStation.Name = "labelStation";
            this.labelStation.UseMnemonic = false;
            // 
            // comboBoxTrayPosition
            // 
            this.comboBoxTrayPosition.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxTrayPosition.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.comboBoxTrayPosition, "comboBoxTrayPosition");
            this.comboBoxTrayPosition.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxTrayPosition.Name = "comboBoxTrayPosition";
            // 
            // Label_First
            // 
            this.Label_First.BackColor = System.Drawing.SystemColors.Control;
            this.Label_First.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.Label_First, "Label_First");
            this.Label_First.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label_First.Name = "Label_First";
            // 
            // BarcodeVialCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "BarcodeVialCtrl";
            this.tableLayoutPanel.ResumeLayout(false);
            this.Frame_VialInfo.ResumeLayout(false);
            this.Frame_VialInfo.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        public System.Windows.Forms.GroupBox Frame_VialInfo;
        public AutoCompleteComboBox comboBoxTrayPosition;
        public System.Windows.Forms.Label Label_First;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxRackID;
        private System.Windows.Forms.Label labelStation;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxSyringID;
        private System.Windows.Forms.Label label1;
    }
}
