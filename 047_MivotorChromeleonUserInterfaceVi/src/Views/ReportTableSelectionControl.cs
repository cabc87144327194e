/*
 * Specialises the sheet object selection control for report tables: it marks the tables on the
 * current sheet and tracks which one the cell selection touches. Status changes from the template
 * (current cell, graphical object selection, current sheet) re-run that selection logic. Sample
 * list, sample, channel and peak changes in the environment context call
 * RefreshSheetObjectSelection instead. The chosen table is exposed as SelectedReportTableObject,
 * and ReportTableSelected fires only when that reference changes. HookEventHandler and
 * UnhookEventHandler must be called in pairs on the same template so that every handler they add
 * is also removed.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
  using Mivotor.Common.Controls.SpreadsheetControl;
  using Mivotor.Common.LogicUtil.Commands;

    /// <summary>
  /// Summary description for ReportTableSelectionControl.
  /// </summary>
  public class ReportTableSelectionControl : SheetObjectSelectionControl
  {
    #region Constructors / Destructors

    public ReportTableSelectionControl() : base()
    {
      //
      // Required for Windows Forms Designer support
      //
      InitializeComponent();
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Set only by SelectCurrentSheetObject, and null when the selection touches no report table.
    /// </summary>
    public IReportTableObject SelectedReportTableObject { get; private set; }

    #endregion Public Properties

    #region Public Methods

    public override void Render(IReportDefinition reportTemplate, bool selectFirstSheet, bool isCurrentReportTemplate)
    {
      if (reportTemplate != null)
      {
        //filter sheets without report table
        var sheets = reportTemplate.SheetCollection.Where(s => s.SheetObjectCollection.Count(o => o is IReportTableObject) == 0).ToList();
        RenderInternal(reportTemplate, sheets, selectFirstSheet, isCurrentReportTemplate);
      }
      else
      {
        // A null template clears the view with no sheets and both flags false.
        RenderInternal(null, null, false, false);
      }
    }

    #endregion Public Methods

    #region Protected Methods

    protected override void HookEventHandler(IReportDefinition reportTemplate)
    {
      base.HookEventHandler(reportTemplate);
      // The context handlers are attached only when the template has an environment;
      // UnhookEventHandler checks the same condition so both sides stay matched.
      reportTemplate.StatusChanged += ReportTemplateOnStatusChanged;
      if (reportTemplate.Environment != null)
      {
        reportTemplate.Environment.Context.OnSampleListChanged += OnSampleListChanged;
        reportTemplate.Environment.Context.OnSampleChanged += OnSampleChanged;
        reportTemplate.Environment.Context.OnChannelChanged += OnChannelChanged;
        reportTemplate.Environment.Context.OnPeakChanged += OnPeakChanged;
      }
    }

    protected override void UnhookEventHandler(IReportDefinition reportTemplate)
    {
      base.UnhookEventHandler(reportTemplate);
      reportTemplate.StatusChanged -= ReportTemplateOnStatusChanged;
      if (reportTemplate.Environment != null)
      {
        reportTemplate.Environment.Context.OnSampleListChanged -= OnSampleListChanged;
        reportTemplate.Environment.Context.OnSampleChanged -= OnSampleChanged;
        reportTemplate.Environment.Context.OnChannelChanged -= OnChannelChanged;
        reportTemplate.Environment.Context.OnPeakChanged -= OnPeakChanged;
      }
    }

    protected override Mivotor.Common.Controls.CellRange SetNormalMarkers(ISheetObject sheetObject)
    {
      IReportTableObject gro = sheetObject as IReportTableObject;
      if (gro != null)
      {
          // Unselected tables get red normal markers. The range is returned for report tables and
          // null for any other sheet object.
          gro.Parent.Renderer.CellRenderer.SetMarkers(gro.Range, MarkerType.Normal,
                                             System.Drawing.Color.Red);
        return gro.Range;
      }
      return null;
    }

    protected override void MoveToSheetObject(ISheetObject sheetObject)
    {
      IReportTableObject gro = sheetObject as IReportTableObject;
      if (gro != null)
      {
        // Scrolls so the table's top row sits eight rows below the first visible row; for example,
        // a table starting at row 20 scrolls to row 12.
        ScrollToRow(gro.Range.Top - 8);
        ScrollToColumn(gro.Range.Left);
        // The cell selection moves to the table's top-left cell.
        gro.Parent.Renderer.CellRenderer.Selection = new Mivotor.Common.Controls.CellRange(gro.Range.Left, gro.Range.Top);
      }
    }

    protected override void SelectCurrentSheetObject()
    {
      // The previous table is kept so the event below fires only on a real change.
      var oldSelectedReportTableObject = SelectedReportTableObject;
      SelectedReportTableObject = null;

      var selectedReportTableObjectList = new List<IReportTableObject>();

      Mivotor.Common.Controls.ICellRenderer cellRenderer = ReportTemplate.CurrentSheet.Renderer.CellRenderer;
      var curSelection = cellRenderer.Selection;
      if (curSelection != null)
      {
        // Collects, in collection order, every report table whose range intersects the current
        // selection.
        selectedReportTableObjectList = ReportTemplate.CurrentSheet.SheetObjectCollection.Cast<ISheetObject>().Where(
          s => s is IReportTableObject && ((IReportTableObject)s).Range.Intersect(curSelection) != null).Select(
            s => s as IReportTableObject).ToList();
        //Only the first report table should be marked.
        if (selectedReportTableObjectList.Count > 0)
        {
          // Only the first intersecting table gets drag markers. Any later intersecting tables are
          // also in the list, so the loop below skips them and they get no marker.
          selectedReportTableObjectList[0].Renderer.SetMarkers(selectedReportTableObjectList[0].Range, MarkerType.Drag, SheetObjectSelectionColor);
          SelectedReportTableObject = selectedReportTableObjectList[0];
        }
      }

      // Every other report table on the current sheet is reset to normal markers.
      foreach (ISheetObject sheetObject in ReportTemplate.CurrentSheet.SheetObjectCollection)
      {
        IReportTableObject gro = sheetObject as IReportTableObject;
        if (gro == null || selectedReportTableObjectList.Contains(gro))
        {
          continue;
        }

        SetNormalMarkers(sheetObject);
      }

      // The comparison is by reference, so moving the selection within the same table raises no
      // event.
      if (oldSelectedReportTableObject != SelectedReportTableObject)
      {
        if (this.ReportTableSelected != null)
        {
          this.ReportTableSelected(this, new EventArgs());
        }
      }
    }

    #endregion Protected Methods

    #region Events

    public event EventHandler ReportTableSelected;

    void ReportTemplateOnStatusChanged(object sender, StatusChangedEventArgs e)
    {
      // Only these three status ids re-evaluate the selection; other status changes are ignored.
      if (e.StatusId.Equals("CurrentCellChanged") || e.StatusId.Equals("GraphicalObjectSelectionChanged")
        || e.StatusId.Equals("ReportDefinitionCurrentSheetChanged"))
      {
        SelectCurrentSheetObject();
      }
    }

    private void OnSampleListChanged(object sender, SampleListContextData.EventArgs eventArgs)
    {
      // The four context handlers below all refresh the selection in the same way.
      RefreshSheetObjectSelection();
    }

    private void OnSampleChanged(object sender, SampleContextData.EventArgs eventArgs)
    {
      RefreshSheetObjectSelection();
    }

    private void OnChannelChanged(object sender, ChannelContextData.EventArgs eventArgs)
    {
      RefreshSheetObjectSelection();
    }

    private void OnPeakChanged(object sender, PeakContextData.EventArgs eventArgs)
    {
      RefreshSheetObjectSelection();
    }
    #endregion

    #region Cleanup

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion Cleanup

    #region Windows Designer
    /// <summary>
    /// Required designer variable
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportTableSelectionControl));
      this.SuspendLayout();
      // 
      // ReportTableSelectionControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "ReportTableSelectionControl";
      this.ResumeLayout(false);
    }

    #endregion Windows Designer
  }
}
