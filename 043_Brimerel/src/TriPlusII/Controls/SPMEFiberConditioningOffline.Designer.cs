namespace Brimerel.TriPlusII.Controls
{

	partial class SPMEFiberConditioningOffline : Brimerel.TriPlusII.Controls.MethodBaseCtrl
	{

		//UserControl overrides dispose to clean up the component list.
		[System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;
		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SPMEFiberConditioningOffline));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this._Frame_23 = new System.Windows.Forms.GroupBox();
			this.comboBoxFiberConditioningPort = new Brimerel.GCMS.Controls.ColoredComboBox();
			this.comboBoxSyringID = new Brimerel.GCMS.Controls.ColoredComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxConditioningDesorbTime = new System.Windows.Forms.ComboBox();
			this._Label_38 = new System.Windows.Forms.Label();
			this._Label_37 = new System.Windows.Forms.Label();
			this._Frame_22 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxConditioningTemperature = new System.Windows.Forms.ComboBox();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this._Frame_23.SuspendLayout();
			this._Frame_22.SuspendLayout();
			this.SuspendLayout();
			//
			//tableLayoutPanel1
			//
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			//
			//tableLayoutPanel2
			//
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this._Frame_23, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this._Frame_22, 0, 1);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			//
			//_Frame_23
			//
			this._Frame_23.BackColor = System.Drawing.SystemColors.Control;
			this._Frame_23.Controls.Add(this.comboBoxFiberConditioningPort);
			this._Frame_23.Controls.Add(this.comboBoxSyringID);
			this._Frame_23.Controls.Add(this.label2);
			this._Frame_23.Controls.Add(this.comboBoxConditioningDesorbTime);
			this._Frame_23.Controls.Add(this._Label_38);
			this._Frame_23.Controls.Add(this._Label_37);
			resources.ApplyResources(this._Frame_23, "_Frame_23");
			this._Frame_23.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Frame_23.Name = "_Frame_23";
			this._Frame_23.TabStop = false;
			//
			//comboBoxFiberConditioningPort
			//
			this.comboBoxFiberConditioningPort.HighLightColor = System.Drawing.Color.FromArgb(235, 237, 249);
			this.comboBoxFiberConditioningPort.InActiveColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.comboBoxFiberConditioningPort, "comboBoxFiberConditioningPort");
			this.comboBoxFiberConditioningPort.Name = "comboBoxFiberConditioningPort";
			this.comboBoxFiberConditioningPort.SelectedIndex = -1;
			//
			//comboBoxSyringID
			//
			this.comboBoxSyringID.HighLightColor = System.Drawing.Color.FromArgb(235, 237, 249);
			this.comboBoxSyringID.InActiveColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.comboBoxSyringID, "comboBoxSyringID");
			this.comboBoxSyringID.Name = "comboBoxSyringID";
			this.comboBoxSyringID.SelectedIndex = -1;
			//
			//label2
			//
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			//
			//comboBoxConditioningDesorbTime
			//
			this.comboBoxConditioningDesorbTime.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxConditioningDesorbTime.Cursor = System.Windows.Forms.Cursors.Default;
			this.comboBoxConditioningDesorbTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxConditioningDesorbTime, "comboBoxConditioningDesorbTime");
			this.comboBoxConditioningDesorbTime.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxConditioningDesorbTime.Name = "comboBoxConditioningDesorbTime";
			//
			//_Label_38
			//
			this._Label_38.BackColor = System.Drawing.SystemColors.Control;
			this._Label_38.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this._Label_38, "_Label_38");
			this._Label_38.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Label_38.Name = "_Label_38";
			//
			//_Label_37
			//
			this._Label_37.BackColor = System.Drawing.SystemColors.Control;
			this._Label_37.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this._Label_37, "_Label_37");
			this._Label_37.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Label_37.Name = "_Label_37";
			//
			//_Frame_22
			//
			this._Frame_22.BackColor = System.Drawing.SystemColors.Control;
			this._Frame_22.Controls.Add(this.label1);
			this._Frame_22.Controls.Add(this.comboBoxConditioningTemperature);
			resources.ApplyResources(this._Frame_22, "_Frame_22");
			this._Frame_22.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Frame_22.Name = "_Frame_22";
			this._Frame_22.TabStop = false;
			//
			//label1
			//
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			//
			//comboBoxConditioningTemperature
			//
			this.comboBoxConditioningTemperature.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxConditioningTemperature.Cursor = System.Windows.Forms.Cursors.Default;
			this.comboBoxConditioningTemperature.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxConditioningTemperature, "comboBoxConditioningTemperature");
			this.comboBoxConditioningTemperature.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxConditioningTemperature.Name = "comboBoxConditioningTemperature";
			//
			//SPMEFiberConditioningOffline
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "SPMEFiberConditioningOffline";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this._Frame_23.ResumeLayout(false);
			this._Frame_23.PerformLayout();
			this._Frame_22.ResumeLayout(false);
			this._Frame_22.PerformLayout();
			this.ResumeLayout(false);

		}
		internal System.Windows.Forms.GroupBox _Frame_23;
		internal System.Windows.Forms.ComboBox comboBoxConditioningDesorbTime;
		internal System.Windows.Forms.Label _Label_38;
		internal System.Windows.Forms.Label _Label_37;
		internal System.Windows.Forms.GroupBox _Frame_22;
		internal System.Windows.Forms.ComboBox comboBoxConditioningTemperature;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private Brimerel.GCMS.Controls.ColoredComboBox comboBoxSyringID;
		private System.Windows.Forms.Label label2;
		private Brimerel.GCMS.Controls.ColoredComboBox comboBoxFiberConditioningPort;
	}
}
