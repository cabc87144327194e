using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;

namespace Mivotor.AdminConsole.UserManager.Roles
{
    partial class RoleMemberListControl
    {
        private IContainer components;
        private ColumnHeader columnHeaderFullName;
        private ItemCheckList listViewMembers;
        private ColumnHeader columnHeaderName;
        private Label label1;
        private ColumnHeader columnHeaderAsLogonRole;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RoleMemberListControl));
            this.columnHeaderFullName = new ColumnHeader();
            this.listViewMembers = new ItemCheckList();
            this.columnHeaderName = new ColumnHeader();
            this.label1 = new Label();
            this.columnHeaderAsLogonRole = new ColumnHeader();
            this.SuspendLayout();
            // 
            // columnHeaderFullName
            // 
            resources.ApplyResources(this.columnHeaderFullName, "columnHeaderFullName");
            // 
            // listViewMembers
            // 
            resources.ApplyResources(this.listViewMembers, "listViewMembers");
            this.listViewMembers.CheckBoxes = true;
            this.listViewMembers.Columns.AddRange(new ColumnHeader[] {
                this.columnHeaderName,
                this.columnHeaderFullName,
                this.columnHeaderAsLogonRole});
            this.listViewMembers.FullRowSelect = true;
            this.listViewMembers.Name = "listViewMembers";
            this.listViewMembers.UseCompatibleStateImageBehavior = false;
            this.listViewMembers.View = View.Details;
            this.listViewMembers.ItemChecked += new ItemCheckedEventHandler(this.listViewMembers_ItemChecked);
            // 
            // columnHeaderName
            // 
            resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // columnHeaderAsLogonRole
            // 
            resources.ApplyResources(this.columnHeaderAsLogonRole, "columnHeaderAsLogonRole");
            // 
            // RoleMemberListControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.listViewMembers);
            this.Controls.Add(this.label1);
            this.Name = "RoleMemberListControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
