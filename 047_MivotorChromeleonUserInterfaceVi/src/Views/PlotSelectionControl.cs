/*
 * Picks one plot on the current sheet of a report template and marks it. Render and the
 * IsSelectable filter decide which sheet objects count, based on Options. After HookEventHandler
 * subscribes to the template's StatusChanged, changes to the cell selection, the graphical
 * selection or the current sheet lead to SelectCurrentSheetObject. That method sets
 * SelectedPlotObject and redraws the markers. PlotSelected is raised only when the chosen plot
 * changes. UnhookEventHandler must later remove the same subscription.
 */
#pragma warning disable SA1200
#pragma warning disable SA1300

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
  using Mivotor.Common.Controls;
  using Mivotor.Common.Controls.SpreadsheetControl;
  using System.Linq;

  using Color = System.Drawing.Color;

  /// <inheritdoc />
  public partial class PlotSelectionControl : SheetObjectSelectionControl
  {
    #region Public Events

    /// <inheritdoc />
    public event System.EventHandler? PlotSelected;
    #endregion

    #region Public Enums

    /// <summary>
    ///   Options available to filter the sheet objects which are displayed in the preview.
    /// </summary>
    /// <inheritdoc />
    public enum PreviewOptions
    {
      /// <summary>
      ///   Sheet objects which render plots are previewed unless they are result charts.
      /// </summary>
      /// <inheritdoc />
      OnlyPlotsWithoutResultCharts,

      /// <summary>
      ///   Only result charts are previewed.
      /// </summary>
      /// <inheritdoc />
      OnlyResultCharts
    }
    #endregion

    #region Constructors and Destructors

    /// <inheritdoc />
    public PlotSelectionControl()
    {
      this.InitializeComponent();

      // The default previews every plot except result charts; callers switch to OnlyResultCharts
      // through the property before rendering.
      this.Options = PlotSelectionControl.PreviewOptions.OnlyPlotsWithoutResultCharts;
    }
    #endregion

    #region Public Properties

    /// <summary>
    ///   Gets or sets the constraints to display sheet objects properly in the preview.
    /// </summary>
    public PreviewOptions Options { get; set; }

    /// <summary>
    ///   Gets the selected plot of the current sheet.
    /// </summary>
    public IPlotObject? SelectedPlotObject { get; private set; }
    #endregion

    #region Public Methods and Operators

    /// <inheritdoc />
    public override void Render( IReportDefinition? reportTemplate,
                                 bool              selectFirstSheet,
                                 bool              isCurrentReportTemplate )
    {
      if( reportTemplate is not null )
      {
        // Collects the sheets whose object collection holds no object that IsSelectable accepts
        // under the current Options, and hands that list to RenderInternal.
        var sheets = ( from s
                       in reportTemplate.SheetCollection
                       where s.SheetObjectCollection.Count( o => this.IsSelectable( o ) ) == 0
                       select s ).ToList();

        this.RenderInternal( reportTemplate, sheets, selectFirstSheet, isCurrentReportTemplate );
      }
      else
      {
        // With no template, RenderInternal gets nulls and both flags false.
        this.RenderInternal( null, null, false, false );
      }
    }
    #endregion

    #region Methods

    /// <inheritdoc />
    protected override void HookEventHandler( IReportDefinition? reportTemplate )
    {
      base.HookEventHandler( reportTemplate );

      // Subscribes the same handler that UnhookEventHandler removes, so the two calls must be
      // paired for each template.
      reportTemplate!.StatusChanged += this.ReportTemplateOnStatusChanged;
    }

    /// <inheritdoc />
    protected override void MoveToSheetObject( ISheetObject sheetObject )
    {
      var gObj = sheetObject as IPlotObject;
      if( !this.IsSelectable( sheetObject ) )
      {
        return;
      }

      // Scrolls to nine rows above the plot's top cell, e.g. a plot whose top is row 20 scrolls to
      // row 11, then to the plot's left column.
      this.ScrollToRow( ( int )gObj!.CellCoordinates.Top - 9 );
      this.ScrollToColumn( ( int )gObj.CellCoordinates.Left );
      // Makes the plot the new selection rather than adding it to an existing one.
      gObj.Select( SelectionType.New );
    }

    /// <inheritdoc />
    protected override CellRange? SetNormalMarkers( ISheetObject sheetObject )
    {
      var pObj = sheetObject as IPlotObject;
      // A non-plot object casts to null, and IsSelectable rejects null under both options, so such
      // objects return null and get no marker.
      if( !this.IsSelectable( pObj ) )
      {
        return null;
      }

      // Gives an unselected plot black markers in red; SelectCurrentSheetObject uses this for
      // every object except the chosen plot.
      pObj!.Renderer.SetMarkers( pObj.Id,
                                 MarkerType.Black,
                                 Color.Red );
      return pObj.CellCoordinates.ConvertToCellRange();
    }

    /// <inheritdoc />
    protected override void UnhookEventHandler( IReportDefinition? reportTemplate )
    {
      base.UnhookEventHandler( reportTemplate );

      // Must match the subscription made in HookEventHandler, or the control keeps reacting to a
      // template it no longer shows.
      reportTemplate!.StatusChanged -= this.ReportTemplateOnStatusChanged;
    }

    /// <summary>
    /// Options decides which objects count. OnlyPlotsWithoutResultCharts accepts plots that are not
    /// result charts, and OnlyResultCharts accepts result charts only. Any other enum value accepts
    /// nothing.
    /// </summary>
    private bool IsSelectable( ISheetObject sheetObject )
    {
      if( this.Options == PlotSelectionControl.PreviewOptions.OnlyPlotsWithoutResultCharts )
      {
        return sheetObject is IPlotObject && ! ( sheetObject is IResultChartObject );
      }

      if( this.Options == PlotSelectionControl.PreviewOptions.OnlyResultCharts )
      {
        return sheetObject is IResultChartObject;
      }

      return false;
    }

    /// <inheritdoc />
    private void ReportTemplateOnStatusChanged( object?                                                 sender,
                                                Mivotor.Common.LogicUtil.Commands.StatusChangedEventArgs e )
    {
      // Only these three status ids trigger a new selection; every other status change is ignored.
      if( e.StatusId.Equals( "GraphicalObjectSelectionChanged" ) ||
          e.StatusId.Equals( "CurrentCellChanged" ) ||
          e.StatusId.Equals( "ReportDefinitionCurrentSheetChanged" ) )
      {
        this.SelectCurrentSheetObject();
      }
    }

    /// <inheritdoc />
    protected override void SelectCurrentSheetObject()
    {
      // Keeps the old choice so PlotSelected fires only when the reference actually changes.
      var previousSelectedPlotObject = this.SelectedPlotObject;

      this.SelectedPlotObject = null;

      var curSelection = this.ReportTemplate!.CurrentSheet!.Renderer.CellRenderer!.Selection;
      // A cell selection takes priority: the first selectable plot whose cell range overlaps it
      // wins, in collection order.
      if( curSelection is not null )
      {
        var sheets = from s in this.ReportTemplate.CurrentSheet.SheetObjectCollection.Cast< ISheetObject >()
                     where this.IsSelectable( s ) &&
                           ( s as IPlotObject )!.CellCoordinates.ConvertToCellRange().Intersect( curSelection ) != null
                     select s as IPlotObject;

        var sheetObjects = sheets.ToList();
        if( sheetObjects.Any() )
        {
          this.SelectedPlotObject = sheetObjects[ 0 ];
        }
      }
      else
      {
        // With no cell selection, the choice falls back to the first selectable object among the
        // sheet's selected graphical objects.
        var gObjectList = this.ReportTemplate!.CurrentSheet!.SelectedGraphicalObjects;
        if( gObjectList.Any() )
        {
          var result =
            gObjectList.Where( g => this.IsSelectable( g ) )
                       .ToList();
          if( result.Any() )
          {
            this.SelectedPlotObject = result[ 0 ] as IPlotObject;
          }
        }
      }

      // Resets every other object to normal markers before the chosen plot gets its highlight, so
      // a previously chosen plot loses its grid markers.
      foreach( var sheetObject
        in this.ReportTemplate!.CurrentSheet!.SheetObjectCollection )
      {
        var gObj = sheetObject as IGraphicalObject;
        if( !ReferenceEquals( gObj, this.SelectedPlotObject ) )
        {
          this.SetNormalMarkers( sheetObject );
        }
      }

      if( this.SelectedPlotObject is not null )
      {
        this.SelectedPlotObject.Renderer.SetMarkers( this.SelectedPlotObject.Id,
                                                     MarkerType.Grid | MarkerType.Black,
                                                     SheetObjectSelectionColor );
      }

      // Also fires when the selection drops from a plot to null.
      if( !ReferenceEquals( previousSelectedPlotObject, this.SelectedPlotObject ) )
      {
        this.PlotSelected?.Invoke( this, new System.EventArgs() );
      }
    }
    #endregion
  }
}
#pragma warning restore SA1300
#pragma warning restore SA1200
