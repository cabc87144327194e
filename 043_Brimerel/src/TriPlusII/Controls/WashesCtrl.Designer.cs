namespace Brimerel.TriPlusII.Controls
{
    partial class WashesCtrl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WashesCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxWashes = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxPPreInjection = new System.Windows.Forms.GroupBox();
            this.labelRimseVolume = new System.Windows.Forms.Label();
            this.comboBoxRinseVolume = new AutoCompleteComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.comboBoxRinses = new AutoCompleteComboBox();
            this.groupBoxPostInjection = new System.Windows.Forms.GroupBox();
            this.labelPostInjectionSolventVolume = new System.Windows.Forms.Label();
            this.comboBoxPostInjectionSolventVolume = new AutoCompleteComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxPostInjectionCycles = new AutoCompleteComboBox();
            this.comboBoxPostInjectionSolventD = new System.Windows.Forms.ComboBox();
            this.comboBoxPostInjectionSolventC = new System.Windows.Forms.ComboBox();
            this.comboBoxPostInjectionSolventB = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBoxPostInjectionSolventA = new System.Windows.Forms.ComboBox();
            this.groupBoxPreInjection = new System.Windows.Forms.GroupBox();
            this.labelPreInjectionSolventVolume = new System.Windows.Forms.Label();
            this.comboBoxPreInjectionSolventVolume = new AutoCompleteComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxPreInjectionCycles = new AutoCompleteComboBox();
            this.comboBoxPreInjectionSolventD = new System.Windows.Forms.ComboBox();
            this.comboBoxPreInjectionSolventC = new System.Windows.Forms.ComboBox();
            this.comboBoxPreInjectionSolventB = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxPreInjectionSolventA = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxWashStation = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBoxNumberOfSolvents = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBoxWashes.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.groupBoxPPreInjection.SuspendLayout();
            this.groupBoxPostInjection.SuspendLayout();
            this.groupBoxPreInjection.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.groupBoxWashes, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // groupBoxWashes
            // 
            this.groupBoxWashes.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.groupBoxWashes, "groupBoxWashes");
            this.groupBoxWashes.Name = "groupBoxWashes";
            this.groupBoxWashes.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.groupBoxPPreInjection, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.groupBoxPostInjection, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.groupBoxPreInjection, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // groupBoxPPreInjection
            // 
            this.groupBoxPPreInjection.Controls.Add(this.labelRimseVolume);
            this.groupBoxPPreInjection.Controls.Add(this.comboBoxRinseVolume);
            this.groupBoxPPreInjection.Controls.Add(this.label8);
            this.groupBoxPPreInjection.Controls.Add(this.comboBoxRinses);
            resources.ApplyResources(this.groupBoxPPreInjection, "groupBoxPPreInjection");
            this.groupBoxPPreInjection.Name = "groupBoxPPreInjection";
            this.groupBoxPPreInjection.TabStop = false;
            // 
            // labelRimseVolume
            // 
            resources.ApplyResources(this.labelRimseVolume, "labelRimseVolume");
            this.labelRimseVolume.Name = "labelRimseVolume";
            // 
            // comboBoxRinseVolume
            // 
            this.comboBoxRinseVolume.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxRinseVolume, "comboBoxRinseVolume");
            this.comboBoxRinseVolume.Name = "comboBoxRinseVolume";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // comboBoxRinses
            // 
            this.comboBoxRinses.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxRinses, "comboBoxRinses");
            this.comboBoxRinses.Name = "comboBoxRinses";
            // 
            // groupBoxPostInjection
            // 
            this.groupBoxPostInjection.Controls.Add(this.labelPostInjectionSolventVolume);
            this.groupBoxPostInjection.Controls.Add(this.comboBoxPostInjectionSolventVolume);
            this.groupBoxPostInjection.Controls.Add(this.label5);
            this.groupBoxPostInjection.Controls.Add(this.comboBoxPostInjectionCycles);
            this.groupBoxPostInjection.Controls.Add(this.comboBoxPostInjectionSolventD);
            this.groupBoxPostInjection.Controls.Add(this.comboBoxPostInjectionSolventC);
            this.groupBoxPostInjection.Controls.Add(this.comboBoxPostInjectionSolventB);
            this.groupBoxPostInjection.Controls.Add(this.label6);
            this.groupBoxPostInjection.Controls.Add(this.comboBoxPostInjectionSolventA);
            resources.ApplyResources(this.groupBoxPostInjection, "groupBoxPostInjection");
            this.groupBoxPostInjection.Name = "groupBoxPostInjection";
            this.groupBoxPostInjection.TabStop = false;
            // 
            // labelPostInjectionSolventVolume
            // 
            resources.ApplyResources(this.labelPostInjectionSolventVolume, "labelPostInjectionSolventVolume");
            this.labelPostInjectionSolventVolume.Name = "labelPostInjectionSolventVolume";
            // 
            // comboBoxPostInjectionSolventVolume
            // 
            this.comboBoxPostInjectionSolventVolume.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPostInjectionSolventVolume, "comboBoxPostInjectionSolventVolume");
            this.comboBoxPostInjectionSolventVolume.Name = "comboBoxPostInjectionSolventVolume";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // comboBoxPostInjectionCycles
            // 
            this.comboBoxPostInjectionCycles.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPostInjectionCycles, "comboBoxPostInjectionCycles");
            this.comboBoxPostInjectionCycles.Name = "comboBoxPostInjectionCycles";
            // 
            // comboBoxPostInjectionSolventD
            // 
            this.comboBoxPostInjectionSolventD.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPostInjectionSolventD.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPostInjectionSolventD, "comboBoxPostInjectionSolventD");
            this.comboBoxPostInjectionSolventD.Name = "comboBoxPostInjectionSolventD";
            // 
            // comboBoxPostInjectionSolventC
            // 
            this.comboBoxPostInjectionSolventC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPostInjectionSolventC.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPostInjectionSolventC, "comboBoxPostInjectionSolventC");
            this.comboBoxPostInjectionSolventC.Name = "comboBoxPostInjectionSolventC";
            // 
            // comboBoxPostInjectionSolventB
            // 
            this.comboBoxPostInjectionSolventB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPostInjectionSolventB.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPostInjectionSolventB, "comboBoxPostInjectionSolventB");
            this.comboBoxPostInjectionSolventB.Name = "comboBoxPostInjectionSolventB";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // comboBoxPostInjectionSolventA
            // 
            this.comboBoxPostInjectionSolventA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPostInjectionSolventA.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPostInjectionSolventA, "comboBoxPostInjectionSolventA");
            this.comboBoxPostInjectionSolventA.Name = "comboBoxPostInjectionSolventA";
            // 
            // groupBoxPreInjection
            // 
            this.groupBoxPreInjection.Controls.Add(this.labelPreInjectionSolventVolume);
            this.groupBoxPreInjection.Controls.Add(this.comboBoxPreInjectionSolventVolume);
            this.groupBoxPreInjection.Controls.Add(this.label1);
            this.groupBoxPreInjection.Controls.Add(this.comboBoxPreInjectionCycles);
            this.groupBoxPreInjection.Controls.Add(this.comboBoxPreInjectionSolventD);
            this.groupBoxPreInjection.Controls.Add(this.comboBoxPreInjectionSolventC);
            this.groupBoxPreInjection.Controls.Add(this.comboBoxPreInjectionSolventB);
            this.groupBoxPreInjection.Controls.Add(this.label2);
            this.groupBoxPreInjection.Controls.Add(this.comboBoxPreInjectionSolventA);
            resources.ApplyResources(this.groupBoxPreInjection, "groupBoxPreInjection");
            this.groupBoxPreInjection.Name = "groupBoxPreInjection";
            this.groupBoxPreInjection.TabStop = false;
            // 
            // labelPreInjectionSolventVolume
            // 
            resources.ApplyResources(this.labelPreInjectionSolventVolume, "labelPreInjectionSolventVolume");
            this.labelPreInjectionSolventVolume.Name = "labelPreInjectionSolventVolume";
            // 
            // comboBoxPreInjectionSolventVolume
            // 
            this.comboBoxPreInjectionSolventVolume.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPreInjectionSolventVolume, "comboBoxPreInjectionSolventVolume");
            this.comboBoxPreInjectionSolventVolume.Name = "comboBoxPreInjectionSolventVolume";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxPreInjectionCycles
            // 
            this.comboBoxPreInjectionCycles.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPreInjectionCycles, "comboBoxPreInjectionCycles");
            this.comboBoxPreInjectionCycles.Name = "comboBoxPreInjectionCycles";
            // 
            // comboBoxPreInjectionSolventD
            // 
            this.comboBoxPreInjectionSolventD.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPreInjectionSolventD.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPreInjectionSolventD, "comboBoxPreInjectionSolventD");
            this.comboBoxPreInjectionSolventD.Name = "comboBoxPreInjectionSolventD";
            // 
            // comboBoxPreInjectionSolventC
            // 
            this.comboBoxPreInjectionSolventC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPreInjectionSolventC.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPreInjectionSolventC, "comboBoxPreInjectionSolventC");
            this.comboBoxPreInjectionSolventC.Name = "comboBoxPreInjectionSolventC";
            // 
            // comboBoxPreInjectionSolventB
            // 
            this.comboBoxPreInjectionSolventB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPreInjectionSolventB.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPreInjectionSolventB, "comboBoxPreInjectionSolventB");
            this.comboBoxPreInjectionSolventB.Name = "comboBoxPreInjectionSolventB";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxPreInjectionSolventA
            // 
            this.comboBoxPreInjectionSolventA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPreInjectionSolventA.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPreInjectionSolventA, "comboBoxPreInjectionSolventA");
            this.comboBoxPreInjectionSolventA.Name = "comboBoxPreInjectionSolventA";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.comboBoxWashStation);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.comboBoxNumberOfSolvents);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBoxWashStation
            // 
            this.comboBoxWashStation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWashStation.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxWashStation, "comboBoxWashStation");
            this.comboBoxWashStation.Name = "comboBoxWashStation";
            this.comboBoxWashStation.SelectedIndexChanged += new System.EventHandler(this.comboBoxWashStation_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // comboBoxNumberOfSolvents
            // 
            this.comboBoxNumberOfSolvents.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxNumberOfSolvents.FormattingEnabled = true;
            this.comboBoxNumberOfSolvents.Items.AddRange(new object[] {
            resources.GetString("comboBoxNumberOfSolvents.Items"),
            resources.GetString("comboBoxNumberOfSolvents.Items1")});
            resources.ApplyResources(this.comboBoxNumberOfSolvents, "comboBoxNumberOfSolvents");
            this.comboBoxNumberOfSolvents.Name = "comboBoxNumberOfSolvents";
            this.comboBoxNumberOfSolvents.SelectedIndexChanged += new System.EventHandler(this.comboBoxNumberOfSolvents_SelectedIndexChanged);
            // 
            // WashesCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "WashesCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.groupBoxWashes.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.groupBoxPPreInjection.ResumeLayout(false);
            this.groupBoxPPreInjection.PerformLayout();
            this.groupBoxPostInjection.ResumeLayout(false);
            this.groupBoxPostInjection.PerformLayout();
            this.groupBoxPreInjection.ResumeLayout(false);
            this.groupBoxPreInjection.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox groupBoxWashes;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBoxNumberOfSolvents;

        private System.Windows.Forms.GroupBox groupBoxPreInjection;
        private System.Windows.Forms.ComboBox comboBoxPreInjectionSolventD;
        private System.Windows.Forms.ComboBox comboBoxPreInjectionSolventC;
        private System.Windows.Forms.ComboBox comboBoxPreInjectionSolventB;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBoxPreInjectionSolventA;
        private System.Windows.Forms.Label labelPreInjectionSolventVolume;
        private AutoCompleteComboBox comboBoxPreInjectionSolventVolume;
        private System.Windows.Forms.Label label1;
        private AutoCompleteComboBox comboBoxPreInjectionCycles;
        
        private System.Windows.Forms.GroupBox groupBoxPPreInjection;
        private System.Windows.Forms.Label labelRimseVolume;
        private AutoCompleteComboBox comboBoxRinseVolume;
        private System.Windows.Forms.Label label8;
        private AutoCompleteComboBox comboBoxRinses;

        private System.Windows.Forms.GroupBox groupBoxPostInjection;
        private System.Windows.Forms.Label labelPostInjectionSolventVolume;
        private AutoCompleteComboBox comboBoxPostInjectionSolventVolume;
        private System.Windows.Forms.Label label5;
        private AutoCompleteComboBox comboBoxPostInjectionCycles;
        private System.Windows.Forms.ComboBox comboBoxPostInjectionSolventD;
        private System.Windows.Forms.ComboBox comboBoxPostInjectionSolventC;
        private System.Windows.Forms.ComboBox comboBoxPostInjectionSolventB;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboBoxPostInjectionSolventA;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBoxWashStation;
    }
}
