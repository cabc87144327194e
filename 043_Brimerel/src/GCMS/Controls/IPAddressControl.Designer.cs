namespace Brimerel.GCMS.Controls
{
    partial class IPAddressControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IPAddressControl));
            this.txtBox4 = new Brimerel.GCMS.Controls.IntegerTextBox();
            this.txtBox3 = new Brimerel.GCMS.Controls.IntegerTextBox();
            this.txtBox2 = new Brimerel.GCMS.Controls.IntegerTextBox();
            this.txtBox1 = new Brimerel.GCMS.Controls.IntegerTextBox();
            this.SuspendLayout();
            // 
            // txtBox4
            // 
            resources.ApplyResources(this.txtBox4, "txtBox4");
            this.txtBox4.Name = "txtBox4";
            this.txtBox4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtBox_KeyDown);
            this.txtBox4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtBox_KeyPress);
            this.txtBox4.Validating += new System.ComponentModel.CancelEventHandler(this.txtBox_Validating);
            // 
            // txtBox3
            // 
            resources.ApplyResources(this.txtBox3, "txtBox3");
            this.txtBox3.Name = "txtBox3";
            this.txtBox3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtBox_KeyDown);
            this.txtBox3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtBox_KeyPress);
            this.txtBox3.Validating += new System.ComponentModel.CancelEventHandler(this.txtBox_Validating);
            // 
            // txtBox2
            // 
            resources.ApplyResources(this.txtBox2, "txtBox2");
            this.txtBox2.Name = "txtBox2";
            this.txtBox2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtBox_KeyDown);
            this.txtBox2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtBox_KeyPress);
            this.txtBox2.Validating += new System.ComponentModel.CancelEventHandler(this.txtBox_Validating);
            // 
            // txtBox1
            // 
            resources.ApplyResources(this.txtBox1, "txtBox1");
            this.txtBox1.Name = "txtBox1";
            this.txtBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtBox_KeyDown);
            this.txtBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtBox_KeyPress);
            this.txtBox1.Validating += new System.ComponentModel.CancelEventHandler(this.txtBox_Validating);
            // 
            // IPAddressControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtBox4);
            this.Controls.Add(this.txtBox3);
            this.Controls.Add(this.txtBox2);
            this.Controls.Add(this.txtBox1);
            this.Name = "IPAddressControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private IntegerTextBox txtBox1;
        private IntegerTextBox txtBox2;
        private IntegerTextBox txtBox3;
        private IntegerTextBox txtBox4;
    }
}
