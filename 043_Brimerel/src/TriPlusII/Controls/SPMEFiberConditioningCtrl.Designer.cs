namespace Brimerel.TriPlusII.Controls
{
    partial class SPMEFiberConditioningCtrl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose (bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose ();
            }
            base.Dispose (disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent ()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (SPMEFiberConditioningCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel ();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel ();
            this._Frame_24 = new System.Windows.Forms.GroupBox ();
            this.comboBoxSamplingDepth = new AutoCompleteComboBox ();
            this.labelSamplingDepth = new System.Windows.Forms.Label ();
            this.label3 = new System.Windows.Forms.Label ();
            this.comboBoxIntStandardStation = new System.Windows.Forms.ComboBox ();
            this.comboBoxIntStandardAdjTime = new AutoCompleteComboBox ();
            this.comboBoxIntStandardVial = new System.Windows.Forms.ComboBox ();
            this._Label_45 = new System.Windows.Forms.Label ();
            this._Label_44 = new System.Windows.Forms.Label ();
            this._Frame_23 = new System.Windows.Forms.GroupBox ();
            this.comboBoxConditioningDesorbTime = new AutoCompleteComboBox ();
            this.label2 = new System.Windows.Forms.Label ();
            this.comboBoxPreConditioningDesorbTime = new AutoCompleteComboBox ();
            this.comboBoxConditioningPort = new System.Windows.Forms.ComboBox ();
            this._Label_38 = new System.Windows.Forms.Label ();
            this._Label_37 = new System.Windows.Forms.Label ();
            this._Frame_22 = new System.Windows.Forms.GroupBox ();
            this.label1 = new System.Windows.Forms.Label ();
            this.comboBoxConditioningTemperature = new AutoCompleteComboBox ();
            this.tableLayoutPanel1.SuspendLayout ();
            this.tableLayoutPanel2.SuspendLayout ();
            this._Frame_24.SuspendLayout ();
            this._Frame_23.SuspendLayout ();
            this._Frame_22.SuspendLayout ();
            this.SuspendLayout ();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources (this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add (this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources (this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add (this._Frame_24, 0, 0);
            this.tableLayoutPanel2.Controls.Add (this._Frame_23, 0, 1);
            this.tableLayoutPanel2.Controls.Add (this._Frame_22, 0, 2);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _Frame_24
            // 
            this._Frame_24.BackColor = System.Drawing.SystemColors.Control;
            this._Frame_24.Controls.Add (this.comboBoxSamplingDepth);
            this._Frame_24.Controls.Add (this.labelSamplingDepth);
            this._Frame_24.Controls.Add (this.label3);
            this._Frame_24.Controls.Add (this.comboBoxIntStandardStation);
            this._Frame_24.Controls.Add (this.comboBoxIntStandardAdjTime);
            this._Frame_24.Controls.Add (this.comboBoxIntStandardVial);
            this._Frame_24.Controls.Add (this._Label_45);
            this._Frame_24.Controls.Add (this._Label_44);
            resources.ApplyResources (this._Frame_24, "_Frame_24");
            this._Frame_24.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Frame_24.Name = "_Frame_24";
            this._Frame_24.TabStop = false;
            // 
            // comboBoxSamplingDepth
            // 
            this.comboBoxSamplingDepth.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxSamplingDepth.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources (this.comboBoxSamplingDepth, "comboBoxSamplingDepth");
            this.comboBoxSamplingDepth.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxSamplingDepth.Name = "comboBoxSamplingDepth";
            // 
            // labelSamplingDepth
            // 
            resources.ApplyResources (this.labelSamplingDepth, "labelSamplingDepth");
            this.labelSamplingDepth.Name = "labelSamplingDepth";
            // 
            // label3
            // 
            resources.ApplyResources (this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBoxIntStandardStation
            // 
            this.comboBoxIntStandardStation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxIntStandardStation.FormattingEnabled = true;
            resources.ApplyResources (this.comboBoxIntStandardStation, "comboBoxIntStandardStation");
            this.comboBoxIntStandardStation.Name = "comboBoxIntStandardStation";
            this.comboBoxIntStandardStation.SelectedIndexChanged += new System.EventHandler (this.comboBoxIntStandardStation_SelectedIndexChanged);
            // 
            // comboBoxIntStandardAdjTime
            // 
            this.comboBoxIntStandardAdjTime.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxIntStandardAdjTime.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources (this.comboBoxIntStandardAdjTime, "comboBoxIntStandardAdjTime");
            this.comboBoxIntStandardAdjTime.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxIntStandardAdjTime.Name = "comboBoxIntStandardAdjTime";
            // 
            // comboBoxIntStandardVial
            // 
            this.comboBoxIntStandardVial.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxIntStandardVial.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxIntStandardVial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources (this.comboBoxIntStandardVial, "comboBoxIntStandardVial");
            this.comboBoxIntStandardVial.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxIntStandardVial.Name = "comboBoxIntStandardVial";
            this.comboBoxIntStandardVial.SelectedIndexChanged += new System.EventHandler (this.comboBoxIntStandardVial_SelectedIndexChanged);
            // 
            // _Label_45
            // 
            this._Label_45.BackColor = System.Drawing.SystemColors.Control;
            this._Label_45.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources (this._Label_45, "_Label_45");
            this._Label_45.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_45.Name = "_Label_45";
            // 
            // _Label_44
            // 
            this._Label_44.BackColor = System.Drawing.SystemColors.Control;
            this._Label_44.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources (this._Label_44, "_Label_44");
            this._Label_44.ForeColor = System.Drawing.Color.Black;
            this._Label_44.Name = "_Label_44";
            // 
            // _Frame_23
            // 
            this._Frame_23.BackColor = System.Drawing.SystemColors.Control;
            this._Frame_23.Controls.Add (this.comboBoxConditioningDesorbTime);
            this._Frame_23.Controls.Add (this.label2);
            this._Frame_23.Controls.Add (this.comboBoxPreConditioningDesorbTime);
            this._Frame_23.Controls.Add (this.comboBoxConditioningPort);
            this._Frame_23.Controls.Add (this._Label_38);
            this._Frame_23.Controls.Add (this._Label_37);
            resources.ApplyResources (this._Frame_23, "_Frame_23");
            this._Frame_23.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Frame_23.Name = "_Frame_23";
            this._Frame_23.TabStop = false;
            // 
            // comboBoxConditioningDesorbTime
            // 
            this.comboBoxConditioningDesorbTime.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxConditioningDesorbTime.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources (this.comboBoxConditioningDesorbTime, "comboBoxConditioningDesorbTime");
            this.comboBoxConditioningDesorbTime.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxConditioningDesorbTime.Name = "comboBoxConditioningDesorbTime";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.Control;
            this.label2.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources (this.label2, "label2");
            this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label2.Name = "label2";
            // 
            // comboBoxPreConditioningDesorbTime
            // 
            this.comboBoxPreConditioningDesorbTime.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxPreConditioningDesorbTime.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources (this.comboBoxPreConditioningDesorbTime, "comboBoxPreConditioningDesorbTime");
            this.comboBoxPreConditioningDesorbTime.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxPreConditioningDesorbTime.Name = "comboBoxPreConditioningDesorbTime";
            // 
            // comboBoxConditioningPort
            // 
            this.comboBoxConditioningPort.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxConditioningPort.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxConditioningPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources (this.comboBoxConditioningPort, "comboBoxConditioningPort");
            this.comboBoxConditioningPort.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxConditioningPort.Items.AddRange (new object[] {
            resources.GetString ("comboBoxConditioningPort.Items"),
            resources.GetString ("comboBoxConditioningPort.Items1"),
            resources.GetString ("comboBoxConditioningPort.Items2"),
            resources.GetString ("comboBoxConditioningPort.Items3")});
            this.comboBoxConditioningPort.Name = "comboBoxConditioningPort";
            // 
            // _Label_38
            // 
            this._Label_38.BackColor = System.Drawing.SystemColors.Control;
            this._Label_38.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources (this._Label_38, "_Label_38");
            this._Label_38.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_38.Name = "_Label_38";
            // 
            // _Label_37
            // 
            this._Label_37.BackColor = System.Drawing.SystemColors.Control;
            this._Label_37.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources (this._Label_37, "_Label_37");
            this._Label_37.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Label_37.Name = "_Label_37";
            // 
            // _Frame_22
            // 
            this._Frame_22.BackColor = System.Drawing.SystemColors.Control;
            this._Frame_22.Controls.Add (this.label1);
            this._Frame_22.Controls.Add (this.comboBoxConditioningTemperature);
            resources.ApplyResources (this._Frame_22, "_Frame_22");
            this._Frame_22.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Frame_22.Name = "_Frame_22";
            this._Frame_22.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources (this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxConditioningTemperature
            // 
            this.comboBoxConditioningTemperature.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxConditioningTemperature.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources (this.comboBoxConditioningTemperature, "comboBoxConditioningTemperature");
            this.comboBoxConditioningTemperature.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxConditioningTemperature.Name = "comboBoxConditioningTemperature";
            // 
            // SPMEFiberConditioningCtrl
            // 
            resources.ApplyResources (this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add (this.tableLayoutPanel1);
            this.Name = "SPMEFiberConditioningCtrl";
            this.tableLayoutPanel1.ResumeLayout (false);
            this.tableLayoutPanel2.ResumeLayout (false);
            this._Frame_24.ResumeLayout (false);
            this._Frame_24.PerformLayout ();
            this._Frame_23.ResumeLayout (false);
            this._Frame_22.ResumeLayout (false);
            this._Frame_22.PerformLayout ();
            this.ResumeLayout (false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        internal System.Windows.Forms.GroupBox _Frame_24;
        internal AutoCompleteComboBox comboBoxIntStandardAdjTime;
        internal System.Windows.Forms.ComboBox comboBoxIntStandardVial;
        internal System.Windows.Forms.Label _Label_45;
        internal System.Windows.Forms.Label _Label_44;
        internal System.Windows.Forms.GroupBox _Frame_23;
        internal AutoCompleteComboBox comboBoxPreConditioningDesorbTime;
        internal System.Windows.Forms.ComboBox comboBoxConditioningPort;
        internal System.Windows.Forms.Label _Label_38;
        internal System.Windows.Forms.Label _Label_37;
        internal System.Windows.Forms.GroupBox _Frame_22;
        internal AutoCompleteComboBox comboBoxConditioningTemperature;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBoxIntStandardStation;
        private System.Windows.Forms.Label label1;
        internal AutoCompleteComboBox comboBoxConditioningDesorbTime;
        internal System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelSamplingDepth;
        internal AutoCompleteComboBox comboBoxSamplingDepth;
    }
}
