namespace Brimerel.TriPlusII.Controls
{
    partial class CoolTrayCtrl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CoolTrayCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxSecondaryTray = new System.Windows.Forms.GroupBox();
            this.checkBoxSecondaryWaitForReadiness = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxSecondaryRunTemperature = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBoxPrimaryTray = new System.Windows.Forms.GroupBox();
            this.checkBoxWaitForReadiness = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxPrimaryRunTemperature = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelRunTemperature = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.groupBoxSecondaryTray.SuspendLayout();
            this.groupBoxPrimaryTray.SuspendLayout();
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
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.groupBoxSecondaryTray, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.groupBoxPrimaryTray, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // groupBoxSecondaryTray
            // 
            this.groupBoxSecondaryTray.Controls.Add(this.checkBoxSecondaryWaitForReadiness);
            this.groupBoxSecondaryTray.Controls.Add(this.label2);
            this.groupBoxSecondaryTray.Controls.Add(this.comboBoxSecondaryRunTemperature);
            this.groupBoxSecondaryTray.Controls.Add(this.label3);
            resources.ApplyResources(this.groupBoxSecondaryTray, "groupBoxSecondaryTray");
            this.groupBoxSecondaryTray.Name = "groupBoxSecondaryTray";
            this.groupBoxSecondaryTray.TabStop = false;
            // 
            // checkBoxSecondaryWaitForReadiness
            // 
            resources.ApplyResources(this.checkBoxSecondaryWaitForReadiness, "checkBoxSecondaryWaitForReadiness");
            this.checkBoxSecondaryWaitForReadiness.Name = "checkBoxSecondaryWaitForReadiness";
            this.checkBoxSecondaryWaitForReadiness.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxSecondaryRunTemperature
            // 
            this.comboBoxSecondaryRunTemperature.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxSecondaryRunTemperature, "comboBoxSecondaryRunTemperature");
            this.comboBoxSecondaryRunTemperature.Name = "comboBoxSecondaryRunTemperature";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // groupBoxPrimaryTray
            // 
            this.groupBoxPrimaryTray.Controls.Add(this.checkBoxWaitForReadiness);
            this.groupBoxPrimaryTray.Controls.Add(this.label1);
            this.groupBoxPrimaryTray.Controls.Add(this.comboBoxPrimaryRunTemperature);
            this.groupBoxPrimaryTray.Controls.Add(this.labelRunTemperature);
            resources.ApplyResources(this.groupBoxPrimaryTray, "groupBoxPrimaryTray");
            this.groupBoxPrimaryTray.Name = "groupBoxPrimaryTray";
            this.groupBoxPrimaryTray.TabStop = false;
            // 
            // checkBoxWaitForReadiness
            // 
            resources.ApplyResources(this.checkBoxWaitForReadiness, "checkBoxWaitForReadiness");
            this.checkBoxWaitForReadiness.Name = "checkBoxWaitForReadiness";
            this.checkBoxWaitForReadiness.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxPrimaryRunTemperature
            // 
            this.comboBoxPrimaryRunTemperature.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPrimaryRunTemperature, "comboBoxPrimaryRunTemperature");
            this.comboBoxPrimaryRunTemperature.Name = "comboBoxPrimaryRunTemperature";
            // 
            // labelRunTemperature
            // 
            resources.ApplyResources(this.labelRunTemperature, "labelRunTemperature");
            this.labelRunTemperature.Name = "labelRunTemperature";
            // 
            // CoolTrayCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CoolTrayCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.groupBoxSecondaryTray.ResumeLayout(false);
            this.groupBoxSecondaryTray.PerformLayout();
            this.groupBoxPrimaryTray.ResumeLayout(false);
            this.groupBoxPrimaryTray.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.GroupBox groupBoxPrimaryTray;
        private AutoCompleteComboBox comboBoxPrimaryRunTemperature;
        private System.Windows.Forms.Label labelRunTemperature;
        private System.Windows.Forms.CheckBox checkBoxWaitForReadiness;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBoxSecondaryTray;
        private System.Windows.Forms.CheckBox checkBoxSecondaryWaitForReadiness;
        private System.Windows.Forms.Label label2;
        private AutoCompleteComboBox comboBoxSecondaryRunTemperature;
        private System.Windows.Forms.Label label3;
    }
}
