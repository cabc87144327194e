/*
 * A control that previews one autorepeat area on its own spreadsheet renderer. Initialize runs
 * once: it subscribes to the area description's changes and creates the renderer, sheet previewer
 * and docked preview control. The first Preview call clones the parent report definition, keeps
 * only the described sheet, gives it an autorepeat data environment and renders it. Every later
 * Preview that finds the stale flag set reapplies the current area through a change command and
 * jumps to page one. Initialize must run before Preview, and Dispose frees the objects this
 * control created and unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// Class for previewing autorepeat area. Uses ReportPreviewControl class.
    /// </summary>
    public class AutorepeatPreviewControl : UserControl
    {
        /// <summary>
        /// Source of the area; its PropertyChanged events mark the preview stale.
        /// </summary>
        private IAutoRepeatAreaDescription m_AutorepeatAreaDescription;
        /// <summary>
        /// Starts true so the first Preview call always renders.
        /// </summary>
        private bool m_NeedRefresh = true;
        /// <summary>
        /// Private clone of the parent report definition, created on the first Preview and disposed
        /// with this control.
        /// </summary>
        private IReportDefinition m_ReportDefinition;
        /// <summary>
        /// Its workbook is shared by the sheet previewer and the cloned report definition.
        /// </summary>
        private FormulaOneSpreadsheet m_PreviewRenderer;
        private SheetPreviewer m_SheetPreviewer;
        private ProgressAnimator m_ProgressAnimator;
        private SheetPreviewControl m_PrintPreviewControl;
        /// <summary>
        /// Set only at the end of Initialize, so a repeated call returns early instead of
        /// subscribing twice.
        /// </summary>
        private bool m_IsInitialized;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutorepeatPreviewControl"/> class.
        /// </summary>
        public AutorepeatPreviewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is initialized.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this this instance is initialized, otherwise, <c>false</c>.
        /// </value>
        public bool IsInitialized
        {
            get { return m_IsInitialized; }
        }

        /// <summary>
        /// Created lazily on first use, bound to progressPanel, which the designer places inside
        /// panelPreview.
        /// </summary>
        private ProgressAnimator ProgressAnimator
        {
            get 
            { 
                if (m_ProgressAnimator == null) 
                {
                    m_ProgressAnimator = new ProgressAnimator(progressPanel);
                }

                return m_ProgressAnimator; 
            }
        }

        /// <summary>
        /// Initialize instance of PreviewPrintControl using autorepeat settings.
        /// </summary>
        /// <param name="autorepeatAreaDescription"></param>
        public void Initialize(IAutoRepeatAreaDescription autorepeatAreaDescription)
        {
            if (IsInitialized)
            {
                return;
            }
            
            m_AutorepeatAreaDescription = autorepeatAreaDescription;
            m_AutorepeatAreaDescription.PropertyChanged += OnAutorepeatAreaDescription_PropertyChanged;
            m_PreviewRenderer = new FormulaOneSpreadsheet();
            m_SheetPreviewer = new SheetPreviewer(m_PreviewRenderer.Workbook);
            // Tabs are hidden because the clone keeps a single sheet.
            m_PrintPreviewControl = new SheetPreviewControl(m_SheetPreviewer, ProgressAnimator)
            {
                ShowTabs = false
            };
            //Add the PrintPreviewControl to the panelPreview
            panelPreview.Controls.Add(m_PrintPreviewControl);
            m_PrintPreviewControl.Dock = DockStyle.Fill;

            CheckSupportAutorepeating();
            m_IsInitialized = true;
        }

        /// <summary>
        /// Preview the autorepeat area.
        /// </summary>
        public void Preview()
        {
            // Does nothing when no property has changed since the last preview that completed.
            if (!m_NeedRefresh)
            {
                return;
            }
            try
            {
                // Stopping first resets any animation still running before the new one starts.
                ProgressAnimator.StopProgress();
                ProgressAnimator.StartProgress(Resources.PreparingPagePreview);
                // The clone is built only once; later refreshes only re-run the change command
                // below.
                if(m_ReportDefinition == null)
                {
                    // Working on a clone keeps the hidden renderer, the new environment and the
                    // sheet deletions away from the report being edited.
                    m_ReportDefinition = m_AutorepeatAreaDescription.SheetDescription.Parent.Clone() as IReportDefinition;
                    m_ReportDefinition.Renderer = m_PreviewRenderer.Workbook;
                    m_ReportDefinition.Visible = false;
                    // The environment is built from the parent's environment and data item plus
                    // the sample and channel of its current context.
                    m_ReportDefinition.Environment = new DataPresentation.Frame.AutorepeatObjectDataEnvironment(
                        m_AutorepeatAreaDescription.SheetDescription.Parent.Environment,
                        m_AutorepeatAreaDescription.SheetDescription.Parent.DataItem,
                        m_AutorepeatAreaDescription.SheetDescription.Parent.Environment.Context.SampleContextData.Sample,
                        m_AutorepeatAreaDescription.SheetDescription.Parent.Environment.Context.ChannelContextData.Channel);

                    // Delete other unnecessary sheets except current sheet.
                    IList<ISheetDescription> sheetsToDelete = new List<ISheetDescription>();
                    foreach (ISheetDescription sheet in m_ReportDefinition.SheetCollection)
                    {
                        if (sheet.Name != m_AutorepeatAreaDescription.SheetDescription.Name)
                        {
                            sheetsToDelete.Add(sheet);
                        }
                    }
                    // Sheets are matched by name; with sheets A, B and C and the described sheet
                    // B, sheets A and C are removed. Removal happens in this second pass so that
                    // SheetCollection is not changed while the first loop enumerates it.
                    foreach (ISheetDescription sheet in sheetsToDelete)
                    {
                        m_ReportDefinition.DeleteSheet(sheet);
                    }

                    // Set autorepeat area on current sheet of new ReportDefinition.
                    m_ReportDefinition.CurrentSheet.AutoRepeatAreaDescription.AutoRepeatArea = m_AutorepeatAreaDescription.AutoRepeatArea;
                    // Renders the reduced clone once, before the area command is applied.
                    m_SheetPreviewer.Preview(m_ReportDefinition, false);
                }

                // Carries the description's current area onto the clone's sheet, so area edits
                // appear without rebuilding the clone.
                IChangeCommand command = new CellRangeChangeCommand<IAutoRepeatAreaDescription>(
                    m_ReportDefinition.CurrentSheet,
                    m_AutorepeatAreaDescription.AutoRepeatArea,
                    null,
                    "AutorepeatAreaAutorepeatAreaSetup",
                    "AutorepeatAreaAutorepeatAreaSetup",
                    "AutorepeatAreaAutorepeatAreaSetup",
                    "AutorepeatAreaAutorepeatAreaSetup",
                    m_AutorepeatAreaDescription,
                    m_ReportDefinition.CurrentSheet.AutoRepeatAreaDescription);
                m_SheetPreviewer.Execute(command);
                m_SheetPreviewer.GotoPageOfCurrentSheet(1);
                // Cleared only after the command and page jump succeed; if either throws, the flag
                // stays true and the next call tries again.
                m_NeedRefresh = false;
            }
            finally
            {
                // Runs even when an exception occurs, so the progress animation never stays on.
                ProgressAnimator.StopProgress();
            }
        }

        /// <summary>
        /// Checks the support autorepeating.
        /// </summary>
        public void CheckSupportAutorepeating()
        {
            // The info box is shown only when CheckAutorepeatSettings reports that the current
            // settings are not supported.
            autorepeatInfoBox.Visible = !autorepeatInfoBox.CheckAutorepeatSettings(m_AutorepeatAreaDescription);
        }

        private void OnAutorepeatAreaDescription_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only marks the preview stale; nothing is redrawn until the next Preview call.
            m_NeedRefresh = true;
        }

        /// <summary>
        /// Releases the resources used by the control.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // These objects are released whether or not disposing is true.
            if (m_SheetPreviewer != null)
            {
                ((IDisposable)m_SheetPreviewer).Dispose();
                m_SheetPreviewer = null;
            }
            if (m_ReportDefinition != null)
            {
                m_ReportDefinition.Dispose();
                m_ReportDefinition = null;
            }
            if (m_PrintPreviewControl != null)
            {
                m_PrintPreviewControl.Dispose();
                m_PrintPreviewControl = null;
            }
            if (m_PreviewRenderer != null)
            {
                m_PreviewRenderer.Dispose();
                m_PreviewRenderer = null;
            }
            if (m_AutorepeatAreaDescription != null)
            {
                // Unsubscribing removes the description's reference to this disposed control.
                m_AutorepeatAreaDescription.PropertyChanged -= OnAutorepeatAreaDescription_PropertyChanged;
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(AutorepeatPreviewControl));
            panelPreview = new System.Windows.Forms.Panel();
            progressPanel = new System.Windows.Forms.Panel();
            autorepeatInfoBox = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.AutorepeatInfoBox();
            panelPreview.SuspendLayout();
            SuspendLayout();
            // 
            // panelPreview
            // 
            resources.ApplyResources(panelPreview, "panelPreview");
            panelPreview.Controls.Add(progressPanel);
            panelPreview.Name = "panelPreview";
            // 
            // progressPanel
            // 
            progressPanel.BackColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(progressPanel, "progressPanel");
            progressPanel.Name = "progressPanel";
            // 
            // autorepeatInfoBox
            // 
            resources.ApplyResources(autorepeatInfoBox, "autorepeatInfoBox");
            autorepeatInfoBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            autorepeatInfoBox.Name = "autorepeatInfoBox";
            // 
            // AutorepeatPreviewControl
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            Controls.Add(autorepeatInfoBox);
            Controls.Add(panelPreview);
            Name = "AutorepeatPreviewControl";
            resources.ApplyResources(this, "$this");
            panelPreview.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion

        private System.ComponentModel.IContainer components;
        private Panel panelPreview;
        private Panel progressPanel;
        private AutorepeatInfoBox autorepeatInfoBox;
    }
}
