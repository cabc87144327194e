using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;

namespace Mivotor.AdminConsole.UserManager.AccessGroups
{
    partial class AccessGroupBasicsControl
    {
        private IContainer components;
        private TextBox textBoxAccessGroupDescription;
        private Label label3;
        private Label label4;
        private TextBox textBoxAccessGroupName;
        private Label label1;
        private ErrorProvider errorProviderAccessGroupName;
        private Label labelOrgUnitInfo;
        private OrgUnitSelectionControl orgUnitSelectionControl;
        private Label labelOrgUnit;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AccessGroupBasicsControl));
            this.textBoxAccessGroupDescription = new TextBox();
            this.label3 = new Label();
            this.label4 = new Label();
            this.textBoxAccessGroupName = new TextBox();
            this.label1 = new Label();
            this.errorProviderAccessGroupName = new ErrorProvider(this.components);
            this.labelOrgUnitInfo = new Label();
            this.orgUnitSelectionControl = new OrgUnitSelectionControl();
            this.labelOrgUnit = new Label();
            ((ISupportInitialize)(this.errorProviderAccessGroupName)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxAccessGroupDescription
            // 
            resources.ApplyResources(this.textBoxAccessGroupDescription, "textBoxAccessGroupDescription");
            this.textBoxAccessGroupDescription.Name = "textBoxAccessGroupDescription";
            this.textBoxAccessGroupDescription.TextChanged += new EventHandler(this.textBoxAccessGroupDescription_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = SystemColors.Info;
            this.label4.BorderStyle = BorderStyle.Fixed3D;
            this.label4.Name = "label4";
            // 
            // textBoxAccessGroupName
            // 
            resources.ApplyResources(this.textBoxAccessGroupName, "textBoxAccessGroupName");
            this.textBoxAccessGroupName.Name = "textBoxAccessGroupName";
            this.textBoxAccessGroupName.TextChanged += new EventHandler(this.textBoxAccessGroupName_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // errorProviderAccessGroupName
            // 
            this.errorProviderAccessGroupName.ContainerControl = this;
            // 
            // labelOrgUnitInfo
            // 
            resources.ApplyResources(this.labelOrgUnitInfo, "labelOrgUnitInfo");
            this.labelOrgUnitInfo.BackColor = SystemColors.Info;
            this.labelOrgUnitInfo.BorderStyle = BorderStyle.Fixed3D;
            this.labelOrgUnitInfo.Name = "labelOrgUnitInfo";
            // 
            // orgUnitSelectionControl
            // 
            resources.ApplyResources(this.orgUnitSelectionControl, "orgUnitSelectionControl");
            this.orgUnitSelectionControl.Name = "orgUnitSelectionControl";
            this.orgUnitSelectionControl.SelectedOrgUnitIdChanged += new EventHandler(this.orgUnitSelectionControl_SelectedOrgUnitIdChanged);
            // 
            // labelOrgUnit
            // 
            resources.ApplyResources(this.labelOrgUnit, "labelOrgUnit");
            this.labelOrgUnit.Name = "labelOrgUnit";
            // 
            // AccessGroupBasicsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.labelOrgUnitInfo);
            this.Controls.Add(this.orgUnitSelectionControl);
            this.Controls.Add(this.labelOrgUnit);
            this.Controls.Add(this.textBoxAccessGroupDescription);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBoxAccessGroupName);
            this.Controls.Add(this.label1);
            this.Name = "AccessGroupBasicsControl";
            ((ISupportInitialize)(this.errorProviderAccessGroupName)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
