namespace Mivotor.Chromeleon.CommonControls.Notifications
{
  partial class SelectUserDialog
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectUserDialog));
      this.buttonAdvOK = new System.Windows.Forms.Button();
      this.buttonAdvCancel = new System.Windows.Forms.Button();
      this.comboBoxAdvSelectOrgUnit = new System.Windows.Forms.ComboBox();
      this.richListBoxUserAndGroups = new Mivotor.Common.Controls.RichListBox();
      this.SuspendLayout();
      // 
      // buttonAdvOK
      // 
      resources.ApplyResources(this.buttonAdvOK, "buttonAdvOK");
      this.buttonAdvOK.Name = "buttonAdvOK";
      this.buttonAdvOK.Click += new System.EventHandler(this.buttonAdvOK_Click);
      // 
      // buttonAdvCancel
      // 
      resources.ApplyResources(this.buttonAdvCancel, "buttonAdvCancel");
      this.buttonAdvCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonAdvCancel.Name = "buttonAdvCancel";
      // 
      // comboBoxAdvSelectOrgUnit
      // 
      resources.ApplyResources(this.comboBoxAdvSelectOrgUnit, "comboBoxAdvSelectOrgUnit");
      this.comboBoxAdvSelectOrgUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxAdvSelectOrgUnit.FormattingEnabled = true;
      this.comboBoxAdvSelectOrgUnit.Name = "comboBoxAdvSelectOrgUnit";
      this.comboBoxAdvSelectOrgUnit.SelectedIndexChanged += new System.EventHandler(this.comboBoxAdvSelectOrgUnit_SelectedIndexChanged);
      // 
      // richListBoxUserAndGroups
      // 
      resources.ApplyResources(this.richListBoxUserAndGroups, "richListBoxUserAndGroups");
      this.richListBoxUserAndGroups.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
      this.richListBoxUserAndGroups.FormattingEnabled = true;
      this.richListBoxUserAndGroups.Name = string.Empty;
      this.richListBoxUserAndGroups.SelectedItem = null;
      this.richListBoxUserAndGroups.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
      this.richListBoxUserAndGroups.SelectedIndexChanged += new System.EventHandler(this.richListBoxUserAndGroups_SelectedIndexChanged);
      this.richListBoxUserAndGroups.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.richListBoxUserAndGroups_MouseDoubleClick);
      // 
      // SelectUserDialog
      // 
      this.AcceptButton = this.buttonAdvOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonAdvCancel;
      this.Controls.Add(this.richListBoxUserAndGroups);
      this.Controls.Add(this.comboBoxAdvSelectOrgUnit);
      this.Controls.Add(this.buttonAdvCancel);
      this.Controls.Add(this.buttonAdvOK);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SelectUserDialog";
      this.ShowIcon = false;
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Button buttonAdvOK;
    private System.Windows.Forms.Button buttonAdvCancel;
    private System.Windows.Forms.ComboBox comboBoxAdvSelectOrgUnit;
    private Mivotor.Common.Controls.RichListBox richListBoxUserAndGroups;
  }
}
