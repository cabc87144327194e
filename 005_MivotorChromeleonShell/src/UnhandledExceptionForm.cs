/*
 * Shows a dialog for an unhandled exception that lets the user either exit or continue, and can
 * suppress later identical exceptions. Assigning UnhandledException fills the text box with the
 * chain of messages. It also compares a snapshot of the exception chain with the previous one,
 * kept in static state shared by all instances. The ignore check box appears only when the same
 * chain arrives twice in a row, and ticking it before pressing the ignore button records the
 * snapshot in a static list. Callers can query that list through CanIgnoreException, and the
 * dialog result reports Ignore or Abort.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.Shell
{
    public class UnhandledExceptionForm : Form
    {
        private Exception m_UnhandledException;
        private IContainer components;
        private PictureBox m_PictureBoxIcon;
        private Label m_LabelMessage;
        private Label m_LabelInfo;
        private Button m_ButtonExitChromeleon;
        private Button m_ButtonIgnoreException;
        private Panel m_PanelDetails;
        private TextBox m_TextBoxInfo;
        private CheckBox m_CheckBoxIgnoreException;
        private ToolTip m_ToolTip;
        private Button m_ButtonCopy;
        private Label m_LabelSeparator;

        /// <summary>
        /// Holds the snapshots the user chose to ignore. It is shared by every instance, and each
        /// access locks on the list itself.
        /// </summary>
        private static readonly List<ExceptionData> m_IgnoredExceptions = new List<ExceptionData>();
        /// <summary>
        /// Holds the snapshot from the previous Initialize call, used to detect an equal chain
        /// arriving twice in a row.
        /// </summary>
        private static ExceptionData m_LastExceptionData = null;

        /// <summary>
        /// Holds a value snapshot of an exception chain in four parallel lists of source, type
        /// name, message and stack trace, with one entry per level, outermost first.
        /// </summary>
        private class ExceptionData
        {
            private List<string> m_Sources = new List<string>();
            private List<string> m_Types = new List<string>();
            private List<string> m_Messages = new List<string>();
            private List<string> m_Locations = new List<string>();

            public ExceptionData(Exception exception)
            {
                // A null exception leaves all four lists empty, so two snapshots of null compare
                // equal.
                for (; exception != null; exception = exception.InnerException)
                {
                    m_Sources.Add(exception.Source);
                    m_Types.Add(exception.GetType().ToString());
                    m_Messages.Add(exception.Message);
                    m_Locations.Add(exception.StackTrace);
                }
            }

            /// <summary>
            /// Two snapshots are equal only when the chains have the same depth and every level
            /// matches in all four fields, with strings compared by value.
            /// </summary>
            public override bool Equals(object obj)
            {
                ExceptionData otherData = obj as ExceptionData;
                return
                    otherData != null &&
                    otherData.m_Sources.SequenceEqual(m_Sources) &&
                    otherData.m_Types.SequenceEqual(m_Types) &&
                    otherData.m_Messages.SequenceEqual(m_Messages) &&
                    otherData.m_Locations.SequenceEqual(m_Locations);
            }

            public override int GetHashCode()
            {
                return
                    m_Sources.GetHashCode() ^
                    m_Types.GetHashCode() ^
                    m_Messages.GetHashCode() ^
                    m_Locations.GetHashCode();
            }
        }

        /// <summary>
        /// Gets and set the <see cref="Exception"/> for the dialog.
        /// </summary>
        public Exception UnhandledException
        {
            get { return m_UnhandledException; }
            set
            {
                // Reassigning the same instance does nothing, so the previous-snapshot state is
                // not advanced and the check box keeps its visibility.
                if (!ReferenceEquals(value, m_UnhandledException))
                {
                    m_UnhandledException = value; 
                    Initialize(m_UnhandledException);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance <see cref="UnhandledExceptionForm"/>.
        /// </summary>
        public UnhandledExceptionForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks if an unhandled <see cref="Exception"/> should be ignored.
        /// The User decides whether an unhandled <see cref="Exception"/> can be ignored or not.
        /// </summary>
        /// <param name="unhandleException">The unhandled <see cref="Exception"/></param>
        /// <returns><c>true</c> if the unhandled <see cref="Exception"/> can be ignored, otherwise <c>false</c>.</returns>
        public static bool CanIgnoreException(Exception unhandleException)
        {
            // Locks on the same list object that OnIgnore locks, so a lookup and an addition never
            // overlap.
            lock (m_IgnoredExceptions)
            {
                // Contains uses the overridden Equals, so a fresh snapshot of an equal chain
                // matches a stored one.
                return m_IgnoredExceptions.Contains(new ExceptionData(unhandleException));
            }
        }

        /// <summary>
        /// Initializes the <see cref="UnhandledExceptionForm"/>.
        /// </summary>
        /// <param name="unhandledException"></param>
        private void Initialize(Exception unhandledException)
        {
            ExceptionData exceptionData;

            if (unhandledException != null)
            {
                // gather exception errors and additional information
                StringBuilder exceptionInfo = new StringBuilder();
                // Only the messages go into the visible box, each followed by a blank line, so an
                // outer exception with one inner exception gives four lines. A null exception
                // leaves the previous text in place.
                for (Exception exception = unhandledException; exception != null; exception = exception.InnerException)
                {
                    exceptionInfo.AppendLine(exception.Message);
                    exceptionInfo.AppendLine();
                }
                // update info field
                m_TextBoxInfo.Text = exceptionInfo.ToString();

                exceptionData = new ExceptionData(unhandledException);
            }
            else
            {
                exceptionData = null;
            }

            // only allow to ignore same handled exception next time
            m_CheckBoxIgnoreException.Visible = exceptionData != null &&
                                                m_LastExceptionData != null && m_LastExceptionData.Equals(exceptionData);
            // The snapshot is stored even when null, so a null assignment clears the comparison
            // base for the next dialog.
            m_LastExceptionData = exceptionData;
        }

        /// <summary>
        /// Copies the exception data to the clipboard.
        /// </summary>
        /// <param name="sender"><c>Sender</c> object.</param>
        /// <param name="e"><c>EventArgs</c></param>
        private void OnCopy(object sender, EventArgs e)
        {
            StringBuilder exceptionInfo = new StringBuilder();
            // Unlike the text box, the copied text carries the source, type, message and stack
            // trace for every level.
            for (Exception exception = UnhandledException; exception != null; exception = exception.InnerException)
            {
                exceptionInfo.AppendFormat("Source: {0}", exception.Source);
                exceptionInfo.AppendLine();
                exceptionInfo.AppendFormat("Type: {0}", exception.GetType());
                exceptionInfo.AppendLine();
                exceptionInfo.AppendFormat("Message: {0}", exception.Message);
                exceptionInfo.AppendLine();
                exceptionInfo.AppendLine("Location:");
                exceptionInfo.AppendLine(exception.StackTrace);
                exceptionInfo.AppendLine();
                exceptionInfo.AppendLine();
            }

            // When UnhandledException is null the loop adds nothing, and the clipboard is left
            // untouched.
            if (exceptionInfo.Length > 0)
            {
                try
                {
                    Clipboard.SetText(exceptionInfo.ToString(), TextDataFormat.UnicodeText);
                }
                catch (Exception)
                {
                    // The clipboard may be held by another process; the copy is skipped.
                }
            }
        }

        /// <summary>
        /// Registers the current <see cref="Exception"/> for the future.
        /// </summary>
        /// <param name="sender"><c>Sender</c> object.</param>
        /// <param name="e"><c>EventArgs</c></param>
        private void OnIgnore(object sender, EventArgs e)
        {
            // ignore the exception and continue running
            if (m_CheckBoxIgnoreException.Checked)
            {
                // Add does not look for an equal entry first, so ignoring the same chain twice
                // stores it twice. Contains returns true either way.
                lock (m_IgnoredExceptions)
                {
                    m_IgnoredExceptions.Add(new ExceptionData(UnhandledException));
                }
            }

            // Setting DialogResult on a modal form closes it and returns Ignore to the caller.
            DialogResult = DialogResult.Ignore;
        }

        /// <summary>
        /// Closes the Dialog.
        /// </summary>
        /// <param name="sender"><c>Sender</c> object.</param>
        /// <param name="e"><c>EventArgs</c></param>
        private void OnExit(object sender, EventArgs e)
        {
            // exit application gracefully
            if (MessageBox.Show(Properties.Resources.ExitUnhandledExceptionText, Text, MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // Answering No leaves DialogResult unset, so the dialog stays open.
                DialogResult = DialogResult.Abort;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"><c>True</c> if managed resources should be disposed; otherwise, <c>false</c>.</param>
        protected override void Dispose(bool disposing)
        {
            // The container also owns the tool tip created with it in InitializeComponent, so both
            // are disposed here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls of the <see cref="UnhandledExceptionForm"/>.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UnhandledExceptionForm));
            this.m_PictureBoxIcon = new System.Windows.Forms.PictureBox();
            this.m_LabelMessage = new System.Windows.Forms.Label();
            this.m_LabelInfo = new System.Windows.Forms.Label();
            this.m_ButtonExitChromeleon = new System.Windows.Forms.Button();
            this.m_ButtonIgnoreException = new System.Windows.Forms.Button();
            this.m_PanelDetails = new System.Windows.Forms.Panel();
            this.m_ButtonCopy = new System.Windows.Forms.Button();
            this.m_TextBoxInfo = new System.Windows.Forms.TextBox();
            this.m_CheckBoxIgnoreException = new System.Windows.Forms.CheckBox();
            this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_LabelSeparator = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxIcon)).BeginInit();
            this.m_PanelDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_PictureBoxIcon
            // 
            this.m_PictureBoxIcon.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.Error_32x32;
            resources.ApplyResources(this.m_PictureBoxIcon, "m_PictureBoxIcon");
            this.m_PictureBoxIcon.Name = "m_PictureBoxIcon";
            this.m_PictureBoxIcon.TabStop = false;
            // 
            // m_LabelMessage
            // 
            resources.ApplyResources(this.m_LabelMessage, "m_LabelMessage");
            this.m_LabelMessage.Name = "m_LabelMessage";
            // 
            // m_LabelInfo
            // 
            resources.ApplyResources(this.m_LabelInfo, "m_LabelInfo");
            this.m_LabelInfo.Name = "m_LabelInfo";
            // 
            // m_ButtonExitChromeleon
            // 
            resources.ApplyResources(this.m_ButtonExitChromeleon, "m_ButtonExitChromeleon");
            this.m_ButtonExitChromeleon.Name = "m_ButtonExitChromeleon";
            this.m_ButtonExitChromeleon.UseVisualStyleBackColor = true;
            this.m_ButtonExitChromeleon.Click += new System.EventHandler(this.OnExit);
            // 
            // m_ButtonIgnoreException
            // 
            resources.ApplyResources(this.m_ButtonIgnoreException, "m_ButtonIgnoreException");
            this.m_ButtonIgnoreException.Name = "m_ButtonIgnoreException";
            this.m_ButtonIgnoreException.UseVisualStyleBackColor = true;
            this.m_ButtonIgnoreException.Click += new System.EventHandler(this.OnIgnore);
            // 
            // m_PanelDetails
            // 
            this.m_PanelDetails.BackColor = System.Drawing.SystemColors.Window;
            this.m_PanelDetails.Controls.Add(this.m_ButtonCopy);
            this.m_PanelDetails.Controls.Add(this.m_TextBoxInfo);
            this.m_PanelDetails.Controls.Add(this.m_PictureBoxIcon);
            this.m_PanelDetails.Controls.Add(this.m_LabelMessage);
            this.m_PanelDetails.Controls.Add(this.m_LabelInfo);
            resources.ApplyResources(this.m_PanelDetails, "m_PanelDetails");
            this.m_PanelDetails.Name = "m_PanelDetails";
            // 
            // m_ButtonCopy
            // 
            this.m_ButtonCopy.FlatAppearance.BorderSize = 0;
            this.m_ButtonCopy.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.m_ButtonCopy.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this.m_ButtonCopy, "m_ButtonCopy");
            this.m_ButtonCopy.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.Copy_16x16;
            this.m_ButtonCopy.Name = "m_ButtonCopy";
            this.m_ButtonCopy.TabStop = false;
            this.m_ToolTip.SetToolTip(this.m_ButtonCopy, resources.GetString("m_ButtonCopy.ToolTip"));
            this.m_ButtonCopy.UseVisualStyleBackColor = true;
            this.m_ButtonCopy.Click += new System.EventHandler(this.OnCopy);
            // 
            // m_TextBoxInfo
            // 
            this.m_TextBoxInfo.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.m_TextBoxInfo, "m_TextBoxInfo");
            this.m_TextBoxInfo.Name = "m_TextBoxInfo";
            this.m_TextBoxInfo.ReadOnly = true;
            this.m_TextBoxInfo.TabStop = false;
            // 
            // m_CheckBoxIgnoreException
            // 
            resources.ApplyResources(this.m_CheckBoxIgnoreException, "m_CheckBoxIgnoreException");
            this.m_CheckBoxIgnoreException.Name = "m_CheckBoxIgnoreException";
            this.m_CheckBoxIgnoreException.UseVisualStyleBackColor = true;
            // 
            // m_LabelSeparator
            // 
            this.m_LabelSeparator.BackColor = System.Drawing.SystemColors.ControlLight;
            resources.ApplyResources(this.m_LabelSeparator, "m_LabelSeparator");
            this.m_LabelSeparator.Name = "m_LabelSeparator";
            // 
            // UnhandledExceptionForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_LabelSeparator);
            this.Controls.Add(this.m_CheckBoxIgnoreException);
            this.Controls.Add(this.m_PanelDetails);
            this.Controls.Add(this.m_ButtonIgnoreException);
            this.Controls.Add(this.m_ButtonExitChromeleon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UnhandledExceptionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxIcon)).EndInit();
            this.m_PanelDetails.ResumeLayout(false);
            this.m_PanelDetails.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
