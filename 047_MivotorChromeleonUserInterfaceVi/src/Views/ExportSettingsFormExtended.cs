/*
 * A dialog that pairs a report definition picker with an export settings editor. Construction runs
 * the designer setup, then Initialize wires the picker and button events and builds a report from
 * the picker's current selection. Each later selection goes through InitializeReport, which
 * disposes the previous definition before building the next one. The data presentation environment
 * is created lazily on first use and seeded from the injection list and a channel. Every report
 * definition built here shares that environment and the workbook of one spreadsheet renderer.
 * Callers read SelectedReportDefinition, SelectedChannel and EditingExportSettings once the dialog
 * closes.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
    using Mivotor.Common.Controls;
    using Mivotor.Common.LogicUtil.Commands;

    using IReportDefinition = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;

    /// <summary>
    /// Represents a form that allows the user to edit/select a report and edit export settings.
    /// </summary>
    /// <remarks>
    /// This is an extension of the <see cref="ExportSettingsControl"/>, which adds report
    /// editing/selection functionality.
    /// </remarks>
    public class ExportSettingsFormExtended : Syncfusion.Windows.Forms.Office2007Form
    {
        /// <summary>
        /// Set once by a public constructor and passed unchanged to
        /// exportSettingsControl1.Initialize on every report rebuild.
        /// </summary>
        private readonly ExportSettingsControl.EditMode m_EditMode;
        private readonly BatchMode m_BatchMode;

        /// <summary>
        /// Null until the Environment property first runs; from then on the same instance is
        /// reused.
        /// </summary>
        private IDataPresentationEnvironment m_Environment;
        /// <summary>
        /// Created in the parameterless constructor and disposed in Dispose; its Workbook goes to
        /// every ReportDefinitionFactory call.
        /// </summary>
        private FormulaOneSpreadsheet m_WorkbookRenderer;
        /// <summary>
        /// Set only by the sequence collection constructor. When it is non-null, a null report
        /// makes InitializeReport hide the picker and edit the collection instead.
        /// </summary>
        private readonly BatchReportExportSequenceCollection m_SequenceCollection;
        /// <summary>
        /// An empty list for the sequence constructor, otherwise the given injection collection; it
        /// becomes the environment's sample list.
        /// </summary>
        private readonly IEnumerable<IInjection> m_InjectionList;
        /// <summary>
        /// Owned by the form: it is disposed before being replaced and again in Dispose.
        /// </summary>
        private IReportDefinition m_SelectedReportDefinition;

        /// <summary>
        /// Creates a <see cref="ExportSettingsFormExtended"/>
        /// </summary>
        internal ExportSettingsFormExtended()
        {
            // Must run first, because the following lines read the buttons of
            // exportSettingsControl1.
            this.InitializeComponent();
            m_WorkbookRenderer = new FormulaOneSpreadsheet();
            // Enter and Escape then trigger the embedded control's OK and Cancel buttons.
            this.AcceptButton = this.exportSettingsControl1.OkButton;
            this.CancelButton = this.exportSettingsControl1.CancelButton;
        }

        /// <summary>
        /// Creates a <see cref="ExportSettingsFormExtended"/>
        /// </summary>
        public ExportSettingsFormExtended(BatchReportExportSequenceCollection sequenceCollection)
            : this()
        {
            // Sequence-based export always uses EditAndExport and BatchReport.
            m_EditMode = ExportSettingsControl.EditMode.EditAndExport;
            m_BatchMode = BatchMode.BatchReport;
            m_SequenceCollection = sequenceCollection;
            // An empty list, so the environment gets an empty sample list and no current sample.
            m_InjectionList = new List<IInjection>();
            Initialize();
        }

        /// <summary>
        /// Creates a <see cref="ExportSettingsFormExtended"/>
        /// </summary>
        public ExportSettingsFormExtended(ExportSettingsControl.EditMode editMode, BatchReportInjectionCollection injectionCollection, BatchMode batchMode)
            : this()
        {
            m_EditMode = editMode;
            m_BatchMode = batchMode;
            m_InjectionList = injectionCollection;
            Initialize();
        }

        private void Initialize()
        {
            // The second argument tells the picker whether a sequence collection was supplied.
            this.reportDefinitionSelectionControl.Initialize(m_InjectionList, m_SequenceCollection != null);
            // Subscribed before the first build so that every later picker change rebuilds the
            // report.
            this.reportDefinitionSelectionControl.ReportDefinitionSelectionChanged += this.OnReportDefinitionSelectionChanged;
            this.reportDefinitionSelectionControl.ChannelSelectionChanged += this.OnChannelSelectionChanged;
            this.exportSettingsControl1.OkButtonClicked += this.OnOkButtonClicked;
            this.exportSettingsControl1.CancelButtonClicked += this.OnCancelButtonClicked;
            // If reading the initial selection throws, the form falls back to a null report and
            // shows the loading error in the picker.
            try
            {
                this.InitializeReport(this.reportDefinitionSelectionControl.SelectedReportDefinition);
            }
            catch (Exception)
            {
                this.InitializeReport(null);
                this.reportDefinitionSelectionControl.ShowReportError(Resources.ERR_LoadingReportTemplate);
            }
        }

        /// <summary>
        /// Gets the selected <see cref="IReportDefinition"/>
        /// </summary>
        public IReportDefinition SelectedReportDefinition
        {
            // Null before the first successful build, after a failed one, and on the sequence path
            // with no report.
            get { return m_SelectedReportDefinition; }
        }

        /// <summary>
        /// Gets the selected channel name.
        /// </summary>
        public string SelectedChannel
        {
            get { return this.reportDefinitionSelectionControl.SelectedChannel; }
        }

        /// <summary>
        /// Gets the export settings 
        /// </summary>
        public IExportSettings EditingExportSettings
        {
            // After each successful build its ExportMode is reset to CurrentSequence.
            get { return exportSettingsControl1.EditingObject; }
        }

        /// <summary>
        /// Gets or sets the title of the form.
        /// </summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        private IDataPresentationEnvironment Environment
        {
            get
            {
                // Built once, so all report definitions and channel updates share one context.
                if (m_Environment == null)
                {
                    m_Environment = Utilities.CreateEnvironment();
                    DataPresentationContextHelper dataPresentationContext = new DataPresentationContextHelper(m_Environment.Context);
                    // The copy's first element becomes the current sample; an empty list leaves
                    // the current sample unset.
                    List<IInjection> sampleList = new List<IInjection>(m_InjectionList);
                    dataPresentationContext.CurrentSampleList = sampleList;

                    if (sampleList.Count > 0)
                    {
                        dataPresentationContext.CurrentSample = sampleList[0];
                    }

                    //We update the context channel, depending on what is selected in the report definition selection control
                    if (reportDefinitionSelectionControl.SelectedChannel != null)
                    {
                        dataPresentationContext.CurrentChannelName = reportDefinitionSelectionControl.SelectedChannel;
                    }
                    //If we have no channel selection, we take the channel that was defined in the sequence if that is defined
                    else if (dataPresentationContext.CurrentSequence != null)   
                    {
                        // A null or empty resolved channel leaves the context channel as it was.
                        string channel = dataPresentationContext.CurrentSequence.GetResolvedPreferredChannel();
                        if (!String.IsNullOrEmpty(channel))
                        {
                            dataPresentationContext.CurrentChannelName = channel;
                        }
                    }

                    m_Environment.UndoRedo.ActivateStack("ReportDefinitionExport");
                }

                return m_Environment;
            }
        }

        /// <summary>
        /// Gets the preferred report definition for the given sequence
        /// </summary>
        public IReportDefinition GetPreferredReport(ISequence sequence)
        {
            // Returns null when the sequence names no preferred report or the name does not
            // resolve. Otherwise it builds a definition on the shared environment and workbook.
            // The form keeps no reference to that result.
            if(String.IsNullOrEmpty(sequence.PreferredReportDefinitionName))
            {
                return null;
            }

            Mivotor.Chromeleon.Data.IReportDefinition report = sequence.PreferredReportDefinition;
            if (null == report)
            {
                return null;
            }

            return ReportDefinitionFactory.CreateReportDefinition(report, this.Environment, null, m_WorkbookRenderer.Workbook);
        }

        /// <summary>
        /// Disposes the previous definition first, so at most one lives at a time. With a null
        /// report and a sequence collection, the picker is hidden and m_SelectedReportDefinition
        /// stays null. Otherwise a build failure gives the control a null definition, disables OK
        /// and shows the error.
        /// </summary>
        private void InitializeReport(Mivotor.Chromeleon.Data.IReportDefinition report)
        {
            if (m_SelectedReportDefinition != null)
            {
                m_SelectedReportDefinition.Dispose();
                m_SelectedReportDefinition = null;
            }

            if (report == null && m_SequenceCollection != null)
            {
                this.reportDefinitionSelectionControl.Visible = false;
                this.exportSettingsControl1.Initialize(m_SequenceCollection);
                return;
            }

            try
            {
                // The environment is passed by reading the property, which creates it on the first
                // build.
                m_SelectedReportDefinition = ReportDefinitionFactory.CreateReportDefinition(report, this.Environment, null, m_WorkbookRenderer.Workbook);
                // if this is the default report, set the context
                if (report == null)
                {
                    m_SelectedReportDefinition.Environment = this.Environment;
                }

                this.exportSettingsControl1.Initialize(m_EditMode, m_SelectedReportDefinition, m_InjectionList, m_BatchMode);
                // Any mode set earlier is overwritten on every rebuild, so callers needing another
                // mode must apply it afterwards, for example through SetExportSettings.
                this.EditingExportSettings.ExportMode = ExecutionMode.CurrentSequence;
                // Re-enables OK, which an earlier failed build may have disabled.
                this.exportSettingsControl1.OkayButtonEnabled = true;
                // Passing null clears an error shown by an earlier failure.
                this.reportDefinitionSelectionControl.ShowReportError(null);
            }
            catch (Exception)
            {
                this.exportSettingsControl1.Initialize(m_EditMode, null, m_InjectionList, m_BatchMode);
                this.exportSettingsControl1.OkayButtonEnabled = false;
                this.reportDefinitionSelectionControl.ShowReportError(Resources.ERR_LoadingReportTemplate);
            }
        }

        /// <summary>
        /// A null argument is ignored. Otherwise the values are copied into the current editing
        /// object before the control refreshes from them. A later report rebuild resets ExportMode
        /// again.
        /// </summary>
        public void SetExportSettings(IExportSettings exportSettings)
        {
            if (exportSettings == null)
                return;

            EditingExportSettings.Update(exportSettings);

            exportSettingsControl1.SetExportSettings(exportSettings);
        }

        private void OnReportDefinitionSelectionChanged(object sender, EventArgs e)
        {
            this.InitializeReport(this.reportDefinitionSelectionControl.SelectedReportDefinition);
        }

        /// <summary>
        /// Replaces ChannelContextData on the existing context, creating the environment if needed.
        /// Without a picker selection it falls back to the preferred channel of the current
        /// sample's parent sequence. If there is no sample, no sequence parent or only an empty
        /// channel, the context is left unchanged.
        /// </summary>
        private void OnChannelSelectionChanged(object sender, EventArgs e)
        {
            //We update the context channel, depending on what is selected in the report definition selection control
            if (reportDefinitionSelectionControl.SelectedChannel != null)
            {
                Environment.Context.ChannelContextData = new ChannelContextData(reportDefinitionSelectionControl.SelectedChannel);
            }
            else
            {
                if (Environment.Context.SampleContextData.Sample != null)
                {
                    ISequence sequence = Environment.Context.SampleContextData.Sample.Parent as ISequence;
                    if (sequence != null)
                    {
                        string channel = sequence.GetResolvedPreferredChannel();
                        if (!String.IsNullOrEmpty(channel))
                        {
                            Environment.Context.ChannelContextData = new ChannelContextData(channel);
                        }
                    }
                }
            }
        }

        private void OnHelpClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true; //Otherwise help gets opened twice (double right click)
            // Shows the topic assigned to the form itself in InitializeComponent.
            this.simpleHelpManagerProvider.Manager.DisplayTopicId(this, this.simpleHelpManagerProvider.GetAssociatedHelpTopic(this));
        }

        private void OnCancelButtonClicked(object sender, EventArgs e)
        {
            // DialogResult is set before Close so the caller of ShowDialog receives Cancel.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OnOkButtonClicked(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Each owned resource is released and its field nulled, so a second call skips it. The
        /// renderer goes last, after the report definition that was built on its workbook.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing && (m_SelectedReportDefinition != null))
            {
                m_SelectedReportDefinition.Dispose();
                m_SelectedReportDefinition = null;
            }

            if (disposing && m_WorkbookRenderer != null)
            {
                m_WorkbookRenderer.Dispose();
                m_WorkbookRenderer = null;
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private ReportDefinitionSelectionControl reportDefinitionSelectionControl;
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
        private ExportSettingsControl exportSettingsControl1;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;

        /// <summary>
        /// Besides layout, this sets the form's help topic and hooks HelpButtonClicked to
        /// OnHelpClicked. It also starts the picker with no selected channel or report, which
        /// Initialize then reads.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportSettingsFormExtended));
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.exportSettingsControl1 = new ExportSettingsControl();
            this.reportDefinitionSelectionControl = new ReportDefinitionSelectionControl();
            this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.SuspendLayout();

            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.formBackgroundPanel1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.exportSettingsControl1);
            this.formBackgroundPanel1.Controls.Add(this.reportDefinitionSelectionControl);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));

            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.exportSettingsControl1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.exportSettingsControl1.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.exportSettingsControl1.BackColor = System.Drawing.Color.Transparent;
            this.exportSettingsControl1.CancelButtonVisible = true;
            resources.ApplyResources(this.exportSettingsControl1, "exportSettingsControl1");
            this.exportSettingsControl1.Name = "exportSettingsControl1";
            this.exportSettingsControl1.OkayButtonEnabled = true;
            this.exportSettingsControl1.OkayButtonVisible = true;

            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.reportDefinitionSelectionControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.reportDefinitionSelectionControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.reportDefinitionSelectionControl, "reportDefinitionSelectionControl");
            this.reportDefinitionSelectionControl.Name = "reportDefinitionSelectionControl";
            this.reportDefinitionSelectionControl.SelectedChannel = null;
            this.reportDefinitionSelectionControl.SelectedReportDefinition = null;
            this.reportDefinitionSelectionControl.ShowSeparatorLine = true;

            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.ExportSettingsFormExtended);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.formBackgroundPanel1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportSettingsFormExtended";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.UseOffice2007SchemeBackColor = true;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpClicked);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
