namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
  partial class FolderAccess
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
      if(disposing && (components != null))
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderAccess));
      this.m_AccessControlListEditor = new Mivotor.Chromeleon.UserManager.UserInterface.AccessControl.AccessControlListEditControl();
      this.SuspendLayout();
      // 
      // m_AccessControlListEditor
      // 
      resources.ApplyResources(this.m_AccessControlListEditor, "m_AccessControlListEditor");
      this.m_AccessControlListEditor.Name = "m_AccessControlListEditor";
      this.m_AccessControlListEditor.ReadOnly = false;
      // 
      // FolderAccess
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.Transparent;
      this.Controls.Add(this.m_AccessControlListEditor);
      this.Name = "FolderAccess";
      this.ResumeLayout(false);

    }

    #endregion

    private Mivotor.Chromeleon.UserManager.UserInterface.AccessControl.AccessControlListEditControl m_AccessControlListEditor;
  }
}
