/*
 * Shows a dialog where the user picks a report definition and channel and edits the print settings
 * for it. Each selection builds a report definition object against a data presentation
 * environment. That environment is created lazily on first use and seeded with the injections and
 * a channel. It runs in one of two modes: with a print sequence collection (always EditAndPrint,
 * over an empty injection list) or with an injection collection and a caller-chosen edit mode. The
 * form owns the current report definition and the spreadsheet renderer whose workbook every
 * definition is built on. It disposes both on Dispose, and the definition is also disposed
 * whenever it is replaced. The OK handler may ask before overwriting a report template already in
 * the sequence.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities;
    using Mivotor.Chromeleon.Help;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
    using Mivotor.Common.Controls;
    using IReportDefinition = ReportDefinition.IReportDefinition;

    public partial class PrintSettingsFormExtended : Syncfusion.Windows.Forms.Office2007Form
    {
        #region Private Fields

        /// <summary>
        /// Readonly and assigned only by the two public constructors; the parameterless one leaves
        /// the default value.
        /// </summary>
        private readonly PrintSettingsControl.EditMode m_EditMode;
        private IDataPresentationEnvironment m_Environment;
        /// <summary>
        /// Created before Initialize runs because InitializeReport and GetPreferredReport pass its
        /// Workbook to every report definition they create.
        /// </summary>
        private FormulaOneSpreadsheet m_WorkbookRenderer;
        private readonly BatchReportInjectionCollection m_InjectionCollection;
        private readonly BatchReportPrintSequenceCollection m_SequenceCollection;
        /// <summary>
        /// Seeds the environment's sample list and the print settings control. In the
        /// injection-collection mode it is the same object as m_InjectionCollection; in sequence
        /// mode it is an empty list.
        /// </summary>
        private readonly IEnumerable<IInjection> m_InjectionList;
        /// <summary>
        /// Owned by the form: InitializeReport disposes the previous value before replacing it, and
        /// Dispose releases the last one.
        /// </summary>
        private IReportDefinition m_SelectedReportDefinition;

        #endregion

        /// <summary>
        /// Every public constructor chains here, so the designer controls and renderer exist before
        /// Initialize. Enter and Esc are mapped to the settings control's OK and Cancel buttons.
        /// </summary>
        internal PrintSettingsFormExtended()
        {
            InitializeComponent();
            m_WorkbookRenderer = new FormulaOneSpreadsheet();

            this.AcceptButton = this.printSettingsControl1.OkButton;
            this.CancelButton = this.printSettingsControl1.CancelButton;
        }

        public PrintSettingsFormExtended(BatchReportPrintSequenceCollection sequenceCollection)
            : this()
        {
            this.m_EditMode = PrintSettingsControl.EditMode.EditAndPrint;
            this.m_SequenceCollection = sequenceCollection;
            // An empty list means the lazily built environment gets no current sample in this
            // mode.
            this.m_InjectionList = new List<IInjection>();
            this.m_InjectionCollection = new BatchReportInjectionCollection(m_InjectionList);
            // Called last because it reads every field assigned above.
            this.Initialize();
        }

        /// <summary>
        /// m_SequenceCollection stays null here, so the selection control is initialized with false
        /// and a null report never hides it.
        /// </summary>
        public PrintSettingsFormExtended(PrintSettingsControl.EditMode editMode, BatchReportInjectionCollection injectionCollection)
            : this()
        {
            m_EditMode = editMode;
            m_InjectionCollection = injectionCollection;
            m_InjectionList = injectionCollection;
            Initialize();
        }

        private void Initialize()
        {
            // The flag is true only in sequence-collection mode.
            reportDefinitionSelectionControl.Initialize(m_InjectionCollection, m_SequenceCollection != null);

            this.reportDefinitionSelectionControl.ReportDefinitionSelectionChanged += this.OnReportDefinitionSelectionChanged;
            this.reportDefinitionSelectionControl.ChannelSelectionChanged +=this.OnChannelSelectionChanged;

            printSettingsControl1.OkButtonClicked += this.OnOkButtonClicked;
            printSettingsControl1.CancelButtonClicked += this.OnCancelButtonClicked;

            // The handlers are attached before the first load, and this outer catch covers
            // failures outside InitializeReport's own catch. It falls back to the no-report branch
            // and shows the template error.
            try
            {
                this.InitializeReport(reportDefinitionSelectionControl.SelectedReportDefinition);
            }
            catch (Exception)
            {
                InitializeReport(null);
                reportDefinitionSelectionControl.ShowReportError(Resources.ERR_LoadingReportTemplate);
            }

            this.printSettingsControl1.ShowCreateElectronicReportCheckbox = m_InjectionCollection != null && m_InjectionCollection.Sequence != null;
        }

        /// <summary>
        /// The selected report definition.
        /// </summary>
        public IReportDefinition SelectedReportDefinition
        {
            get
            {
                return m_SelectedReportDefinition;
            }
        }

        /// <summary>
        /// Returns null when the sequence names no preferred report or that definition can't be
        /// resolved. Otherwise it builds a new definition on the shared environment and workbook.
        /// The result is not stored in m_SelectedReportDefinition, so the form never disposes it.
        /// </summary>
        public IReportDefinition GetPreferredReport(ISequence sequence)
        {
            if (string.IsNullOrEmpty(sequence.PreferredReportDefinitionName))
            {
                return null;
            }
            else
            {
                var prefdrep = sequence.PreferredReportDefinition;
                if (prefdrep == null)
                {
                    return null;
                }
                else
                {
                    // Reading Environment here may create and seed it if no report was loaded yet.
                    return ReportDefinitionFactory.CreateReportDefinition(prefdrep, this.Environment, null, this.m_WorkbookRenderer.Workbook);
                }
            }
        }


        /// <summary>
        /// The selected channel.
        /// </summary>
        public string SelectedChannel
        {
            get { return reportDefinitionSelectionControl.SelectedChannel; }
        }

        /// <summary>
        /// Returns the object that is currently being edited.
        /// </summary>
        public IPrintSettings EditingObject
        {
            get { return printSettingsControl1.EditingObject; }
        }

        /// <summary>
        /// The title of the form.
        /// </summary>
        public string Title
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        /// <summary>
        /// On first access this creates the environment and fixes its initial sample and channel
        /// context. Later channel changes are applied by OnChannelSelectionChanged. Example:
        /// injections [a, b] give the sample list [a, b] and current sample a.
        /// </summary>
        private IDataPresentationEnvironment Environment
        {
            get
            {
                if (m_Environment == null)
                {
                    this.m_Environment = BatchReporting.Utilities.CreateEnvironment();
                    var helper = new DataPresentationContextHelper(this.m_Environment.Context);

                    // A separate list is built from the injections, so the helper holds a List
                    // rather than the collection itself.
                    var injections = new List<IInjection>(this.m_InjectionList);
                    helper.CurrentSampleList = injections;
                    if (injections.Count > 0)
                    {
                        helper.CurrentSample = injections[0];
                    }

                    // Channel precedence: the explicitly selected channel, then the current
                    // sequence's resolved preferred channel if it is non-empty, otherwise none is
                    // set.
                    if(reportDefinitionSelectionControl.SelectedChannel != null)
                    {
                        helper.CurrentChannelName = reportDefinitionSelectionControl.SelectedChannel;
                    }
                    else if(helper.CurrentSequence != null)
                    {
                        var chname = helper.CurrentSequence.GetResolvedPreferredChannel();
                        if (!string.IsNullOrEmpty(chname))
                        {
                            helper.CurrentChannelName = chname;
                        }
                    }

                    // Edits made while the dialog is open are recorded on this named undo stack.
                    m_Environment.UndoRedo.ActivateStack("ReportDefinitionPrint");
                }

                return m_Environment;
            }
        }

        /// <summary>
        /// Disposes the previous definition first so only one is alive at a time. A non-null report
        /// is built and bound to the settings control; if that fails, the control is reset with no
        /// report, OK is disabled and the template error is shown. A null report in sequence mode
        /// hides the selection UI and initializes from the sequence collection; otherwise it leaves
        /// OK disabled.
        /// </summary>
        private void InitializeReport(Data.IReportDefinition report)
        {
            if (m_SelectedReportDefinition != null)
            {
                m_SelectedReportDefinition.Dispose();
                m_SelectedReportDefinition = null;
            }

            if (report != null)
            {
                try
                {
                    // The first call may trigger lazy creation of Environment, which reads the
                    // current channel selection.
                    m_SelectedReportDefinition = ReportDefinitionFactory.CreateReportDefinition(report, Environment
                        , null, m_WorkbookRenderer.Workbook);

                    printSettingsControl1.Initialize(m_EditMode, m_SelectedReportDefinition, m_InjectionList);
                    // Reset on every successful load, so a print mode chosen for the previous
                    // report does not carry over.
                    EditingObject.PrintMode = ExecutionMode.CurrentSequence;

                    printSettingsControl1.OkayButtonEnabled = reportDefinitionSelectionControl.IsReportSelected;
                    // Passing null clears an error left by an earlier failed load.
                    reportDefinitionSelectionControl.ShowReportError(null);
                }
                catch (Exception)
                {
                    printSettingsControl1.Initialize(m_EditMode, null, m_InjectionList);
                    printSettingsControl1.OkayButtonEnabled = false;
                    reportDefinitionSelectionControl.ShowReportError(Resources.ERR_LoadingReportTemplate);
                }
            }
            else
            {
                if (m_SequenceCollection != null)
                {
                    // Don't show report selection controls, just report settings controls
                    reportDefinitionSelectionControl.Visible = false;
                    printSettingsControl1.Initialize(m_SequenceCollection);
                }
                else
                {
					printSettingsControl1.Initialize(m_EditMode, null, m_InjectionList);
					printSettingsControl1.OkayButtonEnabled = false;
                }
            }
        }


        /// <summary>
        /// A null argument is ignored. Otherwise the editing model is updated first and the
        /// controls are then refreshed from the same settings, so both stay in step.
        /// </summary>
        public void SetPrintSettings(IPrintSettings printSettings)
        {
            if (printSettings != null)
            {
                EditingObject.Update(printSettings);
                printSettingsControl1.UpdateControls(printSettings);
            }
        }

        #region Eventhandlers

        /// <summary>
        /// Every selection change disposes the current definition and builds a new one.
        /// </summary>
        private void OnReportDefinitionSelectionChanged(object sender, EventArgs e)
        {
            InitializeReport(reportDefinitionSelectionControl.SelectedReportDefinition);
        }

        /// <summary>
        /// Touching Environment may create it here. When the channel is cleared, it falls back to
        /// the preferred channel of the current sample's parent sequence. If none resolves, the
        /// existing channel context is left unchanged.
        /// </summary>
        private void OnChannelSelectionChanged(object sender, EventArgs e)
        {
            if(reportDefinitionSelectionControl.SelectedChannel != null)
            {
                Environment.Context.ChannelContextData = new DataPresentation.Frame.ContextData.ChannelContextData(reportDefinitionSelectionControl.SelectedChannel);
            }
            else
            {
                // execute the "no channel found" logic from the Environment code above:
                if (Environment.Context.SampleContextData.Sample != null)
                {
                    var seq = Environment.Context.SampleContextData.Sample.Parent as ISequence;
                    if (seq != null)
                    {
                        var chname = seq.GetResolvedPreferredChannel();
                        if (!string.IsNullOrEmpty(chname))
                        {
                            Environment.Context.ChannelContextData = new DataPresentation.Frame.ContextData.ChannelContextData(chname);
                        }
                    }

                }
            }
        }

        private void OnHelpClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling suppresses the default help-button behaviour, and the topic set on the
            // form in the designer is opened instead.
            e.Cancel = true;
            simpleHelpManagerProvider.Manager.DisplayTopicId(this, simpleHelpManagerProvider.GetAssociatedHelpTopic(this));
        }

        private void OnCancelButtonClicked(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The check runs only when there are injections, a report is selected, and the
        /// electronic-report checkbox is both shown and checked. If the report already belongs to
        /// the first injection's sequence, the dialog closes with OK at once. Otherwise, if the
        /// sequence's preferred report name differs from the report's absolute URI but the sequence
        /// already holds a definition with the same name, the user is asked. Cancel returns without
        /// closing.
        /// </summary>
        private void OnOkButtonClicked(object sender, EventArgs e)
        {
            // if this is a sequence report from the sequence table, and there is not an electronic report there,
            // then continue if it was created
            if (m_InjectionCollection != null && m_InjectionCollection.Count > 0
                && SelectedReportDefinition != null
                && printSettingsControl1.ShowCreateElectronicReportCheckbox && EditingObject.CreateElectronicReport)
            {
                var sequenceFromRD = (SelectedReportDefinition.DataItem as IDataItem).Parent as ISequence;

                if (sequenceFromRD == m_InjectionCollection[0].Parent)
                // the sequence report definiton is in the current sequence, so just save it to the sequence over writing what is there!
                {
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }

                // The first injection's parent is taken as the sequence the report would be
                // written into.
                ISequence parent = (m_InjectionCollection[0] as IDataItem).Parent as ISequence;

                if (!string.Equals(parent.PreferredReportDefinitionName, (SelectedReportDefinition.DataItem as IDataItem).Url.AbsoluteUri)
                && (parent.ReportDefinitions.ContainsKey((SelectedReportDefinition.DataItem as IDataItem).Name)))
                {
                    DialogResult result = MessageBox.Show(this
                        , Resources.Quest_OverwriteExistingReportTemplate,
                        Resources.CategoryName,
                        MessageBoxButtons.OKCancel, 
                        MessageBoxIcon.Warning);

                    if (result == DialogResult.Cancel)
                    {
                        return;
                    }
                }
            }

            // Reached when no check applied or the user accepted the overwrite.
            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion

        #region Disposal
        /// <summary>
        ///    Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Designer components are released first. The owned report definition and renderer are
            // then disposed and nulled, so a repeated Dispose skips them.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }

			if (disposing && m_SelectedReportDefinition != null)
			{
				m_SelectedReportDefinition.Dispose();
				m_SelectedReportDefinition = null;
			}

			// The renderer goes after the report definition that was created on its workbook.
			if (disposing && m_WorkbookRenderer != null)
			{
				m_WorkbookRenderer.Dispose();
				m_WorkbookRenderer = null;
			}

            base.Dispose( disposing );
        }
        #endregion
    }
}
