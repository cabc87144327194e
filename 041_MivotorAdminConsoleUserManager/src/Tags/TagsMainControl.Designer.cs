namespace Mivotor.AdminConsole.UserManager.Tags
{
  using Mivotor.AdminConsole.UserManager.Properties;

  internal partial class TagsMainControl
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( TagsMainControl ) );
      this.listViewTags = new ListViewReadOnlyRows();
      this.columnHeaderTagName = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderTagComment = new System.Windows.Forms.ColumnHeader();
      this.labelOrgUnitsNotSupported = new System.Windows.Forms.Label();
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.toolStripButtonCreateTag = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonDeleteTag = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonHelp = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonAuditTrail = new System.Windows.Forms.ToolStripButton();
      this.toolStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // listViewTags
      // 
      this.listViewTags.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderTagName,
            this.columnHeaderTagComment} );
      resources.ApplyResources( this.listViewTags, "listViewTags" );
      this.listViewTags.FullRowSelect = true;
      this.listViewTags.Name = "listViewTags";
      this.listViewTags.UseCompatibleStateImageBehavior = false;
      this.listViewTags.View = System.Windows.Forms.View.Details;
      // 
      // columnHeaderTagName
      // 
      resources.ApplyResources( this.columnHeaderTagName, "columnHeaderTagName" );
      // 
      // columnHeaderTagComment
      // 
      resources.ApplyResources( this.columnHeaderTagComment, "columnHeaderTagComment" );
      // 
      // labelOrgUnitsNotSupported
      // 
      resources.ApplyResources( this.labelOrgUnitsNotSupported, "labelOrgUnitsNotSupported" );
      this.labelOrgUnitsNotSupported.Name = "labelOrgUnitsNotSupported";
      // 
      // toolStrip1
      // 
      this.toolStrip1.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonCreateTag,
            this.toolStripButtonDeleteTag,
            this.toolStripButtonHelp,
            this.toolStripButtonAuditTrail} );
      resources.ApplyResources( this.toolStrip1, "toolStrip1" );
      this.toolStrip1.Name = "toolStrip1";
      // 
      // toolStripButtonCreateTag
      // 
      this.toolStripButtonCreateTag.Image = Resources.Save_16x16;
      resources.ApplyResources( this.toolStripButtonCreateTag, "toolStripButtonCreateTag" );
      this.toolStripButtonCreateTag.Name = "toolStripButtonCreateTag";
      this.toolStripButtonCreateTag.Click += new System.EventHandler( this.toolStripButtonCreateTag_Click );
      // 
      // toolStripButtonDeleteTag
      // 
      this.toolStripButtonDeleteTag.Image = Resources.Save_16x16;
      resources.ApplyResources( this.toolStripButtonDeleteTag, "toolStripButtonDeleteTag" );
      this.toolStripButtonDeleteTag.Name = "toolStripButtonDeleteTag";
      this.toolStripButtonDeleteTag.Click += new System.EventHandler( this.toolStripButtonDeleteTag_Click );
      // 
      // toolStripButtonHelp
      // 
      this.toolStripButtonHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.toolStripButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonHelp.Image = Resources.Help_16x16;
      resources.ApplyResources( this.toolStripButtonHelp, "toolStripButtonHelp" );
      this.toolStripButtonHelp.Name = "toolStripButtonHelp";
      this.toolStripButtonHelp.Click += new System.EventHandler( this.toolStripButtonHelp_Click );
      // 
      // toolStripButtonAuditTrail
      // 
      resources.ApplyResources( this.toolStripButtonAuditTrail, "toolStripButtonAuditTrail" );
      this.toolStripButtonAuditTrail.Name = "toolStripButtonAuditTrail";
      this.toolStripButtonAuditTrail.Click += new System.EventHandler( this.toolStripButtonAuditTrail_Click );
      // 
      // TagsMainControl
      // 
      resources.ApplyResources( this, "$this" );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add( this.listViewTags );
      this.Controls.Add( this.toolStrip1 );
      this.Controls.Add( this.labelOrgUnitsNotSupported );
      this.Name = "TagsMainControl";
      this.toolStrip1.ResumeLayout( false );
      this.toolStrip1.PerformLayout();
      this.ResumeLayout( false );
      this.PerformLayout();
    }

    #endregion

    private ListViewReadOnlyRows listViewTags;
    private System.Windows.Forms.ColumnHeader columnHeaderTagName;
    private System.Windows.Forms.Label labelOrgUnitsNotSupported;
    private System.Windows.Forms.ColumnHeader columnHeaderTagComment;
    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ToolStripButton toolStripButtonCreateTag;
    private System.Windows.Forms.ToolStripButton toolStripButtonDeleteTag;
    private System.Windows.Forms.ToolStripButton toolStripButtonHelp;
    private System.Windows.Forms.ToolStripButton toolStripButtonAuditTrail;
  }
}
