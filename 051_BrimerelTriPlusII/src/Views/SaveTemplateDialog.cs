/*
 * A Windows Forms dialog that asks for a template name and checks it against existing templates.
 * Initialize collects the names of template files from the system and user folders of five working
 * modes. OK rejects any name that matches one of them, ignoring case. GetData then returns the
 * full path in the user template folder for the method's working mode. The buttons hide the form
 * rather than closing it, so the caller can still read GetData afterwards.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.DataObjects;

namespace Brimerel.TriPlusII.Views
{
    public class SaveTemplateDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Used as the caption of the duplicate-name message box.
        /// </summary>
        public string DeviceName = "Autosampler";
        /// <summary>
        /// The constructor sets it to the system root. GetTemplatesForWorkingMode overwrites it on
        /// every call, and SetupUI's final assignment leaves the user folder that GetData combines
        /// with.
        /// </summary>
        private string m_templatePath = "";
        /// <summary>
        /// Holds file names without extension from every scanned folder; the same name can appear
        /// more than once.
        /// </summary>
        List<string> m_Items = new List<string>();
        //------------------------------------------------------------------------------
        //
        //------------------------------------------------------------------------------
        public SaveTemplateDialog()
        {
            InitializeComponent();
            m_templatePath = GenericUtilities.GetSystemTemplatePath("");
        }
        //------------------------------------------------------------------------------
        //
        //------------------------------------------------------------------------------
        public string Title
        {
            set
            {
                this.Text = value;
            }
        }
        public void Initialize(object data)
        {
            try
            {
                if (data != null)
                {
                    SetupUI(data);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }
        public string GetData()
        {
            try
            {
                // An empty name gives string.Empty. For example, "Blank" gives
                // m_templatePath\Blank plus TemplateExt.
                if (!string.IsNullOrEmpty(textBoxComment.Text))
                {
                    return System.IO.Path.Combine(m_templatePath, textBoxComment.Text + GenericUtilities.TemplateExt);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return string.Empty;
        }
        public TextBox MainControl
        {
            get
            {
                return textBoxComment;
            }
        }
        //------------------------------------------------------------------------------
        //
        //------------------------------------------------------------------------------
        void ButtonOK_Click(object sender, System.EventArgs e)
        {
            string templateName = this.textBoxComment.Text;
            bool bFind = false;

            foreach (string item in m_Items)
            {
                // Compares against bare names without extension, ignoring case. A name used by any
                // working mode, system or user, is rejected.
                if(string.Compare(templateName, item, true) == 0)
                {
                    bFind = true;
                    break;
                }
            }

            if(bFind)
            {
                MessageBox.Show(this, ResourceUtility.GetString("TemplateDialog_InvalidTemplateName"), this.DeviceName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // Returns without setting DialogResult, so the dialog stays open for another name.
                return;
            }

            this.DialogResult = DialogResult.OK;
            // Hiding keeps the form and its text box alive, so GetData still works after the
            // dialog returns.
            this.Hide();
        }
        //------------------------------------------------------------------------------
        //
        //------------------------------------------------------------------------------
        void ButtonCancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Hide();
        }

        //------------------------------------------------------------------------------
        //
        //------------------------------------------------------------------------------
        void SetupUI(object data)
        {
            try
            {
                // Cleared so that repeated Initialize calls do not accumulate names.
                m_Items.Clear();

                // If data is not a method object, this is null and the working-mode read below
                // throws. The error is logged, and m_templatePath stays at the ITEX user folder
                // set by the last scan.
                TriPlusIIMethodData method = data as TriPlusIIMethodData;

                GetTemplatesForWorkingMode(eWorkingMode.SPME, ref m_Items);
                GetTemplatesForWorkingMode(eWorkingMode.GC_HeadSpace, ref m_Items);
                GetTemplatesForWorkingMode(eWorkingMode.GC_Liquids, ref m_Items);
                GetTemplatesForWorkingMode(eWorkingMode.SPMEArrow, ref m_Items);
                GetTemplatesForWorkingMode(eWorkingMode.ITEX, ref m_Items);

                // Must follow the scans, because each scan overwrites m_templatePath.
                m_templatePath = GenericUtilities.GetUserTemplatePath(method.WorkingMode.ToString());
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }
        /// <summary>
        /// The list argument is the same field list passed by reference. The mode's system folder
        /// is scanned first, then its user folder, and only files whose extension matches
        /// TemplateExt, ignoring case, are added.
        /// </summary>
        void GetTemplatesForWorkingMode(eWorkingMode eWorkingMode, ref List<string> m_Items)
        {
            m_templatePath = GenericUtilities.GetSystemTemplatePath(eWorkingMode.ToString());
            if (System.IO.Directory.Exists(m_templatePath))
            {
                string[] files = System.IO.Directory.GetFiles(m_templatePath);
                if (files != null)
                {
                    foreach (string file in files)
                    {
                        string ext = System.IO.Path.GetExtension(file);
                        if (string.Compare(ext, GenericUtilities.TemplateExt, true) == 0)
                        {
                            m_Items.Add(System.IO.Path.GetFileNameWithoutExtension(file));
                        }
                    }
                }
            }

            m_templatePath = GenericUtilities.GetUserTemplatePath(eWorkingMode.ToString());
            if (System.IO.Directory.Exists(m_templatePath))
            {
                string[] files = System.IO.Directory.GetFiles(m_templatePath);
                if (files != null)
                {
                    foreach (string file in files)
                    {
                        string ext = System.IO.Path.GetExtension(file);
                        if (string.Compare(ext, GenericUtilities.TemplateExt, true) == 0)
                        {
                            m_Items.Add(System.IO.Path.GetFileNameWithoutExtension(file));
                        }
                    }
                }
            }
        }

        #region Windows forms generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveTemplateDialog));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.GroupBox = new System.Windows.Forms.GroupBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.groupBoxAuditTrail = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxComment = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.GroupBox.SuspendLayout();
            this.groupBoxAuditTrail.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.GroupBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.groupBoxAuditTrail, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.TabStop = true;
            // 
            // GroupBox
            // 
            this.GroupBox.Controls.Add(this.buttonCancel);
            this.GroupBox.Controls.Add(this.buttonOK);
            resources.ApplyResources(this.GroupBox, "GroupBox");
            this.GroupBox.Name = "GroupBox";
            this.GroupBox.TabStop = false;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // groupBoxAuditTrail
            // 
            this.groupBoxAuditTrail.Controls.Add(this.label1);
            this.groupBoxAuditTrail.Controls.Add(this.textBoxComment);
            resources.ApplyResources(this.groupBoxAuditTrail, "groupBoxAuditTrail");
            this.groupBoxAuditTrail.Name = "groupBoxAuditTrail";
            this.groupBoxAuditTrail.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxComment
            // 
            resources.ApplyResources(this.textBoxComment, "textBoxComment");
            this.textBoxComment.Name = "textBoxComment";
            // 
            // SaveTemplateDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SaveTemplateDialog";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.GroupBox.ResumeLayout(false);
            this.groupBoxAuditTrail.ResumeLayout(false);
            this.groupBoxAuditTrail.PerformLayout();
            this.ResumeLayout(false);

        }

        private TableLayoutPanel tableLayoutPanel1;
        private GroupBox GroupBox;
        private Button buttonOK;
        private Button buttonCancel;
        GroupBox groupBoxAuditTrail;
        Label label1;
        /// <summary>
        /// Holds the template name that OK validates and GetData turns into a path.
        /// </summary>
        TextBox textBoxComment;
        #endregion
    }
}
