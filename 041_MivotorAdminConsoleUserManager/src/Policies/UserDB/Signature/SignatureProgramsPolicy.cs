/*
 * Edits and reports four program/parameter pairs run on signature operations (submit, review,
 * approve and remove signature), stored through UserDatabasePolicies. The control's
 * LoadSettingsToControls copies the values from CurrentPoliciesSet into the text boxes, edits
 * raise the policy-changed event, and StoreInputTo writes the trimmed values back into the
 * context's current policy set. Outside design mode each parameter TextBox is swapped for a
 * VariableFormulaTextBox, and all four share one lazily created report context. A parameter field
 * is enabled only when the control is not read-only and its program box holds non-blank text. The
 * info class names the policy and its records, creates the control, writes HTML and XML reports,
 * and compares original and current sets to detect changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Common.ReportFormula;

using Environment = System.Environment;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Signature
{
    #region SignatureProgramsPolicyControl
    /// <summary>
    /// The management control for the "Signature - Programs" application policy
    /// </summary>
    internal class SignatureProgramsPolicyControl : SinglePolicyEditControl
    {
        /// <summary>
        /// Replacement formula boxes for the four parameter fields; they stay null when the
        /// constructor skips the replacement, and every accessor then falls back to the plain
        /// designer TextBox.
        /// </summary>
        private VariableFormulaTextBox m_TextBoxSubmitProgramParameter;
        private VariableFormulaTextBox m_TextBoxReviewProgramParameter;
        private VariableFormulaTextBox m_TextBoxApproveProgramParameter;
        private VariableFormulaTextBox m_TextBoxUndoProgramParameter;

        /// <summary>
        /// Backing field for ReportContext; created on first use and then reused, so all four
        /// formula boxes are bound to the same instance.
        /// </summary>
        private SequenceReportContext m_ReportContext;

        private System.ComponentModel.IContainer components = null;
        private OpenFileDialog openFileDialogBrowseForProgram;
        private Button buttonSubmitProgram;
        private Label label2;
        private TextBox textBoxSubmitProgramParameter;
        private Label label1;
        private GroupBox groupBox5;
        private TextBox textBoxSubmitProgram;
        private Label label4;
        private TextBox textBoxReviewProgram;
        private Button buttonApproveProgram;
        private Label label5;
        private TextBox textBoxApproveProgramParameter;
        private Label label6;
        private Label label3;
        private TextBox textBoxReviewProgramParameter;
        private TextBox textBoxApproveProgram;
        private GroupBox groupBox2;
        private Button buttonReviewProgram;
        private GroupBox groupBox3;
        private Button buttonUndoProgram;
        private Label label7;
        private TextBox textBoxUndoProgramParameter;
        private Label label8;
        private TextBox textBoxUndoProgram;
        private Label label9;
        private GroupBox groupBox4;

        /// <summary>
        /// Creates an instance of the control. 
        /// </summary>
        public SignatureProgramsPolicyControl()
        {
            InitializeComponent();

            if (!DesignMode) // prevent designer from crashing
            {
                // The ReportContext getter runs on the first of these calls, so all four
                // replacements share the object it creates.
                m_TextBoxSubmitProgramParameter = ReplaceTextBoxByVariableFormulaTextBox(textBoxSubmitProgramParameter);
                m_TextBoxReviewProgramParameter = ReplaceTextBoxByVariableFormulaTextBox(textBoxReviewProgramParameter);
                m_TextBoxApproveProgramParameter = ReplaceTextBoxByVariableFormulaTextBox(textBoxApproveProgramParameter);
                m_TextBoxUndoProgramParameter = ReplaceTextBoxByVariableFormulaTextBox(textBoxUndoProgramParameter);
            }            
        }

        /// <summary>
        /// Lazily creates the SequenceReportContext on the first read and returns the same instance
        /// on every later read.
        /// </summary>
        private IReportObject ReportContext
        {
            get 
            {
                if (m_ReportContext == null)
                {
                    m_ReportContext = new SequenceReportContext(true);
                }
                return m_ReportContext;
            }
        }

        #region Value/String Helpers

        /// <summary>
        /// The getter trims the text, so "  run.bat " comes back as "run.bat"; the setter turns
        /// null into an empty string, so loading a missing policy value clears the box.
        /// </summary>
        private string SubmitProgram
        {
            get { return textBoxSubmitProgram.Text.Trim(); }
            set { textBoxSubmitProgram.Text = NotNullString(value); }
        }

        /// <summary>
        /// Reads and writes the formula box's Formula when the replacement exists, otherwise the
        /// plain TextBox's Text; both read paths trim and both write paths map null to empty.
        /// </summary>
        private string SubmitProgramParameter
        {
            get 
            { 
                if (m_TextBoxSubmitProgramParameter != null)
                {
                    return m_TextBoxSubmitProgramParameter.Formula.Trim();
                }

                return textBoxSubmitProgramParameter.Text.Trim(); 
            }

            set 
            {
                if (m_TextBoxSubmitProgramParameter != null)
                {
                    m_TextBoxSubmitProgramParameter.Formula = NotNullString(value);
                }
                else
                {
                    textBoxSubmitProgramParameter.Text = NotNullString(value); 
                }
            }
        }

        /// <summary>
        /// Same trim-on-read, null-to-empty-on-write pattern as SubmitProgram, for the review row.
        /// </summary>
        private string ReviewProgram
        {
            get { return textBoxReviewProgram.Text.Trim(); }
            set { textBoxReviewProgram.Text = NotNullString(value); }
        }

        /// <summary>
        /// Same dual-path formula/text access as SubmitProgramParameter, for the review row.
        /// </summary>
        private string ReviewProgramParameter
        {
            get
            {
                if (m_TextBoxReviewProgramParameter != null)
                {
                    return m_TextBoxReviewProgramParameter.Formula.Trim();
                }

                return textBoxReviewProgramParameter.Text.Trim();
            }

            set
            {
                if (m_TextBoxReviewProgramParameter != null)
                {
                    m_TextBoxReviewProgramParameter.Formula = NotNullString(value);
                }
                else
                {
                    textBoxReviewProgramParameter.Text = NotNullString(value);
                }
            }
        }

        /// <summary>
        /// Same pattern as SubmitProgram, for the approve row.
        /// </summary>
        private string ApproveProgram
        {
            get { return textBoxApproveProgram.Text.Trim(); }
            set { textBoxApproveProgram.Text = NotNullString(value); }
        }

        /// <summary>
        /// Same dual-path access as SubmitProgramParameter, for the approve row.
        /// </summary>
        private string ApproveProgramParameter
        {
            get
            {
                if (m_TextBoxApproveProgramParameter != null)
                {
                    return m_TextBoxApproveProgramParameter.Formula.Trim();
                }

                return textBoxApproveProgramParameter.Text.Trim();
            }

            set
            {
                if (m_TextBoxApproveProgramParameter != null)
                {
                    m_TextBoxApproveProgramParameter.Formula = NotNullString(value);
                }
                else
                {
                    textBoxApproveProgramParameter.Text = NotNullString(value);
                }
            }
        }

        /// <summary>
        /// Same pattern as SubmitProgram, for the remove-signature row.
        /// </summary>
        private string UndoProgram
        {
            get { return textBoxUndoProgram.Text.Trim(); }
            set { textBoxUndoProgram.Text = NotNullString(value); }
        }

        /// <summary>
        /// Same dual-path access as SubmitProgramParameter, for the remove-signature row.
        /// </summary>
        private string UndoProgramParameter
        {
            get
            {
                if (m_TextBoxUndoProgramParameter != null)
                {
                    return m_TextBoxUndoProgramParameter.Formula.Trim();
                }

                return textBoxUndoProgramParameter.Text.Trim();
            }

            set
            {
                if (m_TextBoxUndoProgramParameter != null)
                {
                    m_TextBoxUndoProgramParameter.Formula = NotNullString(value);
                }
                else
                {
                    textBoxUndoProgramParameter.Text = NotNullString(value);
                }
            }
        }

        /// <summary>
        /// Copies size, location, anchor and tab index from the designer box so the formula box
        /// takes its place in the layout. It hooks FormulaChanged so edits raise the change event,
        /// then removes the original from its parent and adds the new box. Text is not copied;
        /// values arrive later through LoadSettingsToControls. The box must already have a parent,
        /// or the Controls access throws.
        /// </summary>
        private VariableFormulaTextBox ReplaceTextBoxByVariableFormulaTextBox(TextBox textBox)
        {
            VariableFormulaTextBox formulaTextBox = new VariableFormulaTextBox();
            formulaTextBox.FormulaChanged += new EventHandler(FormulaTextBox_TextChanged);
            formulaTextBox.Size = textBox.Size;
            formulaTextBox.Location = textBox.Location;
            formulaTextBox.Anchor = textBox.Anchor;
            formulaTextBox.TabIndex = textBox.TabIndex;
            formulaTextBox.ReportContext = ReportContext;
            Control parent = textBox.Parent;
            parent.Controls.Remove(textBox);
            parent.Controls.Add(formulaTextBox);
            return formulaTextBox;
        }

        /// <summary>
        /// Maps null to empty so text boxes and formula boxes are never assigned null.
        /// </summary>
        private static string NotNullString(string s)
        {
            return s ?? string.Empty;
        }

        /// <summary>
        /// Returns false for a null box and for whitespace-only text: "   " trims to "" and gives
        /// false.
        /// </summary>
        private static bool HasNotEmptyText(TextBox textBox)
        {
            if (textBox == null)
            {
                return false;
            }
            string text = textBox.Text.Trim();
            return !string.IsNullOrEmpty(text);
        }

        private static bool IsDifferentString(string s1, string s2)
        {
            if (string.IsNullOrEmpty(s1))
            {
                return !string.IsNullOrEmpty(s2);
            }

            if (string.IsNullOrEmpty(s2))
            {
                return true;
            }

            return s1 != s2;
        }

        #endregion

        #region Enable/Disable Controls

        /// <summary>
        /// Every argument may be null and is skipped if so. The program box and browse button
        /// follow only !ReadOnly. The parameter boxes also need non-blank program text: with
        /// ReadOnly false and program "  ", the parameters are disabled. Both the formula box and
        /// the designer box are set, so whichever one is on screen gets the right state.
        /// </summary>
        private void EnableDisableControlsFor(
            TextBox textBoxProgram,
            Button buttonBrowseProgram,
            VariableFormulaTextBox textBoxVariable,
            TextBox desginModeTextBoxVariable)
        {
            bool enabled = !this.ReadOnly;

            if (textBoxProgram != null)
            {
                textBoxProgram.Enabled = enabled;
            }

            if (buttonBrowseProgram != null)
            {
                buttonBrowseProgram.Enabled = enabled;
            }

            bool enableVariable = enabled && HasNotEmptyText(textBoxProgram);

            if (textBoxVariable != null)
            {
                textBoxVariable.Enabled = enableVariable;
            }

            if (desginModeTextBoxVariable != null)
            {
                desginModeTextBoxVariable.Enabled = enableVariable;
            }
        }

        /// <summary>
        /// Each of the four wrappers passes one row's program box, browse button, formula box and
        /// designer parameter box.
        /// </summary>
        private void EnableDisableControls_SubmitProgram()
        {
            EnableDisableControlsFor
                (textBoxSubmitProgram,
                buttonSubmitProgram,
                m_TextBoxSubmitProgramParameter, textBoxSubmitProgramParameter);
        }
        
        private void EnableDisableControls_ReviewProgram()
        {
            EnableDisableControlsFor
                (textBoxReviewProgram,
                buttonReviewProgram,
                m_TextBoxReviewProgramParameter, textBoxReviewProgramParameter);
        }
        
        private void EnableDisableControls_ApproveProgram()
        {
            EnableDisableControlsFor
                (textBoxApproveProgram,
                buttonApproveProgram,
                m_TextBoxApproveProgramParameter, textBoxApproveProgramParameter);
        }

        private void EnableDisableControls_UndoProgram()
        {
            EnableDisableControlsFor
                (textBoxUndoProgram,
                buttonUndoProgram,
                m_TextBoxUndoProgramParameter, textBoxUndoProgramParameter);
        }

        /// <summary>
        /// Refreshes all four rows; used after loading settings and after a ReadOnly change, when
        /// any row's state may differ.
        /// </summary>
        private void EnableDisableControls()
        {
            EnableDisableControls_SubmitProgram();
            EnableDisableControls_ReviewProgram();
            EnableDisableControls_ApproveProgram();
            EnableDisableControls_UndoProgram();
        }

        #endregion

        /// <summary>
        /// Initializes the user interface elements to the values contained in the policies that managed by the user control
        /// </summary>
        protected override void LoadSettingsToControls()
        {
            // Builds the policy view over the control's current set, which is read from here and
            // never written.
            UserDatabasePolicies userDB = new UserDatabasePolicies(CurrentPoliciesSet);

            // Assigning program text fires that box's TextChanged handler when the value differs,
            // so loading can raise the change event.
            SubmitProgram = userDB.SignatureProgramSubmit;
            SubmitProgramParameter = userDB.SignatureProgramSubmitParameter;

            ReviewProgram = userDB.SignatureProgramReview;
            ReviewProgramParameter = userDB.SignatureProgramReviewParameter;

            ApproveProgram = userDB.SignatureProgramApprove;
            ApproveProgramParameter = userDB.SignatureProgramApproveParameter;

            UndoProgram = userDB.SignatureProgramRemoveSignature;
            UndoProgramParameter = userDB.SignatureProgramRemoveSignatureParameter;

            // Enable state is refreshed last so it reflects the loaded program texts and the
            // current ReadOnly value.
            base.LoadSettingsToControls();
            EnableDisableControls();
        }

        /// <summary>
        /// Stores the settings that are managed by this UI-control to the policies.
        /// </summary>
        /// <param name="context">
        /// Provides access to the policies, that are being managed during the edit session.
        /// </param>
        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            // A null context is rejected before any policy access.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            PoliciesSet currentPolicySet = context.CurrentPoliciesSet;
            // The values are trimmed by the property getters before they are written to the
            // context's current set; base.StoreInputTo then runs and its result is returned.
            UserDatabasePolicies userDB = new UserDatabasePolicies(currentPolicySet);
            userDB.SignatureProgramSubmit = SubmitProgram;
            userDB.SignatureProgramSubmitParameter = SubmitProgramParameter;
            userDB.SignatureProgramReview = ReviewProgram;
            userDB.SignatureProgramReviewParameter = ReviewProgramParameter;
            userDB.SignatureProgramApprove = ApproveProgram;
            userDB.SignatureProgramApproveParameter = ApproveProgramParameter;
            userDB.SignatureProgramRemoveSignature = UndoProgram;
            userDB.SignatureProgramRemoveSignatureParameter = UndoProgramParameter;
            return base.StoreInputTo(context);
        }
        
        /// <seealso cref="PolicyEditorControl.ReadOnly"/>
        protected override void OnReadOnlyChanged(EventArgs e)
        {
            // The base call comes first, so ReadOnly already holds the new value when the enable
            // state is recomputed.
            base.OnReadOnlyChanged(e);
            EnableDisableControls();
        }

        /// <summary>
        /// Rechecks whether this row's parameter field may be enabled, since that depends on the
        /// program text, then signals the edit.
        /// </summary>
        private void textBoxSubmitProgram_TextChanged(object sender, EventArgs e)
        {
            EnableDisableControls_SubmitProgram();
            RaisePolicySettingsChangedEvent();
        }

        private void textBoxReviewProgram_TextChanged(object sender, EventArgs e)
        {
            EnableDisableControls_ReviewProgram();
            RaisePolicySettingsChangedEvent();
        }

        private void textBoxApproveProgram_TextChanged(object sender, EventArgs e)
        {
            EnableDisableControls_ApproveProgram();
            RaisePolicySettingsChangedEvent();
        }

        private void textBoxUndoProgram_TextChanged(object sender, EventArgs e)
        {
            EnableDisableControls_UndoProgram();
            RaisePolicySettingsChangedEvent();
        }

        /// <summary>
        /// Hooked to FormulaChanged on all four formula boxes; parameter edits only signal a change
        /// and never affect enable state.
        /// </summary>
        private void FormulaTextBox_TextChanged(object sender, EventArgs e)
        {
            RaisePolicySettingsChangedEvent();
        }

        #region buttonBrowse...Click

        /// <summary>
        /// Opens the shared file dialog with the current path; on OK the chosen path replaces the
        /// program text and the row is refreshed, and on any other result nothing changes.
        /// </summary>
        private void buttonSubmitProgram_Click(object sender, EventArgs e)
        {
            openFileDialogBrowseForProgram.FileName = this.SubmitProgram;

            if (DialogResult.OK == openFileDialogBrowseForProgram.ShowDialog())
            {
                SubmitProgram = openFileDialogBrowseForProgram.FileName;
                EnableDisableControls_SubmitProgram();
            }
        }

        /// <summary>
        /// Same browse flow as the submit button, for the review program.
        /// </summary>
        private void buttonReviewProgram_Click(object sender, EventArgs e)
        {
            openFileDialogBrowseForProgram.FileName = this.ReviewProgram;

            if (DialogResult.OK == openFileDialogBrowseForProgram.ShowDialog())
            {
                ReviewProgram = openFileDialogBrowseForProgram.FileName;
                EnableDisableControls_ReviewProgram();
            }
        }

        /// <summary>
        /// Same browse flow, for the approve program.
        /// </summary>
        private void buttonApproveProgram_Click(object sender, EventArgs e)
        {
            openFileDialogBrowseForProgram.FileName = this.ApproveProgram;

            if (DialogResult.OK == openFileDialogBrowseForProgram.ShowDialog())
            {
                ApproveProgram = openFileDialogBrowseForProgram.FileName;
                EnableDisableControls_ApproveProgram();
            }
        }

        /// <summary>
        /// Same browse flow, for the remove-signature program.
        /// </summary>
        private void buttonUndoProgram_Click(object sender, EventArgs e)
        {
            openFileDialogBrowseForProgram.FileName = this.UndoProgram;

            if (DialogResult.OK == openFileDialogBrowseForProgram.ShowDialog())
            {
                UndoProgram = openFileDialogBrowseForProgram.FileName;
                EnableDisableControls_UndoProgram();
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The components container is disposed only when disposing is true and it exists; the base
        /// dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and applies layout and text from the resources. It wires
        /// TextChanged on the four program boxes and Click on the four browse buttons. The designer
        /// parameter boxes get no handler here; their replacements are hooked in
        /// ReplaceTextBoxByVariableFormulaTextBox.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignatureProgramsPolicyControl));
            this.openFileDialogBrowseForProgram = new OpenFileDialog();
            this.buttonSubmitProgram = new Button();
            this.label2 = new Label();
            this.textBoxSubmitProgramParameter = new TextBox();
            this.label1 = new Label();
            this.groupBox5 = new GroupBox();
            this.textBoxSubmitProgram = new TextBox();
            this.label4 = new Label();
            this.textBoxReviewProgram = new TextBox();
            this.buttonApproveProgram = new Button();
            this.label5 = new Label();
            this.textBoxApproveProgramParameter = new TextBox();
            this.label6 = new Label();
            this.label3 = new Label();
            this.textBoxReviewProgramParameter = new TextBox();
            this.textBoxApproveProgram = new TextBox();
            this.groupBox2 = new GroupBox();
            this.buttonReviewProgram = new Button();
            this.groupBox3 = new GroupBox();
            this.buttonUndoProgram = new Button();
            this.label7 = new Label();
            this.textBoxUndoProgramParameter = new TextBox();
            this.label8 = new Label();
            this.textBoxUndoProgram = new TextBox();
            this.label9 = new Label();
            this.groupBox4 = new GroupBox();
            this.groupBox5.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // openFileDialogBrowseForProgram
            // 
            resources.ApplyResources(this.openFileDialogBrowseForProgram, "openFileDialogBrowseForProgram");
            // 
            // buttonSubmitProgram
            // 
            resources.ApplyResources(this.buttonSubmitProgram, "buttonSubmitProgram");
            this.buttonSubmitProgram.Name = "buttonSubmitProgram";
            this.buttonSubmitProgram.UseVisualStyleBackColor = true;
            this.buttonSubmitProgram.Click += new EventHandler(this.buttonSubmitProgram_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBoxSubmitProgramParameter
            // 
            resources.ApplyResources(this.textBoxSubmitProgramParameter, "textBoxSubmitProgramParameter");
            this.textBoxSubmitProgramParameter.Name = "textBoxSubmitProgramParameter";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.buttonSubmitProgram);
            this.groupBox5.Controls.Add(this.label2);
            this.groupBox5.Controls.Add(this.textBoxSubmitProgramParameter);
            this.groupBox5.Controls.Add(this.label1);
            this.groupBox5.Controls.Add(this.textBoxSubmitProgram);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // textBoxSubmitProgram
            // 
            resources.ApplyResources(this.textBoxSubmitProgram, "textBoxSubmitProgram");
            this.textBoxSubmitProgram.Name = "textBoxSubmitProgram";
            this.textBoxSubmitProgram.TextChanged += new EventHandler(this.textBoxSubmitProgram_TextChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBoxReviewProgram
            // 
            resources.ApplyResources(this.textBoxReviewProgram, "textBoxReviewProgram");
            this.textBoxReviewProgram.Name = "textBoxReviewProgram";
            this.textBoxReviewProgram.TextChanged += new EventHandler(this.textBoxReviewProgram_TextChanged);
            // 
            // buttonApproveProgram
            // 
            resources.ApplyResources(this.buttonApproveProgram, "buttonApproveProgram");
            this.buttonApproveProgram.Name = "buttonApproveProgram";
            this.buttonApproveProgram.UseVisualStyleBackColor = true;
            this.buttonApproveProgram.Click += new EventHandler(this.buttonApproveProgram_Click);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // textBoxApproveProgramParameter
            // 
            resources.ApplyResources(this.textBoxApproveProgramParameter, "textBoxApproveProgramParameter");
            this.textBoxApproveProgramParameter.Name = "textBoxApproveProgramParameter";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBoxReviewProgramParameter
            // 
            resources.ApplyResources(this.textBoxReviewProgramParameter, "textBoxReviewProgramParameter");
            this.textBoxReviewProgramParameter.Name = "textBoxReviewProgramParameter";
            // 
            // textBoxApproveProgram
            // 
            resources.ApplyResources(this.textBoxApproveProgram, "textBoxApproveProgram");
            this.textBoxApproveProgram.Name = "textBoxApproveProgram";
            this.textBoxApproveProgram.TextChanged += new EventHandler(this.textBoxApproveProgram_TextChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.buttonReviewProgram);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.textBoxReviewProgramParameter);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.textBoxReviewProgram);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // buttonReviewProgram
            // 
            resources.ApplyResources(this.buttonReviewProgram, "buttonReviewProgram");
            this.buttonReviewProgram.Name = "buttonReviewProgram";
            this.buttonReviewProgram.UseVisualStyleBackColor = true;
            this.buttonReviewProgram.Click += new EventHandler(this.buttonReviewProgram_Click);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.buttonApproveProgram);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.textBoxApproveProgramParameter);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.textBoxApproveProgram);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // buttonUndoProgram
            // 
            resources.ApplyResources(this.buttonUndoProgram, "buttonUndoProgram");
            this.buttonUndoProgram.Name = "buttonUndoProgram";
            this.buttonUndoProgram.UseVisualStyleBackColor = true;
            this.buttonUndoProgram.Click += new EventHandler(this.buttonUndoProgram_Click);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // textBoxUndoProgramParameter
            // 
            resources.ApplyResources(this.textBoxUndoProgramParameter, "textBoxUndoProgramParameter");
            this.textBoxUndoProgramParameter.Name = "textBoxUndoProgramParameter";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // textBoxUndoProgram
            // 
            resources.ApplyResources(this.textBoxUndoProgram, "textBoxUndoProgram");
            this.textBoxUndoProgram.Name = "textBoxUndoProgram";
            this.textBoxUndoProgram.TextChanged += new EventHandler(this.textBoxUndoProgram_TextChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.buttonUndoProgram);
            this.groupBox4.Controls.Add(this.label7);
            this.groupBox4.Controls.Add(this.textBoxUndoProgramParameter);
            this.groupBox4.Controls.Add(this.label8);
            this.groupBox4.Controls.Add(this.textBoxUndoProgram);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // SignatureProgramsPolicyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.groupBox4);
            this.Name = "SignatureProgramsPolicyControl";
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
    #endregion

    #region SignatureProgramsPolicyInfo
    /// <summary>
    /// Describes the signature programs policy to the editor: its name, record names, help topic
    /// and privileged action, plus factories for the edit control and the HTML and XML reports.
    /// </summary>
    internal class SignatureProgramsPolicyInfo : PolicyEditorInfo
    {
        public SignatureProgramsPolicyInfo()
        {            
            Name = PoliciesResources.USERDB_POLICY_NAME_SIGNATURE_PGMS;

            // Eight records, one Program and one Parameter for each of submit, review, approve and
            // remove.
            AddRecordSetNames(new string[]
            {
                "Signature/Submit/Program",
                "Signature/Submit/Parameter",
                "Signature/Review/Program",
                "Signature/Review/Parameter",
                "Signature/Approve/Program",
                "Signature/Approve/Parameter",
                "Signature/Remove/Program",
                "Signature/Remove/Parameter",
            });
            
            // Record that holds whether organizational units may override these settings.
            AllowForOrgUnitsPolicySetRecordName = "Signature/Programs/Override";
        }

        public override HelpTopicId HelpTopic
        {
            get { return HelpTopicId.UserMgr_Policies_ElectronicSignaturePrograms; }
        }

        public override string PrivilegedActionId
        {
            get { return PrivilegedActions.AdminUserDatabasePolicies.SignaturePrograms; }
        }

        /// <summary>
        /// Creates a new instance of a <see cref="SinglePolicyEditControl"/> for this policy.
        /// </summary>
        /// <returns>
        /// The new <see cref="SinglePolicyEditControl"/> instance.
        /// </returns>
        public override SinglePolicyEditControl CreateEditControl()
        {
            // Returns a new control on each call; no instance is cached.
            return new SignatureProgramsPolicyControl();
        }

        #region HTML Report

        /// <summary>
        /// Writes a bold "name:" heading followed by a list. If the program is null or empty, only
        /// the program-file label with the "none" text appears, and any stored parameter is left
        /// out. Otherwise the list shows the program and the parameter.
        /// </summary>
        private void AddSignatureProgramToNode(HtmlNode html, string operationName, string program, string parameter)
        {
            html.AddNode("b", operationName + ":");
            HtmlNode node = html.AddNode("ul");
            if (string.IsNullOrEmpty(program))
            {
                node.AddLabelAndValue(PoliciesResources.HTML_PROGRAM_FILE, ReportResources.HTML_NONE_DOT);                
            }
            else
            {
                node.AddLabelAndValue(PoliciesResources.HTML_PROGRAM_FILE, program);
                node.AddLabelAndValue(PoliciesResources.HTML_PROGRAM_PARAMETER, parameter);
            }
        }

        /// <summary>
        /// Reads from the active set chosen by Report_GetActivePolicySet. The report starts with
        /// the org-unit override section and a label, then lists submit, review, approve and remove
        /// in that order, and ends with the allows-override section.
        /// </summary>
        public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
        {
            UserDatabasePolicies userDB = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            HtmlReport_AddOrgUnitOverridesPolicy(context, htmlNode);

            htmlNode.AddLabel(PoliciesResources.HTML_RUN_EXTERNAL_APPLICATION_ON_SIGNATURE);

            AddSignatureProgramToNode(
                htmlNode,
                PoliciesResources.HTML_SUBMIT,
                userDB.SignatureProgramSubmit,
                userDB.SignatureProgramSubmitParameter);

            AddSignatureProgramToNode(
                htmlNode,
                PoliciesResources.HTML_REVIEW,
                userDB.SignatureProgramReview,
                userDB.SignatureProgramReviewParameter);

            AddSignatureProgramToNode(
                htmlNode,
                PoliciesResources.HTML_APPROVE,
                userDB.SignatureProgramApprove,
                userDB.SignatureProgramApproveParameter);

            AddSignatureProgramToNode(
                htmlNode,
                PoliciesResources.HTML_REMOVE_SIGNATURE,
                userDB.SignatureProgramRemoveSignature,
                userDB.SignatureProgramRemoveSignatureParameter);

            HtmlReport_AddOrgUnitAllowsOverridePolicy(context, htmlNode);
        }

        #endregion End of HTML Report

        #region XML Report
        /// <summary>
        /// Null values are written as empty strings so every element is present; the remove
        /// elements use the names SignatureProgramRemove and SignatureProgramRemoveParameter, not
        /// the property names.
        /// </summary>
        public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
        {            
            UserDatabasePolicies userDB = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            ReportHelper.AddNode(xmlNode, "SignatureProgramSubmit", userDB.SignatureProgramSubmit ?? string.Empty);
            ReportHelper.AddNode(xmlNode, "SignatureProgramSubmitParameter", userDB.SignatureProgramSubmitParameter ?? string.Empty);
            ReportHelper.AddNode(xmlNode, "SignatureProgramReview", userDB.SignatureProgramReview ?? string.Empty);
            ReportHelper.AddNode(xmlNode, "SignatureProgramReviewParameter", userDB.SignatureProgramReviewParameter ?? string.Empty);
            ReportHelper.AddNode(xmlNode, "SignatureProgramApprove", userDB.SignatureProgramApprove ?? string.Empty);
            ReportHelper.AddNode(xmlNode, "SignatureProgramApproveParameter", userDB.SignatureProgramApproveParameter ?? string.Empty);            
            ReportHelper.AddNode(xmlNode, "SignatureProgramRemove", userDB.SignatureProgramRemoveSignature ?? string.Empty);            
            ReportHelper.AddNode(xmlNode, "SignatureProgramRemoveParameter", userDB.SignatureProgramRemoveSignatureParameter ?? string.Empty);
            // The override flag is written as a yes/no node after the eight string nodes.
            ReportHelper.AddYesNoNode(xmlNode, "OverrideSignaturePrograms", userDB.OrgUnitsCanOverrideSignaturePrograms);
        }
        #endregion End of XML Report
        
        #region HasSomethingChanged

        /// <summary>
        /// Treats null and empty as equal, so null compared with "" gives true; there is no
        /// trimming, so " a" compared with "a" gives false.
        /// </summary>
        private bool SameSignPgmString(string s1, string s2)
        {
            if (s1 == null)
            {
                s1 = string.Empty;
            }
            if (s2 == null)
            {
                s2 = string.Empty;
            }
            return s1 == s2;
        }

        /// <summary>
        /// Compares the current and original sets: the eight strings through SameSignPgmString,
        /// then the override flag. Any difference returns true, and evaluation stops at the first
        /// one found.
        /// </summary>
        public override bool HasSomethingChanged(IEditPoliciesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            UserDatabasePolicies originalUserDB = new UserDatabasePolicies(context.OriginalPoliciesSet);
            UserDatabasePolicies currentUserDB = new UserDatabasePolicies(context.CurrentPoliciesSet);

            return
                !SameSignPgmString(currentUserDB.SignatureProgramSubmit, originalUserDB.SignatureProgramSubmit) ||
                !SameSignPgmString(currentUserDB.SignatureProgramSubmitParameter, originalUserDB.SignatureProgramSubmitParameter) ||
                !SameSignPgmString(currentUserDB.SignatureProgramReview, originalUserDB.SignatureProgramReview) ||
                !SameSignPgmString(currentUserDB.SignatureProgramReviewParameter, originalUserDB.SignatureProgramReviewParameter) ||
                !SameSignPgmString(currentUserDB.SignatureProgramApprove, originalUserDB.SignatureProgramApprove) ||
                !SameSignPgmString(currentUserDB.SignatureProgramApproveParameter, originalUserDB.SignatureProgramApproveParameter) ||
                !SameSignPgmString(currentUserDB.SignatureProgramRemoveSignature, originalUserDB.SignatureProgramRemoveSignature) ||
                !SameSignPgmString(currentUserDB.SignatureProgramRemoveSignatureParameter, originalUserDB.SignatureProgramRemoveSignatureParameter) ||
                (currentUserDB.OrgUnitsCanOverrideSignaturePrograms != originalUserDB.OrgUnitsCanOverrideSignaturePrograms);
        }

        #endregion
    }
    #endregion
}
