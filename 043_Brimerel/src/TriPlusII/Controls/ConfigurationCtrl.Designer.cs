namespace Brimerel.TriPlusII.Controls
{
    partial class ConfigurationCtrl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed.</param>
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxDeviceName = new System.Windows.Forms.GroupBox();
            this.textBoxDeviceName = new System.Windows.Forms.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.groupBoxErrorMode = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxErrorMode = new System.Windows.Forms.ComboBox();
            this.groupBoxConnection = new System.Windows.Forms.GroupBox();
            this.ipAddressControl = new Brimerel.GCMS.Controls.IPAddressControl();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBoxMode = new System.Windows.Forms.GroupBox();
            this.checkBoxIsReadBarcode = new System.Windows.Forms.CheckBox();
            this.checkBoxIsExtractInjectionVolumeFromMethod = new System.Windows.Forms.CheckBox();
            this.checkBoxIsDisableHandheldControl = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.comboBoxInstrumentMode = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBoxDeviceName.SuspendLayout();
            this.groupBoxErrorMode.SuspendLayout();
            this.groupBoxConnection.SuspendLayout();
            this.groupBoxMode.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.groupBoxDeviceName, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupBoxErrorMode, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.groupBoxConnection, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.groupBoxMode, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // groupBoxDeviceName
            // 
            this.groupBoxDeviceName.Controls.Add(this.textBoxDeviceName);
            this.groupBoxDeviceName.Controls.Add(this.labelName);
            resources.ApplyResources(this.groupBoxDeviceName, "groupBoxDeviceName");
            this.groupBoxDeviceName.Name = "groupBoxDeviceName";
            this.groupBoxDeviceName.TabStop = false;
            // 
            // textBoxDeviceName
            // 
            resources.ApplyResources(this.textBoxDeviceName, "textBoxDeviceName");
            this.textBoxDeviceName.Name = "textBoxDeviceName";
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            // 
            // groupBoxErrorMode
            // 
            this.groupBoxErrorMode.Controls.Add(this.label5);
            this.groupBoxErrorMode.Controls.Add(this.comboBoxErrorMode);
            resources.ApplyResources(this.groupBoxErrorMode, "groupBoxErrorMode");
            this.groupBoxErrorMode.Name = "groupBoxErrorMode";
            this.groupBoxErrorMode.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // comboBoxErrorMode
            // 
            this.comboBoxErrorMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxErrorMode.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxErrorMode, "comboBoxErrorMode");
            this.comboBoxErrorMode.Name = "comboBoxErrorMode";
            // 
            // groupBoxConnection
            // 
            this.groupBoxConnection.Controls.Add(this.ipAddressControl);
            this.groupBoxConnection.Controls.Add(this.label4);
            resources.ApplyResources(this.groupBoxConnection, "groupBoxConnection");
            this.groupBoxConnection.Name = "groupBoxConnection";
            this.groupBoxConnection.TabStop = false;
            // 
            // ipAddressControl
            // 
            this.ipAddressControl.IPAddress = ((System.Net.IPAddress)(resources.GetObject("ipAddressControl.IPAddress")));
            resources.ApplyResources(this.ipAddressControl, "ipAddressControl");
            this.ipAddressControl.Name = "ipAddressControl";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // groupBoxMode
            // 
            this.groupBoxMode.Controls.Add(this.checkBoxIsReadBarcode);
            this.groupBoxMode.Controls.Add(this.checkBoxIsExtractInjectionVolumeFromMethod);
            this.groupBoxMode.Controls.Add(this.checkBoxIsDisableHandheldControl);
            this.groupBoxMode.Controls.Add(this.label7);
            this.groupBoxMode.Controls.Add(this.comboBoxInstrumentMode);
            resources.ApplyResources(this.groupBoxMode, "groupBoxMode");
            this.groupBoxMode.Name = "groupBoxMode";
            this.groupBoxMode.TabStop = false;
            // 
            // checkBoxIsReadBarcode
            // 
            resources.ApplyResources(this.checkBoxIsReadBarcode, "checkBoxIsReadBarcode");
            this.checkBoxIsReadBarcode.Name = "checkBoxIsReadBarcode";
            this.checkBoxIsReadBarcode.UseVisualStyleBackColor = true;
            // 
            // checkBoxIsExtractInjectionVolumeFromMethod
            // 
            resources.ApplyResources(this.checkBoxIsExtractInjectionVolumeFromMethod, "checkBoxIsExtractInjectionVolumeFromMethod");
            this.checkBoxIsExtractInjectionVolumeFromMethod.Name = "checkBoxIsExtractInjectionVolumeFromMethod";
            this.checkBoxIsExtractInjectionVolumeFromMethod.UseVisualStyleBackColor = true;
            // 
            // checkBoxIsDisableHandheldControl
            // 
            resources.ApplyResources(this.checkBoxIsDisableHandheldControl, "checkBoxIsDisableHandheldControl");
            this.checkBoxIsDisableHandheldControl.Name = "checkBoxIsDisableHandheldControl";
            this.checkBoxIsDisableHandheldControl.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // comboBoxInstrumentMode
            // 
            this.comboBoxInstrumentMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInstrumentMode.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxInstrumentMode, "comboBoxInstrumentMode");
            this.comboBoxInstrumentMode.Name = "comboBoxInstrumentMode";
            // 
            // ConfigurationCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ConfigurationCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.groupBoxDeviceName.ResumeLayout(false);
            this.groupBoxDeviceName.PerformLayout();
            this.groupBoxErrorMode.ResumeLayout(false);
            this.groupBoxErrorMode.PerformLayout();
            this.groupBoxConnection.ResumeLayout(false);
            this.groupBoxConnection.PerformLayout();
            this.groupBoxMode.ResumeLayout(false);
            this.groupBoxMode.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox groupBoxConnection;
        private System.Windows.Forms.GroupBox groupBoxMode;
        private System.Windows.Forms.ComboBox comboBoxInstrumentMode;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox checkBoxIsDisableHandheldControl;
        private System.Windows.Forms.CheckBox checkBoxIsExtractInjectionVolumeFromMethod;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox groupBoxErrorMode;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBoxErrorMode;
        private System.Windows.Forms.CheckBox checkBoxIsReadBarcode;
        private Brimerel.GCMS.Controls.IPAddressControl ipAddressControl;
        private System.Windows.Forms.GroupBox groupBoxDeviceName;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox textBoxDeviceName;
    }
}
