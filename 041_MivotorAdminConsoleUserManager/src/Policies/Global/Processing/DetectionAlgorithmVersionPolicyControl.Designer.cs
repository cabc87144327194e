using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.Processing
{
    partial class DetectionAlgorithmVersionPolicyControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DetectionAlgorithmVersionPolicyControl));
            m_OfferUpgrade = new System.Windows.Forms.CheckBox();
            m_Actions = new Syncfusion.Windows.Forms.Grid.GridControl();
            ((System.ComponentModel.ISupportInitialize)(this.m_Actions)).BeginInit();
            this.SuspendLayout();
            // 
            // m_OfferUpgrade
            // 
            resources.ApplyResources(this.m_OfferUpgrade, "m_OfferUpgrade");
            this.m_OfferUpgrade.Name = "m_OfferUpgrade";
            this.m_OfferUpgrade.UseVisualStyleBackColor = true;
            this.m_OfferUpgrade.CheckedChanged += new System.EventHandler(this.OnOfferUpgradeCheckedChanged);
            // 
            // m_Actions
            // 
            resources.ApplyResources(this.m_Actions, "m_Actions");
            this.m_Actions.ColCount = 2;
            this.m_Actions.Name = "m_Actions";
            this.m_Actions.Properties.BackgroundColor = System.Drawing.SystemColors.Window;
            this.m_Actions.Properties.MarkColHeader = false;
            this.m_Actions.Properties.MarkRowHeader = false;
            this.m_Actions.Properties.RowHeaders = false;
            this.m_Actions.SerializeCellsBehavior = Syncfusion.Windows.Forms.Grid.GridSerializeCellsBehavior.SerializeIntoCode;
            this.m_Actions.SmartSizeBox = false;
            this.m_Actions.ThemesEnabled = true;
            this.m_Actions.UseRightToLeftCompatibleTextBox = true;
            // 
            // DetectionAlgorithmVersionPolicyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_OfferUpgrade);
            this.Controls.Add(this.m_Actions);
            this.Name = "DetectionAlgorithmVersionPolicyControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_Actions)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox m_OfferUpgrade;
        private Syncfusion.Windows.Forms.Grid.GridControl m_Actions;
    }
}
