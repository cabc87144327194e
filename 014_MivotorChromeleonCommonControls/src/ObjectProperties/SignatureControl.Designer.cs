namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
  partial class SignatureControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignatureControl));
            this.labelDateValue = new System.Windows.Forms.Label();
            this.labelDate = new System.Windows.Forms.Label();
            this.labelCommentValue = new System.Windows.Forms.Label();
            this.labelComment = new System.Windows.Forms.Label();
            this.labelUserNameValue = new System.Windows.Forms.Label();
            this.labelUserName = new System.Windows.Forms.Label();
            this.separatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.SuspendLayout();
            // 
            // labelDateValue
            // 
            resources.ApplyResources(this.labelDateValue, "labelDateValue");
            this.labelDateValue.Name = "labelDateValue";
            // 
            // labelDate
            // 
            resources.ApplyResources(this.labelDate, "labelDate");
            this.labelDate.Name = "labelDate";
            // 
            // labelCommentValue
            // 
            resources.ApplyResources(this.labelCommentValue, "labelCommentValue");
            this.labelCommentValue.Name = "labelCommentValue";
            // 
            // labelComment
            // 
            resources.ApplyResources(this.labelComment, "labelComment");
            this.labelComment.Name = "labelComment";
            // 
            // labelUserNameValue
            // 
            resources.ApplyResources(this.labelUserNameValue, "labelUserNameValue");
            this.labelUserNameValue.Name = "labelUserNameValue";
            // 
            // labelUserName
            // 
            resources.ApplyResources(this.labelUserName, "labelUserName");
            this.labelUserName.Name = "labelUserName";
            // 
            // separatorLine
            // 
            resources.ApplyResources(this.separatorLine, "separatorLine");
            this.separatorLine.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine.Image = null;
            this.separatorLine.LineColor = System.Drawing.Color.DarkGray;
            this.separatorLine.Name = "separatorLine";
            this.separatorLine.TabStop = false;
            // 
            // SignatureControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelDateValue);
            this.Controls.Add(this.labelDate);
            this.Controls.Add(this.labelCommentValue);
            this.Controls.Add(this.labelComment);
            this.Controls.Add(this.labelUserNameValue);
            this.Controls.Add(this.labelUserName);
            this.Controls.Add(this.separatorLine);
            this.Name = "SignatureControl";
            this.ResumeLayout(false);
            this.PerformLayout();

    }

    #endregion
    private Mivotor.Common.Controls.SeparatorLine separatorLine;
    private System.Windows.Forms.Label labelDateValue;
    private System.Windows.Forms.Label labelDate;
    private System.Windows.Forms.Label labelCommentValue;
    private System.Windows.Forms.Label labelComment;
    private System.Windows.Forms.Label labelUserNameValue;
    private System.Windows.Forms.Label labelUserName;
  }
}
