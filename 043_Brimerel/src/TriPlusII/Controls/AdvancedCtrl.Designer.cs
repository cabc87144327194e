namespace Brimerel.TriPlusII.Controls
{
    partial class AdvancedCtrl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxAdvancedParameters = new System.Windows.Forms.GroupBox();
            this.comboBoxDelayBetweenStrokes = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxBubbleEliminatePullup = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelBubbleeliminatePullup = new System.Windows.Forms.Label();
            this.comboBoxSolventFillingSpeed = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelSolventFillingSpeed = new System.Windows.Forms.Label();
            this.comboBoxNeedleSpeedInVial = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxWasteDepth = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelAirGapVolume = new System.Windows.Forms.Label();
            this.comboBoxWashSolventDepth = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelSolventVolume = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.groupBoxAdvancedParameters.SuspendLayout();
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
            this.tableLayoutPanel2.Controls.Add(this.groupBoxAdvancedParameters, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // groupBoxAdvancedParameters
            // 
            this.groupBoxAdvancedParameters.Controls.Add(this.comboBoxDelayBetweenStrokes);
            this.groupBoxAdvancedParameters.Controls.Add(this.label3);
            this.groupBoxAdvancedParameters.Controls.Add(this.comboBoxBubbleEliminatePullup);
            this.groupBoxAdvancedParameters.Controls.Add(this.labelBubbleeliminatePullup);
            this.groupBoxAdvancedParameters.Controls.Add(this.comboBoxSolventFillingSpeed);
            this.groupBoxAdvancedParameters.Controls.Add(this.labelSolventFillingSpeed);
            this.groupBoxAdvancedParameters.Controls.Add(this.comboBoxNeedleSpeedInVial);
            this.groupBoxAdvancedParameters.Controls.Add(this.label2);
            this.groupBoxAdvancedParameters.Controls.Add(this.comboBoxWasteDepth);
            this.groupBoxAdvancedParameters.Controls.Add(this.labelAirGapVolume);
            this.groupBoxAdvancedParameters.Controls.Add(this.comboBoxWashSolventDepth);
            this.groupBoxAdvancedParameters.Controls.Add(this.labelSolventVolume);
            resources.ApplyResources(this.groupBoxAdvancedParameters, "groupBoxAdvancedParameters");
            this.groupBoxAdvancedParameters.Name = "groupBoxAdvancedParameters";
            this.groupBoxAdvancedParameters.TabStop = false;
            // 
            // comboBoxDelayBetweenStrokes
            // 
            this.comboBoxDelayBetweenStrokes.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxDelayBetweenStrokes, "comboBoxDelayBetweenStrokes");
            this.comboBoxDelayBetweenStrokes.Name = "comboBoxDelayBetweenStrokes";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBoxBubbleEliminatePullup
            // 
            this.comboBoxBubbleEliminatePullup.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxBubbleEliminatePullup, "comboBoxBubbleEliminatePullup");
            this.comboBoxBubbleEliminatePullup.Name = "comboBoxBubbleEliminatePullup";
            // 
            // labelBubbleeliminatePullup
            // 
            resources.ApplyResources(this.labelBubbleeliminatePullup, "labelBubbleeliminatePullup");
            this.labelBubbleeliminatePullup.Name = "labelBubbleeliminatePullup";
            // 
            // comboBoxSolventFillingSpeed
            // 
            this.comboBoxSolventFillingSpeed.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxSolventFillingSpeed, "comboBoxSolventFillingSpeed");
            this.comboBoxSolventFillingSpeed.Name = "comboBoxSolventFillingSpeed";
            // 
            // labelSolventFillingSpeed
            // 
            resources.ApplyResources(this.labelSolventFillingSpeed, "labelSolventFillingSpeed");
            this.labelSolventFillingSpeed.Name = "labelSolventFillingSpeed";
            // 
            // comboBoxNeedleSpeedInVial
            // 
            this.comboBoxNeedleSpeedInVial.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxNeedleSpeedInVial, "comboBoxNeedleSpeedInVial");
            this.comboBoxNeedleSpeedInVial.Name = "comboBoxNeedleSpeedInVial";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxWasteDepth
            // 
            this.comboBoxWasteDepth.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxWasteDepth, "comboBoxWasteDepth");
            this.comboBoxWasteDepth.Name = "comboBoxWasteDepth";
            // 
            // labelAirGapVolume
            // 
            resources.ApplyResources(this.labelAirGapVolume, "labelAirGapVolume");
            this.labelAirGapVolume.Name = "labelAirGapVolume";
            // 
            // comboBoxWashSolventDepth
            // 
            this.comboBoxWashSolventDepth.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxWashSolventDepth, "comboBoxWashSolventDepth");
            this.comboBoxWashSolventDepth.Name = "comboBoxWashSolventDepth";
            // 
            // labelSolventVolume
            // 
            resources.ApplyResources(this.labelSolventVolume, "labelSolventVolume");
            this.labelSolventVolume.Name = "labelSolventVolume";
            // 
            // AdvancedCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "AdvancedCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.groupBoxAdvancedParameters.ResumeLayout(false);
            this.groupBoxAdvancedParameters.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.GroupBox groupBoxAdvancedParameters;
        private AutoCompleteComboBox comboBoxWasteDepth;
        private System.Windows.Forms.Label labelAirGapVolume;
        private AutoCompleteComboBox comboBoxWashSolventDepth;
        private System.Windows.Forms.Label labelSolventVolume;
        private AutoCompleteComboBox comboBoxSolventFillingSpeed;
        private System.Windows.Forms.Label labelSolventFillingSpeed;
        private AutoCompleteComboBox comboBoxNeedleSpeedInVial;
        private System.Windows.Forms.Label label2;
        private AutoCompleteComboBox comboBoxDelayBetweenStrokes;
        private System.Windows.Forms.Label label3;
        private AutoCompleteComboBox comboBoxBubbleEliminatePullup;
        private System.Windows.Forms.Label labelBubbleeliminatePullup;
    }
}
