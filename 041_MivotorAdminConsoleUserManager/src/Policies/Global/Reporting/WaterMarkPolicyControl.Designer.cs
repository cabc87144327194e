namespace Mivotor.AdminConsole.UserManager.Policies.Global.Reporting
{
    internal partial class WaterMarkPolicyControl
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaterMarkPolicyControl));
      this.checkBoxPrintWaterMark = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // checkBoxPrintWaterMark
      // 
      resources.ApplyResources(this.checkBoxPrintWaterMark, "checkBoxPrintWaterMark");
      this.checkBoxPrintWaterMark.Name = "checkBoxPrintWaterMark";
      this.checkBoxPrintWaterMark.UseVisualStyleBackColor = true;
      this.checkBoxPrintWaterMark.CheckedChanged += new System.EventHandler(this.checkBoxPrintWaterMark_CheckedChanged);
      // 
      // WaterMarkPolicyControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.checkBoxPrintWaterMark);
      this.Name = "WaterMarkPolicyControl";
      this.ResumeLayout(false);
      this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.CheckBox checkBoxPrintWaterMark;
    }
}
