namespace Mivotor.AdminConsole.UserManager
{
  partial class GlobalPoliciesNotAvailableControl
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GlobalPoliciesNotAvailableControl));
      this.labelMessageText = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // labelMessageText
      // 
      resources.ApplyResources(this.labelMessageText, "labelMessageText");
      this.labelMessageText.Name = "labelMessageText";
      // 
      // GlobalPoliciesNotAvailableControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.labelMessageText);
      this.Name = "GlobalPoliciesNotAvailableControl";
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Label labelMessageText;




  }
}
