/*
 * Provides a ribbon tab, hosted in a UserControl, for editing the report formula of the selected
 * sheet cell, fixing its channel and component, and setting the cell's alignment, font style,
 * indent and decimals. Two command targets drive it. The report formula target supplies the
 * current formula and the fixed channel and component, and receives formula, channel and component
 * commands. The cell format target answers sheet and selection queries and receives formatting
 * commands. Their StatusChanged events, and the environment's channel and sample events, run
 * Update methods that reload the controls and the m_Backup fields; user actions build
 * ChangeCommand objects whose old value comes from those backups, executed only when MayExecute
 * returns OK. Initialize must run before ReportFormulaChangeCommandTarget is set, because the
 * update paths use the cell format target without a null check.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
  using Mivotor.Common.Controls;
  using Mivotor.Common.Controls.SpreadsheetControl;
  using Mivotor.Common.LogicUtil.Commands;
  using Mivotor.Common.ReportFormula;
  using Mivotor.Chromeleon.Data;
  using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
  using Syncfusion.Windows.Forms.Tools.XPMenus;
  using Syncfusion.Windows.Forms.Tools;

  /// <summary>
  /// This tab contains controls to manipulate report formulas
  /// </summary>
  public class ReportFormulaTab : UserControl
  {
    #region private data members

    /// <summary>
    /// Supplies the context whose channel and sample events are subscribed in the constructor, plus
    /// the frame controls and active category used for accelerator keys.
    /// </summary>
    private IDataPresentationEnvironment m_Environment;
    /// <summary>
    /// Target for formula, channel and component commands; also queried for "CurrentFormula",
    /// "FixedChannel" and "FixedComponent". When it is null, the formula and channel groups are
    /// disabled.
    /// </summary>
    private IChangeCommandTarget m_ReportFormulaChangeCommandTarget;
    /// <summary>
    /// Target for all cell formatting commands and for queries about the current sheet, selection,
    /// report context and number format. It is assigned only by Initialize.
    /// </summary>
    private IChangeCommandTarget m_CellFormatCommandTarget;

    /// <summary>
    /// Built lazily by RibbonTabItems and then reused, so every caller gets the same single tab
    /// item.
    /// </summary>
    private IList<ToolStripTabItem> m_ReportFormulaTabList;
    private ISheetDialogs m_SheetDialogs;
    /// <summary>
    /// These backups hold the values last loaded into the controls. They become the old values of
    /// undoable commands, so a command can restore what was shown before the user edited it.
    /// </summary>
    private string m_BackupLocalizedFormula;
    private string m_BackupChannel;
    private Font m_BackupFont;
    private string m_BackupComponent;
    private string m_BackupInvariantNumberFormat;

    /// <summary>
    /// Set to false while code rewrites combo box text or items, so OnSelectedIndexChanged does not
    /// treat those programmatic changes as user edits and save them.
    /// </summary>
    private bool m_FireComboboxSelectionEvent = true;

    /// <summary>
    /// Cached by GetCustomFormulaSource after the first lookup that returns a non-null source.
    /// </summary>
    private ICustomFormulaSource m_CustomFormulaSource;

    #endregion

    #region constructor/destructor

    /// <summary>
    /// Initializes a new instance of the ReportFormulaTab class.
    /// </summary>
    /// <param name="environment">an implementation of IDataPresentationEnvironment</param>
    public ReportFormulaTab(IDataPresentationEnvironment environment)
      : this()
    {
      // The public constructor first chains to the private one, so InitializeComponent has created
      // every control before events are wired and accelerators are set here.
      m_Environment = environment;
      m_Environment.Context.OnChannelChanged += OnChannelChanged;
      m_Environment.Context.OnSampleChanged += OnSampleChanged;

      // Needs RibbonTabItems, which builds the tab item on first access, so it has to come after
      // InitializeComponent.
      InitAcceleratorKeys();
      // Connects the context menu's properties entry to the same handler as the formula editor
      // button.
      barItemProperties.Click += OnEditingFormulaButtonClick;
    }

    /// <summary>
    /// Initializes a new instance of the ReportFormulaTab class.
    /// </summary>
    private ReportFormulaTab()
      : base()
    {
      InitializeComponent();
    }

    #endregion

    #region properties

    /// <summary>
    /// Set the command target to notify about formula edit commands.
    /// </summary>
    public IChangeCommandTarget ReportFormulaChangeCommandTarget
    {
      get { return m_ReportFormulaChangeCommandTarget; }
      set
      {
        // Detach from the previous target first, so replacing the target does not leave a second
        // handler firing on the old one.
        if (m_ReportFormulaChangeCommandTarget != null)
          m_ReportFormulaChangeCommandTarget.StatusChanged -= OnReportFormulaCommandTargetStatusChanged;
        m_ReportFormulaChangeCommandTarget = value;
        if (m_ReportFormulaChangeCommandTarget != null)
          m_ReportFormulaChangeCommandTarget.StatusChanged += OnReportFormulaCommandTargetStatusChanged;
        // Reloads every ribbon group from the new target. With a non-null target this reaches
        // m_CellFormatCommandTarget, so Initialize must already have run.
        UpdateRibbonControls();
      }
    }

    /// <summary>
    /// Get ribbon tab items.
    /// </summary>
    public IList<ToolStripTabItem> RibbonTabItems
    {
      get
      {
        // The list is created once. Later calls return the same instance with its single item at
        // index 0, which InitAcceleratorKeys relies on.
        if (m_ReportFormulaTabList == null)
        {
          // Replace the panel in ToolStripTabItem with the panel containing report formula controls
          m_ReportFormulaTabList = new List<ToolStripTabItem>();
          ToolStripTabItem ritem = new ToolStripTabItem();
          ritem.Panel = m_RibbonMergeContainer;
          ritem.Text = m_RibbonMergeContainer.Text;
          // Only the left and right padding change, to 50 and 25; the top and bottom padding keep
          // the values of the new item.
          ritem.Padding = new Padding(50, ritem.Padding.Top, 25, ritem.Padding.Bottom);

          // Create and Add the item,for display in the tabs on the main form.
          ritem.FixTabItemAssignment();
          m_ReportFormulaTabList.Add(ritem); // position 0, before other items
        }

        return m_ReportFormulaTabList;
      }
    }

    /// <summary>
    /// Get the collection of items used by the context menu.
    /// </summary>
    public BarItems ContextMenuItems
    {
      get
      {
        // The popup menu's parent item holds barItemProperties, whose Click opens the formula
        // property dialog.
        return popupMenu.ParentBarItem.Items;
      }
    }

    /// <summary>
    /// Get or set the formula in plain text format including references to display names.
    /// </summary>
    private string LocalizedFormula
    {
      // Reads the edit field directly, so it returns whatever the user has typed, not the backup.
      get { return m_FormulaEditField.Formula; }
      set
      {
        m_FormulaEditField.Formula = value;
        // Recording the backup here means every programmatic load of a formula becomes the old
        // value for the next formula command.
        m_BackupLocalizedFormula = value;
      }
    }

    /// <summary>
    /// Get or set the formula- with its channel and component symbolically replaced to produce a result.
    /// </summary>
    private string InvariantFormula
    {
      // Converts in both directions through FormulaLocalizer. The setter goes through
      // LocalizedFormula, so the backup is updated as well.
      get { return FormulaLocalizer.GetInvariantFormula(LocalizedFormula); }
      set { LocalizedFormula = FormulaLocalizer.GetLocalizedFormula(value); }
    }

    /// <summary>
    /// Get or set the invariant channel name.
    /// "SelectedChannel" resource translates to null
    /// </summary>
    private string Channel
    {
      get
      {
        // The placeholder entry means no fixed channel and is reported as null, not translated as
        // a channel name.
        if (m_ChannelSelection.Text == Resources.SelectedChannel)
        {
          return null;
        }

        // The combo box shows localized names, so the text is converted back to the invariant name
        // that commands carry.
        return Utilities.ChannelHelper.TryGetChannelInvariantName(m_ChannelSelection.Text);
      }
      set
      {
        // Turned off so the Text assignments below do not trigger a save through
        // OnSelectedIndexChanged.
        m_FireComboboxSelectionEvent = false;

        // Null and empty strings both show the placeholder. The backup keeps the value exactly as
        // given, so it may be either null or "".
        if (string.IsNullOrEmpty(value))
        {
          m_ChannelSelection.Text = Resources.SelectedChannel;
        }
        else
        {
          m_ChannelSelection.Text = Utilities.ChannelHelper.TryGetChannelLocalizedName(value);
        }

        m_FireComboboxSelectionEvent = true;

        // Also becomes the old value for CreateChannelCommand and the fixed channel used by
        // CreateFormulaCommand.
        m_BackupChannel = value;
        // The component list depends on the selected channel, so it is rebuilt whenever the
        // channel is set.
        UpdateComponentControls();
      }
    }

    /// <summary>
    /// Works like Channel, with the SelectedComponent placeholder meaning null, except that the
    /// combo text is used as it is, with no localized-to-invariant conversion.
    /// </summary>
    private string Component
    {
      get
      {
        if (m_ComponentSelection.Text == Resources.SelectedComponent)
        {
          return null;
        }

        return m_ComponentSelection.Text;
      }
      set
      {
        m_FireComboboxSelectionEvent = false;
        if (string.IsNullOrEmpty(value))
        {
          m_ComponentSelection.Text = Resources.SelectedComponent;
        }
        else
        {
          m_ComponentSelection.Text = value;
        }
        m_FireComboboxSelectionEvent = true;
        m_BackupComponent = value;
      }
    }

    /// <summary>
    /// Set cell horizontal alignment.
    /// </summary>
    private CellHorizontalAlign HorizontalAlignment
    {
      // Clears all three buttons and then checks at most one. Undefined, or any other value,
      // leaves them all unchecked.
      set
      {
        m_BtAlignLeft.Checked = false;
        m_BtAlignCenter.Checked = false;
        m_BtAlignRight.Checked = false;

        if (value == CellHorizontalAlign.Left) m_BtAlignLeft.Checked = true;
        else if (value == CellHorizontalAlign.Center) m_BtAlignCenter.Checked = true;
        else if (value == CellHorizontalAlign.Right) m_BtAlignRight.Checked = true;
      }
    }

    /// <summary>
    /// Get or set the current number format for the formula.
    /// Format is language and culture invariant.
    /// </summary>
    private string InvariantNumberFormat
    {
      // Only a backing field. UpdateEditingFormulaControls refreshes it from the cell format
      // target, and it is the old number format in formula and number format commands.
      get { return m_BackupInvariantNumberFormat; }
      set { m_BackupInvariantNumberFormat = value; }
    }

    /// <summary>
    /// Set cell font.
    /// </summary>
    private Font CellFont
    {
      set
      {
        // Stored as the base for OnFontStyleButtonClick, which keeps this font's family and size
        // and changes only its style. The value must not be null, since its Style is read below.
        m_BackupFont = value;

        m_BtFontBold.Checked = false;
        m_BtFontItalic.Checked = false;
        m_BtFontUnderline.Checked = false;

        // Each style flag is tested independently. For example, a Bold|Underline font checks Bold
        // and Underline and leaves Italic unchecked.
        if ((value.Style & FontStyle.Bold) == FontStyle.Bold) m_BtFontBold.Checked = true;
        if ((value.Style & FontStyle.Italic) == FontStyle.Italic) m_BtFontItalic.Checked = true;
        if ((value.Style & FontStyle.Underline) == FontStyle.Underline) m_BtFontUnderline.Checked = true;
      }
    }

    /// <summary>
    /// Get the currently selected cell range.
    /// </summary>
    private CellRange CurrentCellSelection
    {
      // These query properties use "as", so a missing or differently typed status gives null
      // instead of an exception.
      get { return m_CellFormatCommandTarget.QueryStatus("SheetCurrentSelection") as CellRange; }
    }

    /// <summary>
    /// Get the current ReportDefinition sheet.
    /// </summary>
    private ISheetDescription CurrentSheet
    {
      get { return m_CellFormatCommandTarget.QueryStatus("ReportDefinitionCurrentSheet") as ISheetDescription; }
    }

    /// <summary>
    /// Get the font attributes of the currently selected cell range.
    /// </summary>
    private CellRangeAttributes CellRangeAttributes
    {
      get { return m_CellFormatCommandTarget.QueryStatus("FormatSelectedFontAttributes") as CellRangeAttributes; }
    }

    /// <summary>
    /// Get the cell range number format.
    /// </summary>
    private SavedCellFormats CellRangeNumberFormats
    {
      get { return m_CellFormatCommandTarget.QueryStatus("FormatSelectedNumberFormat") as SavedCellFormats; }
    }

    /// <summary>
    /// Get the cell range alignment.
    /// </summary>
    private SavedCellAlignments CellRangeAlignments
    {
      get { return m_CellFormatCommandTarget.QueryStatus("FormatSelectedCellAlignment") as SavedCellAlignments; }
    }
    #endregion

    #region methods

    /// <summary>
    /// This method is used to set up the controls.
    /// </summary>
    /// <param name="cellFormatCommandTarget">The command target to notify about formatting commands.</param>
    /// <param name="sheetDialogs">used to show dialogs like CellFormat</param>
    public void Initialize(IChangeCommandTarget cellFormatCommandTarget, ISheetDialogs sheetDialogs)
    {
      // Unsubscribing first prevents duplicate handlers when Initialize is called again. The new
      // target is dereferenced directly, so it must not be null.
      if (m_CellFormatCommandTarget != null)
        m_CellFormatCommandTarget.StatusChanged -= OnCommandTargetStatusChanged;

      m_CellFormatCommandTarget = cellFormatCommandTarget;
      m_CellFormatCommandTarget.StatusChanged += OnCommandTargetStatusChanged;

      m_SheetDialogs = sheetDialogs;      
    }

    /// <summary>
    /// Initialize channel list based on current context.
    /// </summary>
    /// <param name="reportContext">The current report context.</param>
    private void InitializeChannelList(IReportObject reportContext)
    {
      // Prevents the Clear and Add calls below from firing selection saves.
      m_FireComboboxSelectionEvent = false;

      m_ChannelSelection.Items.Clear();
      // <Selected Channel> is used for default component- which uses the scope, we will fix it to the sample's channel,
      // and try to get the component from there.
      m_ChannelSelection.Items.Add(Resources.SelectedChannel);

      string[] availableChannels = System.Linq.Enumerable.ToArray(Utilities.ChannelHelper.GetAvailableInvariantChannelNames(m_Environment));
      foreach (string channel in availableChannels)
      {
        // Channels are listed by localized name; the Channel getter maps the chosen name back to
        // its invariant form.
        m_ChannelSelection.ComboBox.Items.Add(Utilities.ChannelHelper.TryGetChannelLocalizedName(channel));
      }

      m_FireComboboxSelectionEvent = true;
      // Rebuilding the channel items can change what the component list should contain, so the
      // component controls are refreshed too.
      UpdateComponentControls();
    }

    /// <summary>
    /// Initialize component list based on currently selected channel.
    /// </summary>
    /// <param name="reportContext">The current report context.</param>
    private void InitializeComponentList(IReportObject reportContext)
    {
      m_FireComboboxSelectionEvent = false;

      m_ComponentSelection.Items.Clear();
      m_ComponentSelection.Items.Add(Resources.SelectedComponent);

      // With no report context, only the placeholder remains in the list.
      if (reportContext != null)
      {
        // Results Reference / no channel selected (selected to current channel) : m_ComponentSelection GetLcTerm() uses the active channel, AddComponent only adds when the component has an amount result, peakheight....
        if (String.Equals(m_ChannelSelection.Text, Resources.SelectedChannel, StringComparison.OrdinalIgnoreCase))
        {
          // With the placeholder selected, components are gathered without a channel argument,
          // from the active channel.
          ParameterEditorControlUtilities.AddComponentNames(reportContext, m_ComponentSelection.ComboBox);
        }
        else
        {
          // MS_Quantitation channel is virtual and is not a dsr channel in this case- pass in MS_Quantitation instead
          string ms_Channel = (String.Equals(m_ChannelSelection.Text, Chromeleon.Data.ProcessingMethod.MsQuanChannelDisplayName,
                          StringComparison.OrdinalIgnoreCase))
              ? "MS_Quantitation"
              : m_ChannelSelection.Text;

          ParameterEditorControlUtilities.AddComponentNames(reportContext, ms_Channel, m_ComponentSelection.ComboBox);
        }
      }

      // Restored only after the list is complete, so selection changes made while filling it are
      // ignored.
      m_FireComboboxSelectionEvent = true;

    }

    /// <summary>
    /// Show the property dialog.
    /// </summary>
    public void ShowReportFormulaPropertyDialog()
    {
      // The "not used" strings are only the undo and redo texts of a command that triggers the
      // dialog rather than recording an edit.
      var command = new ChangeCommand<bool>("ShowPropertyPage", "ShowPropertyPage", "not used", "not used", true, false);
      // Calls the property without a null check, so the formula target must be set.
      // OnEditingFormulaButtonClick checks this before calling.
      ReportFormulaChangeCommandTarget.TryExecuteCommand(command);
    }

    private void UpdateReportFormulaPropertyDialog()
    {
      // Without a formula target there is no property page to refresh, so this is a no-op.
      if (m_ReportFormulaChangeCommandTarget == null)
        return;
      var command = new ChangeCommand<bool>("UpdatePropertyPage", "UpdatePropertyPage", "not used", "not used", true, false);
      m_ReportFormulaChangeCommandTarget.TryExecuteCommand(command);
    }

    private void InitAcceleratorKeys()
    {
      // Any missing piece of the environment means no frame accelerator to register with, so the
      // method quietly does nothing.
      if (m_Environment == null || m_Environment.FrameControls == null || m_Environment.ActiveCategory == null)
      {
        return;
      }

      SuperAccelerator keyAccelerator = m_Environment.FrameControls.GetKeyAccelerator(m_Environment.ActiveCategory.ObjectTypeID);
      if (keyAccelerator == null)
      {
        return;
      }

      // Registers the tab itself, then copies each control's key from the designer's local
      // superAccelerator into the frame's accelerator for the active category.
      keyAccelerator.SetAccelerator(RibbonTabItems[0], "TF");
      keyAccelerator.SetAccelerator(m_BtFormulaEditor, superAccelerator.GetAccelerator(m_BtFormulaEditor));
      keyAccelerator.SetAccelerator(m_FormulaEditField, superAccelerator.GetAccelerator(m_FormulaEditField));
      keyAccelerator.SetAccelerator(m_ChannelSelection, superAccelerator.GetAccelerator(m_ChannelSelection));
      keyAccelerator.SetAccelerator(m_ComponentSelection, superAccelerator.GetAccelerator(m_ComponentSelection));
      keyAccelerator.SetAccelerator(m_BtAlignLeft, superAccelerator.GetAccelerator(m_BtAlignLeft));
      keyAccelerator.SetAccelerator(m_BtAlignCenter, superAccelerator.GetAccelerator(m_BtAlignCenter));
      keyAccelerator.SetAccelerator(m_BtAlignRight, superAccelerator.GetAccelerator(m_BtAlignRight));
      keyAccelerator.SetAccelerator(m_BtFontBold, superAccelerator.GetAccelerator(m_BtFontBold));
      keyAccelerator.SetAccelerator(m_BtFontItalic, superAccelerator.GetAccelerator(m_BtFontItalic));
      keyAccelerator.SetAccelerator(m_BtFontUnderline, superAccelerator.GetAccelerator(m_BtFontUnderline));
      keyAccelerator.SetAccelerator(m_BtDecreaseDecimals, superAccelerator.GetAccelerator(m_BtDecreaseDecimals));
      keyAccelerator.SetAccelerator(m_BtIncreaseDecimals, superAccelerator.GetAccelerator(m_BtIncreaseDecimals));
      keyAccelerator.SetAccelerator(m_BtDecreaseIndent, superAccelerator.GetAccelerator(m_BtDecreaseIndent));
      keyAccelerator.SetAccelerator(m_BtIncreaseIndent, superAccelerator.GetAccelerator(m_BtIncreaseIndent));
     }

    /// <summary>
    /// Save the changed formula.
    /// </summary>
    private void SaveChangedFormula()
    {
      if (m_ReportFormulaChangeCommandTarget != null)
      {
        // The stored formula is in invariant form, so the edit text is converted before comparing.
        // A command is sent only when there is no current formula or the text differs.
        ReportFormula reportFormula = m_ReportFormulaChangeCommandTarget.QueryStatus("CurrentFormula") as ReportFormula;
        string invariantFormula = FormulaLocalizer.GetInvariantFormula(m_FormulaEditField.Formula);
        if ((reportFormula == null) || (reportFormula.Formula != invariantFormula))
        {
          // The number format is read fresh from the cell format target, while channel and
          // component come from the backups, so editing the formula leaves them unchanged.
          string numberFormat = m_CellFormatCommandTarget.QueryStatus("FormatNumberFormat") as string;
          IChangeCommand changeCommand = CreateFormulaCommand(invariantFormula, numberFormat, m_BackupChannel, m_BackupComponent, Resources.EditFormulaCommandName);
          MayExecuteResult result = m_ReportFormulaChangeCommandTarget.MayExecute(changeCommand);
          if (result == MayExecuteResult.OK)
            m_ReportFormulaChangeCommandTarget.Execute(changeCommand);
        }
      }
    }

    private void SaveChangedFixedChannel()
    {
      if (m_ReportFormulaChangeCommandTarget != null)
      {
        // The property builds a new command each time, with the combo box's current channel as the
        // new value and m_BackupChannel as the old one.
        IChangeCommand changeCommand = CreateChannelCommand;
        MayExecuteResult result = m_ReportFormulaChangeCommandTarget.MayExecute(changeCommand);
        if (result == MayExecuteResult.OK)
          m_ReportFormulaChangeCommandTarget.Execute(changeCommand);
      }
    }

    private void SaveChangedFixedComponent()
    {
      if (m_ReportFormulaChangeCommandTarget != null)
      {
        // Same pattern as SaveChangedFixedChannel, using the component combo box and
        // m_BackupComponent.
        IChangeCommand changeCommand = CreateComponentCommand;
        MayExecuteResult result = m_ReportFormulaChangeCommandTarget.MayExecute(changeCommand);
        if (result == MayExecuteResult.OK)
          m_ReportFormulaChangeCommandTarget.Execute(changeCommand);
      }
    }

    /// <summary>
    /// Save the changed number format.
    /// </summary>
    /// <param name="newFormat">the new number format</param>
    private void SaveChangedNumberFormat(string newFormat)
    {
      if (m_CellFormatCommandTarget != null)
      {
        // The new format is paired with m_BackupInvariantNumberFormat as the value that undo
        // restores.
        IChangeCommand changeCommand = new ChangeCommand<string>(
          "FormatNumberFormat", "FormatNumberFormat",
          "Edit Format", "Edit Format",
          newFormat, m_BackupInvariantNumberFormat);
        MayExecuteResult result = m_CellFormatCommandTarget.MayExecute(changeCommand);
        if (result == MayExecuteResult.OK)
          m_CellFormatCommandTarget.Execute(changeCommand);
      }
    }

    /// <summary>
    /// Show the cell format dialog.
    /// </summary>
    private void ShowCellFormatDialog()
    {
      // Both the sheet and the selection are captured once, so the before and after snapshots
      // describe the same cells.
      ISheetDescription sheetDescription = CurrentSheet;
      CellRange cellRange = CurrentCellSelection;

      // Takes a snapshot before the dialog opens. Together with the snapshot after it, this lets
      // one undoable command cover every change the dialog makes.
      CellRangeContent oldCellContents = sheetDescription.Renderer.CellRenderer.SaveCellContents(cellRange,
        ContentOption.NumberFormat | ContentOption.Border | ContentOption.IndentLevel | ContentOption.CellAlignment | ContentOption.CellMeasurement,
        false);

      // A false result, such as a cancelled dialog, leaves the cells unchanged and records no
      // command.
      if (m_SheetDialogs.ShowCellFormatDialog(FormatCellsDialogPages.Font | FormatCellsDialogPages.NumberFormat | FormatCellsDialogPages.Alignment | FormatCellsDialogPages.Border | FormatCellsDialogPages.Misc,
        FormatCellsDialogPages.NumberFormat))
      {
        // Uses the same content options as the first snapshot, so the old and new contents cover
        // the same aspects of the cells.
        CellRangeContent newCellContents = sheetDescription.Renderer.CellRenderer.SaveCellContents(cellRange,
          ContentOption.NumberFormat | ContentOption.Border | ContentOption.IndentLevel | ContentOption.CellAlignment | ContentOption.CellMeasurement,
          false);

        IChangeCommand changeCommand = CreateChangeCellFormatCommand(newCellContents, oldCellContents);
        var result = m_CellFormatCommandTarget.MayExecute(changeCommand);
        if (result == MayExecuteResult.OK)
          m_CellFormatCommandTarget.Execute(changeCommand);
      }
    }

    /// <summary>
    /// Determines the number of rows which overlay report tables in the specified cell range.
    /// </summary>
    /// <param name="range">The range to check.</param>
    /// <returns>Number of overlying rows.</returns>
    private int? GetNumberOfOverlyingReportTableRows(CellRange range)
    {
      // With no selection there is nothing to count, so the result is null.
      if (range == null)
        return null;
      // An unboxing cast: a null status gives null, and a boxed int gives its value.
      return (int?)m_CellFormatCommandTarget.QueryStatus("SheetNumberOfOverlyingReportTableRows", range);
    }

    /// <summary>
    /// Retrieve the current report context.
    /// </summary>
    /// <returns>The current report context.</returns>
    private IReportObject GetCurrentReportContext()
    {
      // Null before Initialize has run, so callers such as InitializeComponentList get no context
      // rather than an exception.
      if (m_CellFormatCommandTarget == null)
        return null;

      return m_CellFormatCommandTarget.QueryStatus("ReportDefinitionCurrentReportContext") as IReportObject;
    }

    /// <summary>
    /// Retrieve the custom formula source.
    /// </summary>
    /// <returns>The current custom formula source.</returns>
    private ICustomFormulaSource GetCustomFormulaSource()
    {
      // A null lookup result is not cached, so the lookup is retried on the next call.
      // m_Environment must be set at that point.
      if(m_CustomFormulaSource == null)
      {
        DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(m_Environment.Context);
        m_CustomFormulaSource = contextHelper.CurrentReportDefinition as ICustomFormulaSource;
      }
      return m_CustomFormulaSource;
    }

    #region Update GUI methods
    /// <summary>
    /// Update the ribbon controls.
    /// </summary>
    private void UpdateRibbonControls()
    {
      // Reloads the formula, the channel and component, and the format groups, in that order.
      UpdateEditingFormulaControls();
      UpdateChannelControls();
      UpdateFormatControls();
    }

    private void UpdateFormatControls()
    {
      UpdateCurrentState_HorizontalAlignment();
      UpdateCurrentState_Font();
    }

    private void UpdateEditingFormulaControls()
    {
      // Without a formula target the whole editing group is disabled, and the edit field keeps its
      // old text.
      if (m_ReportFormulaChangeCommandTarget == null)
      {
        m_EditingFormulaGroup.Enabled = false;
        return;
      }

      ReportFormula formula = m_ReportFormulaChangeCommandTarget.QueryStatus("CurrentFormula") as ReportFormula;
      // When there is no current formula, the group's enabled state and the field text are left as
      // they were.
      if (formula != null)
      {
        // Assigning through LocalizedFormula also refreshes m_BackupLocalizedFormula, the old
        // value for the next formula command.
        LocalizedFormula = FormulaLocalizer.GetLocalizedFormula(formula.Formula);
        m_EditingFormulaGroup.Enabled = true;
        m_FormulaEditField.Context = GetCurrentReportContext();
      }
      
      if(m_Environment != null)
      {
        //Pass in optional custom formulas, if available.
        DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(m_Environment.Context); 
        m_FormulaEditField.CustomFormulaSource = GetCustomFormulaSource(); 
        m_FormulaEditField.CustomFormulaSourceManager = contextHelper.CurrentCustomFormulaSourceManager;
      }

      // The field can be disabled even inside an enabled group when the report definition does not
      // allow formula customization.
      m_FormulaEditField.Enabled = m_CellFormatCommandTarget.QueryStatusBoolean("ReportDefinitionAllowFormulaCustomization");
      // Keeps the backup number format in step with the selection, so formula commands carry the
      // right old value.
      InvariantNumberFormat = m_CellFormatCommandTarget.QueryStatus("FormatNumberFormat") as string;
    }

    /// <summary>
    /// Update Fixed Channel  controls.
    /// </summary>
    private void UpdateChannelControls()
    {
      if (m_ReportFormulaChangeCommandTarget == null)
      {
        m_ChannelAndComponentGroup.Enabled = false;
        return;
      }

      // A probe command built from the current values asks the target whether a fixed channel
      // applies to the current formula at all.
      MayExecuteResult result = m_ReportFormulaChangeCommandTarget.MayExecute(CreateChannelCommand);
      if (result != MayExecuteResult.OK)
      {
        m_ChannelSelection.Enabled = false;
        // Assigning null shows the placeholder, clears the backup and, through the setter,
        // refreshes the component controls.
        Channel = null;
      }
      else
      {
        m_ChannelSelection.Enabled = true;
        InitializeChannelList(GetCurrentReportContext());
        // The list is rebuilt first, so the stored channel's localized name can match one of its
        // entries.
        Channel = m_ReportFormulaChangeCommandTarget.QueryStatus("FixedChannel") as string;
      }

      m_ChannelAndComponentGroup.Enabled = true;
    }

    /// <summary> 
    /// Update Fixed Component  controls.
    /// </summary>
    private void UpdateComponentControls()
    {
      if (m_ReportFormulaChangeCommandTarget == null)
      {
        m_ChannelAndComponentGroup.Enabled = false;
        return;
      }

      // Same probe as UpdateChannelControls, but for the fixed component.
      MayExecuteResult result = m_ReportFormulaChangeCommandTarget.MayExecute(CreateComponentCommand);
      if (result != MayExecuteResult.OK)
      {
        m_ComponentSelection.Enabled = false;
        Component = null;
      }
      else
      {
        m_ComponentSelection.Enabled = true;
        InitializeComponentList(GetCurrentReportContext());
        // Setting the value after InitializeComponentList lets the stored component match a
        // freshly loaded entry.
        Component = m_ReportFormulaChangeCommandTarget.QueryStatus("FixedComponent") as string;
      }

      m_ChannelAndComponentGroup.Enabled = true;
    }

    private void UpdateCurrentState_HorizontalAlignment()
    {
      // Asks whether alignment can be changed for the current selection; if not, the alignment
      // buttons are disabled and keep their old state.
      if (m_CellFormatCommandTarget.MayExecute(Utilities.CommandHelper.CreateMayExecuteCommand(
        "FormatHorizontalAlignment")) == MayExecuteResult.OK)
      {
        // An unboxing cast: the status must be a boxed CellHorizontalAlign.
        HorizontalAlignment = (CellHorizontalAlign)m_CellFormatCommandTarget.QueryStatus("FormatCurrentHorizontalAlignment");
        m_HorizontalAlignmentPanel.Enabled = true;
      }
      else
      {
        m_HorizontalAlignmentPanel.Enabled = false;
      }
    }

    private void UpdateCurrentState_Font()
    {
      // Same gate as for alignment; when the font cannot be changed, the font style panel is
      // disabled.
      if (m_CellFormatCommandTarget.MayExecute(Utilities.CommandHelper.CreateMayExecuteCommand(
        "FormatFont")) == MayExecuteResult.OK)
      {
        // The status must be a non-null Font, because the CellFont setter reads its Style.
        CellFont = (Font)m_CellFormatCommandTarget.QueryStatus("FormatCurrentFont");
        m_FontStylePanel.Enabled = true;
      }
      else
      {
        m_FontStylePanel.Enabled = false;
      }
    }
    #endregion
    #endregion

    #region event handlers

    /// <summary>
    /// On command target status changed.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">additional event information</param>
    private void OnCommandTargetStatusChanged(object sender, StatusChangedEventArgs e)
    {
      // Selection and format changes reload the whole ribbon. Narrower changes refresh only the
      // affected panel or the property page, and unknown status ids are ignored.
      switch (e.StatusId)
      {
        case "CurrentCellChanged":
        case "CellFormatChanged":
          UpdateRibbonControls();
          UpdateReportFormulaPropertyDialog();
          break;
        case "FontChanged":
          UpdateCurrentState_Font();
          break;
        case "HorizontalAlignChanged":
          UpdateCurrentState_HorizontalAlignment();
          break;
        case "ReportFormulaDoubleClicked":
          ShowReportFormulaPropertyDialog();
          break;
        case "NumberFormatChanged":
          UpdateReportFormulaPropertyDialog();
          break;
        case "NumberOfDigits":
          UpdateReportFormulaPropertyDialog();
          break;
          
      }
    }

    private void OnReportFormulaCommandTargetStatusChanged(object sender, StatusChangedEventArgs e)
    {
      // A new formula or a changed target list reloads everything, while a fixed channel or
      // component change refreshes only its own controls.
      switch (e.StatusId)
      {
        case "CurrentFormula":
        case "CommandTargetListChanged":
          UpdateRibbonControls();
          UpdateReportFormulaPropertyDialog();
          break;
        case "FixedChannel":
          UpdateChannelControls();
          UpdateReportFormulaPropertyDialog();
          break;
        case "FixedComponent":
          UpdateComponentControls();
          UpdateReportFormulaPropertyDialog();
          break;
      }
    }

    /// <summary>
    /// The available channels and components depend on the sample, so both lists are reloaded.
    /// </summary>
    private void OnSampleChanged(object sender, SampleContextData.EventArgs e)
    {
      // The Channel setter run by UpdateChannelControls already refreshes the component controls;
      // the explicit call below repeats that refresh.
      UpdateChannelControls();
      UpdateComponentControls();
      UpdateReportFormulaPropertyDialog();
    }

    private void OnChannelChanged(object sender, ChannelContextData.EventArgs e)
    {
      UpdateChannelControls();
      UpdateComponentControls();
      UpdateReportFormulaPropertyDialog();
    }

    private void OnKeyUp(object sender, KeyEventArgs e)
    {
      // KeyData must equal Keys.Enter exactly, so Enter pressed with a modifier key does not
      // commit.
      if (sender == m_ChannelSelection)
      {
        if (e.KeyData == Keys.Enter)
        {
          SaveChangedFixedChannel();
        }
      }
      else if (sender == m_ComponentSelection)
      {
        if (e.KeyData == Keys.Enter)
        {
          SaveChangedFixedComponent();
        }
      }
    }

    private void OnValidated(object sender, EventArgs e)
    {
      if (sender == m_ChannelSelection)
      {
        // After a channel commit the component list is rebuilt, because its entries depend on the
        // channel text.
        SaveChangedFixedChannel();
        InitializeComponentList(GetCurrentReportContext());
      }
      else if (sender == m_ComponentSelection)
      {
        SaveChangedFixedComponent();
      }

    }

    /// <summary>
    /// On Formula Edit Field Formula Committed .
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">additional event information</param>
    private void OnFormulaEditFieldFormulaCommitted(object sender, EventArgs e)
    {
      SaveChangedFormula();
    }

    /// <summary>
    /// On editing formula button click.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">additional event information</param>
    private void OnEditingFormulaButtonClick(object sender, EventArgs e)
    {
      if (m_ReportFormulaChangeCommandTarget != null)
      {
        // Only the ribbon button and the context menu entry open the dialog, and only when a
        // formula target exists.
        if (sender == m_BtFormulaEditor || sender == barItemProperties)
        {
          ShowReportFormulaPropertyDialog();
        }
      }

    }

    /// <summary>
    /// On Channel Invariant Name Selected Index Changed.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">additional event information</param>
    private void OnSelectedIndexChanged(object sender, EventArgs e)
    {
      // The flag makes programmatic changes to the items or text, made while the flag is false,
      // skip saving.
      if (m_ReportFormulaChangeCommandTarget != null && m_FireComboboxSelectionEvent)
      {
        if (sender == m_ChannelSelection)
        {
          SaveChangedFixedChannel();
        }
        else if (sender == m_ComponentSelection)
        {
          SaveChangedFixedComponent();
        }
      }

    }

    /// <summary>
    /// On horizontal alignment button click.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">additional event information</param>
    private void OnHorizontalAlignButtonClick(object sender, EventArgs e)
    {
      // Stays Undefined when the sender is none of the three buttons; that value is still sent as
      // a command.
      CellHorizontalAlign align = CellHorizontalAlign.Undefined;

      if (sender == m_BtAlignLeft) align = CellHorizontalAlign.Left;
      else
      if (sender == m_BtAlignCenter) align = CellHorizontalAlign.Center;
      else
      if (sender == m_BtAlignRight) align = CellHorizontalAlign.Right;

      IChangeCommand changeCommand = CreateHorizontalAlignmentCommand(align);
      if (m_CellFormatCommandTarget.MayExecute(changeCommand) == MayExecuteResult.OK)
        m_CellFormatCommandTarget.Execute(changeCommand);
    }

    /// <summary>
    /// Called when font style button has been clicked.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">additional event information</param>
    private void OnFontStyleButtonClick(object sender, EventArgs e)
    {
      // CheckOnClick has already toggled the clicked button, so the three flags describe the style
      // the user wants. m_BackupFont must have been loaded by UpdateCurrentState_Font.
      FontStyle fontStyle = FormattingTab.GetAvailableFontStyle(m_BackupFont.FontFamily.Name, m_BtFontBold.Checked, m_BtFontItalic.Checked, m_BtFontUnderline.Checked);

      // new Font(baseFont, style) keeps the family and size of the backup font and changes only
      // the style.
      IChangeCommand changeCommand = CreateFontCommand(new Font(m_BackupFont, fontStyle));
      if (m_CellFormatCommandTarget.MayExecute(changeCommand) == MayExecuteResult.OK)
        m_CellFormatCommandTarget.Execute(changeCommand);
    }

    /// <summary>
    /// On Font Indent Button Click.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">additional event information</param>
    private void OnIndentButtonClick(object sender, EventArgs e)
    {
      var changeCommand = default(IChangeCommand);

      if (sender == m_BtIncreaseIndent)
        changeCommand = CreateIncreaseIndentCommand();
      else if (sender == m_BtDecreaseIndent)
        changeCommand = CreateDecreaseIndentCommand();

      // The command stays null for an unknown sender, and nothing is executed.
      if (changeCommand != null && m_CellFormatCommandTarget.MayExecute(changeCommand) == MayExecuteResult.OK)
        m_CellFormatCommandTarget.Execute(changeCommand);
    }

    /// <summary>
    /// On Font Decimal Button Click.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">additional event information</param>
    private void OnDecimalsButtonClick(object sender, EventArgs e)
    {
      var changeCommand = default(IChangeCommand);

      if (sender == m_BtIncreaseDecimals)
        changeCommand = CreateIncreaseDecimalsCommand();
      else if (sender == m_BtDecreaseDecimals)
        changeCommand = CreateDecreaseDecimalsCommand();

      if (changeCommand != null && m_CellFormatCommandTarget.MayExecute(changeCommand) == MayExecuteResult.OK)
        m_CellFormatCommandTarget.Execute(changeCommand);
    }

    /// <summary>
    /// On launcher click.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">additional event information</param>
    private void OnLauncherClick(object sender, EventArgs e)
    {
      // Both formula-related groups open the formula property dialog, and the format group opens
      // the cell format dialog.
      if (sender == m_EditingFormulaGroup ||
        sender == m_ChannelAndComponentGroup)
      {
        ShowReportFormulaPropertyDialog();
      }
      else if (sender == m_FormatGroup)
      {
        ShowCellFormatDialog();
      }
    }
    #endregion

    #region UndoRedo Command Manager and helper functions

    #region Formula Editor Commands
    /// <summary>
    /// The new value comes from the arguments, and the old value from the backups, with the backup
    /// formula converted to invariant form. Undo therefore restores the formula, format, channel
    /// and component last loaded.
    /// </summary>
    private IChangeCommand CreateFormulaCommand(string formula, string numberFormat, string fixedChannel, string fixedComponent, string undoRedoTooltip)
    {
      return new ChangeCommand<ReportFormulaCommandValue>(
        "Formula", "Formula",
        undoRedoTooltip, undoRedoTooltip,
        new ReportFormulaCommandValue(formula, numberFormat,fixedChannel, fixedComponent),
        new ReportFormulaCommandValue(FormulaLocalizer.GetInvariantFormula(m_BackupLocalizedFormula), m_BackupInvariantNumberFormat, m_BackupChannel, m_BackupComponent));
    }

    /// <summary>
    /// Create the change fixed channel command.
    /// </summary>
    /// <returns>The fixed channel change command.</returns>
    private IChangeCommand CreateChannelCommand
    {
      get
      {
        // Built on each access, so it reflects the combo box text at that moment. The Update
        // methods use it as a MayExecute probe, and the Save methods use it as the real command.
        return new ChangeCommand<string>(
            "Channel", "Channel",
            Resources.FixedChannelCommandName, Resources.FixedChannelCommandName,
            Channel, m_BackupChannel);
      }
    } 
    
    /// <summary>
    /// Create the change fixed component command.
    /// </summary>
    /// <returns>The fixed componentchange command.</returns>
    private IChangeCommand CreateComponentCommand
    {
      get
      {
        // Same as CreateChannelCommand, for the component combo box and m_BackupComponent.
        return new ChangeCommand<string>(
            "Component", "Component",
            Resources.FixedComponentCommandName, Resources.FixedComponentCommandName,
            Component, m_BackupComponent);
      }
    }
    #endregion

    #region Formatting Commands

    /// <summary>
    /// The formatting commands all target the current sheet and selection, together with the count
    /// of report table rows overlying it.
    /// </summary>
    private IChangeCommand CreateHorizontalAlignmentCommand(CellHorizontalAlign align)
    {
      CellRange cellRange = CurrentCellSelection;
      // The old value is the saved alignment of the selection, captured when the command is built.
      return new CellRangeChangeCommand<object>(
        CurrentSheet, cellRange, GetNumberOfOverlyingReportTableRows(cellRange),
        "FormatHorizontalAlignment", "FormatHorizontalAlignment",
        Resources.HorizontalAlignmentCommandName, Resources.HorizontalAlignmentCommandName,
        align,
        CellRangeAlignments);
    }

    private IChangeCommand CreateFontCommand(Font font)
    {
      CellRange cellRange = CurrentCellSelection;
      // The old value is the selection's current font attributes.
      return new CellRangeChangeCommand<object>(
        CurrentSheet,
        cellRange, GetNumberOfOverlyingReportTableRows(cellRange),
        "FormatFont", "FormatFont",
        Resources.ChangeFontCommandName, Resources.ChangeFontCommandName,
        font, CellRangeAttributes);
    }

    private IChangeCommand CreateDecreaseIndentCommand()
    {
      CellRange cellRange = CurrentCellSelection;
      // The new value is null; the two names and texts pair this operation with its opposite,
      // increasing the indent. The old value is the saved formats of the selection.
      return new CellRangeChangeCommand<SavedCellFormats>(
        CurrentSheet,
        cellRange, GetNumberOfOverlyingReportTableRows(cellRange),
        "FormatDecreaseIndent", "FormatIncreaseIndent",
        m_BtDecreaseIndent.Text, m_BtIncreaseIndent.Text,
        null, CellRangeNumberFormats);
    }

    private IChangeCommand CreateIncreaseIndentCommand()
    {
      CellRange cellRange = CurrentCellSelection;
      // Mirror of CreateDecreaseIndentCommand, with the increase and decrease names and texts
      // swapped.
      return new CellRangeChangeCommand<SavedCellFormats>(
        CurrentSheet,
        cellRange, GetNumberOfOverlyingReportTableRows(cellRange),
        "FormatIncreaseIndent", "FormatDecreaseIndent",
        m_BtIncreaseIndent.Text, m_BtDecreaseIndent.Text,
        null, CellRangeNumberFormats);
    }

    private IChangeCommand CreateDecreaseDecimalsCommand()
    {
      CellRange cellRange = CurrentCellSelection;
      // Same shape as the indent commands, pairing decreasing decimals with increasing them.
      return new CellRangeChangeCommand<SavedCellFormats>(
        CurrentSheet, cellRange, GetNumberOfOverlyingReportTableRows(cellRange),
        "FormatDecreaseDecimals", "FormatIncreaseDecimals",
        m_BtDecreaseDecimals.Text, m_BtIncreaseDecimals.Text,
        null, CellRangeNumberFormats);
    }

    private IChangeCommand CreateIncreaseDecimalsCommand()
    {
      CellRange cellRange = CurrentCellSelection;
      // Mirror of CreateDecreaseDecimalsCommand.
      return new CellRangeChangeCommand<SavedCellFormats>(
        CurrentSheet, cellRange, GetNumberOfOverlyingReportTableRows(cellRange),
        "FormatIncreaseDecimals", "FormatDecreaseDecimals",
        m_BtIncreaseDecimals.Text, m_BtDecreaseDecimals.Text,
        null, CellRangeNumberFormats);
    }

    private IChangeCommand CreateChangeCellFormatCommand(CellRangeContent newContent, CellRangeContent oldContent)
    {
      CellRange cellRange = CurrentCellSelection;
      // Carries the before and after snapshots taken by ShowCellFormatDialog as the old and new
      // values.
      return new CellRangeChangeCommand<CellRangeContent>(
        CurrentSheet, cellRange, GetNumberOfOverlyingReportTableRows(cellRange),
        "SheetChangeCellFormat", "SheetChangeCellFormat",
        Resources.ChangeCellFormat, Resources.ChangeCellFormat,
        newContent, oldContent);
    }
    #endregion

    #endregion

    #region Windows Designer Generated Code

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Handlers are removed only when disposing explicitly. This stops the environment context
      // and both command targets from keeping this control alive or calling into disposed
      // controls.
      if (disposing)
      {
        // The context is checked as well, because it is dereferenced for both unsubscriptions.
        if (m_Environment != null && m_Environment.Context != null)
        {
          m_Environment.Context.OnChannelChanged -= OnChannelChanged;
          m_Environment.Context.OnSampleChanged -= OnSampleChanged;
        }
        if (m_CellFormatCommandTarget != null)
          m_CellFormatCommandTarget.StatusChanged -= OnCommandTargetStatusChanged;
        if (m_ReportFormulaChangeCommandTarget != null)
          m_ReportFormulaChangeCommandTarget.StatusChanged -= OnReportFormulaCommandTargetStatusChanged;
        if (components != null)
        {
          components.Dispose();
        }
      } base.Dispose(disposing);
    }

    /// <summary>
    /// Designer support - do not modify the content of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(ReportFormulaTab));
      m_RibbonMergeContainer = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
      m_EditingFormulaGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
      m_BtFormulaEditor = new System.Windows.Forms.ToolStripButton();
      toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      m_PanelFormula = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      m_PanelEditFormula = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      m_EditFormulaLabel = new System.Windows.Forms.ToolStripLabel();
      m_FormulaEditField = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.ToolStripFormulaTextBox();
      m_ChannelAndComponentGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
      m_PanelChannelAndComponentLabel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      m_ChannelLabel = new System.Windows.Forms.ToolStripLabel();
      m_ComponentLabel = new System.Windows.Forms.ToolStripLabel();
      m_PanelChannelAndComponentBoxes = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      m_ChannelSelection = new System.Windows.Forms.ToolStripComboBox();
      m_ComponentSelection = new System.Windows.Forms.ToolStripComboBox();
      m_FormatGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
      toolStripPanelItemFormat1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      m_HorizontalAlignmentPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      m_BtAlignLeft = new System.Windows.Forms.ToolStripButton();
      m_BtAlignCenter = new System.Windows.Forms.ToolStripButton();
      m_BtAlignRight = new System.Windows.Forms.ToolStripButton();
      m_IndentPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      m_BtDecreaseIndent = new System.Windows.Forms.ToolStripButton();
      m_BtIncreaseIndent = new System.Windows.Forms.ToolStripButton();
      toolStripPanelItemFormat2 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      m_FontStylePanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      m_BtFontBold = new System.Windows.Forms.ToolStripButton();
      m_BtFontUnderline = new System.Windows.Forms.ToolStripButton();
      m_BtFontItalic = new System.Windows.Forms.ToolStripButton();
      m_DecimalPrecisionPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      m_BtIncreaseDecimals = new System.Windows.Forms.ToolStripButton();
      m_BtDecreaseDecimals = new System.Windows.Forms.ToolStripButton();
      popupMenu = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu(components);
      parentBarItem = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
      barItemProperties = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
      superAccelerator = new Syncfusion.Windows.Forms.Tools.SuperAccelerator(null);
      textBox1 = new TextBox();
      m_RibbonMergeContainer.SuspendLayout();
      m_EditingFormulaGroup.SuspendLayout();
      m_ChannelAndComponentGroup.SuspendLayout();
      m_FormatGroup.SuspendLayout();
      SuspendLayout();
      // 
      // m_RibbonMergeContainer
      // 
      m_RibbonMergeContainer.Controls.Add(m_EditingFormulaGroup);
      m_RibbonMergeContainer.Controls.Add(m_ChannelAndComponentGroup);
      m_RibbonMergeContainer.Controls.Add(m_FormatGroup);
      resources.ApplyResources(m_RibbonMergeContainer, "m_RibbonMergeContainer");
      m_RibbonMergeContainer.Name = "m_RibbonMergeContainer";
      m_RibbonMergeContainer.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
      m_RibbonMergeContainer.ScrollPosition = 0;
      // 
      // m_EditingFormulaGroup
      // 
      m_EditingFormulaGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
      superAccelerator.SetCollapsedDropDownAccelerator(m_EditingFormulaGroup, null);
      resources.ApplyResources(m_EditingFormulaGroup, "m_EditingFormulaGroup");
      m_EditingFormulaGroup.ForeColor = System.Drawing.Color.MidnightBlue;
      m_EditingFormulaGroup.GripStyle = ToolStripGripStyle.Hidden;
      m_EditingFormulaGroup.Image = Resources.ReportFormula_16x16;
      m_EditingFormulaGroup.Items.AddRange(new ToolStripItem[] {
            m_BtFormulaEditor,
            toolStripSeparator1,
            m_PanelFormula});
      m_EditingFormulaGroup.Name = "m_EditingFormulaGroup";
      m_EditingFormulaGroup.ShowItemToolTips = true;
      m_EditingFormulaGroup.ShowLauncher = true;
      m_EditingFormulaGroup.LauncherClick += OnLauncherClick;
      // 
      // m_BtFormulaEditor
      // 
      superAccelerator.SetAccelerator(m_BtFormulaEditor, "SF");
      m_BtFormulaEditor.Image = Resources.ReportFormula_32x32;
      resources.ApplyResources(m_BtFormulaEditor, "m_BtFormulaEditor");
      m_BtFormulaEditor.Margin = new Padding(0);
      m_BtFormulaEditor.Name = "m_BtFormulaEditor";
      m_BtFormulaEditor.Click += OnEditingFormulaButtonClick;
      // 
      // toolStripSeparator1
      // 
      toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
      // 
      // m_PanelFormula
      // 
      m_PanelFormula.CausesValidation = false;
      m_PanelFormula.ForeColor = System.Drawing.Color.MidnightBlue;
      m_PanelFormula.Items.AddRange(new ToolStripItem[] {
            m_PanelEditFormula});
      m_PanelFormula.Margin = new Padding(1, 7, 1, 0);
      m_PanelFormula.Name = "m_PanelFormula";
      resources.ApplyResources(m_PanelFormula, "m_PanelFormula");
      m_PanelFormula.Transparent = true;
      // 
      // m_PanelEditFormula
      // 
      m_PanelEditFormula.CausesValidation = false;
      m_PanelEditFormula.ForeColor = System.Drawing.Color.MidnightBlue;
      m_PanelEditFormula.Items.AddRange(new ToolStripItem[] {
            m_EditFormulaLabel,
            m_FormulaEditField});
      m_PanelEditFormula.Name = "m_PanelEditFormula";
      m_PanelEditFormula.Padding = new Padding(2, 0, 2, 2);
      m_PanelEditFormula.RowCount = 2;
      m_PanelEditFormula.ShowItemToolTips = true;
      resources.ApplyResources(m_PanelEditFormula, "m_PanelEditFormula");
      m_PanelEditFormula.Transparent = true;
      // 
      // m_EditFormulaLabel
      // 
      m_EditFormulaLabel.Margin = new Padding(0, 3, 11, 2);
      m_EditFormulaLabel.Name = "m_EditFormulaLabel";
      resources.ApplyResources(m_EditFormulaLabel, "m_EditFormulaLabel");
      // 
      // m_FormulaEditField
      // 
      superAccelerator.SetAccelerator(m_FormulaEditField, "EF");
      m_FormulaEditField.BackColor = Color.FromArgb(255, 255, 255);
      m_FormulaEditField.Margin = new Padding(3);
      m_FormulaEditField.Name = "m_FormulaEditField";
      m_FormulaEditField.OpenDialogButtonVisible = true;
      resources.ApplyResources(m_FormulaEditField, "m_FormulaEditField");
      m_FormulaEditField.TextColor = SystemColors.WindowText;
      m_FormulaEditField.FormulaChanged += OnFormulaEditFieldFormulaCommitted;

      // 
      // m_ChannelAndComponentGroup
      // 
      m_ChannelAndComponentGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
      superAccelerator.SetCollapsedDropDownAccelerator(m_ChannelAndComponentGroup, null);
      resources.ApplyResources(m_ChannelAndComponentGroup, "m_ChannelAndComponentGroup");
      m_ChannelAndComponentGroup.ForeColor = System.Drawing.Color.MidnightBlue;
      m_ChannelAndComponentGroup.GripStyle = ToolStripGripStyle.Hidden;
      m_ChannelAndComponentGroup.Image = Resources.Ampersand_16x16;
      m_ChannelAndComponentGroup.Items.AddRange(new ToolStripItem[] {
            m_PanelChannelAndComponentLabel,
            m_PanelChannelAndComponentBoxes});
      m_ChannelAndComponentGroup.Name = "m_ChannelAndComponentGroup";
      m_ChannelAndComponentGroup.ShowItemToolTips = true;
      m_ChannelAndComponentGroup.ShowLauncher = true;
      m_ChannelAndComponentGroup.LauncherClick += OnLauncherClick;
      // 
      // m_PanelChannelAndComponentLabel
      // 
      m_PanelChannelAndComponentLabel.CausesValidation = false;
      m_PanelChannelAndComponentLabel.ForeColor = System.Drawing.Color.MidnightBlue;
      m_PanelChannelAndComponentLabel.Items.AddRange(new ToolStripItem[] {
            m_ChannelLabel,
            m_ComponentLabel});
      m_PanelChannelAndComponentLabel.Margin = new Padding(1, 7, 0, 0);
      m_PanelChannelAndComponentLabel.Name = "m_PanelChannelAndComponentLabel";
      resources.ApplyResources(m_PanelChannelAndComponentLabel, "m_PanelChannelAndComponentLabel");
      m_PanelChannelAndComponentLabel.Transparent = true;
      // 
      // m_ChannelLabel
      // 
      m_ChannelLabel.Name = "m_ChannelLabel";
      m_ChannelLabel.Padding = new Padding(0, 4, 0, 4);
      resources.ApplyResources(m_ChannelLabel, "m_ChannelLabel");
      // 
      // m_ComponentLabel
      // 
      m_ComponentLabel.Name = "m_ComponentLabel";
      m_ComponentLabel.Padding = new Padding(0, 4, 0, 4);
      resources.ApplyResources(m_ComponentLabel, "m_ComponentLabel");
      // 
      // m_PanelChannelAndComponentBoxes
      // 
      m_PanelChannelAndComponentBoxes.CausesValidation = false;
      m_PanelChannelAndComponentBoxes.ForeColor = System.Drawing.Color.MidnightBlue;
      m_PanelChannelAndComponentBoxes.Items.AddRange(new ToolStripItem[] {
            m_ChannelSelection,
            m_ComponentSelection});
      m_PanelChannelAndComponentBoxes.Margin = new Padding(1, 7, 1, 0);
      m_PanelChannelAndComponentBoxes.Name = "m_PanelChannelAndComponentBoxes";
      resources.ApplyResources(m_PanelChannelAndComponentBoxes, "m_PanelChannelAndComponentBoxes");
      m_PanelChannelAndComponentBoxes.Transparent = true;
      // 
      // m_ChannelSelection
      // 
      superAccelerator.SetAccelerator(m_ChannelSelection, "SC");
      m_ChannelSelection.Margin = new Padding(1, 1, 1, 3);
      m_ChannelSelection.Name = "m_ChannelSelection";
      resources.ApplyResources(m_ChannelSelection, "m_ChannelSelection");
      m_ChannelSelection.SelectedIndexChanged += OnSelectedIndexChanged;
      m_ChannelSelection.KeyUp += OnKeyUp;
      m_ChannelSelection.Validated += OnValidated;
      // 
      // m_ComponentSelection
      // 
      superAccelerator.SetAccelerator(m_ComponentSelection, "SM");
      m_ComponentSelection.Margin = new Padding(1);
      m_ComponentSelection.Name = "m_ComponentSelection";
      resources.ApplyResources(m_ComponentSelection, "m_ComponentSelection");
      m_ComponentSelection.SelectedIndexChanged += OnSelectedIndexChanged;
      m_ComponentSelection.KeyUp += OnKeyUp;
      m_ComponentSelection.Validated += OnValidated;
      // 
      // m_FormatGroup
      // 
      m_FormatGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
      superAccelerator.SetCollapsedDropDownAccelerator(m_FormatGroup, null);
      resources.ApplyResources(m_FormatGroup, "m_FormatGroup");
      m_FormatGroup.DefaultDropDownDirection = ToolStripDropDownDirection.BelowRight;
      m_FormatGroup.ForeColor = System.Drawing.Color.MidnightBlue;
      m_FormatGroup.GripStyle = ToolStripGripStyle.Hidden;
      m_FormatGroup.GroupedButtons = true;
      m_FormatGroup.Image = Resources.Font_16x16;
      m_FormatGroup.Items.AddRange(new ToolStripItem[] {
            toolStripPanelItemFormat1,
            toolStripPanelItemFormat2});
      m_FormatGroup.LayoutStyle = ToolStripLayoutStyle.Table;
      m_FormatGroup.Name = "m_FormatGroup";
      m_FormatGroup.ShowItemToolTips = true;
      m_FormatGroup.LauncherClick += OnLauncherClick;
      // 
      // toolStripPanelItemFormat1
      // 
      toolStripPanelItemFormat1.CausesValidation = false;
      toolStripPanelItemFormat1.ForeColor = System.Drawing.Color.MidnightBlue;
      toolStripPanelItemFormat1.Items.AddRange(new ToolStripItem[] {
            m_HorizontalAlignmentPanel,
            m_IndentPanel});
      toolStripPanelItemFormat1.Name = "toolStripPanelItemFormat1";
      toolStripPanelItemFormat1.RowCount = 1;
      resources.ApplyResources(toolStripPanelItemFormat1, "toolStripPanelItemFormat1");
      toolStripPanelItemFormat1.Transparent = true;
      // 
      // m_HorizontalAlignmentPanel
      // 
      m_HorizontalAlignmentPanel.CausesValidation = false;
      m_HorizontalAlignmentPanel.ForeColor = System.Drawing.Color.MidnightBlue;
      m_HorizontalAlignmentPanel.GroupedButtons = true;
      m_HorizontalAlignmentPanel.Items.AddRange(new ToolStripItem[] {
            m_BtAlignLeft,
            m_BtAlignCenter,
            m_BtAlignRight});
      m_HorizontalAlignmentPanel.Name = "m_HorizontalAlignmentPanel";
      m_HorizontalAlignmentPanel.RowCount = 1;
      m_HorizontalAlignmentPanel.ShowItemToolTips = true;
      resources.ApplyResources(m_HorizontalAlignmentPanel, "m_HorizontalAlignmentPanel");
      m_HorizontalAlignmentPanel.Transparent = true;
      // 
      // m_BtAlignLeft
      // 
      superAccelerator.SetAccelerator(m_BtAlignLeft, "AL");
      m_BtAlignLeft.CheckOnClick = true;
      m_BtAlignLeft.DisplayStyle = ToolStripItemDisplayStyle.Image;
      m_BtAlignLeft.Image = Resources.AlignmentLeft_16x16;
      resources.ApplyResources(m_BtAlignLeft, "m_BtAlignLeft");
      m_BtAlignLeft.Name = "m_BtAlignLeft";
      m_BtAlignLeft.Click += OnHorizontalAlignButtonClick;
      // 
      // m_BtAlignCenter
      // 
      superAccelerator.SetAccelerator(m_BtAlignCenter, "AC");
      m_BtAlignCenter.CheckOnClick = true;
      m_BtAlignCenter.DisplayStyle = ToolStripItemDisplayStyle.Image;
      m_BtAlignCenter.Image = Resources.AlignmentCenter_16x16;
      resources.ApplyResources(m_BtAlignCenter, "m_BtAlignCenter");
      m_BtAlignCenter.Name = "m_BtAlignCenter";
      m_BtAlignCenter.Click += OnHorizontalAlignButtonClick;
      // 
      // m_BtAlignRight
      // 
      superAccelerator.SetAccelerator(m_BtAlignRight, "AR");
      m_BtAlignRight.CheckOnClick = true;
      m_BtAlignRight.DisplayStyle = ToolStripItemDisplayStyle.Image;
      m_BtAlignRight.Image = Resources.AlignmentRight_16x16;
      resources.ApplyResources(m_BtAlignRight, "m_BtAlignRight");
      m_BtAlignRight.Name = "m_BtAlignRight";
      m_BtAlignRight.Click += OnHorizontalAlignButtonClick;
      // 
      // m_IndentPanel
      // 
      m_IndentPanel.CausesValidation = false;
      m_IndentPanel.ForeColor = System.Drawing.Color.MidnightBlue;
      m_IndentPanel.GroupedButtons = true;
      m_IndentPanel.Items.AddRange(new ToolStripItem[] {
            m_BtDecreaseIndent,
            m_BtIncreaseIndent});
      m_IndentPanel.Name = "m_IndentPanel";
      m_IndentPanel.RowCount = 1;
      m_IndentPanel.ShowItemToolTips = true;
      resources.ApplyResources(m_IndentPanel, "m_IndentPanel");
      m_IndentPanel.Transparent = true;
      // 
      // m_BtDecreaseIndent
      // 
      superAccelerator.SetAccelerator(m_BtDecreaseIndent, "7");
      m_BtDecreaseIndent.DisplayStyle = ToolStripItemDisplayStyle.Image;
      m_BtDecreaseIndent.Image = Resources.DecreaseIndent_16x16;
      resources.ApplyResources(m_BtDecreaseIndent, "m_BtDecreaseIndent");
      m_BtDecreaseIndent.Name = "m_BtDecreaseIndent";
      m_BtDecreaseIndent.Click += OnIndentButtonClick;
      // 
      // m_BtIncreaseIndent
      // 
      superAccelerator.SetAccelerator(m_BtIncreaseIndent, "8");
      m_BtIncreaseIndent.DisplayStyle = ToolStripItemDisplayStyle.Image;
      m_BtIncreaseIndent.Image = Resources.IncreaseIndent_16x16;
      resources.ApplyResources(m_BtIncreaseIndent, "m_BtIncreaseIndent");
      m_BtIncreaseIndent.Name = "m_BtIncreaseIndent";
      m_BtIncreaseIndent.Click += OnIndentButtonClick;
      // 
      // toolStripPanelItemFormat2
      // 
      toolStripPanelItemFormat2.CausesValidation = false;
      toolStripPanelItemFormat2.ForeColor = System.Drawing.Color.MidnightBlue;
      toolStripPanelItemFormat2.Items.AddRange(new ToolStripItem[] {
            m_FontStylePanel,
            m_DecimalPrecisionPanel});
      toolStripPanelItemFormat2.Name = "toolStripPanelItemFormat2";
      toolStripPanelItemFormat2.RowCount = 1;
      resources.ApplyResources(toolStripPanelItemFormat2, "toolStripPanelItemFormat2");
      toolStripPanelItemFormat2.Transparent = true;
      // 
      // m_FontStylePanel
      // 
      m_FontStylePanel.CausesValidation = false;
      m_FontStylePanel.ForeColor = System.Drawing.Color.MidnightBlue;
      m_FontStylePanel.GroupedButtons = true;
      m_FontStylePanel.Items.AddRange(new ToolStripItem[] {
            m_BtFontBold,
            m_BtFontUnderline,
            m_BtFontItalic});
      m_FontStylePanel.Name = "m_FontStylePanel";
      m_FontStylePanel.RowCount = 1;
      m_FontStylePanel.ShowItemToolTips = true;
      resources.ApplyResources(m_FontStylePanel, "m_FontStylePanel");
      m_FontStylePanel.Transparent = true;
      // 
      // m_BtFontBold
      // 
      superAccelerator.SetAccelerator(m_BtFontBold, "4");
      m_BtFontBold.CheckOnClick = true;
      m_BtFontBold.DisplayStyle = ToolStripItemDisplayStyle.Image;
      m_BtFontBold.Image = Resources.FontBold_16x16;
      resources.ApplyResources(m_BtFontBold, "m_BtFontBold");
      m_BtFontBold.Name = "m_BtFontBold";
      m_BtFontBold.Click += OnFontStyleButtonClick;
      // 
      // m_BtFontUnderline
      // 
      superAccelerator.SetAccelerator(m_BtFontUnderline, "5");
      m_BtFontUnderline.CheckOnClick = true;
      m_BtFontUnderline.DisplayStyle = ToolStripItemDisplayStyle.Image;
      m_BtFontUnderline.Image = Resources.FontUnderline_16x16;
      resources.ApplyResources(m_BtFontUnderline, "m_BtFontUnderline");
      m_BtFontUnderline.Name = "m_BtFontUnderline";
      m_BtFontUnderline.Click += OnFontStyleButtonClick;
      // 
      // m_BtFontItalic
      // 
      superAccelerator.SetAccelerator(m_BtFontItalic, "6");
      m_BtFontItalic.CheckOnClick = true;
      m_BtFontItalic.DisplayStyle = ToolStripItemDisplayStyle.Image;
      m_BtFontItalic.Image = Resources.FontItalic_16x16;
      resources.ApplyResources(m_BtFontItalic, "m_BtFontItalic");
      m_BtFontItalic.Name = "m_BtFontItalic";
      m_BtFontItalic.Click += OnFontStyleButtonClick;
      // 
      // m_DecimalPrecisionPanel
      // 
      m_DecimalPrecisionPanel.CausesValidation = false;
      m_DecimalPrecisionPanel.ForeColor = System.Drawing.Color.MidnightBlue;
      m_DecimalPrecisionPanel.GroupedButtons = true;
      m_DecimalPrecisionPanel.Items.AddRange(new ToolStripItem[] {
            m_BtIncreaseDecimals,
            m_BtDecreaseDecimals});
      m_DecimalPrecisionPanel.Name = "m_DecimalPrecisionPanel";
      m_DecimalPrecisionPanel.RowCount = 1;
      m_DecimalPrecisionPanel.ShowItemToolTips = true;
      resources.ApplyResources(m_DecimalPrecisionPanel, "m_DecimalPrecisionPanel");
      m_DecimalPrecisionPanel.Transparent = true;
      // 
      // m_BtIncreaseDecimals
      // 
      superAccelerator.SetAccelerator(m_BtIncreaseDecimals, "0");
      m_BtIncreaseDecimals.DisplayStyle = ToolStripItemDisplayStyle.Image;
      m_BtIncreaseDecimals.Image = Resources.IncreaseDecimals_16x16;
      resources.ApplyResources(m_BtIncreaseDecimals, "m_BtIncreaseDecimals");
      m_BtIncreaseDecimals.Name = "m_BtIncreaseDecimals";
      m_BtIncreaseDecimals.Click += OnDecimalsButtonClick;
      // 
      // m_BtDecreaseDecimals
      // 
      superAccelerator.SetAccelerator(m_BtDecreaseDecimals, "9");
      m_BtDecreaseDecimals.DisplayStyle = ToolStripItemDisplayStyle.Image;
      m_BtDecreaseDecimals.Image = Resources.DecreaseDecimals_16x16;
      resources.ApplyResources(m_BtDecreaseDecimals, "m_BtDecreaseDecimals");
      m_BtDecreaseDecimals.Name = "m_BtDecreaseDecimals";
      m_BtDecreaseDecimals.Click += OnDecimalsButtonClick;
      // 
      // popupMenu
      // 
      this.popupMenu.ParentBarItem = this.parentBarItem;
      this.parentBarItem.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItemProperties});
      this.parentBarItem.MetroColor = System.Drawing.Color.LightSkyBlue;
      this.parentBarItem.ShowToolTipInPopUp = false;
      // 
      // barItemProperties
      // 
      this.barItemProperties.ID = "Report Formula Properties";
      this.barItemProperties.ShowToolTipInPopUp = false;
      resources.ApplyResources(this.barItemProperties, "barItemProperties");

      // 
      // superAccelerator
      // 
      superAccelerator.Active = false;
      // 
      // textBox1
      // 
      resources.ApplyResources(textBox1, "textBox1");
      textBox1.Name = "textBox1";
      // 
      // ReportFormulaTab
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(textBox1);
      Controls.Add(m_RibbonMergeContainer);
      Name = "ReportFormulaTab";
      m_RibbonMergeContainer.ResumeLayout(false);
      m_RibbonMergeContainer.PerformLayout();
      m_EditingFormulaGroup.ResumeLayout(false);
      m_EditingFormulaGroup.PerformLayout();
      m_ChannelAndComponentGroup.ResumeLayout(false);
      m_ChannelAndComponentGroup.PerformLayout();
      m_FormatGroup.ResumeLayout(false);
      m_FormatGroup.PerformLayout();
      ResumeLayout(false);
      PerformLayout();
    }

    private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer m_RibbonMergeContainer;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ChannelAndComponentGroup;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx m_EditingFormulaGroup;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx m_FormatGroup;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_HorizontalAlignmentPanel;
    private ToolStripButton m_BtAlignLeft;
    private ToolStripButton m_BtAlignCenter;
    private ToolStripButton m_BtAlignRight;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_IndentPanel;
    private ToolStripButton m_BtDecreaseIndent;
    private ToolStripButton m_BtIncreaseIndent;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_DecimalPrecisionPanel;
    private ToolStripButton m_BtIncreaseDecimals;
    private ToolStripButton m_BtDecreaseDecimals;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_FontStylePanel;
    private ToolStripButton m_BtFontBold;
    private ToolStripButton m_BtFontUnderline;
    private ToolStripButton m_BtFontItalic;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_PanelFormula;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_PanelEditFormula;
    private ToolStripLabel m_EditFormulaLabel;
    /// <summary>
    /// LocalizedFormula reads and writes its text, and its FormulaChanged event leads to
    /// SaveChangedFormula.
    /// </summary>
    private Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.ToolStripFormulaTextBox m_FormulaEditField;
    private ToolStripButton m_BtFormulaEditor;

    private PopupMenu popupMenu;
    private ParentBarItem parentBarItem;
    /// <summary>
    /// Its Click is connected in the public constructor, not in the designer code, so it opens the
    /// property dialog only when the environment constructor is used.
    /// </summary>
    private BarItem barItemProperties;
    /// <summary>
    /// Marked inactive in the designer. It only holds the designer's key assignments, which
    /// InitAcceleratorKeys copies to the frame's accelerator.
    /// </summary>
    private SuperAccelerator superAccelerator;
    private ToolStripSeparator toolStripSeparator1;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemFormat1;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemFormat2;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_PanelChannelAndComponentLabel;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_PanelChannelAndComponentBoxes;
    private ToolStripLabel m_ChannelLabel;
    private ToolStripLabel m_ComponentLabel;
    /// <summary>
    /// SelectedIndexChanged, KeyUp with Enter, and Validated all commit its value through
    /// SaveChangedFixedChannel.
    /// </summary>
    private ToolStripComboBox m_ChannelSelection;
    /// <summary>
    /// Commits in the same three ways as the channel box, through SaveChangedFixedComponent.
    /// </summary>
    private ToolStripComboBox m_ComponentSelection;
    private TextBox textBox1;
    #endregion
  }
}
