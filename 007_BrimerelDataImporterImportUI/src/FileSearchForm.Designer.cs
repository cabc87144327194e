using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Brimerel.DataImporter.Properties;

namespace Brimerel.DataImporter.ImportUI
{
    internal sealed partial class FileSearchForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        private Panel panel1;
        private PictureBox pictureBox;
        private Label labelItemsFound;
        private Label labelPleaseWait;
        private Label labelStage;
        private Label labelOrganizingSequences;
        private Button buttonCancel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(FileSearchForm));
            panel1 = new Panel();
            labelOrganizingSequences = new Label();
            labelStage = new Label();
            labelItemsFound = new Label();
            labelPleaseWait = new Label();
            pictureBox = new PictureBox();
            buttonCancel = new Button();
            panel1.SuspendLayout();
            ((ISupportInitialize)pictureBox).BeginInit();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.BackColor = Color.White;
            panel1.BorderStyle = BorderStyle.FixedSingle;
            panel1.Controls.Add(labelOrganizingSequences);
            panel1.Controls.Add(labelStage);
            panel1.Controls.Add(labelItemsFound);
            panel1.Controls.Add(labelPleaseWait);
            panel1.Controls.Add(pictureBox);
            panel1.Controls.Add(buttonCancel);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // labelOrganizingSequences
            // 
            resources.ApplyResources(labelOrganizingSequences, "labelOrganizingSequences");
            labelOrganizingSequences.Name = "labelOrganizingSequences";
            // 
            // labelStage
            // 
            resources.ApplyResources(labelStage, "labelStage");
            labelStage.Name = "labelStage";
            // 
            // labelItemsFound
            // 
            resources.ApplyResources(labelItemsFound, "labelItemsFound");
            labelItemsFound.Name = "labelItemsFound";
            // 
            // labelPleaseWait
            // 
            resources.ApplyResources(labelPleaseWait, "labelPleaseWait");
            labelPleaseWait.Name = "labelPleaseWait";
            // 
            // pictureBox
            // 
            pictureBox.Image = Resources.ProgressLarge;
            resources.ApplyResources(pictureBox, "pictureBox");
            pictureBox.Name = "pictureBox";
            pictureBox.TabStop = false;
            // 
            // buttonCancel
            // 
            buttonCancel.BackColor = SystemColors.Control;
            buttonCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += ButtonCancelClick;
            // 
            // FileSearchForm
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.None;
            Name = "FileSearchForm";
            ShowInTaskbar = false;
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((ISupportInitialize)pictureBox).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
