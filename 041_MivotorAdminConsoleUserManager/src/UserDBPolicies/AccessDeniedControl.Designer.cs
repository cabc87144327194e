namespace Mivotor.AdminConsole.UserManager.UserDBPolicies
{
  internal partial class AccessDeniedControl
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
      if( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( AccessDeniedControl ) );
      this.labelMessageText = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // labelMessageText
      // 
      resources.ApplyResources( this.labelMessageText, "labelMessageText" );
      this.labelMessageText.Name = "labelMessageText";
      // 
      // AccessDeniedControl
      // 
      resources.ApplyResources( this, "$this" );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add( this.labelMessageText );
      this.Name = "AccessDeniedControl";
      this.ResumeLayout( false );
    }

    #endregion

    private System.Windows.Forms.Label labelMessageText;
  }
}
