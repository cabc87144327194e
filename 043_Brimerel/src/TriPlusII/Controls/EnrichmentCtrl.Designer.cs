using System.Windows.Forms;

namespace Brimerel.TriPlusII.Controls
{
    public partial class EnrichmentCtrl
    {
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.GroupBox groupBoxEnrichment;
        private System.Windows.Forms.Label label1;
        private AutoCompleteComboBox comboBoxEnrichmentInjectionRepetitions;
        private System.Windows.Forms.Label label2;
        private AutoCompleteComboBox comboBoxTimeBetweenEnrichInj;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EnrichmentCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxEnrichment = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxTimeBetweenEnrichInj = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxEnrichmentInjectionRepetitions = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.groupBoxEnrichment.SuspendLayout();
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
            this.tableLayoutPanel2.Controls.Add(this.groupBoxEnrichment, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // groupBoxEnrichment
            // 
            this.groupBoxEnrichment.Controls.Add(this.label2);
            this.groupBoxEnrichment.Controls.Add(this.comboBoxTimeBetweenEnrichInj);
            this.groupBoxEnrichment.Controls.Add(this.label1);
            this.groupBoxEnrichment.Controls.Add(this.comboBoxEnrichmentInjectionRepetitions);
            resources.ApplyResources(this.groupBoxEnrichment, "groupBoxEnrichment");
            this.groupBoxEnrichment.Name = "groupBoxEnrichment";
            this.groupBoxEnrichment.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxTimeBetweenEnrichInj
            // 
            this.comboBoxTimeBetweenEnrichInj.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxTimeBetweenEnrichInj, "comboBoxTimeBetweenEnrichInj");
            this.comboBoxTimeBetweenEnrichInj.Name = "comboBoxTimeBetweenEnrichInj";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxEnrichmentInjectionRepetitions
            // 
            this.comboBoxEnrichmentInjectionRepetitions.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxEnrichmentInjectionRepetitions, "comboBoxEnrichmentInjectionRepetitions");
            this.comboBoxEnrichmentInjectionRepetitions.Name = "comboBoxEnrichmentInjectionRepetitions";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "EnrichmentCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.groupBoxEnrichment.ResumeLayout(false);
            this.groupBoxEnrichment.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
