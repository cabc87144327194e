using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail
{
    partial class AuditTrailParametersControl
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

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuditTrailParametersControl));
            this.labelRetentionTime = new System.Windows.Forms.Label();
            this.labelMin = new System.Windows.Forms.Label();
            this.labelOmitToUse = new System.Windows.Forms.Label();
            this.labelSearchDirection = new System.Windows.Forms.Label();
            this.comboBoxAdvSearchDirection = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.labelSpecifyBackward = new System.Windows.Forms.Label();
            this.textBoxRetentionTime = new System.Windows.Forms.TextBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxAdvSearchDirection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // labelRetentionTime
            // 
            resources.ApplyResources(this.labelRetentionTime, "labelRetentionTime");
            this.labelRetentionTime.Name = "labelRetentionTime";
            // 
            // labelMin
            // 
            resources.ApplyResources(this.labelMin, "labelMin");
            this.labelMin.Name = "labelMin";
            // 
            // labelOmitToUse
            // 
            resources.ApplyResources(this.labelOmitToUse, "labelOmitToUse");
            this.labelOmitToUse.Name = "labelOmitToUse";
            // 
            // labelSearchDirection
            // 
            resources.ApplyResources(this.labelSearchDirection, "labelSearchDirection");
            this.labelSearchDirection.Name = "labelSearchDirection";
            // 
            // comboBoxAdvSearchDirection
            // 
            this.comboBoxAdvSearchDirection.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.comboBoxAdvSearchDirection.Items.AddRange(new object[] {
            resources.GetString("comboBoxAdvSearchDirection.Items"),
            resources.GetString("comboBoxAdvSearchDirection.Items1")});
            this.comboBoxAdvSearchDirection.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.comboBoxAdvSearchDirection, "backward"));
            this.comboBoxAdvSearchDirection.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.comboBoxAdvSearchDirection, "forward"));
            resources.ApplyResources(this.comboBoxAdvSearchDirection, "comboBoxAdvSearchDirection");
            this.comboBoxAdvSearchDirection.Name = "comboBoxAdvSearchDirection";
            this.comboBoxAdvSearchDirection.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.comboBoxAdvSearchDirection.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            // 
            // labelSpecifyBackward
            // 
            resources.ApplyResources(this.labelSpecifyBackward, "labelSpecifyBackward");
            this.labelSpecifyBackward.Name = "labelSpecifyBackward";
            // 
            // textBoxRetentionTime
            // 
            resources.ApplyResources(this.textBoxRetentionTime, "textBoxRetentionTime");
            this.textBoxRetentionTime.Name = "textBoxRetentionTime";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // AuditTrailParametersControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxRetentionTime);
            this.Controls.Add(this.labelSpecifyBackward);
            this.Controls.Add(this.comboBoxAdvSearchDirection);
            this.Controls.Add(this.labelSearchDirection);
            this.Controls.Add(this.labelOmitToUse);
            this.Controls.Add(this.labelMin);
            this.Controls.Add(this.labelRetentionTime);
            this.Name = "AuditTrailParametersControl";
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxAdvSearchDirection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelRetentionTime;
        private System.Windows.Forms.Label labelMin;
        private System.Windows.Forms.Label labelOmitToUse;
        private System.Windows.Forms.Label labelSearchDirection;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv comboBoxAdvSearchDirection;
        private System.Windows.Forms.Label labelSpecifyBackward;
        private System.Windows.Forms.TextBox textBoxRetentionTime;
        private System.Windows.Forms.ErrorProvider errorProvider;
    }
}
