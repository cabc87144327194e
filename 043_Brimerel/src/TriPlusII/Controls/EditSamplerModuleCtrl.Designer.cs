using System.Windows.Forms;

namespace Brimerel.TriPlusII.Controls
{
    public partial class EditSamplerModuleCtrl
    {
        private LiquidMethodConfigurationCtrl liquidMethodConfigurationCtrl;
        private HSMethodConfigurationCtrl hsMethodConfigurationCtrl;
        private SPMEMethodConfigurationCtrl spmeMethodConfigurationCtrl;
        private ITEXMethodConfigurationCtrl itexMethodConfigurationCtrl;
        private SPMEArrowMethodConfigurationCtrl spmeArrowMethodConfigurationCtrl;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditSamplerModuleCtrl));
            this.liquidMethodConfigurationCtrl = new Brimerel.TriPlusII.Controls.LiquidMethodConfigurationCtrl();
            this.hsMethodConfigurationCtrl = new Brimerel.TriPlusII.Controls.HSMethodConfigurationCtrl();
            this.spmeMethodConfigurationCtrl = new Brimerel.TriPlusII.Controls.SPMEMethodConfigurationCtrl();
            this.itexMethodConfigurationCtrl = new Brimerel.TriPlusII.Controls.ITEXMethodConfigurationCtrl();
            this.spmeArrowMethodConfigurationCtrl = new Brimerel.TriPlusII.Controls.SPMEArrowMethodConfigurationCtrl();
            this.SuspendLayout();
            // 
            // liquidMethodConfigurationCtrl
            // 
            this.liquidMethodConfigurationCtrl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.liquidMethodConfigurationCtrl, "liquidMethodConfigurationCtrl");
            this.liquidMethodConfigurationCtrl.Name = "liquidMethodConfigurationCtrl";
            // 
            // hsMethodConfigurationCtrl
            // 
            this.hsMethodConfigurationCtrl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.hsMethodConfigurationCtrl, "hsMethodConfigurationCtrl");
            this.hsMethodConfigurationCtrl.Name = "hsMethodConfigurationCtrl";
            // 
            // spmeMethodConfigurationCtrl
            // 
            this.spmeMethodConfigurationCtrl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.spmeMethodConfigurationCtrl, "spmeMethodConfigurationCtrl");
            this.spmeMethodConfigurationCtrl.Name = "spmeMethodConfigurationCtrl";
            // 
            // itexMethodConfigurationCtrl
            // 
            this.itexMethodConfigurationCtrl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.itexMethodConfigurationCtrl, "itexMethodConfigurationCtrl");
            this.itexMethodConfigurationCtrl.Name = "itexMethodConfigurationCtrl";
            // 
            // spmeArrowMethodConfigurationCtrl
            // 
            this.spmeArrowMethodConfigurationCtrl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.spmeArrowMethodConfigurationCtrl, "spmeArrowMethodConfigurationCtrl");
            this.spmeArrowMethodConfigurationCtrl.Name = "spmeArrowMethodConfigurationCtrl";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.spmeArrowMethodConfigurationCtrl);
            this.Controls.Add(this.spmeMethodConfigurationCtrl);
            this.Controls.Add(this.hsMethodConfigurationCtrl);
            this.Controls.Add(this.itexMethodConfigurationCtrl);
            this.Controls.Add(this.liquidMethodConfigurationCtrl);
            this.Name = "EditSamplerModuleCtrl";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
