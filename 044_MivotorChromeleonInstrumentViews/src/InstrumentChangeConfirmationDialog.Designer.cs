namespace Mivotor.Chromeleon.InstrumentViews
{
    partial class InstrumentChangeConfirmationDialog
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstrumentChangeConfirmationDialog));
            this.m_LabelText = new System.Windows.Forms.Label();
            this.m_ButtonOK = new System.Windows.Forms.Button();
            this.m_ButtonCancel = new System.Windows.Forms.Button();
            this.m_PanelButtons = new System.Windows.Forms.Panel();
            this.m_PictureBox = new System.Windows.Forms.PictureBox();
            this.m_PanelButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_LabelText
            // 
            resources.ApplyResources(this.m_LabelText, "m_LabelText");
            this.m_LabelText.Name = "m_LabelText";
            // 
            // m_ButtonOK
            // 
            resources.ApplyResources(this.m_ButtonOK, "m_ButtonOK");
            this.m_ButtonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_ButtonOK.Name = "m_ButtonOK";
            this.m_ButtonOK.UseVisualStyleBackColor = true;
            // 
            // m_ButtonCancel
            // 
            resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
            this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_ButtonCancel.Name = "m_ButtonCancel";
            this.m_ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // m_PanelButtons
            // 
            this.m_PanelButtons.Controls.Add(this.m_ButtonCancel);
            this.m_PanelButtons.Controls.Add(this.m_ButtonOK);
            resources.ApplyResources(this.m_PanelButtons, "m_PanelButtons");
            this.m_PanelButtons.Name = "m_PanelButtons";
            // 
            // m_PictureBox
            // 
            this.m_PictureBox.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.Warning_32x32;
            resources.ApplyResources(this.m_PictureBox, "m_PictureBox");
            this.m_PictureBox.Name = "m_PictureBox";
            this.m_PictureBox.TabStop = false;
            // 
            // InstrumentChangeConfirmationDialog
            // 
            this.AcceptButton = this.m_ButtonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_ButtonCancel;
            this.Controls.Add(this.m_PictureBox);
            this.Controls.Add(this.m_PanelButtons);
            this.Controls.Add(this.m_LabelText);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InstrumentChangeConfirmationDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.m_PanelButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label m_LabelText;
        private System.Windows.Forms.Button m_ButtonOK;
        private System.Windows.Forms.Button m_ButtonCancel;
        private System.Windows.Forms.Panel m_PanelButtons;
        private System.Windows.Forms.PictureBox m_PictureBox;
    }
}
