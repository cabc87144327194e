namespace Mivotor.Chromeleon.CommonControls.Printing.View
{
    partial class PrintPageSelector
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
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintPageSelector));
            this.simpleBackgroundPanel1 = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.m_Cancel = new System.Windows.Forms.Button();
            this.m_Ok = new System.Windows.Forms.Button();
            this.m_PageSelection = new Mivotor.Common.Controls.HighlightedCheckedListBox();
            this.label3 = new System.Windows.Forms.Label();
            this.simpleBackgroundPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // simpleBackgroundPanel1
            // 
            this.simpleBackgroundPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            this.simpleBackgroundPanel1.Controls.Add(this.m_Cancel);
            this.simpleBackgroundPanel1.Controls.Add(this.m_Ok);
            this.simpleBackgroundPanel1.Controls.Add(this.m_PageSelection);
            this.simpleBackgroundPanel1.Controls.Add(this.label3);
            resources.ApplyResources(this.simpleBackgroundPanel1, "simpleBackgroundPanel1");
            this.simpleBackgroundPanel1.Name = "simpleBackgroundPanel1";
            this.simpleBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.NormalColor;
            // 
            // m_Cancel
            // 
            resources.ApplyResources(this.m_Cancel, "m_Cancel");
            this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_Cancel.Name = "m_Cancel";
            this.m_Cancel.UseVisualStyleBackColor = true;
            this.m_Cancel.Click += new System.EventHandler(this.m_Cancel_Click);
            // 
            // m_Ok
            // 
            resources.ApplyResources(this.m_Ok, "m_Ok");
            this.m_Ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_Ok.Name = "m_Ok";
            this.m_Ok.UseVisualStyleBackColor = true;
            this.m_Ok.Click += new System.EventHandler(this.m_Ok_Click);
            // 
            // m_PageSelection
            // 
            resources.ApplyResources(this.m_PageSelection, "m_PageSelection");
            this.m_PageSelection.CheckOnClick = true;
            this.m_PageSelection.HighlightColor = System.Drawing.Color.Tomato;
            this.m_PageSelection.Name = "m_PageSelection";
            this.m_PageSelection.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OnItemChecked);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // PrintPageSelector
            // 
            this.AcceptButton = this.m_Ok;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_Cancel;
            this.Controls.Add(this.simpleBackgroundPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PrintPageSelector";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.simpleBackgroundPanel1.ResumeLayout(false);
            this.simpleBackgroundPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Mivotor.Common.Controls.SimpleBackgroundPanel simpleBackgroundPanel1;
        private System.Windows.Forms.Button m_Cancel;
        private System.Windows.Forms.Button m_Ok;
        private Mivotor.Common.Controls.HighlightedCheckedListBox m_PageSelection;
        private System.Windows.Forms.Label label3;
    }
}
