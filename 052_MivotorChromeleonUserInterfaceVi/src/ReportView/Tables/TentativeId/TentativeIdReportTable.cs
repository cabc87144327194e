/*
 * Defines the report table that lists tentatively identified peaks, built on the shared
 * integration table and also acting as a chromatogram link target. Link-related commands and
 * status queries go first to a helper built in the constructor, and anything the helper does not
 * handle falls through to the base table. The table supplies its own property pages, ribbon,
 * additional header rows and serialization known types. When other context data changes, it
 * re-renders only if the linking data changed.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Syncfusion.Windows.Forms.Grid;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.TentativeId
{
  [CmDataContract(KnownTypes = "GetInternalKnownTypes")]
  internal class TentativeIdReportTable : IntegrationReportTableBase, IChangeCommandTarget, ILinkTarget
  {
    #region static members

    public const string TableId = "tentativeId";
    #endregion

    #region private members

    /// <summary>
    /// Handles the chromatogram link commands and status for this table; it is created once per
    /// instance with this table as its owner.
    /// </summary>
    private readonly LinkTargetChangeCommandTargetHelper m_LinkTargetChangeCommandTargetHelper;

    #endregion

    #region construction

    public TentativeIdReportTable() : this(false)
    {
    }

    private TentativeIdReportTable(bool usedForComparisonTable)
      : base(usedForComparisonTable)
    {
      m_LinkTargetChangeCommandTargetHelper = new LinkTargetChangeCommandTargetHelper(this);
      // The helper raises StatusChanged when its link state changes, and the table's handler
      // reacts to it.
      m_LinkTargetChangeCommandTargetHelper.StatusChanged += OnLinkSettingsChangeCommandTargetHelperStatusChanged;
    }

    public void SetDefaultTentativeIdTableProperties()
    {
      // Does nothing while Properties is still null, so the tentative-peak default is only applied
      // once properties exist.
      if (Properties != null)
      {
        Properties.IncludeTentativePeaks = true;
      }
    }

    #endregion

    #region ReportTable

    protected override string TableType
    {
      get
      {
        return TableId;
      }
    }

    #region table properties

    public override bool HasEditableProperties
    {
      get
      {
        return true;
      }
    }

    protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
    {
      // Builds a window with three pages: column properties, header rows, and chromatogram link
      // settings. Each page is created lazily by its factory delegate.
      PropertyWindowContent content = new PropertyWindowContent
      {
        ChangeCommandTarget = commandTarget,
      };

      IntegrationReportTableCommands commands = new IntegrationReportTableCommands(commandTarget, true);
      // Makes the column page offer tentative peaks, matching the default set by
      // SetDefaultTentativeIdTableProperties.
      commands.IncludeTentativePeaks = true;
      content.SourceName = Resources.RIBBON_TAB_TITLE_TENTATIVE_ID_TABLE;
      content.Add(Resources.PAGE_NAME_REPORT_COLUMN, () => new ColumnPropertiesPropertyPage
      {
        ViewModel = commands
      }, HelpTopicId.PropDlg_ColumnStyle);
      content.Add(Resources.PAGE_NAME_HEADER_ROWS, () => (new RowPropertiesPropertyPage
      {
        ChangeCommandTarget = commandTarget
      }), HelpTopicId.PropDlg_RowsColumns);
      // The link settings page shares one caption in both modes, but its help topic depends on
      // whether the table runs interactively or in the report designer.
      HelpTopicId helpId = InteractiveMode
        ? ChromatogramLinkSettingsControl.HelpTopicId_DataProcessing
        : ChromatogramLinkSettingsControl.HelpTopicId_ReportDesigner;
      content.Add(ChromatogramLinkSettingsControl.PageCaption,
                  () => new ChromatogramLinkSettingsControl() { ChangeCommandTarget = commandTarget }, helpId);
      return content;
    }

    #endregion

    internal override AdditionalHeaderRows GetAvailableAdditionalHeaderRows()
    {
      // Channel is the only extra header row this table offers.
      return AdditionalHeaderRows.Channel;
    }

    protected override string ShortTableName
    {
      get
      {
        return Resources.SHORT_TABLE_NAME_TENTATIVE_ID_TABLE;
      }
    }

    protected override IReportTableRibbon CreateReportTableRibbon()
    {
      var commands = new IntegrationReportTableCommands(this, true);
      var ribbon = new GenericReportTableRibbon(commands);
      // Separate keyboard accelerators are set for interactive use and for printer layout.
      ribbon.InteractiveAccelerator = "TI";
      ribbon.PrinterLayoutAccelerator = "TT";
      ribbon.Title = Resources.RIBBON_TAB_TITLE_TENTATIVE_ID_TABLE;
      ribbon.Add(new ColumnsRibbonToolStrip());
      ribbon.Add(new ColumnPropertiesRibbonToolStrip());
      ribbon.Add(new LinkOptionsRibbonToolStrip());
      return ribbon;
    }

    #endregion

    #region trending / custom components

    public override SupportsDataTrendingResult SupportsDataTrending()
    {
      return SupportsDataTrendingResult.NotSupportedGenerally;
    }

    public override void Execute(IChangeCommand command)
    {
      // A true result means the helper recognised and applied a link command. Such a command is
      // tagged as modified in interactive mode, recorded for undo with this table as target, and
      // never reaches the base table.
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
      object result = m_LinkTargetChangeCommandTargetHelper.QueryStatus(statusId, parameter);
      // A null result means the helper has no status for this id, so the base table answers
      // instead.
      if (result != null)
      {
        return result;
      }
      return base.QueryStatus(statusId, parameter);
    }

    public override MayExecuteResult MayExecute(IChangeCommand command)
    {
      MayExecuteResult result = m_LinkTargetChangeCommandTargetHelper.MayExecute(command);
      // The helper's answer to a link command is final; the commands it does not know (Hide) go
      // to the base table.
      if (result != MayExecuteResult.Hide)
      {
        return result;
      }
      return base.MayExecute(command);
    }

    protected override void OnOtherDataObjectChanged(object sender, Frame.ContextData.OtherContextData.EventArgs e)
    {
      // The base handler runs first. An extra render is triggered only when ContextHelper reports
      // that linking data changed, after the dependencies are flagged as changed so the render
      // picks the change up.
      base.OnOtherDataObjectChanged(sender, e);
      if (ContextHelper.HasLinkingDataChanged(this, e))
      {
        ItemDependencies.HasSomethingChanged = true;
        Render();
      }
    }

    #endregion

    #region ILinkTarget

    public LinkSettingsCollection LinkSettingsCollection
    {
      get
      {
        // A new collection is built on every read, from the current
        // Properties.ChromatogramLinkSettings.
        return new LinkSettingsCollection(Properties.ChromatogramLinkSettings);
      }
    }

    #endregion

    public string Name
    {
      get
      {
        // Before a renderer exists there is no sheet, so the short table name stands in. After
        // that, the sheet's name is used.
        if (Renderer == null)
        {
          return ShortTableName;
        }
        return Renderer.Sheet.Name;
      }
    }

    #region KnownTypes

    /// <summary>
    /// Built lazily on the first call to GetInternalKnownTypes, which the CmDataContract attribute
    /// names. It holds IntegrationReportTableData.
    /// </summary>
    private static List<Type> s_KnownTypes = null;

    private static IEnumerable<Type> GetInternalKnownTypes()
    {
      if (s_KnownTypes == null)
      {
        s_KnownTypes = new List<Type>();
        s_KnownTypes.Add(typeof(IntegrationReportTableData));
      }
      return s_KnownTypes;
    }
    #endregion
  }
}
