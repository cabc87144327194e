namespace Brimerel.TriPlusII.Controls
{
    partial class LiquidMethodConfigurationCtrl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LiquidMethodConfigurationCtrl));
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.comboBoxSecondaryTrayID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.comboBoxPrimaryTrayID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.groupBoxInternalStandardStation = new System.Windows.Forms.GroupBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.comboBoxIntStandardStationID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.comboBoxRackID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.labelSolventStation = new System.Windows.Forms.Label();
            this.comboBoxSolventStationID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.labelStation = new System.Windows.Forms.Label();
            this.groupBoxWashStation = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.comboBoxPreWashStationID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxSyringID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.labelSyringID = new System.Windows.Forms.Label();
            this.groupBoxInjectors = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxInjectionTypeD = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.comboBoxInjectionTypeC = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.comboBoxInjectionTypeB = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.comboBoxInjectionTypeA = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tableLayoutPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBoxInternalStandardStation.SuspendLayout();
            this.groupBoxWashStation.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBoxInjectors.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.groupBox2, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.groupBoxInternalStandardStation, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.groupBoxWashStation, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.groupBox4, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.groupBoxInjectors, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.comboBoxSecondaryTrayID);
            this.groupBox2.Controls.Add(this.comboBoxPrimaryTrayID);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.label12);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // comboBoxSecondaryTrayID
            // 
            this.comboBoxSecondaryTrayID.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxSecondaryTrayID.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxSecondaryTrayID, "comboBoxSecondaryTrayID");
            this.comboBoxSecondaryTrayID.Name = "comboBoxSecondaryTrayID";
            this.comboBoxSecondaryTrayID.SelectedIndex = -1;
            // 
            // comboBoxPrimaryTrayID
            // 
            this.comboBoxPrimaryTrayID.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxPrimaryTrayID.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxPrimaryTrayID, "comboBoxPrimaryTrayID");
            this.comboBoxPrimaryTrayID.Name = "comboBoxPrimaryTrayID";
            this.comboBoxPrimaryTrayID.SelectedIndex = -1;
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            this.label11.UseMnemonic = false;
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            this.label12.UseMnemonic = false;
            // 
            // groupBoxInternalStandardStation
            // 
            this.groupBoxInternalStandardStation.Controls.Add(this.label13);
            this.groupBoxInternalStandardStation.Controls.Add(this.label9);
            this.groupBoxInternalStandardStation.Controls.Add(this.comboBoxIntStandardStationID);
            this.groupBoxInternalStandardStation.Controls.Add(this.comboBoxRackID);
            this.groupBoxInternalStandardStation.Controls.Add(this.labelSolventStation);
            this.groupBoxInternalStandardStation.Controls.Add(this.comboBoxSolventStationID);
            this.groupBoxInternalStandardStation.Controls.Add(this.labelStation);
            resources.ApplyResources(this.groupBoxInternalStandardStation, "groupBoxInternalStandardStation");
            this.groupBoxInternalStandardStation.Name = "groupBoxInternalStandardStation";
            this.groupBoxInternalStandardStation.TabStop = false;
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // comboBoxIntStandardStationID
            // 
            this.comboBoxIntStandardStationID.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxIntStandardStationID.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxIntStandardStationID, "comboBoxIntStandardStationID");
            this.comboBoxIntStandardStationID.Name = "comboBoxIntStandardStationID";
            this.comboBoxIntStandardStationID.SelectedIndex = -1;
            // 
            // comboBoxRackID
            // 
            this.comboBoxRackID.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxRackID.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxRackID, "comboBoxRackID");
            this.comboBoxRackID.Name = "comboBoxRackID";
            this.comboBoxRackID.SelectedIndex = -1;
            // 
            // labelSolventStation
            // 
            resources.ApplyResources(this.labelSolventStation, "labelSolventStation");
            this.labelSolventStation.Name = "labelSolventStation";
            // 
            // comboBoxSolventStationID
            // 
            this.comboBoxSolventStationID.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxSolventStationID.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxSolventStationID, "comboBoxSolventStationID");
            this.comboBoxSolventStationID.Name = "comboBoxSolventStationID";
            this.comboBoxSolventStationID.SelectedIndex = -1;
            // 
            // labelStation
            // 
            resources.ApplyResources(this.labelStation, "labelStation");
            this.labelStation.Name = "labelStation";
            this.labelStation.UseMnemonic = false;
            // 
            // groupBoxWashStation
            // 
            this.groupBoxWashStation.Controls.Add(this.label8);
            this.groupBoxWashStation.Controls.Add(this.label10);
            this.groupBoxWashStation.Controls.Add(this.comboBoxPreWashStationID);
            this.groupBoxWashStation.Controls.Add(this.label7);
            resources.ApplyResources(this.groupBoxWashStation, "groupBoxWashStation");
            this.groupBoxWashStation.Name = "groupBoxWashStation";
            this.groupBoxWashStation.TabStop = false;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            this.label10.UseMnemonic = false;
            // 
            // comboBoxPreWashStationID
            // 
            this.comboBoxPreWashStationID.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxPreWashStationID.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxPreWashStationID, "comboBoxPreWashStationID");
            this.comboBoxPreWashStationID.Name = "comboBoxPreWashStationID";
            this.comboBoxPreWashStationID.SelectedIndex = -1;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            this.label7.UseMnemonic = false;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label2);
            this.groupBox4.Controls.Add(this.comboBoxSyringID);
            this.groupBox4.Controls.Add(this.labelSyringID);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxSyringID
            // 
            this.comboBoxSyringID.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxSyringID.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxSyringID, "comboBoxSyringID");
            this.comboBoxSyringID.Name = "comboBoxSyringID";
            this.comboBoxSyringID.SelectedIndex = -1;
            // 
            // labelSyringID
            // 
            resources.ApplyResources(this.labelSyringID, "labelSyringID");
            this.labelSyringID.Name = "labelSyringID";
            this.labelSyringID.UseMnemonic = false;
            // 
            // groupBoxInjectors
            // 
            this.groupBoxInjectors.Controls.Add(this.label1);
            this.groupBoxInjectors.Controls.Add(this.comboBoxInjectionTypeD);
            this.groupBoxInjectors.Controls.Add(this.comboBoxInjectionTypeC);
            this.groupBoxInjectors.Controls.Add(this.comboBoxInjectionTypeB);
            this.groupBoxInjectors.Controls.Add(this.comboBoxInjectionTypeA);
            this.groupBoxInjectors.Controls.Add(this.label6);
            this.groupBoxInjectors.Controls.Add(this.label5);
            this.groupBoxInjectors.Controls.Add(this.label4);
            this.groupBoxInjectors.Controls.Add(this.label3);
            resources.ApplyResources(this.groupBoxInjectors, "groupBoxInjectors");
            this.groupBoxInjectors.Name = "groupBoxInjectors";
            this.groupBoxInjectors.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxInjectionTypeD
            // 
            this.comboBoxInjectionTypeD.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxInjectionTypeD.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxInjectionTypeD, "comboBoxInjectionTypeD");
            this.comboBoxInjectionTypeD.Name = "comboBoxInjectionTypeD";
            this.comboBoxInjectionTypeD.SelectedIndex = -1;
            // 
            // comboBoxInjectionTypeC
            // 
            this.comboBoxInjectionTypeC.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxInjectionTypeC.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxInjectionTypeC, "comboBoxInjectionTypeC");
            this.comboBoxInjectionTypeC.Name = "comboBoxInjectionTypeC";
            this.comboBoxInjectionTypeC.SelectedIndex = -1;
            // 
            // comboBoxInjectionTypeB
            // 
            this.comboBoxInjectionTypeB.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxInjectionTypeB.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxInjectionTypeB, "comboBoxInjectionTypeB");
            this.comboBoxInjectionTypeB.Name = "comboBoxInjectionTypeB";
            this.comboBoxInjectionTypeB.SelectedIndex = -1;
            // 
            // comboBoxInjectionTypeA
            // 
            this.comboBoxInjectionTypeA.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxInjectionTypeA.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxInjectionTypeA, "comboBoxInjectionTypeA");
            this.comboBoxInjectionTypeA.Name = "comboBoxInjectionTypeA";
            this.comboBoxInjectionTypeA.SelectedIndex = -1;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // LiquidMethodConfigurationCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "LiquidMethodConfigurationCtrl";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBoxInternalStandardStation.ResumeLayout(false);
            this.groupBoxInternalStandardStation.PerformLayout();
            this.groupBoxWashStation.ResumeLayout(false);
            this.groupBoxWashStation.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBoxInjectors.ResumeLayout(false);
            this.groupBoxInjectors.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label labelSyringID;
        private System.Windows.Forms.GroupBox groupBoxInjectors;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBoxWashStation;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.GroupBox groupBoxInternalStandardStation;
        private System.Windows.Forms.Label labelStation;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxSyringID;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxInjectionTypeB;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxInjectionTypeA;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxInjectionTypeD;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxInjectionTypeC;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxPreWashStationID;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxSolventStationID;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.GroupBox groupBox2;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxSecondaryTrayID;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxPrimaryTrayID;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label labelSolventStation;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label2;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxIntStandardStationID;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxRackID;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label9;
    };
}
