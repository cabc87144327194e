using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.WizardControl;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Wizard
{
    internal partial class ElectronicReportCreationWizardPage : UserControl, IPageControl
    {
        #region Constructors

        /// <summary>
        /// Only chained from the public constructor. Used alone, it leaves the wizard context null.
        /// </summary>
        private ElectronicReportCreationWizardPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// m_WizardContext must not be null. Title, Description and UpdateControls read it without
        /// a check.
        /// </summary>
        public ElectronicReportCreationWizardPage( ElectronicReportCreationWizardContext wizardContext ) : this()
        {
            m_WizardContext = wizardContext;
            setupControl.OptionName = Properties.Resources.SetupControl_OptionName;
        }

        #endregion

        /// <summary>
        /// Always false, so the wizard never advances past this page by itself. Assigned values are
        /// ignored.
        /// </summary>
        public bool AutoNext
        {
            get { return false; }
            set { }
        }

        public string Description
        {
            get
            {
                if( m_WizardContext.UpdateElectronicReport )
                    return Properties.Resources.UpdateElectronicReportWizardPage_Description;
                else
                    return Properties.Resources.CreateElectronicReportWizardPage_Description;
            }
        }

        public void ShowHelpTopic()
        {
        }

        public string Title
        {
            get
            {
                if( m_WizardContext.UpdateElectronicReport )
                    return Properties.Resources.UpdateElectronicReportWizardPage_Title;
                else
                    return Properties.Resources.CreateElectronicReportWizardPage_Title;
            }
        }

        public ValidationResult ValidationResult
        {
            get { return m_ValidationResult; }
        }

        public event EventHandler PageValidated;

        /// <summary>
        /// Leaving the page is never blocked, whatever the reason.
        /// </summary>
        public bool OnDeactivatePage( LeavePageReason reason )
        {
            return true;
        }

        public void OnActivatePage()
        {
            // Nothing to do.
        }

        #region Private Members

        private ValidationResult m_ValidationResult;
        private ElectronicReportCreationWizardContext m_WizardContext;
        private FormulaOneSpreadsheet m_FormulaOneSpreadsheet;

        /// <summary>
        /// The workbook is created on first use and reused for every template switch. Dispose
        /// releases it.
        /// </summary>
        private FormulaOneSpreadsheet FormulaOneSpreadsheet
        {
            get
            {
                if( m_FormulaOneSpreadsheet == null )
                    m_FormulaOneSpreadsheet = new FormulaOneSpreadsheet();

                return m_FormulaOneSpreadsheet;
            }
        }

        /// <summary>
        /// Builds the page state in a fixed order: selection lists, then channel, then report
        /// definition, then sheet setup grid. The grid reads the definition created just before it.
        /// </summary>
        public void UpdateControls()
        {
            var injectionList = m_WizardContext.Parent.Children.Injections;

            // Control enabled states are set false by task dialog
            reportDefinitionSelectionControl.Enabled = true;
            gradientLabelHeaderReportTemplate.Enabled = true;

            if( injectionList != null )
                reportDefinitionSelectionControl.Initialize( injectionList );

            var preferredChannel = GetPreferredChannel();
            // Channel resolution order: a channel already in the context wins, then the parent's
            // preferred channel, then whatever the selection control picked after Initialize.
            if( string.IsNullOrEmpty( m_WizardContext.Channel ) )
                m_WizardContext.Channel = preferredChannel;

            if( string.IsNullOrEmpty( m_WizardContext.Channel ) )
                m_WizardContext.Channel = reportDefinitionSelectionControl.SelectedChannel;
            else if( m_WizardContext.Channel != preferredChannel )
                reportDefinitionSelectionControl.SelectedChannel = m_WizardContext.Channel;

            // A null channel becomes an empty string, so later code always sees a non-null
            // channel.
            if( m_WizardContext.Channel == null )
                m_WizardContext.Channel = string.Empty;

            var preferredReportDefinition = GetPreferredReportDefinition();
            // Without a preferred template, the first report definition of the parent is used.
            // With none at all, no definition is created and the grid step cancels the wizard.
            if( preferredReportDefinition == null &&
                m_WizardContext.Parent.Children.ReportDefinitions.Count > 0 )
            {
                preferredReportDefinition = m_WizardContext.Parent.Children.ReportDefinitions[ 0 ];
            }
            if( preferredReportDefinition != null )
                CreateReportDefinitionAndUpdateWizardContext( preferredReportDefinition );

            InitializeSheetSetupGrid( injectionList );
        }

        /// <summary>
        /// On any exception, SelectedReportDefinition stays null. InitializeSheetSetupGrid then
        /// sets CancelWizard instead of showing stale settings.
        /// </summary>
        private void CreateReportDefinitionAndUpdateWizardContext( IReportDefinition reportTemplate )
        {
            var batchInjectionList = m_WizardContext.Parent.Children.Injections;
            IPeak peak = null;

            if( m_WizardContext.DataContext != null )
                peak = m_WizardContext.DataContext.PeakContextData.Peak; 

            try
            {
                // Empty the selected report definition so in case the creation of the
                // selected report definition fails, we do not use the old one any longer.
                m_WizardContext.SelectedReportDefinition = null;

                // Create a report definition based on the settings in
                // the report definition template.
                m_WizardContext.SelectedReportDefinition =
                    ReportTemplateHelper.CreateReportDefinition(
                        reportTemplate, FormulaOneSpreadsheet.Workbook,
                        batchInjectionList, m_WizardContext.Channel, peak );

                // Update the Report Template Name control.
                reportDefinitionSelectionControl.SelectedReportDefinition = reportTemplate;
            }
            catch( Exception )
            {
                // The report definition selection control will show an indictor which informs the
                // user, that there is a problem with the currently selected report definition.
                reportDefinitionSelectionControl.ShowReportError(
                    Properties.Resources.ERR_LoadingReportTemplate );
            }
        }

        /// <summary>
        /// Works only on a clone of the print settings, so edits in the grid never reach the
        /// created definition's own settings. Always raises PageValidated, with either Success or
        /// CancelWizard.
        /// </summary>
        private void InitializeSheetSetupGrid( IInjectionList injectionList )
        {
            IEnumerable<ISheetSetup> sheetSetups = null;

            if( m_WizardContext.SelectedReportDefinition != null )
            {
                // To prevent the user from changing the sheet setups that were set by the report template,
                // a copy of the original print settings will be made and used by other controls.
                m_WizardContext.PrintSettings = m_WizardContext.SelectedReportDefinition.PrintSettings.Clone() as IPrintSettings;

                // Must mark the print settings to use electronic report.
                m_WizardContext.PrintSettings.CreateElectronicReport = true;

                // Initialize the sheet-setup grid and enable/disable the sheet-setup button according
                // to the user's privilege.
                sheetSetups = m_WizardContext.PrintSettings.SheetSetupCollection.Values;

                // Provide the list of injections, that should be checked for the existence of print sheet columns.
                setupControl.InjectionList = injectionList;

                // ReadOnly mode is not used for nugget sign so that selections are allowed but persistency
                // is dictated by user privilege not the control mode.
                setupControl.Enabled = AccessCheck.HasPrivilege(
                    m_WizardContext.SelectedReportDefinition.DataItem, "ModifyDefaultPrintSettings" ); 

                m_ValidationResult = ValidationResult.Ok;
                NotifyPageValidated();
            }
            // Print settings are null means Report Definition Selection not valid.
            else
            {
                // Clearing PrintSettings keeps the settings from an earlier valid template from
                // surviving a failed selection.
                m_WizardContext.PrintSettings = null;
                m_ValidationResult = ValidationResult.Failed;
                NotifyPageValidated();
            }

            // A null data source empties the grid when no definition exists.
            setupControl.DataSource = sheetSetups;
        }


        /// <summary>
        /// Only sequences and injection queries carry a preferred template. Any other parent yields
        /// null.
        /// </summary>
        private IReportDefinition GetPreferredReportDefinition()
        {
            if( m_WizardContext.Parent is ISequence parentSequence )
                return parentSequence.PreferredReportDefinition;

            if( m_WizardContext.Parent is IInjectionQueryDataItem parentInjectionQuery )
                return parentInjectionQuery.PreferredReportDefinition;

            return null;
        }
        
        private string GetPreferredChannel()
        {
            if( m_WizardContext.Parent is ISequence parentSequence )
                return parentSequence.GetResolvedPreferredChannel();

            if( m_WizardContext.Parent is IInjectionQueryDataItem parentInjectionQuery )
                return parentInjectionQuery.PreferredChannel;

            return null;
        }

        private void NotifyPageValidated()
        {
            if( PageValidated != null )
                PageValidated( this, new EventArgs() );
        }

        /// <summary>
        /// An empty selection falls back to the preferred channel, which is null when the parent is
        /// neither a sequence nor an injection query.
        /// </summary>
        private void OnChannelSelectionChanged( object sender, EventArgs e )
        {
            if( String.IsNullOrEmpty( reportDefinitionSelectionControl.SelectedChannel ) )
                m_WizardContext.Channel = GetPreferredChannel();
            else
                m_WizardContext.Channel = reportDefinitionSelectionControl.SelectedChannel;
        }

        /// <summary>
        /// When the control reports no selection, the parent's preferred template is used instead.
        /// The grid is then rebuilt from the new definition.
        /// </summary>
        private void OnReportDefinitionChanged( object sender, EventArgs e )
        {
            IReportDefinition reportTemplate = null;

            if( reportDefinitionSelectionControl.SelectedReportDefinition == null )
            {
                reportTemplate = GetPreferredReportDefinition();
            }
            else
            {
                reportTemplate = reportDefinitionSelectionControl.SelectedReportDefinition;
            }

            CreateReportDefinitionAndUpdateWizardContext( reportTemplate );

            InitializeSheetSetupGrid( m_WizardContext.Parent.Children.Injections );
        }
        #endregion
    }
}
