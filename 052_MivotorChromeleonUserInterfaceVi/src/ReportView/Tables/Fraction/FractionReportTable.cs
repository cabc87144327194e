using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Fraction
{
    /// <summary>
    /// The fraction report table.
    /// </summary>
    [CmDataContract(KnownTypes = "GetInternalKnownTypes")]
    internal class FractionReportTable : IntegrationReportTableBase, ILinkTarget, IChangeCommandTarget
    {
        #region Constants

        /// <summary>
        /// TableId for the <see cref="FractionReportTable"/>.
        /// </summary>
        public const string TableId = "fraction";

		/// <summary>
		/// Built lazily on first use and then shared by all instances.
		/// </summary>
		private static List<Type> s_KnownTypes;
        private readonly LinkTargetChangeCommandTargetHelper m_LinkTargetChangeCommandTargetHelper;

        #endregion Constants

        /// <summary>
        /// Creates a new instance of <see cref="FractionReportTable"/>.
        /// </summary>
        public FractionReportTable()
            : this(false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FractionReportTable"/> class.
        /// </summary>
        /// <param name="usedForComparisonTable">Used for comparison table.</param>
        private FractionReportTable(bool usedForComparisonTable)
            : base(usedForComparisonTable)
        {
            // Link setting commands go to this helper first; the table handles only those it turns
            // down.
            m_LinkTargetChangeCommandTargetHelper = new LinkTargetChangeCommandTargetHelper(this);
            // Helper status changes are forwarded through this handler for the life of the table.
            m_LinkTargetChangeCommandTargetHelper.StatusChanged += OnLinkSettingsChangeCommandTargetHelperStatusChanged;
        }

        /// <summary>
        /// Configures the report table with the default properties for a <see cref="FractionReportTable"/>
        /// by marking its properties as those of a fraction table.
        /// </summary>
        public void SetDefaultComponentTableProperties()
        {
            // Properties can be null here, in which case the table is not marked as a fraction
            // table.
            if (Properties != null)
            {
                Properties.IsFractionTable = true;
            }
        }

        /// <summary>
        /// Gets the table type
        /// </summary>
        protected override string TableType
        {
            get { return TableId; }
        }

        /// <summary>
        /// Indicates whether this table supports properties. For this table, this always returns true.
        /// </summary>
        public override bool HasEditableProperties
        {
            get { return true; }
        }

        /// <summary>
        /// Creates table properties for this report table.
        /// </summary>
        /// <param name="commandTarget">The command target for the properties</param>
        protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
        {
            var propertyPages = new PropertyWindowContent { ChangeCommandTarget = commandTarget };
            var commands = new IntegrationReportTableCommands(commandTarget, true);

            // Ribbon title
            propertyPages.SourceName = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.RIBBON_TAB_TITLE_FRACTION_TABLE;

            // Each page is built by a factory, so controls are only created when the page is
            // opened.
            propertyPages.Add(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.PAGE_NAME_FRACTION_TABLE_FILTER, () => new FractionReportTablePropertiesControl { ContextHelper = ContextHelper }, HelpTopicId.RepTab_Fraction_Filter);
            propertyPages.Add(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.PAGE_NAME_REPORT_COLUMN, () => new ColumnPropertiesPropertyPage { ViewModel = commands }, HelpTopicId.ReportPage_Column);
            propertyPages.Add(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.PAGE_NAME_HEADER_ROWS, () => new RowPropertiesPropertyPage { ChangeCommandTarget = commandTarget }, HelpTopicId.ReportPage_Rows);

            // The link settings page points to a different help topic in interactive mode than in
            // the report designer.
            var helpTopicId = InteractiveMode ?
               ChromatogramLinkSettingsControl.HelpTopicId_DataProcessing :
               ChromatogramLinkSettingsControl.HelpTopicId_ReportDesigner;

            propertyPages.Add(ChromatogramLinkSettingsControl.PageCaption, () => new ChromatogramLinkSettingsControl() { ChangeCommandTarget = commandTarget }, helpTopicId);

            return propertyPages;
        }

        internal override AdditionalHeaderRows GetAvailableAdditionalHeaderRows()
        {
            // Channel is the only extra header row offered for this table.
            return AdditionalHeaderRows.Channel;
        }

        /// <summary>
        /// Returns the name of this table, e.g. for the information field of the sample name column.
        /// </summary>
        protected override string ShortTableName
        {
            get { return Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.FractionTable_ShortName; }
        }

        /// <summary>
        /// Creates the report toolstrip for this table.
        /// </summary>
        protected override IReportTableRibbon CreateReportTableRibbon()
        {
            var commandTarget = new IntegrationReportTableCommands(this, true);
            var ribbon = new GenericReportTableRibbon(commandTarget);
            // The same accelerator is used in interactive and printer layout modes.
            ribbon.InteractiveAccelerator = "TR";
            ribbon.PrinterLayoutAccelerator = "TR";

            // Ribbon title
            ribbon.Title = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.RIBBON_TAB_TITLE_FRACTION_TABLE;

            var filterTools = new FilterFractionsRibbonToolStrip();
            filterTools.ContextHelper = ContextHelper;
            ribbon.Add(filterTools);
            ribbon.Add(new ColumnsRibbonToolStrip());
            ribbon.Add(new ColumnPropertiesRibbonToolStrip());
            ribbon.Add(new LinkOptionsRibbonToolStrip());

            return ribbon;
        }

        /// <summary>
        /// Returns whether data trending is supported on this table.
        /// </summary>
        /// <returns>A <see cref="SupportsDataTrendingResult"/> indicating that data trending is not supported.</returns>
        public override SupportsDataTrendingResult SupportsDataTrending()
        {
            return SupportsDataTrendingResult.NotSupportedGenerally;
        }

        /// <summary>Executes a command.</summary>
        /// <param name="command">The command to execute.</param>
        /// <exception cref="NotSupportedException">The command placed by this command target cannot be executed.</exception>
        /// <exception cref="InvalidCastException">The command is not known to be placed by this command target.</exception>
        public override void Execute(IChangeCommand command)
        {
            // Commands the helper runs are marked as modified and added to undo; all others go to
            // the base table.
            if (m_LinkTargetChangeCommandTargetHelper.Execute(command))
            {
                TagAsModifiedIfInInteractiveMode();

                // Registered with this table as target so undo and redo go back through Execute.
                Environment.UndoRedo.AddCommand(command, this);
            }
            else
            {
                base.Execute(command);
            }
        }

        /// <summary>
        /// Returns the status for the specified status identifier.
        /// This method must return a non-null value if the command target wants to override the status for the specified status identifier.
        /// If the command target "does not want" to do that, it must return null.
        /// </summary>
        /// <param name="statusId">Identifies the status that should be queried.</param>
        /// <param name="parameter">An optional parameter, depending on the status identifier.</param>
        /// <returns>
        /// The status for the specified status identifier, or null
        /// if the command target does not want to override the status.
        /// </returns>
        public override object QueryStatus(string statusId, object parameter)
        {
            // A non-null helper status overrides the base table; null means the helper leaves the
            // status to the base.
            var result = m_LinkTargetChangeCommandTargetHelper.QueryStatus(statusId, parameter);
            if (result != null)
            {
                return result;
            }

            return base.QueryStatus(statusId, parameter);
        }

        /// <summary>Returns whether this command target may execute the supplied command.</summary>
        /// <param name="command">The command to check.</param>
        /// <returns>Whether this command target may execute the supplied command.</returns>
        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            var mayExecuteResult = m_LinkTargetChangeCommandTargetHelper.MayExecute(command);
            // The helper's answer to a link command is final; the commands it does not know (Hide)
            // go to the base table.
            if (mayExecuteResult != MayExecuteResult.Hide)
            {
                return mayExecuteResult;
            }

            return base.MayExecute(command);
        }

        #region Override events from the Context Helper

        /// <summary>Called asynchroniously when other arbitrary data from the context helper, such as the key, changes.</summary>
        /// <param name="sender">The data object that raised the event.</param>
        /// <param name="e">An object that contains the event data.</param>
        protected override void OnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e)
        {
            base.OnOtherDataObjectChanged(sender, e);

            // Renders only when the changed data concerns this table's chromatogram links.
            if (ContextHelper.HasLinkingDataChanged(this, e))
            {
                ItemDependencies.HasSomethingChanged = true;
                Render();
            }
        }

        #endregion

        #region ILinkTarget

        /// <summary>
        /// Gets the <see cref="LinkSettingsCollection"/>.
        /// </summary>
        /// <value>The link settings.</value>
        public LinkSettingsCollection LinkSettingsCollection
        {
            get
            {
                // A new collection wraps the current link settings on every read.
                return new LinkSettingsCollection(Properties.ChromatogramLinkSettings);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the report table.
        /// </summary>
        public string Name
        {
            get
            {
                // Uses the sheet name once a renderer exists, otherwise the short table name.
                return Renderer == null ? ShortTableName : Renderer.Sheet.Name;
            }
        }

        #endregion

        #region CmSerialization

		private static IEnumerable<Type> GetInternalKnownTypes()
		{
			// Not locked, so two threads arriving first may each build the list; the contents are
			// the same either way.
			if (s_KnownTypes == null)
			{
				s_KnownTypes = new List<Type>();
				// The base data type must be known to the serializer so stored table data can be
				// read back.
				s_KnownTypes.Add(typeof(IntegrationReportTableData)); //base type
			}
			return s_KnownTypes;
		}
        #endregion
    }
}
