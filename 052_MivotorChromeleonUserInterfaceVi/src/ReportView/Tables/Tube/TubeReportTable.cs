/*
 * Defines a report table of type "tube" on top of the integration table base, with its own
 * property pages, ribbon and chromatogram link settings. Commands, status queries and permission
 * checks go first to a link helper and reach the base class only when the helper does not handle
 * them. TubeReportTableCreator builds new tables: it sets the environment and guid, marks the
 * properties as a tube table and loads the default columns from initialization data.
 */
#region using Directives

using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using EventArgs = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData.OtherContextData.EventArgs;
using ReportViewProperties = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Tube
{
    [CmDataContract(KnownTypes="GetInternalKnownTypes")]
    internal class TubeReportTable : IntegrationReportTableBase, ILinkTarget, IChangeCommandTarget
    {
        /// <summary>
        /// Handles chromatogram-link commands. Its StatusChanged event is wired up in the
        /// constructor.
        /// </summary>
        private readonly LinkTargetChangeCommandTargetHelper m_LinkTargetChangeCommandTargetHelper;
        /// <summary>
        /// Created once, on first use, by GetInternalKnownTypes.
        /// </summary>
        private static List<Type> s_KnownTypes;

        #region constructors

        /// <summary>
        /// Creates a new TubeReportTable instance.
        /// </summary>
        public TubeReportTable() : this(false)
        {
        }

        /// <summary>
        /// Creates a new TubeReportTable instance.
        /// </summary>
        private TubeReportTable(bool usedForComparisonTable) : base(usedForComparisonTable)
        {
            m_LinkTargetChangeCommandTargetHelper = new LinkTargetChangeCommandTargetHelper(this);
            m_LinkTargetChangeCommandTargetHelper.StatusChanged += OnLinkSettingsChangeCommandTargetHelperStatusChanged;
        }
        #endregion

        /// <summary>
        /// new hides the base TableId. TableType and the creator's ObjectTypeID both return this
        /// value.
        /// </summary>
        public new const string TableId = "tube";

        public void SetDefaultComponentTableProperties()
        {
            // Called by the creator for every table it makes.
            Properties.IsTubeTable = true;
        }

        protected override string TableType
        {
            get { return TableId; }
        }

        public override bool HasEditableProperties
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Adds four property pages in the order shown. The filter page is given as a control type,
        /// while the others are passed as factory lambdas. The column page's view model is built
        /// from commandTarget, not from this table.
        /// </summary>
        protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
        {
            var propertyWindowContent = new PropertyWindowContent
            {
                ChangeCommandTarget = commandTarget,
            };

            var tableCommands = new Integration.IntegrationReportTableCommands(commandTarget, true);

            propertyWindowContent.SourceName = ReportViewProperties.Resources.RIBBON_TAB_TITLE_TUBE_TABLE;
            propertyWindowContent.Add(ReportViewProperties.Resources.PAGE_NAME_TUBE_TABLE_FILTER, typeof(TubeReportTablePropertiesControl), HelpTopicId.RepTab_Tube_Filter);
            propertyWindowContent.Add(ReportViewProperties.Resources.PAGE_NAME_REPORT_COLUMN, () => new ColumnPropertiesPropertyPage { ViewModel = tableCommands }, HelpTopicId.ColumnProperties);
            propertyWindowContent.Add(ReportViewProperties.Resources.PAGE_NAME_HEADER_ROWS, () => new RowPropertiesPropertyPage { ChangeCommandTarget = commandTarget }, HelpTopicId.RowProperties);

            // The link page's help topic depends on InteractiveMode at the moment the pages are
            // built.
            var topicId = InteractiveMode ? ChromatogramLinkSettingsControl.HelpTopicId_DataProcessing : ChromatogramLinkSettingsControl.HelpTopicId_ReportDesigner;
            propertyWindowContent.Add(ChromatogramLinkSettingsControl.PageCaption, () => new ChromatogramLinkSettingsControl() { ChangeCommandTarget = commandTarget }, topicId);

            return propertyWindowContent;
        }

        internal override AdditionalHeaderRows GetAvailableAdditionalHeaderRows()
        {
            return AdditionalHeaderRows.Channel;
        }

        protected override string ShortTableName
        {
            get { return ReportViewProperties.Resources.TubeTable_ShortName; }
        }

        protected override IReportTableRibbon CreateReportTableRibbon()
        {
            // Unlike the property pages, the ribbon's commands target this table directly.
            var tableCommands = new IntegrationReportTableCommands(this, true);

            // The same accelerator is used in both interactive and printer-layout mode.
            var ribbon = new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls.GenericReportTableRibbon(tableCommands)
            {
                InteractiveAccelerator = "TR",
                PrinterLayoutAccelerator = "TR",
                Title = ReportViewProperties.Resources.RIBBON_TAB_TITLE_TUBE_TABLE
            };

            ribbon.Add(new FilterTubesRibbonToolStrip());
            ribbon.Add(new ColumnsRibbonToolStrip());
            ribbon.Add(new ColumnPropertiesRibbonToolStrip());
            ribbon.Add(new LinkOptionsRibbonToolStrip());

            return ribbon;
        }

        public override SupportsDataTrendingResult SupportsDataTrending()
        {
            return SupportsDataTrendingResult.NotSupportedGenerally;
        }

        public override void Execute(IChangeCommand command)
        {
            // When the helper handles a command, it is tagged as modified and added to undo/redo
            // here, and the base class never sees it.
            if (m_LinkTargetChangeCommandTargetHelper.Execute(command))
            {
                TagAsModifiedIfInInteractiveMode();
                Environment.UndoRedo.AddCommand(command, this);
                return;
            }

            base.Execute(command);
        }

        public override object QueryStatus(string statusId, object parameter)
        {
            object helperResult = m_LinkTargetChangeCommandTargetHelper.QueryStatus(statusId, parameter);
            // A non-null answer from the helper wins; null passes the query on to the base.
            if (helperResult != null)
            {
                return helperResult;
            }

            return base.QueryStatus(statusId, parameter);
        }

        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            MayExecuteResult helperResult = m_LinkTargetChangeCommandTargetHelper.MayExecute(command);
            // Hide from the helper means the decision falls to the base class.
            if (helperResult != MayExecuteResult.Hide)
            {
                return helperResult;
            }

            return base.MayExecute(command);
        }

        protected override void OnOtherDataObjectChanged(object sender, EventArgs e)
        {
            base.OnOtherDataObjectChanged(sender, e);

            // Only changes to linking data mark the dependencies as changed and re-render the
            // table; other changes get just the base handling.
            if (ContextHelper.HasLinkingDataChanged(this, e))
            {
                ItemDependencies.HasSomethingChanged = true;
                Render();
            }
        }

        public LinkSettingsCollection LinkSettingsCollection
        {
            get
            {
                // A new collection holding the single chromatogram link setting is built on every
                // read.
                return new LinkSettingsCollection(new ILinkSettings[]
                {
                    Properties.ChromatogramLinkSettings
                });
            }
        }

        /// <summary>
        /// Gets the name of the table. It is the name of the sheet.
        /// </summary>
        public string Name
        {
            get
            {
                // Without a renderer, the short resource name stands in for the sheet name.
                if (Renderer == null)
                {
                    return ShortTableName;
                }

                return Renderer.Sheet.Name;
            }
        }

        /// <summary>
        /// This method is needed for serialization.
        /// </summary>
        /// <returns>Known types, for serializer.</returns>
        private static IEnumerable<Type> GetInternalKnownTypes()
        {
            // Referenced by name from the CmDataContract KnownTypes attribute. The list is created
            // on the first call and reused afterwards.
            if (s_KnownTypes == null)
            {
                s_KnownTypes = new List<Type>();
                s_KnownTypes.Add(typeof(IntegrationReportTableData));
            }
            
            return s_KnownTypes;
        }
    }

    
    /// <summary>
    /// This class creates a new instance of the TubeReportTable class.
    /// </summary>
    public class TubeReportTableCreator : IReportTableCreator, IObjectWithTypeId
    {
        #region IReportTableCreator Members

        public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
        {
            // Identical to CreateDefaultTable, so every table made through this creator gets
            // default properties and columns.
            return CreateDefaultTable(environment, guid);
        }

        public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
        {
            var table = new TubeReportTable();
            table.Environment = environment;
            table.TableGuid = guid;
            table.SetDefaultComponentTableProperties();
            // Columns are set last, after the environment, guid and tube flag. They come from the
            // "TubeTable/DefaultTableColumns" initialization data, read with a context that wraps
            // the new table.
            ReportTableInitializationData.SetColumnsFromInitializationData(table, "TubeTable/DefaultTableColumns", new IntegrationReportTableContext(table), "tube.trayPosition");

            return table;
        }

        string IObjectWithTypeId.ObjectTypeID
        {
            get
            {
                return TubeReportTable.TableId;
            }
        }
        #endregion
    }
}
