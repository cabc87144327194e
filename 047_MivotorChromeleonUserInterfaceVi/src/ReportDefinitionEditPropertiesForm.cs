/*
 * Dialog that lets the user edit a report template's name and comment and returns both through
 * read-only properties. The public constructor runs the designer setup first, then stores the
 * parent item and fills both text boxes through the private setters. Pressing OK validates every
 * child control. The name is checked against the parent item; a rejected name shows an error and
 * keeps the dialog open. Each box that passes has its trimmed text copied into the backing fields.
 * Cancel closes with DialogResult.Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Mivotor.Chromeleon.CommonControls.WizardControl;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Controls;

using Syncfusion.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout
{
    /// <summary>
    /// Dialog that edits a report template's name and comment. The name is checked against the
    /// other items under the given parent item.
    /// </summary>
    public class ReportDefinitionEditPropertiesForm : Office2007Form
    {
        #region HEDEXKRILL
        /// <summary>
        /// Parent whose existing items the entered name is checked against; only OnValidating reads
        /// it.
        /// </summary>
        private IParentItem m_ParentOfReport = null;
        /// <summary>
        /// These two fields hold the constructor's values until a box passes validation, and then
        /// that box's trimmed text.
        /// </summary>
        private string m_Name = null;
        private string m_Comment = null;
        #endregion

        #region CTOR
        /// <summary>
        /// Needed to hide the default constructor
        /// </summary>
        private ReportDefinitionEditPropertiesForm()
        {
            // Required for Windows Form Designer support
            InitializeComponent();
        }
        #endregion

        #region CTOR
        public ReportDefinitionEditPropertiesForm(
                IParentItem parentOfReport, 
                string name,
                string comment)
            : this()
        {
            m_ParentOfReport = parentOfReport;
            // The setters write into textBoxName and textBoxComment, which exist only because :
            // this() ran InitializeComponent before this body.
            ReportDefinitionName = name;
            ReportDefinitionComment = comment;
        }
        #endregion


        #region PUBLIC
        public string ReportDefinitionName
        {
            get { return m_Name; }
            // Sets both the backing field and the text box, so the dialog opens showing the passed
            // values.
            private set 
            {
                m_Name = value;
                textBoxName.Text = value;
            }
        }

        public string ReportDefinitionComment
        {
            get { return m_Comment; }
            private set 
            {
                m_Comment = value;
                textBoxComment.Text = value;
            }
        }
        #endregion


        #region PRIVATE

        #region EVENT HANDLERS
        private void buttonOkay_Click(object sender, System.EventArgs e)
        {
            // ValidateChildren runs Validating on both boxes, so OK closes only when the name
            // check passes. AutoValidate lets focus leave an invalid box, which leaves this as the
            // check that blocks closing.
            if (this.ValidateChildren())
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Cancel does not restore the fields, so text that passed validation when focus left a box
        /// is already stored in them.
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OnValidated(object sender, System.EventArgs e)
        {
            // Runs only after Validating was not cancelled. It stores trimmed text, so after OK
            // both properties hold trimmed values, for example "  Assay 1 " becomes "Assay 1".
            errorProvider.Clear();

            // The same handler serves both boxes, so sender is compared by reference to pick the
            // field to update.
            if (sender == textBoxName)
            {
                m_Name = textBoxName.Text.Trim();
            }
            else if (sender == textBoxComment)
            {
                m_Comment = textBoxComment.Text.Trim();
            }
        }

        private void OnValidating(object sender, CancelEventArgs e)
        {
            // Only the name is checked; the comment box accepts any text.
            if (sender == textBoxName)
            {
                try
                {
                    // CheckItemName reports a rejected name by throwing ArgumentException. Its
                    // message is shown next to the box and focus change is cancelled.
                    WizardHelper.CheckItemName(
                        m_ParentOfReport,
                        ItemTypeId.ReportTemplate,
                        textBoxName.Text,
                        false
                    );
     
                }
                catch (ArgumentException aex)
                {
                    errorProvider.SetError(textBoxName, aex.Message);
                    // Cancelling keeps the Validated handler from storing the rejected name and
                    // makes ValidateChildren return false, so OK does not close the dialog.
                    e.Cancel = true;
                }
            }
        }
        #endregion

        #region DISPOSE
        /// <summary>
        /// components owns the background panel and error provider created in InitializeComponent,
        /// so disposing it releases both.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region DESIGNER INITCOMPONENT
        /// <summary>
        /// This is the method that the designer 
        /// modifies.  It should not be edited by hand
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportDefinitionEditPropertiesForm));
            this.buttonOkay = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonCancel = new Syncfusion.Windows.Forms.ButtonAdv();
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelComment = new System.Windows.Forms.Label();
            this.textBoxComment = new System.Windows.Forms.TextBox();
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOkay
            // 
            resources.ApplyResources(this.buttonOkay, "buttonOkay");
            this.buttonOkay.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.buttonOkay.Name = "buttonOkay";
            this.buttonOkay.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.buttonOkay.UseVisualStyle = false;
            this.buttonOkay.Click += new System.EventHandler(this.buttonOkay_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.buttonCancel.UseVisualStyle = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.BackColor = System.Drawing.Color.Transparent;
            this.labelName.Name = "labelName";
            // 
            // textBoxName
            // 
            resources.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Validated += new System.EventHandler(this.OnValidated);
            this.textBoxName.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
            // 
            // labelComment
            // 
            resources.ApplyResources(this.labelComment, "labelComment");
            this.labelComment.BackColor = System.Drawing.Color.Transparent;
            this.labelComment.Name = "labelComment";
            // 
            // textBoxComment
            // 
            resources.ApplyResources(this.textBoxComment, "textBoxComment");
            this.textBoxComment.Name = "textBoxComment";
            this.textBoxComment.Validated += new System.EventHandler(this.OnValidated);
            this.textBoxComment.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
            // 
            // formBackgroundPanel1
            // 
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))))
            );
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.BorderColor = System.Drawing.Color.Black;
            this.formBackgroundPanel1.Controls.Add(this.buttonOkay);
            this.formBackgroundPanel1.Controls.Add(this.textBoxComment);
            this.formBackgroundPanel1.Controls.Add(this.labelComment);
            this.formBackgroundPanel1.Controls.Add(this.buttonCancel);
            this.formBackgroundPanel1.Controls.Add(this.textBoxName);
            this.formBackgroundPanel1.Controls.Add(this.labelName);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // ReportDefinitionEditPropertiesForm
            // 
            this.AcceptButton = this.buttonOkay;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.formBackgroundPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReportDefinitionEditNameForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.formBackgroundPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region DESIGNER
        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.ButtonAdv buttonOkay;
        private Syncfusion.Windows.Forms.ButtonAdv buttonCancel;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Label labelComment;
        private System.Windows.Forms.TextBox textBoxComment;
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
        /// <summary>
        /// Attached to this form; OnValidated clears it, which removes the error set by
        /// OnValidating once a value passes.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProvider;
        #endregion
        #endregion
    }
}
