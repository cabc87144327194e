/*
 * Modal dialog that reports an import error for one item location and lets the user ignore it or
 * cancel. The caller sets ItemLocation before showing the form. The Load handler reloads every
 * caption from the form's resources and puts the location into the item label. The choice comes
 * back through the standard DialogResult, and ApplyForAll tells whether it should cover later
 * items too.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.BackupRestore.UI
{
    /// <summary>
    /// Summary description for ImportErrorMessageForm.
    /// </summary>
    internal class ImportErrorMessageForm : Form
    {
        private IContainer components;
        private CheckBox chkBoxApplyToAll;
        private Label labelImportErrorItem;
        private Button btnIgnore;
        private Button btnCancel;
        private Label labelImportErrorQuestion;

        public ImportErrorMessageForm()
        {
            InitializeComponent();
        }

        public string ItemLocation { get; set; }

        /// <summary>
        /// Reads the checkbox live, so the caller must read it while the form's controls still
        /// exist.
        /// </summary>
        public bool ApplyForAll
        {
            get { return chkBoxApplyToAll.Checked; }
        }

        private void OnImportErrorMessageFormLoad(object sender, EventArgs e)
        {
            var resources = new System.Resources.ResourceManager(typeof(ImportErrorMessageForm));
            var itemTemplate = resources.GetString("labelImportErrorItem.Text");
            // When the template is missing, the label keeps the text applied by
            // InitializeComponent instead of failing in string.Format.
            if (itemTemplate != null)
            {
                // Example: the template "Cannot import {0}" with ItemLocation "C:\\data\\seq1"
                // shows "Cannot import C:\\data\\seq1"; AutoEllipsis shortens long paths to fit.
                labelImportErrorItem.Text = string.Format(itemTemplate, ItemLocation);
            }

            // These captions are read again at load without a null check, so each key must exist
            // or that control's caption ends up empty.
            labelImportErrorQuestion.Text = resources.GetString("labelImportErrorQuestion.Text");
            chkBoxApplyToAll.Text = resources.GetString("chkBoxApplyToAll.Text");
            btnIgnore.Text = resources.GetString("btnIgnore.Text");
            btnCancel.Text = resources.GetString("btnCancel.Text");
        }

        private void OnBtnIgnoreClick(object sender, EventArgs e)
        {
            // The caller tells Ignore from Cancel only through this value, which is set before the
            // form closes.
            DialogResult = DialogResult.Ignore;
            Close();
        }

        private void OnBtnCancelClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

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

        #region Designer code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportErrorMessageForm));
            this.labelImportErrorItem = new System.Windows.Forms.Label();
            this.labelImportErrorQuestion = new System.Windows.Forms.Label();
            this.chkBoxApplyToAll = new System.Windows.Forms.CheckBox();
            this.btnIgnore = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelImportErrorItem
            // 
            this.labelImportErrorItem.AutoEllipsis = true;
            resources.ApplyResources(this.labelImportErrorItem, "labelImportErrorItem");
            this.labelImportErrorItem.Name = "labelImportErrorItem";
            // 
            // labelImportErrorQuestion
            // 
            resources.ApplyResources(this.labelImportErrorQuestion, "labelImportErrorQuestion");
            this.labelImportErrorQuestion.Name = "labelImportErrorQuestion";
            // 
            // chkBoxApplyToAll
            // 
            resources.ApplyResources(this.chkBoxApplyToAll, "chkBoxApplyToAll");
            this.chkBoxApplyToAll.Name = "chkBoxApplyToAll";
            this.chkBoxApplyToAll.UseVisualStyleBackColor = true;
            // 
            // btnIgnore
            // 
            resources.ApplyResources(this.btnIgnore, "btnIgnore");
            this.btnIgnore.Name = "btnIgnore";
            this.btnIgnore.UseVisualStyleBackColor = true;
            this.btnIgnore.Click += new System.EventHandler(this.OnBtnIgnoreClick);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.OnBtnCancelClick);
            // 
            // ImportErrorMessageForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelImportErrorItem);
            this.Controls.Add(this.labelImportErrorQuestion);
            this.Controls.Add(this.chkBoxApplyToAll);
            this.Controls.Add(this.btnIgnore);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportErrorMessageForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.OnImportErrorMessageFormLoad);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
