namespace Brimerel.TriPlusII.Controls
{
    partial class SyncCtrl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.GroupBox groupBoxSolventFlush;
        private System.Windows.Forms.GroupBox groupBoxGCSynchroStart;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxSynchroType;
        private AutoCompleteComboBox comboBoxAirGapVolume;
        private System.Windows.Forms.Label labelAirGapVolume;
        private AutoCompleteComboBox comboBoxSolventVolume;
        private System.Windows.Forms.Label labelSolventVolume;
        private AutoCompleteComboBox comboBoxSolventFlushDepth;
        private System.Windows.Forms.Label labelSolventPositionDepth;
        private System.Windows.Forms.ComboBox comboBoxSolventPosition;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBoxSolventStation;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.GroupBox groupBoxInternalStandard;
        private System.Windows.Forms.ComboBox comboBoxTrayPosition;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox comboBoxWashPosition;
        private System.Windows.Forms.ComboBox comboBoxTrayType;
        private System.Windows.Forms.Label label3;
        private AutoCompleteComboBox comboBoxIntStdAirGapVolume;
        private System.Windows.Forms.Label labelIntStdAirGapVolume;
        private AutoCompleteComboBox comboBoxInternalStandardVolume;
        private System.Windows.Forms.Label labelInternalStandardVolume;
        private System.Windows.Forms.GroupBox groupBoxInternalStandardDpethInVial;
        private System.Windows.Forms.CheckBox checkBoxBottomSense;
        private System.Windows.Forms.Label labelSamplingDepth;
        private System.Windows.Forms.Label labelHeightfromBottom;
        private AutoCompleteComboBox comboBoxHeightfromBottom;
        private AutoCompleteComboBox comboBoxSamplingDepth;
   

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyncCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxInternalStandardDpethInVial = new System.Windows.Forms.GroupBox();
            this.checkBoxBottomSense = new System.Windows.Forms.CheckBox();
            this.labelSamplingDepth = new System.Windows.Forms.Label();
            this.labelHeightfromBottom = new System.Windows.Forms.Label();
            this.comboBoxHeightfromBottom = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.comboBoxSamplingDepth = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.groupBoxInternalStandard = new System.Windows.Forms.GroupBox();
            this.comboBoxTrayPosition = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.comboBoxWashPosition = new System.Windows.Forms.ComboBox();
            this.comboBoxTrayType = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxIntStdAirGapVolume = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelIntStdAirGapVolume = new System.Windows.Forms.Label();
            this.comboBoxInternalStandardVolume = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelInternalStandardVolume = new System.Windows.Forms.Label();
            this.groupBoxSolventFlush = new System.Windows.Forms.GroupBox();
            this.comboBoxSolventStation = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxSolventFlushDepth = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelSolventPositionDepth = new System.Windows.Forms.Label();
            this.comboBoxSolventPosition = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxAirGapVolume = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelAirGapVolume = new System.Windows.Forms.Label();
            this.comboBoxSolventVolume = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelSolventVolume = new System.Windows.Forms.Label();
            this.groupBoxGCSynchroStart = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxSynchroType = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.groupBoxInternalStandardDpethInVial.SuspendLayout();
            this.groupBoxInternalStandard.SuspendLayout();
            this.groupBoxSolventFlush.SuspendLayout();
            this.groupBoxGCSynchroStart.SuspendLayout();
            this.SuspendLayout();

            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.groupBoxSolventFlush, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.groupBoxGCSynchroStart, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.groupBoxInternalStandardDpethInVial, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.groupBoxInternalStandard, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // groupBoxInternalStandardDpethInVial
            // 
            this.groupBoxInternalStandardDpethInVial.Controls.Add(this.checkBoxBottomSense);
            this.groupBoxInternalStandardDpethInVial.Controls.Add(this.labelSamplingDepth);
            this.groupBoxInternalStandardDpethInVial.Controls.Add(this.labelHeightfromBottom);
            this.groupBoxInternalStandardDpethInVial.Controls.Add(this.comboBoxHeightfromBottom);
            this.groupBoxInternalStandardDpethInVial.Controls.Add(this.comboBoxSamplingDepth);
            resources.ApplyResources(this.groupBoxInternalStandardDpethInVial, "groupBoxInternalStandardDpethInVial");
            this.groupBoxInternalStandardDpethInVial.Name = "groupBoxInternalStandardDpethInVial";
            this.groupBoxInternalStandardDpethInVial.TabStop = false;
            // 
            // checkBoxBottomSense
            // 
            resources.ApplyResources(this.checkBoxBottomSense, "checkBoxBottomSense");
            this.checkBoxBottomSense.Name = "checkBoxBottomSense";
            this.checkBoxBottomSense.UseVisualStyleBackColor = true;
            this.checkBoxBottomSense.CheckedChanged += new System.EventHandler(this.checkBoxBottomSense_CheckedChanged);
            // 
            // labelSamplingDepth
            // 
            resources.ApplyResources(this.labelSamplingDepth, "labelSamplingDepth");
            this.labelSamplingDepth.Name = "labelSamplingDepth";
            // 
            // labelHeightfromBottom
            // 
            resources.ApplyResources(this.labelHeightfromBottom, "labelHeightfromBottom");
            this.labelHeightfromBottom.Name = "labelHeightfromBottom";
            // 
            // comboBoxHeightfromBottom
            // 
            resources.ApplyResources(this.comboBoxHeightfromBottom, "comboBoxHeightfromBottom");
            this.comboBoxHeightfromBottom.FormattingEnabled = true;
            this.comboBoxHeightfromBottom.Name = "comboBoxHeightfromBottom";
            // 
            // comboBoxSamplingDepth
            // 
            resources.ApplyResources(this.comboBoxSamplingDepth, "comboBoxSamplingDepth");
            this.comboBoxSamplingDepth.FormattingEnabled = true;
            this.comboBoxSamplingDepth.Name = "comboBoxSamplingDepth";
            // 
            // groupBoxInternalStandard
            // 
            this.groupBoxInternalStandard.Controls.Add(this.comboBoxTrayPosition);
            this.groupBoxInternalStandard.Controls.Add(this.label4);
            this.groupBoxInternalStandard.Controls.Add(this.label7);
            this.groupBoxInternalStandard.Controls.Add(this.comboBoxWashPosition);
            this.groupBoxInternalStandard.Controls.Add(this.comboBoxTrayType);
            this.groupBoxInternalStandard.Controls.Add(this.label3);
            this.groupBoxInternalStandard.Controls.Add(this.comboBoxIntStdAirGapVolume);
            this.groupBoxInternalStandard.Controls.Add(this.labelIntStdAirGapVolume);
            this.groupBoxInternalStandard.Controls.Add(this.comboBoxInternalStandardVolume);
            this.groupBoxInternalStandard.Controls.Add(this.labelInternalStandardVolume);
            resources.ApplyResources(this.groupBoxInternalStandard, "groupBoxInternalStandard");
            this.groupBoxInternalStandard.Name = "groupBoxInternalStandard";
            this.groupBoxInternalStandard.TabStop = false;
            // 
            // comboBoxTrayPosition
            // 
            this.comboBoxTrayPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTrayPosition.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxTrayPosition, "comboBoxTrayPosition");
            this.comboBoxTrayPosition.Name = "comboBoxTrayPosition";
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Yellow;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label7
            // 
            this.label7.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // comboBoxWashPosition
            // 
            this.comboBoxWashPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWashPosition.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxWashPosition, "comboBoxWashPosition");
            this.comboBoxWashPosition.Name = "comboBoxWashPosition";
            // 
            // comboBoxTrayType
            // 
            this.comboBoxTrayType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTrayType.FormattingEnabled = true;
            this.comboBoxTrayType.Items.AddRange(new object[] {
            resources.GetString("comboBoxTrayType.Items"),
            resources.GetString("comboBoxTrayType.Items1")});
            resources.ApplyResources(this.comboBoxTrayType, "comboBoxTrayType");
            this.comboBoxTrayType.Name = "comboBoxTrayType";
            this.comboBoxTrayType.SelectedIndexChanged += new System.EventHandler(this.comboBoxTrayType_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBoxIntStdAirGapVolume
            // 
            this.comboBoxIntStdAirGapVolume.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxIntStdAirGapVolume, "comboBoxIntStdAirGapVolume");
            this.comboBoxIntStdAirGapVolume.Name = "comboBoxIntStdAirGapVolume";
            // 
            // labelIntStdAirGapVolume
            // 
            resources.ApplyResources(this.labelIntStdAirGapVolume, "labelIntStdAirGapVolume");
            this.labelIntStdAirGapVolume.Name = "labelIntStdAirGapVolume";
            // 
            // comboBoxInternalStandardVolume
            // 
            this.comboBoxInternalStandardVolume.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxInternalStandardVolume, "comboBoxInternalStandardVolume");
            this.comboBoxInternalStandardVolume.Name = "comboBoxInternalStandardVolume";
            // 
            // labelInternalStandardVolume
            // 
            resources.ApplyResources(this.labelInternalStandardVolume, "labelInternalStandardVolume");
            this.labelInternalStandardVolume.Name = "labelInternalStandardVolume";
            // 
            // groupBoxSolventFlush
            // 
            this.groupBoxSolventFlush.Controls.Add(this.comboBoxSolventStation);
            this.groupBoxSolventFlush.Controls.Add(this.label8);
            this.groupBoxSolventFlush.Controls.Add(this.label6);
            this.groupBoxSolventFlush.Controls.Add(this.label5);
            this.groupBoxSolventFlush.Controls.Add(this.comboBoxSolventFlushDepth);
            this.groupBoxSolventFlush.Controls.Add(this.labelSolventPositionDepth);
            this.groupBoxSolventFlush.Controls.Add(this.comboBoxSolventPosition);
            this.groupBoxSolventFlush.Controls.Add(this.label2);
            this.groupBoxSolventFlush.Controls.Add(this.comboBoxAirGapVolume);
            this.groupBoxSolventFlush.Controls.Add(this.labelAirGapVolume);
            this.groupBoxSolventFlush.Controls.Add(this.comboBoxSolventVolume);
            this.groupBoxSolventFlush.Controls.Add(this.labelSolventVolume);
            resources.ApplyResources(this.groupBoxSolventFlush, "groupBoxSolventFlush");
            this.groupBoxSolventFlush.Name = "groupBoxSolventFlush";
            this.groupBoxSolventFlush.TabStop = false;
            // 
            // comboBoxSolventStation
            // 
            this.comboBoxSolventStation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSolventStation.FormattingEnabled = true;
            this.comboBoxSolventStation.Items.AddRange(new object[] {
            resources.GetString("comboBoxSolventStation.Items"),
            resources.GetString("comboBoxSolventStation.Items1")});
            resources.ApplyResources(this.comboBoxSolventStation, "comboBoxSolventStation");
            this.comboBoxSolventStation.Name = "comboBoxSolventStation";
            this.comboBoxSolventStation.SelectedIndexChanged += new System.EventHandler(this.comboBoxSolventStation_SelectedIndexChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.Color.Yellow;
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // comboBoxSolventFlushDepth
            // 
            this.comboBoxSolventFlushDepth.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxSolventFlushDepth, "comboBoxSolventFlushDepth");
            this.comboBoxSolventFlushDepth.Name = "comboBoxSolventFlushDepth";
            // 
            // labelSolventPositionDepth
            // 
            resources.ApplyResources(this.labelSolventPositionDepth, "labelSolventPositionDepth");
            this.labelSolventPositionDepth.Name = "labelSolventPositionDepth";
            // 
            // comboBoxSolventPosition
            // 
            this.comboBoxSolventPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSolventPosition.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxSolventPosition, "comboBoxSolventPosition");
            this.comboBoxSolventPosition.Name = "comboBoxSolventPosition";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxAirGapVolume
            // 
            this.comboBoxAirGapVolume.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxAirGapVolume, "comboBoxAirGapVolume");
            this.comboBoxAirGapVolume.Name = "comboBoxAirGapVolume";
            // 
            // labelAirGapVolume
            // 
            resources.ApplyResources(this.labelAirGapVolume, "labelAirGapVolume");
            this.labelAirGapVolume.Name = "labelAirGapVolume";
            // 
            // comboBoxSolventVolume
            // 
            this.comboBoxSolventVolume.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxSolventVolume, "comboBoxSolventVolume");
            this.comboBoxSolventVolume.Name = "comboBoxSolventVolume";
            // 
            // labelSolventVolume
            // 
            resources.ApplyResources(this.labelSolventVolume, "labelSolventVolume");
            this.labelSolventVolume.Name = "labelSolventVolume";
            // 
            // groupBoxGCSynchroStart
            // 
            this.groupBoxGCSynchroStart.Controls.Add(this.label1);
            this.groupBoxGCSynchroStart.Controls.Add(this.comboBoxSynchroType);
            resources.ApplyResources(this.groupBoxGCSynchroStart, "groupBoxGCSynchroStart");
            this.groupBoxGCSynchroStart.Name = "groupBoxGCSynchroStart";
            this.groupBoxGCSynchroStart.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxSynchroType
            // 
            this.comboBoxSynchroType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSynchroType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxSynchroType, "comboBoxSynchroType");
            this.comboBoxSynchroType.Name = "comboBoxSynchroType";
            // 
            // SyncCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SyncCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.groupBoxInternalStandardDpethInVial.ResumeLayout(false);
            this.groupBoxInternalStandardDpethInVial.PerformLayout();
            this.groupBoxInternalStandard.ResumeLayout(false);
            this.groupBoxInternalStandard.PerformLayout();
            this.groupBoxSolventFlush.ResumeLayout(false);
            this.groupBoxSolventFlush.PerformLayout();
            this.groupBoxGCSynchroStart.ResumeLayout(false);
            this.groupBoxGCSynchroStart.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
