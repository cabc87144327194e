/*
 * Builds a print-preview ribbon tab that turns clicks, menu choices and edits into change commands
 * for a print previewer, and sends sample and channel navigation through a context helper instead.
 * Every action follows the same pattern: build a command, ask MayExecute, and run Execute only
 * when the answer is Yes. State comes back through StatusChanged events from both the previewer
 * and the context helper. These call Update methods, which query status strings to enable buttons,
 * check menu items and store the current values in the backup fields, so each later command
 * carries an old value next to its new one. Two flags switch off the control's own event handlers
 * while these updates write into the controls, so refreshing the display never issues a command.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Resources = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  public partial class PrintPreviewRibbonTab : UserControl
  {
    #region Construction

    /// <summary>
    /// Chains to the private constructor so every designer control exists before it is touched. The
    /// order matters: m_Environment must be set before InitAcceleratorKeys, which returns early
    /// when it is null, and before the context helper, which reads m_Environment.Context.
    /// </summary>
    public PrintPreviewRibbonTab(IDataPresentationEnvironment environment, IChangeCommandTarget printPreviewer)
        : this()
    {
      m_PrintPreviewer = printPreviewer;
      // Layout, page and zoom changes made anywhere in the previewer reach this tab through this
      // subscription.
      m_PrintPreviewer.StatusChanged += OnChangeCommandTarget_StatusChanged;

      m_Environment = environment;

      InitAcceleratorKeys();

      m_ContextHelper = new DataPresentationContextHelper(m_Environment.Context);
      m_ContextHelper.StatusChanged += OnContextHelper_StatusChanged;

      // configure the print scaling controls
      m_ScaleFactor.NumericUpDown.Maximum = 400;
      // The scale box accepts 10 to 400 in steps of 5, so one click up from 100 gives 105. The
      // ValueChanged handler is attached after these limits are set.
      m_ScaleFactor.NumericUpDown.Minimum = 10;
      m_ScaleFactor.NumericUpDown.Increment = 5;
      m_ScaleFactor.NumericUpDown.ValueChanged += OnScaleFactorValueChanged;
      // Both fit-to-pages combo boxes get the same item list that PageLayoutTab uses, so their
      // text can be converted with PageLayoutTab's helpers.
      PageLayoutTab.InitializeFitToPagesList(m_CmbPagesWide);
      PageLayoutTab.InitializeFitToPagesList(m_CmbPagesTall);

      // If the previewer reports it is not available, this does nothing.
      // m_HandlePrintScalingControlEvents then stays false, so the scaling controls ignore input
      // until a later refresh, such as the one triggered by "PrintPreviewerInitialized", runs the
      // PrintScaling setter.
      UpdateCurrentState();
    }

    /// <summary>
    /// Only runs the designer setup. It is private, so within this class it is reached only through
    /// the public constructor's this() call.
    /// </summary>
    private PrintPreviewRibbonTab()
    {
      InitializeComponent();
    }

    #endregion Construction

    #region Event handling

    // ClosePagePreviewButtonClicked Event 
    private EventHandler m_ClosePagePreviewButtonClicked;
    /// <summary>
    /// Explicit accessors store subscribers in m_ClosePagePreviewButtonClicked. OnCloseClick raises
    /// it with this tab as sender, and the host decides what closing means.
    /// </summary>
    public event EventHandler ClosePagePreviewButtonClicked
    {
      add { m_ClosePagePreviewButtonClicked += value; }
      remove { m_ClosePagePreviewButtonClicked -= value; }
    }

    // PrintButtonClicked Event
    private EventHandler m_PrintButtonClicked;
    /// <summary>
    /// Raised only from the print button. The tab never prints by itself, so nothing happens when
    /// no one subscribes.
    /// </summary>
    public event EventHandler PrintButtonClicked
    {
      add { m_PrintButtonClicked += value; }
      remove { m_PrintButtonClicked -= value; }
    }

    // for zoom items
    private bool m_HandleZoomItemControlEvents = true;

    /// <summary>
    /// Ignored while the previewer is unavailable. A sample change also refreshes the channel and
    /// page buttons, and a channel change also refreshes the page buttons. Any other status id is
    /// ignored.
    /// </summary>
    private void OnContextHelper_StatusChanged(object sender, StatusChangedEventArgs e)
    {
      if (!PrintPreviewerAvailable)
        return;

      switch (e.StatusId)
      {
        case "ContextSample":
          {
            UpdateSampleNavigationButtons();
            UpdateChannelNavigationButtons();
            UpdatePageNavigationButtons();
            break;
          }
        case "ContextChannel":
          {
            UpdateChannelNavigationButtons();
            UpdatePageNavigationButtons();
            break;
          }
        case "CurrentPageChanged":
          {
            UpdatePageNavigationButtons();
            break;
          }
      }
    }


    /// <summary>
    /// Statuses that can change the layout or the sheet refresh the whole tab through
    /// UpdateCurrentState, which checks availability itself. A page change refreshes only the page
    /// buttons and a zoom change only the zoom controls. Unknown ids do nothing.
    /// </summary>
    private void OnChangeCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
    {
      switch (e.StatusId)
      {
        case "PageLayoutChanged":
        case "PageSetupChanged":
        case "PageOrientationChanged":
        case "SheetViewChanged":
        case "SheetChanged":
        case "PrintPreviewerInitialized":
          UpdateCurrentState();
          break;
        case "CurrentPageChanged":
          UpdatePageNavigationButtons();
          break;
        case "ZoomFactorChanged":
          UpdateZoomButtons();
          break;
      }
    }

    #region Control Events
    /// <summary>
    /// The sender check means only the print button forwards the click. The original EventArgs is
    /// passed on with this tab as sender.
    /// </summary>
    private void OnPrintButtonClick(object sender, EventArgs e)
    {
      if (sender == toolStripButtonPrint)
      {
        if (m_PrintButtonClicked != null)
        {
          m_PrintButtonClicked(this, e);
        }
      }
    }
    /// <summary>
    /// ShowPageSetupDialog returns null when the user cancels or no report context exists, so the
    /// command check below covers both cases.
    /// </summary>
    private void OnPageSetupButtonClick(object sender, EventArgs e)
    {
      IChangeCommand pageSetupCommand = null;
      if (sender == toolStripButtonPageSetup)
      {
        pageSetupCommand = ShowPageSetupDialog(PageSetupPages.PageSettings);
      }

      if (pageSetupCommand != null)
      {
        if (m_PrintPreviewer.MayExecute(pageSetupCommand) == MayExecuteResult.Yes)
        {
          m_PrintPreviewer.Execute(pageSetupCommand);
        }
      }
    }

    /// <summary>
    /// One handler serves all six navigation buttons and dispatches by sender. Each Goto method
    /// checks availability again before acting. Any exception is passed to the environment's
    /// HandleError instead of escaping the Click event.
    /// </summary>
    private void OnNavigationGroupButtonClick(object sender, EventArgs e)
    {
      try
      {
        if (sender == toolStripButtonNextInjection)
          GotoNextSample();
        else if (sender == toolStripButtonPreviousInjection)
          GotoPreviousSample();
        else if (sender == toolStripButtonNextChannel)
          GotoNextChannel();
        else if (sender == toolStripButtonPreviousChannel)
          GotoPreviousChannel();
        else if (sender == toolStripButtonNextPage)
          GotoNextPage();
        else if (sender == toolStripButtonPreviousPage)
          GotoPreviousPage();
      }
      catch (Exception ex)
      {
        m_Environment.HandleError(null, ex, true);
      }
    }

    private void OnCloseClick(object sender, EventArgs e)
    {
      if (m_ClosePagePreviewButtonClicked != null)
      {
        m_ClosePagePreviewButtonClicked(this, e);
      }
    }

    /// <summary>
    /// The three presets send fixed values from MarginSettingsControl. The custom item opens the
    /// page setup dialog on its margins page instead. A preset command's old value is
    /// m_BackupMargins, which was stored on the last refresh.
    /// </summary>
    private void OnMarginsButtonClick(object sender, EventArgs e)
    {
      IChangeCommand marginsCommand = null;
      if (sender == m_BtMarginsNormal)
      {
        MarginsCommandValue marginsValue = MarginSettingsControl.MarginsNormalValue;
        marginsCommand = CreateMarginsCommand(marginsValue);
      }
      else if (sender == m_BtMarginsWide)
      {
        MarginsCommandValue marginsValue = MarginSettingsControl.MarginsWideValue;
        marginsCommand = CreateMarginsCommand(marginsValue);
      }
      else if (sender == m_BtMarginsNarrow)
      {
        MarginsCommandValue marginsValue = MarginSettingsControl.MarginsNarrowValue;
        marginsCommand = CreateMarginsCommand(marginsValue);
      }
      else if (sender == m_BtCustomMargins)
      {
        marginsCommand = ShowPageSetupDialog(PageSetupPages.MarginsSettings);
      }

      if (marginsCommand != null)
      {
        if (m_PrintPreviewer.MayExecute(marginsCommand) == MayExecuteResult.Yes)
        {
          m_PrintPreviewer.Execute(marginsCommand);
        }
      }
    }

    /// <summary>
    /// Sends the chosen orientation, with m_BackupOrientation as the old value.
    /// </summary>
    private void OnPageOrientationClick(object sender, EventArgs e)
    {
      IChangeCommand orientationCommand = null;
      if (sender == m_BtOrientationLandscape)
      {
        orientationCommand = CreateOrientationCommand(PageOrientation.Landscape);
      }
      else if (sender == m_BtOrientationPortrait)
      {
        orientationCommand = CreateOrientationCommand(PageOrientation.Portrait);
      }

      if (orientationCommand != null)
      {
        if (m_PrintPreviewer.MayExecute(orientationCommand) == MayExecuteResult.Yes)
        {
          m_PrintPreviewer.Execute(orientationCommand);
        }
      }
    }

    private void OnAutorepeatAreaButtonClick(object sender, EventArgs e)
    {
      //The AutorepeatArea setup, based on the use case model, opened with the inactive autorepeatarea.
      //And the autorepeatlayout of the sheet will not changed untill OK button be clicked.
      IAutoRepeatAreaDescription autoRepeatAreaDescription = m_PrintPreviewer.QueryStatus("AutorepeatAreaCurrentAutorepeatArea") as IAutoRepeatAreaDescription;
      // The clone is both the object given to the dialog and the value
      // CreateAutorepeatAreaSetupCommand later records as the old description.
      m_BackupAutorepeatAreaDescription = ((ICloneable)autoRepeatAreaDescription).Clone() as IAutoRepeatAreaDescription;
      // The using block disposes the dialog whether or not it returned OK. Only OK produces a
      // command, built from the dialog's EditingObject.
      using (AutorepeatAreaSetupDialog autorepeatArea = new AutorepeatAreaSetupDialog(m_BackupAutorepeatAreaDescription))
      {
        if (autorepeatArea.ShowDialog(this) == DialogResult.OK)
        {
          IChangeCommand autoRepeatAreaSetupCommand = CreateAutorepeatAreaSetupCommand(autorepeatArea.EditingObject);

          if (m_PrintPreviewer.MayExecute(autoRepeatAreaSetupCommand) == MayExecuteResult.Yes)
            m_PrintPreviewer.Execute(autoRepeatAreaSetupCommand);
        }
      }
    }

    /// <summary>
    /// Returns early while the PrintScaling setter writes into the controls, and before the first
    /// successful refresh, so programmatic value changes never become commands.
    /// </summary>
    private void OnScaleFactorValueChanged(object sender, EventArgs e)
    {
      if (!m_HandlePrintScalingControlEvents)
        return;

      if (sender == m_ScaleFactor.NumericUpDown)
      {
        CreateAndExecutePrintScalingCommand();
      }
    }

    /// <summary>
    /// Picking an item from either list sends a command right away. Typed text goes through
    /// Validating and Validated instead.
    /// </summary>
    private void OnSelectedIndexChanged(object sender, EventArgs e)
    {
      if (!m_HandlePrintScalingControlEvents)
        return;

      if (sender == m_CmbPagesTall || sender == m_CmbPagesWide)
      {
        CreateAndExecutePrintScalingCommand();
      }
    }

    /// <summary>
    /// Validated fires only when Validating did not cancel, so the text here is known to parse. The
    /// error icon is cleared before the command is sent.
    /// </summary>
    private void OnCmbPages_Validated(object sender, EventArgs e)
    {
      if (!m_HandlePrintScalingControlEvents)
        return;

      if (sender == m_CmbPagesTall || sender == m_CmbPagesWide)
      {
        ToolStripComboBoxEx cmbPages = sender as ToolStripComboBoxEx;
        errorProvider.SetError(cmbPages.ComboBox, string.Empty);
        CreateAndExecutePrintScalingCommand();
      }
    }

    /// <summary>
    /// When the text does not parse, cancelling prevents Validated, so no command is built from it.
    /// The error icon is placed to the left of the combo box with the resource message.
    /// </summary>
    private void OnCmbPages_Validating(object sender, CancelEventArgs e)
    {
      if (!m_HandlePrintScalingControlEvents)
        return;

      if (sender == m_CmbPagesTall || sender == m_CmbPagesWide)
      {
        ToolStripComboBoxEx cmbPages = sender as ToolStripComboBoxEx;

        int value;
        if (!PageLayoutTab.TryConvertFromFitToPagesComboBoxText(cmbPages.Text, out value))
        {
          e.Cancel = true;
          errorProvider.SetIconAlignment(cmbPages.ComboBox, ErrorIconAlignment.MiddleLeft);
          errorProvider.SetError(cmbPages.ComboBox, Resources.InvalidFitToPagesValue);
        }
      }
    }

    /// <summary>
    /// Escape drops the typed text by reading the current print scaling from the previewer and
    /// writing it back into the controls.
    /// </summary>
    private void OnCmbPages_EscapeKeyPressed(object sender, EventArgs e)
    {
      if (!m_HandlePrintScalingControlEvents)
        return;

      UpdateCurrentState_PrintScaling();
    }

    /// <summary>
    /// The launchers of both the page-setup group and the scale-to-fit group open the same dialog
    /// on its page settings page.
    /// </summary>
    private void OnLauncherClick(object sender, EventArgs e)
    {
      IChangeCommand pageSetupCommand = null;
      if (sender == toolStripExPageSetupGroup || sender == toolStripExScaleToFitGroup)
      {
        pageSetupCommand = ShowPageSetupDialog(PageSetupPages.PageSettings);
      }

      if (pageSetupCommand != null)
      {
        if (m_PrintPreviewer.MayExecute(pageSetupCommand) == MayExecuteResult.Yes)
        {
          m_PrintPreviewer.Execute(pageSetupCommand);
        }
      }
    }

    /// <summary>
    /// The value read here is the current zoom. It is used only as the old value of the 100%
    /// command. Zoom in and zoom out carry no value and leave the step size to the previewer.
    /// </summary>
    private void OnViewButtonClicked(object sender, EventArgs e)
    {
      double newZoomValue = m_PrintPreviewer.QueryStatusDouble("ZoomFactor");
      IChangeCommand zoomCommand = null;
      if (sender == toolStripButtonZoom100)
      {
        zoomCommand = CreateZoomCommand(1, newZoomValue);
      }
      else if (sender == toolStripButtonZoomIn)
      {
        zoomCommand = CreateZoomInCommand();
      }
      else if (sender == toolStripButtonZoomOut)
      {
        zoomCommand = CreateZoomOutCommand();
      }

      // Execute the zoom command.
      if (zoomCommand != null)
      {
        if (m_PrintPreviewer.MayExecute(zoomCommand) == MayExecuteResult.Yes)
        {
          m_PrintPreviewer.Execute(zoomCommand);
        }
      }
    }

    /// <summary>
    /// CheckedChanged also fires when UpdateZoomButtons sets Checked, which is why the flag is
    /// tested first. The handler does not look at Checked, so clicking an already checked item,
    /// which unchecks it, still requests that item's factor.
    /// </summary>
    private void OnZoomItemCheckedChanged(object sender, EventArgs e)
    {
      if (!m_HandleZoomItemControlEvents)
        return;

      double oldZoomValue = m_PrintPreviewer.QueryStatusDouble("ZoomFactor");
      IChangeCommand zoomCommand = null;
      ToolStripMenuItem zoomChngBtn = sender as ToolStripMenuItem;
      if (zoomChngBtn != null && zoomChngBtn.Tag != null)
      {
        // Tags are parsed with the invariant culture, so "0.75" becomes 0.75 even where the local
        // decimal separator is a comma.
        double newZoomValue = Convert.ToDouble((zoomChngBtn.Tag as string), CultureInfo.InvariantCulture);
        zoomCommand = CreateZoomCommand(newZoomValue, oldZoomValue);
      }

      // Execute the zoom command.
      if (zoomCommand != null)
      {
        if (m_PrintPreviewer.MayExecute(zoomCommand) == MayExecuteResult.Yes)
        {
          m_PrintPreviewer.Execute(zoomCommand);
        }
      }
    }

    #endregion Control Events

    #endregion Event handling

    #region Private member

    /// <summary>
    /// Target of every page, zoom, margin, orientation and scaling command and of most status
    /// queries.
    /// </summary>
    private IChangeCommandTarget m_PrintPreviewer;
    /// <summary>
    /// Created lazily by RibbonTab and reused afterwards.
    /// </summary>
    private ToolStripTabItem m_PrintPreviewTab;

    /// <summary>
    /// Snapshot taken when the page setup dialog opens. CreatePageSetupCommand uses it as the old
    /// value.
    /// </summary>
    private IPageSetup m_BackupPageSetup;

    private IDataPresentationEnvironment m_Environment;
    private DataPresentationContextHelper m_ContextHelper;

    /// <summary>
    /// The margins, orientation and print scaling backups hold the values last read from the
    /// previewer by the property setters. The matching Create methods pass them as old values.
    /// </summary>
    private MarginsCommandValue m_BackupMargins;
    private PageOrientation m_BackupOrientation;
    private PrintScalingValue m_BackupPrintScaling;
    private IAutoRepeatAreaDescription m_BackupAutorepeatAreaDescription;
    /// <summary>
    /// Starts false and becomes true only at the end of the PrintScaling setter. Every
    /// scaling-control handler returns early while it is false.
    /// </summary>
    private bool m_HandlePrintScalingControlEvents;


    #endregion Private member

    #region Properties

    /// <summary>
    /// Wraps the designer's merge container in a tab item the first time it is read and returns the
    /// same instance afterwards. The tab text is copied only once, at creation.
    /// </summary>
    public ToolStripTabItem RibbonTab
    {
      get
      {
        if (m_PrintPreviewTab == null)
        {
          m_PrintPreviewTab = new ToolStripTabItem();
          m_PrintPreviewTab.Panel = this.ribbonPanelMergeContainer;
          m_PrintPreviewTab.Text = this.ribbonPanelMergeContainer.Text;
        }
        return m_PrintPreviewTab;
      }
    }

    /// <summary>
    /// Clears all three preset checks, then checks the one equal to the value. Custom margins leave
    /// none checked. The value is stored as the backup either way.
    /// </summary>
    private MarginsCommandValue Margins
    {
      set
      {
        m_BtMarginsNormal.Checked = false;
        m_BtMarginsWide.Checked = false;
        m_BtMarginsNarrow.Checked = false;
        if (MarginsCommandValue.Equals(MarginSettingsControl.MarginsNormalValue, value))
        {
          m_BtMarginsNormal.Checked = true;
        }
        else if (MarginsCommandValue.Equals(MarginSettingsControl.MarginsWideValue, value))
        {
          m_BtMarginsWide.Checked = true;
        }
        else if (MarginsCommandValue.Equals(MarginSettingsControl.MarginsNarrowValue, value))
        {
          m_BtMarginsNarrow.Checked = true;
        }
        m_BackupMargins = value;
      }
    }

    /// <summary>
    /// Landscape and portrait are checked exclusively. Any other value leaves both unchecked but is
    /// still stored.
    /// </summary>
    private PageOrientation Orientation
    {
      set
      {
        m_BtOrientationPortrait.Checked = false;
        m_BtOrientationLandscape.Checked = false;
        if (value == PageOrientation.Landscape)
        {
          m_BtOrientationLandscape.Checked = true;
        }
        else if (value == PageOrientation.Portrait)
        {
          m_BtOrientationPortrait.Checked = true;
        }
        m_BackupOrientation = value;
      }
    }

    /// <summary>
    /// The setter switches off the scaling handlers first and on again last, so writing the value,
    /// the enabled state and the combo text does not send a command. The scale box is disabled
    /// while fit-to-pages is on, and both error icons are cleared.
    /// </summary>
    private PrintScalingValue PrintScaling
    {
      get
      {
        return m_BackupPrintScaling;
      }
      set
      {
        m_HandlePrintScalingControlEvents = false;
        m_ScaleFactor.NumericUpDown.Value = value.ScaleFactor;
        m_ScaleFactor.Enabled = !value.FitToPages;
        m_CmbPagesTall.Text = PageLayoutTab.ConvertToFitToPagesComboBoxText(value.FitToPagesTall);
        m_CmbPagesWide.Text = PageLayoutTab.ConvertToFitToPagesComboBoxText(value.FitToPagesWide);
        errorProvider.SetError(m_CmbPagesTall.ComboBox, string.Empty);
        errorProvider.SetError(m_CmbPagesWide.ComboBox, string.Empty);
        m_BackupPrintScaling = value;
        m_HandlePrintScalingControlEvents = true;
      }
    }

    /// <summary>
    /// Null when the previewer returns something other than a CellRange.
    /// </summary>
    private CellRange CurrentCellSelection
    {
      get
      {
        return m_PrintPreviewer.QueryStatus("SheetCurrentSelection") as CellRange;
      }
    }

    /// <summary>
    /// The sheet every SheetChangeCommand is bound to when it is created.
    /// </summary>
    private ISheetDescription CurrentSheet
    {
      get
      {
        return m_PrintPreviewer.QueryStatus("ReportDefinitionCurrentSheet") as ISheetDescription;
      }
    }


    /// <summary>
    /// A missing status counts as unavailable. UpdateCurrentState and the context-helper handler
    /// use this as their guard.
    /// </summary>
    private bool PrintPreviewerAvailable
    {
      get
      {
        object obj = m_PrintPreviewer.QueryStatus("PrintPreviewerAvailable");
        if (obj == null)
          return false;
        else
          return (bool)obj;
      }
    }
    #endregion Properties

    #region Helper
    /// <summary>
    /// Shows the page setup dialog.
    /// </summary>
    /// <param name="selectedPage">The page of the dialog to be shown first.</param>
    /// <returns>The command for the changed page setup.</returns>
    private IChangeCommand ShowPageSetupDialog(PageSetupPages selectedPage)
    {
      // The finally block restores the cursor on every exit: OK, cancel, the early null return and
      // exceptions.
      try
      {
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

        {
          //optional (Use case: situations that the PageSetupDialog(Kind of the DialogForm) cancels the page setup changing.
          m_BackupPageSetup = new SheetlessPageSetup(m_PrintPreviewer.QueryStatus("PageLayoutCurrentPageSetup") as IPageSetup);
        }


        // This second copy is the one the dialog edits. Its headers and footers are replaced by
        // the previewer's not-interpreted text for each alignment.
        IPageSetup pageSetup = new SheetlessPageSetup(m_PrintPreviewer.QueryStatus("PageLayoutCurrentPageSetup") as IPageSetup);
        pageSetup.LeftHeader = m_PrintPreviewer.QueryStatus("NotInterpretedPageHeader", HorizontalAlignment.Left) as string;
        pageSetup.CenterHeader = m_PrintPreviewer.QueryStatus("NotInterpretedPageHeader", HorizontalAlignment.Center) as string;
        pageSetup.RightHeader = m_PrintPreviewer.QueryStatus("NotInterpretedPageHeader", HorizontalAlignment.Right) as string;
        pageSetup.LeftFooter = m_PrintPreviewer.QueryStatus("NotInterpretedPageFooter", HorizontalAlignment.Left) as string;
        pageSetup.CenterFooter = m_PrintPreviewer.QueryStatus("NotInterpretedPageFooter", HorizontalAlignment.Center) as string;
        pageSetup.RightFooter = m_PrintPreviewer.QueryStatus("NotInterpretedPageFooter", HorizontalAlignment.Right) as string;

        IReportObject context = m_PrintPreviewer.QueryStatus("ReportDefinitionCurrentReportContext") as IReportObject;
        // Without a report context no dialog is shown and no command is made.
        if (context == null)
          return null;

        bool allowFormulaCustomization = m_PrintPreviewer.QueryStatusBoolean("ReportDefinitionAllowFormulaCustomization");
        using (PageSetupDialog dlg = new PageSetupDialog(pageSetup, context, allowFormulaCustomization, selectedPage, m_Environment))
        {
          if (dlg.ShowDialog(this) == DialogResult.OK)
          {
            // The command pairs the dialog's result with the m_BackupPageSetup snapshot taken
            // above.
            return CreatePageSetupCommand(dlg.PageSetup);
          }

        }
        return null;
      }
      finally
      {
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
      }
    }

    /**<summary>Sets up access keys for tool strip items (excluding combo boxes).</summary>*/
    private void InitAcceleratorKeys()
    {
      // Returns silently when there is no frame accelerator for the active category. Only the
      // designer's local accelerator keys then exist.
      if (m_Environment == null || m_Environment.FrameControls == null || m_Environment.ActiveCategory == null)
      {
        return;
      }

      SuperAccelerator accelerator = m_Environment.FrameControls.GetKeyAccelerator(m_Environment.ActiveCategory.ObjectTypeID);
      if (accelerator == null)
      {
        return;
      }

      // The tab itself gets "TP". Reading RibbonTab here also creates the tab item.
      accelerator.SetAccelerator(RibbonTab, "TP");

      // Most keys are copied from the designer's superAccelerator, so changing a key in the
      // designer changes it here too. The zoom keys below are written as literals.
      accelerator.SetAccelerator(toolStripButtonPrint, superAccelerator.GetAccelerator(toolStripButtonPrint));
      accelerator.SetAccelerator(toolStripButtonPageSetup, superAccelerator.GetAccelerator(toolStripButtonPageSetup));

      accelerator.SetAccelerator(toolStripButtonPreviousInjection, superAccelerator.GetAccelerator(toolStripButtonPreviousInjection));
      accelerator.SetAccelerator(toolStripButtonPreviousChannel, superAccelerator.GetAccelerator(toolStripButtonPreviousChannel));
      accelerator.SetAccelerator(toolStripButtonPreviousPage, superAccelerator.GetAccelerator(toolStripButtonPreviousPage));

      accelerator.SetAccelerator(toolStripButtonNextInjection, superAccelerator.GetAccelerator(toolStripButtonNextInjection));
      accelerator.SetAccelerator(toolStripButtonNextChannel, superAccelerator.GetAccelerator(toolStripButtonNextChannel));
      accelerator.SetAccelerator(toolStripButtonNextPage, superAccelerator.GetAccelerator(toolStripButtonNextPage));

      accelerator.SetAccelerator(m_DropDownMargins, superAccelerator.GetAccelerator(m_DropDownMargins));
      accelerator.SetAccelerator(m_DropDownOrientation, superAccelerator.GetAccelerator(m_DropDownOrientation));

      accelerator.SetAccelerator(toolStripButtonAutorepeatAreaSetup, superAccelerator.GetAccelerator(toolStripButtonAutorepeatAreaSetup));

      accelerator.SetAccelerator(m_CmbPagesWide, superAccelerator.GetAccelerator(m_CmbPagesWide));
      accelerator.SetAccelerator(m_CmbPagesTall, superAccelerator.GetAccelerator(m_CmbPagesTall));
      accelerator.SetAccelerator(m_ScaleFactor, superAccelerator.GetAccelerator(m_ScaleFactor));

      accelerator.SetAccelerator(toolStripDropDownZoomFactor, "ZM");
      accelerator.SetAccelerator(toolStripButtonZoomIn, "+");
      accelerator.SetAccelerator(toolStripButtonZoom100, "Z1");
      accelerator.SetAccelerator(toolStripButtonZoomOut, "-");

      accelerator.SetAccelerator(toolStripButtonClose, superAccelerator.GetAccelerator(toolStripButtonClose));
    }
    
    /**<summary>Returns the number of report table rows up to the specified range (if it is located in a report).</summary>*/
    private int? GetNumberOfOverlyingReportTableRows(CellRange range)
    {
      // A null range gives null without querying the previewer. Otherwise the status object is
      // unboxed as a nullable int.
      if (range == null)
      {
        return null;
      }
      else
      {
        return (int?)m_PrintPreviewer.QueryStatus("SheetNumberOfOverlyingReportTableRows", range);
      }
    }

    /**<summary>Creates and executes the print scaling command, if something has changed.</summary>*/
    private void CreateAndExecutePrintScalingCommand()
    {
      // Builds a value from the scale box and both combo boxes, passing the current PrintScaling
      // to the PageLayoutTab helper.
      PrintScalingValue printScalingValue = PageLayoutTab.CreatePrintScalingValue(m_ScaleFactor, m_CmbPagesWide, m_CmbPagesTall, PrintScaling);
      // try to parse the values from text box; if nothing has changed, just exit 
      if (!PrintScalingValue.IsEqual(PrintScaling, printScalingValue))
      {
        IChangeCommand c = CreatePrintScalingCommand(printScalingValue);
        if (m_PrintPreviewer.MayExecute(c) == MayExecuteResult.Yes)
          m_PrintPreviewer.Execute(c);
      }
    }

    #endregion Helper

    #region Update State/Image/Tooltip


    /// <summary>
    /// Refreshes every group in a fixed order. UpdatePageSetupButtons comes before
    /// UpdateCurrentState_PrintScaling, which then sets the scale-to-fit group's enabled state
    /// again by its own command check.
    /// </summary>
    public void UpdateCurrentState()
    {
      if (PrintPreviewerAvailable)
      {
        UpdatePageSetupButtons();
        UpdateSampleNavigationButtons();
        UpdateChannelNavigationButtons();
        UpdatePageNavigationButtons();
        UpdateMarginButtons();
        UpdatePageOrientation();
        UpdateCurrentState_AutorepeatArea();
        UpdateCurrentState_PrintScaling();
        UpdateZoomButtons();
      }
    }

    /// <summary>
    /// One permission check controls the page setup button and both groups that open the page setup
    /// dialog. The print button depends only on whether the sample list has a Samples collection.
    /// </summary>
    private void UpdatePageSetupButtons()
    {
      if (m_PrintPreviewer.MayExecute(CommandHelper.CreateMayExecuteCommand("PageLayoutPageSetup")) == MayExecuteResult.Yes)
      {
        toolStripButtonPageSetup.Enabled = true;
        toolStripExPageSetupGroup.Enabled = true;
        toolStripExScaleToFitGroup.Enabled = true;
      }
      else
      {
        toolStripButtonPageSetup.Enabled = false;
        toolStripExPageSetupGroup.Enabled = false;
        toolStripExScaleToFitGroup.Enabled = false;
      }

      toolStripButtonPrint.Enabled = m_Environment.Context.SampleListContextData.Samples != null;
    }

    /// <summary>
    /// An exception while reading the helper's status is reported, and the buttons keep their
    /// previous state.
    /// </summary>
    private void UpdateSampleNavigationButtons()
    {
      try
      {
        toolStripButtonPreviousInjection.Enabled = HasPreviousSample;
        toolStripButtonNextInjection.Enabled = HasNextSample;
      }
      catch (Exception ex)
      {
        m_Environment.HandleError(null, ex, true);
      }
    }

    private void UpdateChannelNavigationButtons()
    {
      try
      {
        toolStripButtonPreviousChannel.Enabled = HasPreviousChannel;
        toolStripButtonNextChannel.Enabled = HasNextChannel;
      }
      catch (Exception ex)
      {
        m_Environment.HandleError(null, ex, true);
      }
    }

    /// <summary>
    /// Each page button is enabled by asking MayExecute of a fresh page command, with no exception
    /// handling.
    /// </summary>
    private void UpdatePageNavigationButtons()
    {
      toolStripButtonPreviousPage.Enabled = HasPreviousPage;
      toolStripButtonNextPage.Enabled = HasNextPage;
    }

    /// <summary>
    /// When margins may not change, the drop-down is disabled and the checks and m_BackupMargins
    /// keep their old values.
    /// </summary>
    private void UpdateMarginButtons()
    {
      if (m_PrintPreviewer.MayExecute(CommandHelper.CreateMayExecuteCommand("PageLayoutMargins")) == MayExecuteResult.Yes)
      {
        m_DropDownMargins.Enabled = true;
        Margins = m_PrintPreviewer.QueryStatus("PageLayoutCurrentMargins") as MarginsCommandValue;
      }
      else
      {
        m_DropDownMargins.Enabled = false;
      }
    }

    private void UpdatePageOrientation()
    {
      if (m_PrintPreviewer.MayExecute(CommandHelper.CreateMayExecuteCommand("PageLayoutOrientation")) == MayExecuteResult.Yes)
      {
        m_DropDownOrientation.Enabled = true;
        // The status is unboxed directly into PageOrientation.
        Orientation = (PageOrientation)m_PrintPreviewer.QueryStatus("PageLayoutCurrentOrientation");
      }
      else
      {
        m_DropDownOrientation.Enabled = false;
      }
    }

    private void UpdateCurrentState_AutorepeatArea()
    {
      if (m_PrintPreviewer.MayExecute(CommandHelper.CreateMayExecuteCommand("AutorepeatAreaAutorepeatAreaSetup")) == MayExecuteResult.Yes)
      {
        toolStripButtonAutorepeatAreaSetup.Enabled = true;
      }
      else
      {
        toolStripButtonAutorepeatAreaSetup.Enabled = false;
      }
    }

    /// <summary>
    /// The group's enabled state follows the print-scaling command check, but the value is read
    /// back and written into the controls in both cases.
    /// </summary>
    private void UpdateCurrentState_PrintScaling()
    {
      if (m_PrintPreviewer.MayExecute(CommandHelper.CreateMayExecuteCommand("PageLayoutPrintScaling")) == MayExecuteResult.Yes)
      {
        toolStripExScaleToFitGroup.Enabled = true;
      }
      else
      {
        toolStripExScaleToFitGroup.Enabled = false;
      }
      PrintScaling = m_PrintPreviewer.QueryStatus("PageLayoutCurrentPrintScaling") as PrintScalingValue;
    }

    /// <summary>
    /// When the previewer returns no zoom factor, nothing is changed and the zoom controls keep
    /// their previous state.
    /// </summary>
    private void UpdateZoomButtons()
    {
      // disable zoom item events
      m_HandleZoomItemControlEvents = false;

      // zoomFactor is null if this command is not applicable
      object zoomFactorObj = m_PrintPreviewer.QueryStatus("ZoomFactor");
      if (zoomFactorObj != null)
      {
        double zoomFactor = (double)zoomFactorObj;
        toolStripExZoom.Enabled = true;
        foreach (ToolStripItem item in toolStripDropDownZoomFactor.DropDownItems)
        {
          ToolStripMenuItem menuItem = item as ToolStripMenuItem;
          if (menuItem != null && menuItem.Tag != null)
          {
            // Exact double comparison, so a factor not in the list, such as 0.9, leaves every item
            // unchecked.
            if (Convert.ToDouble(menuItem.Tag, CultureInfo.InvariantCulture) == zoomFactor)
            {
              menuItem.Checked = true;
            }
            else
            {
              menuItem.Checked = false;
            }
          }
        }

        // A 1.0-to-1.0 zoom command only tests whether zoom changes are allowed at all. If not,
        // the whole zoom group is disabled, even though it was enabled above.
        if (m_PrintPreviewer.MayExecute(CreateZoomCommand(1.0, 1.0)) == MayExecuteResult.Yes)
        {
          toolStripDropDownZoomFactor.Enabled = true;
          toolStripButtonZoom100.Enabled = true;
          if (m_PrintPreviewer.MayExecute(CreateZoomInCommand()) == MayExecuteResult.Yes)
          {
            toolStripButtonZoomIn.Enabled = true;
          }
          else
          {
            toolStripButtonZoomIn.Enabled = false;
          }
          if (m_PrintPreviewer.MayExecute(CreateZoomOutCommand()) == MayExecuteResult.Yes)
          {
            toolStripButtonZoomOut.Enabled = true;
          }
          else
          {
            toolStripButtonZoomOut.Enabled = false;
          }
        }
        else
        {
          toolStripExZoom.Enabled = false;
        }
      }

      // restore events for zoom items
      m_HandleZoomItemControlEvents = true;
    }


    #endregion Update State/Image/Tooltip

    #region Navigate through pages/samples/channels

    /// <summary>
    /// Sample and channel moves go through the context helper by command id. Page moves build
    /// commands for the previewer.
    /// </summary>
    private void GotoNextSample()
    {
      if (!HasNextSample)
        return;

      QueryAndExecuteCommand("NextSampleCommand");
    }

    private void GotoPreviousSample()
    {
      if (!HasPreviousSample)
        return;

      QueryAndExecuteCommand("PreviousSampleCommand");
    }

    private void GotoNextChannel()
    {
      if (!HasNextChannel)
        return;

      QueryAndExecuteCommand("NextChannelCommand");
    }

    private void GotoPreviousChannel()
    {
      if (!HasPreviousChannel)
        return;

      QueryAndExecuteCommand("PreviousChannelCommand");
    }

    /// <summary>
    /// Checks HasNextPage again before executing, so a stale enabled button cannot send a command.
    /// </summary>
    private void GotoNextPage()
    {
      if (!HasNextPage)
        return;

      IChangeCommand cmd = CreateNextPageCommand();
      if (m_PrintPreviewer.MayExecute(cmd) == MayExecuteResult.Yes)
        m_PrintPreviewer.Execute(cmd);
    }

    private void GotoPreviousPage()
    {
      if (!HasPreviousPage)
        return;

      IChangeCommand cmd = CreatePreviousPageCommand();
      if (m_PrintPreviewer.MayExecute(cmd) == MayExecuteResult.Yes)
        m_PrintPreviewer.Execute(cmd);
    }

    private bool HasNextSample
    {
      // The helper's status is cast directly to bool. The callers wrap these reads in try blocks.
      get { return (bool)(m_ContextHelper.QueryStatus("HasNextSample")); }
    }

    private bool HasPreviousSample
    {
      get { return (bool)(m_ContextHelper.QueryStatus("HasPreviousSample")); }
    }

    /// <summary>
    /// Needs both the previewer's channel flag and the helper's status. A missing flag gives false,
    /// and &amp;&amp; skips the helper whenever the flag is false.
    /// </summary>
    private bool HasNextChannel
    {
      get
      {
        object obj = m_PrintPreviewer.QueryStatus("ChannelNavigationAvailable");
        if (obj == null)
          return false;

        return (bool)obj &&
          (bool)(m_ContextHelper.QueryStatus("HasNextChannel"));
      }
    }

    private bool HasPreviousChannel
    {
      get
      {
        object obj = m_PrintPreviewer.QueryStatus("ChannelNavigationAvailable");
        if (obj == null)
          return false;

        return (bool)obj &&
          (bool)(m_ContextHelper.QueryStatus("HasPreviousChannel"));
      }
    }

    /// <summary>
    /// A page move is possible exactly when the previewer would run a new previous-page command.
    /// </summary>
    private bool HasPreviousPage
    {
      get
      {
        if (m_PrintPreviewer.MayExecute(CreatePreviousPageCommand()) == MayExecuteResult.Yes)
          return true;
        else
          return false;
      }
    }

    private bool HasNextPage
    {
      get
      {
        if (m_PrintPreviewer.MayExecute(CreateNextPageCommand()) == MayExecuteResult.Yes)
          return true;
        else
          return false;
      }
    }

    /// <summary>
    /// The helper supplies the command object for the given id. A missing command does nothing, and
    /// the command runs on the helper, not the previewer.
    /// </summary>
    private void QueryAndExecuteCommand(string commandStatusQueryId)
    {
      IChangeCommand cmd = m_ContextHelper.QueryStatus(commandStatusQueryId) as IChangeCommand;
      if (cmd == null)
        return;

      if (m_ContextHelper.MayExecute(cmd) == MayExecuteResult.Yes)
        m_ContextHelper.Execute(cmd);
    }

    #endregion Navigate through pages/samples/channels

    #region Wrapper for command creation

    /// <summary>
    /// The print button's text names the command. No inverse id is given.
    /// </summary>
    IChangeCommand CreatePrintCommand()
    {
      return new SimpleChangeCommand("Print", string.Empty, toolStripButtonPrint.Text, string.Empty);
    }

    /// <summary>
    /// Binds the new page setup to the current sheet, with the snapshot taken when the dialog
    /// opened as the old value.
    /// </summary>
    IChangeCommand CreatePageSetupCommand(IPageSetup pageSetup)
    {
      return new SheetChangeCommand<IPageSetup>(CurrentSheet,
                                                "PageLayoutPageSetup",
                                                "PageLayoutPageSetup",
                                                 Resources.ChangePageSetupCommandName,
                                                 Resources.ChangePageSetupCommandName,
                                                 pageSetup,
                                                 m_BackupPageSetup);
    }

    /// <summary>
    /// Internal and static so other classes can build the same page command. Its inverse is the
    /// previous-page id. HasNextPage creates a new one on every query.
    /// </summary>
    internal static IChangeCommand CreateNextPageCommand()
    {
      return new SimpleChangeCommand("GotoNextPage",
                                     "GotoPreviousPage",
                                     Resources.NextPage,
                                     Resources.PreviousPage);
    }

    internal static IChangeCommand CreatePreviousPageCommand()
    {
      return new SimpleChangeCommand("GotoPreviousPage",
                                     "GotoNextPage",
                                     Resources.PreviousPage,
                                     Resources.NextPage);
    }

    /// <summary>
    /// Zoom in and zoom out name each other as inverses, and both use the button text as their
    /// command name.
    /// </summary>
    IChangeCommand CreateZoomInCommand()
    {
      return new SimpleChangeCommand("ZoomIn",
                                     "ZoomOut",
                                     toolStripButtonZoomIn.Text,
                                     toolStripButtonZoomIn.Text);
    }

    IChangeCommand CreateZoomOutCommand()
    {
      return new SimpleChangeCommand("ZoomOut",
                                     "ZoomIn",
                                     toolStripButtonZoomOut.Text,
                                     toolStripButtonZoomOut.Text);
    }

    /// <summary>
    /// The same id serves both directions, so the inverse is the same command with the two values
    /// swapped. For example, 0.5 from 1.0 goes back to 1.0.
    /// </summary>
    IChangeCommand CreateZoomCommand(double newValue, double oldValue)
    {
      return new ChangeCommand<double>("ChangeZoomFactor",
                                     "ChangeZoomFactor",
                                     toolStripDropDownZoomFactor.Text,
                                     toolStripDropDownZoomFactor.Text,
                                     newValue,
                                     oldValue);
    }

    /// <summary>
    /// The sheet is read when the command is built, and the old value is the orientation from the
    /// last refresh.
    /// </summary>
    IChangeCommand CreateOrientationCommand(PageOrientation orientation)
    {
      return new SheetChangeCommand<PageOrientation>(CurrentSheet,
                                                   "PageLayoutOrientation",
                                                   "PageLayoutOrientation",
                                                  m_DropDownOrientation.Text,
                                                  m_DropDownOrientation.Text,
                                                  orientation,
                                                  m_BackupOrientation);
    }

    /// <summary>
    /// Uses m_BackupMargins from the last refresh as the old value, even when the new margins came
    /// from the custom dialog.
    /// </summary>
    IChangeCommand CreateMarginsCommand(MarginsCommandValue margins)
    {
      return new SheetChangeCommand<MarginsCommandValue>(CurrentSheet,
                                                       "PageLayoutMargins",
                                                       "PageLayoutMargins",
                                                     m_DropDownMargins.Text,
                                                     m_DropDownMargins.Text,
                                                     margins,
                                                     m_BackupMargins);
    }

    /// <summary>
    /// Named after the scale-to-fit group. The old value is the scaling last written by the
    /// PrintScaling setter.
    /// </summary>
    IChangeCommand CreatePrintScalingCommand(PrintScalingValue value)
    {
      return new SheetChangeCommand<PrintScalingValue>(CurrentSheet,
                                                     "PageLayoutPrintScaling",
                                                     "PageLayoutPrintScaling",
                                                   toolStripExScaleToFitGroup.Text,
                                                   toolStripExScaleToFitGroup.Text,
                                                   value,
                                                   m_BackupPrintScaling);
    }

    IChangeCommand CreateAutorepeatAreaSetupCommand(IAutoRepeatAreaDescription autoRepeatAreaDescription)
    {
      // The selection is read once, so the command's range and its overlying report-table row
      // count refer to the same cells.
      CellRange selection = this.CurrentCellSelection;
      return new CellRangeChangeCommand<IAutoRepeatAreaDescription>(CurrentSheet,
                                                                    selection,
                                                                    GetNumberOfOverlyingReportTableRows(selection),
                                                                    "AutorepeatAreaAutorepeatAreaSetup",
                                                                    "AutorepeatAreaAutorepeatAreaSetup",
                                                                    Resources.ChangeAutorepeatAreaSetupCommandName,
                                                                    Resources.ChangeAutorepeatAreaSetupCommandName,
                                                                    autoRepeatAreaDescription,
                                                                    m_BackupAutorepeatAreaDescription);
    }
    #endregion Wrapper for command creation
  }
}
