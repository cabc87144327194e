namespace Mivotor.Chromeleon.UserManager.UserInterface.AccessControl
{
  partial class AccessControlListEditControl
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccessControlListEditControl));
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.labelEmptyInfo = new System.Windows.Forms.Label();
      this.buttonAdvAddIdentity = new Syncfusion.Windows.Forms.ButtonAdv();
      this.richListBoxUserAndGroups = new Mivotor.Common.Controls.RichListBox();
      this.gridGroupingControlRoles = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.gridGroupingControlRoles)).BeginInit();
      this.SuspendLayout();
      // 
      // splitContainer1
      // 
      resources.ApplyResources(this.splitContainer1, "splitContainer1");
      this.splitContainer1.Name = "splitContainer1";
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.Controls.Add(this.labelEmptyInfo);
      this.splitContainer1.Panel1.Controls.Add(this.buttonAdvAddIdentity);
      this.splitContainer1.Panel1.Controls.Add(this.richListBoxUserAndGroups);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.Controls.Add(this.gridGroupingControlRoles);
      // 
      // labelEmptyInfo
      // 
      resources.ApplyResources(this.labelEmptyInfo, "labelEmptyInfo");
      this.labelEmptyInfo.BackColor = System.Drawing.SystemColors.Info;
      this.labelEmptyInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.labelEmptyInfo.Name = "labelEmptyInfo";
      // 
      // buttonAdvAddIdentity
      // 
      resources.ApplyResources(this.buttonAdvAddIdentity, "buttonAdvAddIdentity");
      this.buttonAdvAddIdentity.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
      this.buttonAdvAddIdentity.Name = "buttonAdvAddIdentity";
      this.buttonAdvAddIdentity.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
      this.buttonAdvAddIdentity.Click += new System.EventHandler(this.buttonAdvAddIdentity_Click);
      // 
      // richListBoxUserAndGroups
      // 
      resources.ApplyResources(this.richListBoxUserAndGroups, "richListBoxUserAndGroups");
      this.richListBoxUserAndGroups.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
      this.richListBoxUserAndGroups.FormattingEnabled = true;
      this.richListBoxUserAndGroups.Name = "richListBoxUserAndGroups";
      this.richListBoxUserAndGroups.SelectedItem = null;
      this.richListBoxUserAndGroups.SelectedIndexChanged += new System.EventHandler(this.richListBoxUserAndGroups_SelectedIndexChanged);
      this.richListBoxUserAndGroups.KeyDown += new System.Windows.Forms.KeyEventHandler(this.richListBoxUserAndGroups_KeyDown);
      // 
      // gridGroupingControlRoles
      // 
      this.gridGroupingControlRoles.BackColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources(this.gridGroupingControlRoles, "gridGroupingControlRoles");
      this.gridGroupingControlRoles.IsDynamicData = false;
      this.gridGroupingControlRoles.Name = "gridGroupingControlRoles";
      this.gridGroupingControlRoles.VersionInfo = "6.302.0.30";
      // 
      // AccessControlListEditControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.splitContainer1);
      this.Name = "AccessControlListEditControl";
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.gridGroupingControlRoles)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.SplitContainer splitContainer1;
    private Mivotor.Common.Controls.RichListBox richListBoxUserAndGroups;
    private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl gridGroupingControlRoles;
    private Syncfusion.Windows.Forms.ButtonAdv buttonAdvAddIdentity;
    private System.Windows.Forms.Label labelEmptyInfo;
  }
}
