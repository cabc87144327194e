using System.Windows.Forms;

namespace Brimerel.TriPlusII.Controls
{
    public partial class HSAdvancedCtrl
    {
        internal System.Windows.Forms.GroupBox _FrameHS_14;
        internal AutoCompleteComboBox comboBoxNeedleSpeedInVial;
        internal System.Windows.Forms.Label _Label_26;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HSAdvancedCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._FrameHS_14 = new System.Windows.Forms.GroupBox();
            this.comboBoxNeedleSpeedInVial = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this._Label_26 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this._FrameHS_14.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_14, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _FrameHS_14
            // 
            this._FrameHS_14.BackColor = System.Drawing.SystemColors.Control;
            this._FrameHS_14.Controls.Add(this.comboBoxNeedleSpeedInVial);
            this._FrameHS_14.Controls.Add(this._Label_26);
            resources.ApplyResources(this._FrameHS_14, "_FrameHS_14");
            this._FrameHS_14.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FrameHS_14.Name = "_FrameHS_14";
            this._FrameHS_14.TabStop = false;
            // 
            // comboBoxNeedleSpeedInVial
            // 
            this.comboBoxNeedleSpeedInVial.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxNeedleSpeedInVial.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.comboBoxNeedleSpeedInVial, "comboBoxNeedleSpeedInVial");
            this.comboBoxNeedleSpeedInVial.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxNeedleSpeedInVial.Name = "comboBoxNeedleSpeedInVial";
            // 
            // _Label_26
            // 
            this._Label_26.BackColor = System.Drawing.SystemColors.Control;
            this._Label_26.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_26, "_Label_26");
            this._Label_26.ForeColor = System.Drawing.Color.Black;
            this._Label_26.Name = "_Label_26";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "HSAdvancedCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this._FrameHS_14.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
