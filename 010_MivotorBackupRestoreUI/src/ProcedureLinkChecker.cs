/*
 * Modal dialog that checks procedures for links whose targets no longer exist, using one card per
 * state: checking, missing links, or error. When shown, it starts a BackgroundWorker that looks up
 * each Uri in the item cache. For each procedure it tests the shortcut associations of the
 * sequence definition. The completion handler, on the UI thread, chooses the next card or closes
 * with OK when nothing is missing. Ctrl+C copies the visible card's text, and Cancel ends the
 * dialog while the check is still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Controls;

namespace Mivotor.BackupRestore.UI
{

    /// <summary>
    /// Dialog to check all procedures for any links that
    /// are no longer available
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Class only uses limited items from lots of namespaces")]
    internal class ProcedureLinkChecker : Syncfusion.Windows.Forms.Office2007Form
    {
        /// <summary>
        /// These names are what the code compares SelectedCard against, so they must match the
        /// names the constructor assigns.
        /// </summary>
        private const string CheckingLinksCard = "checking";
        private const string ReportMissingLinksCard = "missing";
        private const string ErrorCard = "error";

        /// <summary>
        /// Its handlers are attached only in the public constructor; the protected one builds the
        /// controls without them.
        /// </summary>
        private readonly BackgroundWorker m_LinkChecker = new BackgroundWorker();

        /// <summary>
        /// Filled once in the public constructor, then read only on the worker thread.
        /// </summary>
        private readonly List<Uri> m_ItemsToCheck;

        private System.ComponentModel.IContainer components;
        private CardLayout m_CardLayout;
        private SimpleBackgroundPanel m_ErrorPanel;
        private SimpleBackgroundPanel m_MissingPanel;
        private SimpleBackgroundPanel m_CheckingPanel;
        private Label m_WaitingLabel;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private Label m_ErrorLabel;
        private Button m_CloseError;
        private Button m_CancelLinkCheck;
        private Button m_CloseMissingLinks;
        private PictureBox pictureBox3;
        private TableLayoutPanel tableLayoutPanel1;
        private Label m_MissingLabel;
        private TableLayoutPanel tableLayoutPanel2;
        private Label label2;

        /// <summary>
        /// Prevent the default constructor from being called
        /// </summary>
        protected ProcedureLinkChecker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates a new instance of the ProcedureLinkChecker
        /// </summary>
        public ProcedureLinkChecker(IEnumerable<Uri> items)
            : this()
        {
            // The handlers are attached before the form can be shown, because OnShown starts the
            // worker.
            m_LinkChecker.RunWorkerCompleted += OnLinkWorkerRunWorkerCompleted;
            m_LinkChecker.DoWork += OnLinkWorkerDoWork;
            m_LinkChecker.WorkerSupportsCancellation = true;
            // The card names are assigned again between BeginInit and EndInit, so the constants
            // above replace the names the designer loaded from resources.
            m_CardLayout.BeginInit();
            m_CardLayout.SetCardName(m_CheckingPanel, CheckingLinksCard);
            m_CardLayout.SetCardName(m_MissingPanel,ReportMissingLinksCard);
            m_CardLayout.SetCardName(m_ErrorPanel, ErrorCard);
            m_CardLayout.EndInit();
            // The dialog always opens on the checking card, which stays visible until the worker
            // completes.
            m_CardLayout.SelectedCard = CheckingLinksCard;

            // The sequence is enumerated once here, so the worker uses this snapshot and never the
            // caller's enumerable.
            m_ItemsToCheck = new List<Uri>(items);
        }

        /// <summary>
        /// See <see cref="Form.OnShown(EventArgs)"/>
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            //start link check as soon as form is shown..
            m_LinkChecker.RunWorkerAsync();
            base.OnShown(e);
        }

        /// <summary>
        /// Close the dialog using 'cancel' if the Link checker is still busy
        /// </summary>
        private void OnCancelLinkCheckClick(object sender, EventArgs e)
        {
            // CancelAsync only sets CancellationPending, and the loop does not poll it. The
            // finally block in the worker copies the flag into e.Cancel, so the completion handler
            // sees Cancelled and leaves the closed form alone. The button also carries
            // DialogResult.Cancel, which ends a modal dialog even after the worker has stopped.
            if (m_LinkChecker.IsBusy)
            {
                m_LinkChecker.CancelAsync();
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// Copy content of the three controls into clipboard
        /// </summary>
        private void OnLinkedItemsDialogKeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see keys before the focused control. The exact Keys.Control
            // comparison means Ctrl+Shift+C is not handled here.
            if (e.KeyCode == Keys.C && e.Modifiers == Keys.Control)
            {
                CopyControlContentToClipboard();
            }
        }

        /// <summary>
        /// Check the links and report whether the link checker was cancelled
        /// </summary>
        [SuppressMessage("MSDN", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Catching the errors here")]
        private void OnLinkWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;

            try
            {
                var missingLinksFound = false;

                // The lookups through the static ItemCache.TryGetItem run while this scope is
                // open, and the scope is disposed when the loop ends or throws.
                using (new CacheScope(new ItemCache()))
                {
                    foreach (var itemUri in m_ItemsToCheck)
                    {
                        IDataItem dataItem;
                        // Uris that are not found, or items that are not procedures, are skipped
                        // and never count as missing.
                        if (ItemCache.TryGetItem(itemUri, out dataItem))
                        {
                            var procedure = dataItem as IProcedure;
                            if (procedure != null)
                            {
                                // The || chain short-circuits at the first collection with a
                                // missing link, and the break then ends the scan, so the result is
                                // only yes or no.
                                if (ContainsMissingLinkedItems(procedure.SequenceDefinition.AssociatedProcessingMethods) ||
                                    ContainsMissingLinkedItems(procedure.SequenceDefinition.AssociatedInstrumentMethods) ||
                                    ContainsMissingLinkedItems(procedure.SequenceDefinition.AssociatedReportDefinitions) ||
                                    ContainsMissingLinkedItems(procedure.SequenceDefinition.AssociatedSpectralLibraries) ||
                                    ContainsMissingLinkedItems(procedure.SequenceDefinition.AssociatedDataPresentationLayouts) ||
                                    ContainsMissingLinkedFiles(procedure.SequenceDefinition.AssociatedFiles))
                                {
                                    missingLinksFound = true;
                                    break;
                                }
                            }
                        }
                    }

                    // When a lookup throws, Result stays unset and the exception reaches the
                    // completion handler as e.Error.
                    e.Result = missingLinksFound;
                }
            }
            finally
            {
                if (worker != null)
                {
                    // This sits in finally so the cancel flag is set even if the loop threw; a
                    // cancelled run then reports Cancelled instead of a result.
                    e.Cancel = worker.CancellationPending;
                }
            }
        }

        /// <summary>
        /// Check the results of the background worker
        /// </summary>
        private void OnLinkWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelled runs and a form that is already disposed are ignored, so no control is
            // touched after the dialog has gone.
            if (!e.Cancelled && !IsDisposed)
            {
                // Error is checked before Result, because reading e.Result on a failed run throws.
                if (e.Error != null)
                {
                    ReportError();
                    return;
                }

                // After the two guards, Result is always the bool set by the worker.
                var result = (bool)e.Result;
                if (result)
                {
                    ReportMissingLinks();
                }
                else
                {
                    // When no link is missing, the dialog closes at once without showing a result
                    // card.
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
        }

        /// <summary>
        /// Displays the missing links
        /// </summary>
        private void ReportMissingLinks()
        {
            // The close button on this card carries DialogResult.OK, so a dialog that reports
            // missing links also ends with OK.
            m_CardLayout.SelectedCard = ReportMissingLinksCard;
            // Focus goes to the close button so Enter or Space closes the card that is now
            // visible.
            m_CloseMissingLinks.Focus();

        }

        /// <summary>
        /// Displays an error
        /// </summary>
        private void ReportError()
        {
            // The error card's close button also returns OK, so the caller cannot tell an error
            // from a clean result by DialogResult.
            m_CardLayout.SelectedCard = ErrorCard;
            m_CloseError.Focus();
        }

        /// <summary>
        /// Check whether the specified associated files collection has missing linked files
        /// </summary>
        private static bool ContainsMissingLinkedFiles(IEnumerable<IAssociatedFile> associationFiles)
        {
            // Only shortcut entries can be missing; an empty collection gives false.
            return associationFiles.Any(file => file.Shortcut && !file.Exists);
        }

        /// <summary>
        /// Check whether the specified associated method collection has missing linked methods
        /// </summary>
        private static bool ContainsMissingLinkedItems<T>(IEnumerable<IAssociatedMethod<T>> associationList) where T : IDataItem
        {
            // Same rule as for files: a method association counts only when it is a shortcut whose
            // target does not exist.
            return associationList.Any(associatedMethod => associatedMethod.Shortcut && !associatedMethod.Exists);
        }

        /// <summary>
        /// Copies the content of the three possible panels into the clipboard
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:Do not catch general exception types", Justification = "Currently the only way to defend against clipboard errors")]
        private void CopyControlContentToClipboard()
        {
            var sb = new StringBuilder();
            // Only the label of the selected card is copied, followed by a line break.
            if (m_CardLayout.SelectedCard == ErrorCard)
            {
                sb.AppendLine(m_ErrorLabel.Text);
            }
            else if (m_CardLayout.SelectedCard == ReportMissingLinksCard)
            {
                sb.AppendLine(m_MissingLabel.Text);
            }
            else if (m_CardLayout.SelectedCard == CheckingLinksCard)
            {
                sb.AppendLine(m_WaitingLabel.Text);
            }

            var clipboardText = sb.ToString();
            // AppendLine adds a newline even for an empty label, so this test only skips when no
            // card name matched.
            if (!string.IsNullOrEmpty(clipboardText))
            {
                try
                {
                    Clipboard.SetText(clipboardText);
                }
                catch (Exception)
                {
                    // The clipboard may be held by another process; the copy is skipped.
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components owns the card layout created in InitializeComponent, so disposing it
                // releases that layout.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcedureLinkChecker));
            this.m_CardLayout = new Syncfusion.Windows.Forms.Tools.CardLayout(this.components);
            this.m_ErrorPanel = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.m_ErrorLabel = new System.Windows.Forms.Label();
            this.m_CloseError = new System.Windows.Forms.Button();
            this.m_CheckingPanel = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.m_CancelLinkCheck = new System.Windows.Forms.Button();
            this.m_WaitingLabel = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_MissingPanel = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.m_MissingLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.m_CloseMissingLinks = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_CardLayout)).BeginInit();
            this.m_ErrorPanel.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.m_CheckingPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.m_MissingPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.SuspendLayout();
            // 
            // m_CardLayout
            // 
            this.m_CardLayout.ContainerControl = this;
            resources.ApplyResources(this.m_CardLayout, "m_CardLayout");
            // 
            // m_ErrorPanel
            // 
            this.m_ErrorPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            this.m_CardLayout.SetCardName(this.m_ErrorPanel, resources.GetString("m_ErrorPanel.CardName"));
            this.m_ErrorPanel.Controls.Add(this.tableLayoutPanel2);
            this.m_ErrorPanel.Controls.Add(this.m_CloseError);
            resources.ApplyResources(this.m_ErrorPanel, "m_ErrorPanel");
            this.m_CardLayout.SetMinimumSize(this.m_ErrorPanel, ((System.Drawing.Size)(resources.GetObject("m_ErrorPanel.MinimumSize"))));
            this.m_ErrorPanel.MinimumSize = new System.Drawing.Size(200, 100);
            this.m_ErrorPanel.Name = "m_ErrorPanel";
            this.m_ErrorPanel.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Custom;
            this.m_CardLayout.SetPreferredSize(this.m_ErrorPanel, ((System.Drawing.Size)(resources.GetObject("m_ErrorPanel.PreferredSize"))));
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.pictureBox2, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.m_ErrorLabel, 1, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Image = global::Mivotor.BackupRestore.UI.Properties.Resources.Error_32x32;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // m_ErrorLabel
            // 
            this.m_ErrorLabel.AutoEllipsis = true;
            resources.ApplyResources(this.m_ErrorLabel, "m_ErrorLabel");
            this.m_ErrorLabel.Name = "m_ErrorLabel";
            // 
            // m_CloseError
            // 
            resources.ApplyResources(this.m_CloseError, "m_CloseError");
            this.m_CloseError.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_CloseError.Name = "m_CloseError";
            this.m_CloseError.UseVisualStyleBackColor = true;
            // 
            // m_CheckingPanel
            // 
            this.m_CheckingPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            this.m_CardLayout.SetCardName(this.m_CheckingPanel, resources.GetString("m_CheckingPanel.CardName"));
            this.m_CheckingPanel.Controls.Add(this.m_CancelLinkCheck);
            this.m_CheckingPanel.Controls.Add(this.m_WaitingLabel);
            this.m_CheckingPanel.Controls.Add(this.pictureBox1);
            resources.ApplyResources(this.m_CheckingPanel, "m_CheckingPanel");
            this.m_CardLayout.SetMinimumSize(this.m_CheckingPanel, ((System.Drawing.Size)(resources.GetObject("m_CheckingPanel.MinimumSize"))));
            this.m_CheckingPanel.MinimumSize = new System.Drawing.Size(200, 100);
            this.m_CheckingPanel.Name = "m_CheckingPanel";
            this.m_CheckingPanel.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Custom;
            this.m_CardLayout.SetPreferredSize(this.m_CheckingPanel, ((System.Drawing.Size)(resources.GetObject("m_CheckingPanel.PreferredSize"))));
            // 
            // m_CancelLinkCheck
            // 
            resources.ApplyResources(this.m_CancelLinkCheck, "m_CancelLinkCheck");
            this.m_CancelLinkCheck.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_CancelLinkCheck.Name = "m_CancelLinkCheck";
            this.m_CancelLinkCheck.UseVisualStyleBackColor = true;
            this.m_CancelLinkCheck.Click += new System.EventHandler(this.OnCancelLinkCheckClick);
            // 
            // m_WaitingLabel
            // 
            resources.ApplyResources(this.m_WaitingLabel, "m_WaitingLabel");
            this.m_WaitingLabel.Name = "m_WaitingLabel";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Mivotor.BackupRestore.UI.Properties.Resources.Connecting;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // m_MissingPanel
            // 
            this.m_MissingPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            this.m_CardLayout.SetCardName(this.m_MissingPanel, resources.GetString("m_MissingPanel.CardName"));
            this.m_MissingPanel.Controls.Add(this.tableLayoutPanel1);
            this.m_MissingPanel.Controls.Add(this.m_CloseMissingLinks);
            resources.ApplyResources(this.m_MissingPanel, "m_MissingPanel");
            this.m_CardLayout.SetMinimumSize(this.m_MissingPanel, ((System.Drawing.Size)(resources.GetObject("m_MissingPanel.MinimumSize"))));
            this.m_MissingPanel.MinimumSize = new System.Drawing.Size(200, 100);
            this.m_MissingPanel.Name = "m_MissingPanel";
            this.m_MissingPanel.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Custom;
            this.m_CardLayout.SetPreferredSize(this.m_MissingPanel, ((System.Drawing.Size)(resources.GetObject("m_MissingPanel.PreferredSize"))));
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.pictureBox3, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_MissingLabel, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Image = global::Mivotor.BackupRestore.UI.Properties.Resources.Warning_32x32;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // m_MissingLabel
            // 
            resources.ApplyResources(this.m_MissingLabel, "m_MissingLabel");
            this.m_MissingLabel.Name = "m_MissingLabel";
            // 
            // label2
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.label2, 2);
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_CloseMissingLinks
            // 
            resources.ApplyResources(this.m_CloseMissingLinks, "m_CloseMissingLinks");
            this.m_CloseMissingLinks.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_CloseMissingLinks.Name = "m_CloseMissingLinks";
            this.m_CloseMissingLinks.UseVisualStyleBackColor = true;
            // 
            // ProcedureLinkChecker
            // 
            this.AcceptButton = this.m_CancelLinkCheck;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ErrorPanel);
            this.Controls.Add(this.m_MissingPanel);
            this.Controls.Add(this.m_CheckingPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProcedureLinkChecker";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnLinkedItemsDialogKeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.m_CardLayout)).EndInit();
            this.m_ErrorPanel.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.m_CheckingPanel.ResumeLayout(false);
            this.m_CheckingPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.m_MissingPanel.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
