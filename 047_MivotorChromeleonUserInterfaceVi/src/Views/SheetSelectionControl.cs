/*
 * Shows the sheets of a report template and marks the used area of each sheet. Render turns on
 * sheet object markers and clears the list of sheets already marked. When a sheet becomes current,
 * SelectCurrentSheetObject raises CurrentSheetChanged. The first time a sheet name is seen, that
 * method draws red borders around the sheet's used range. RemoveSmartLinksInternal clears link
 * settings on a sheet's objects that point to link sources on other sheets of the same template.
 */
#pragma warning disable SA1200
#pragma warning disable SA1300
#pragma warning disable SA1407
#pragma warning disable SA1402

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
  using Mivotor.Common.Controls;
  using Mivotor.Common.LogicUtil.Commands;
  using Syncfusion.Grouping;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Linq;

  /// <inheritdoc />
  public partial class SheetSelectionControl : SheetObjectSelectionControl
  {
    /// <summary>
    ///   The event raised when the current sheet is changed.
    /// </summary>
    public event System.EventHandler? CurrentSheetChanged;

    /// <summary>
    /// Names of sheets already outlined since the last Render; matched by name, so two sheets with
    /// equal names are outlined once.
    /// </summary>
    private IList<string> m_AlreadyMarkedSheets = new List<string>();

    /// <inheritdoc />
    public SheetSelectionControl()
    {
      this.InitializeComponent();
    }

    /// <inheritdoc />
    public override void Render( IReportDefinition? reportTemplate,
                                 bool              selectFirstSheet,
                                 bool              isCurrentReportTemplate )
    {
      // Clearing first means every sheet is outlined again after a new render.
      this.m_AlreadyMarkedSheets.Clear();
      if( reportTemplate is not null )
      {
        reportTemplate.ShowSheetObjectMarkers = true;
      }

      base.Render( reportTemplate,
                   selectFirstSheet,
                   isCurrentReportTemplate );
    }

    /// <summary>
    ///   Removes the out dated SmartLinks from chart plots and multi level group sheets.
    /// </summary>
    /// <param name="reportTemplate">The report scheme.</param>
    internal static void RemoveSmartLinksInternal( IReportDefinition reportTemplate )
    {
      // Link sources of all sheets, gathered once so cross-sheet lookups need not rescan each
      // sheet.
      var linkSources = new List< ILinkSource >();

      foreach( var sheet in reportTemplate.SheetCollection )
      {
        linkSources.AddRange( sheet.GetLinkSourceObjects() );
      }

      foreach( var sheet in reportTemplate.SheetCollection )
      {
        foreach( var obj in sheet.SheetObjectCollection )
        {
          // Objects without a link target have no link settings to check.
          if( obj.LinkTargetObject is null )
          {
            continue;
          }

          using var e = obj.LinkTargetObject.LinkSettingsCollection.GetEnumerator();
          while( e.MoveNext() )
          {
            var linkSettings = e.Current;
            // An empty source id means the setting is unlinked already.
            if( string.IsNullOrEmpty( linkSettings.LinkedSourceId ) )
            {
              continue;
            }

            // A source on the same sheet keeps the link. One found only on another sheet clears
            // the id. One found on no sheet is left untouched, e.g. an id that matches a source on
            // sheet 2 but not on sheet 1 is cleared on sheet 1.
            var foundLinkSource =
              sheet.GetLinkSourceObjects()
                   .FirstOrDefault( l => l.Id.Equals( linkSettings.LinkedSourceId ) );

            // no match found on the current sheet look for the link source in all sheets
            if( foundLinkSource is null )
            {
              if( linkSources.FirstOrDefault( l => l.Id.Equals( linkSettings.LinkedSourceId ) ) is not null )
              {
                // links to source objects of other sheets are removed
                linkSettings.LinkedSourceId = string.Empty;
              }
            }
          }
        }
      }
    }

    /// <inheritdoc />
    protected override void RemoveSmartLinks( IReportDefinition reportTemplate )
    {
      SheetSelectionControl.RemoveSmartLinksInternal( reportTemplate );
    }

    /// <inheritdoc />
    protected override void SelectCurrentSheetObject()
    {
      var sheet = this.ReportTemplate!.Renderer.CurrentSheet;

      // Raised on every call, even for a sheet that was already outlined.
      if( this.CurrentSheetChanged is not null )
      {
        this.CurrentSheetChanged.Invoke( this, new System.EventArgs() );
      }

      if( this.m_AlreadyMarkedSheets.Contains( sheet.Name ) )
      {
        return; // do not mark sheets more than once
      }

      var selectedRow = 0;
      var selectedColumn = 0;
      // Finds the last used row and column, counting graphical objects; the bounds check below
      // handles negative results.
      sheet.GetLastRowIncludingGraphicalObjects( out selectedRow,
                                                 out selectedColumn );

      if( selectedRow >= 0 &&
          selectedColumn >= 0 )
      {
        // if selected row is hidden, use an unhidden row of the selection
        while( sheet.IsHiddenRow( selectedRow ) && selectedRow < sheet.CellRenderer.MaximumRow )
        {
          // Stops at MaximumRow, so a sheet whose rows are hidden through the end still gets a
          // border.
          selectedRow++;
        }

        // The border formats below apply to this selection, from the origin to the last used
        // column and row.
        sheet.CellRenderer.Selection = new CellRange( 0, 0, selectedColumn, selectedRow );
        // Mark sheet
        sheet.CellRenderer.SetCellBorderFormat(
                                               new CellBorderFormat( CellBorderStyle.SingleLine,
                                                                    CellBorderWeight.Thin,
                                                                    Color.Red ),
                                               CellBorder.Bottom |
                                               CellBorder.Right );
        // Top and left edges get normal weight, while bottom and right get thin weight.
        sheet.CellRenderer.SetCellBorderFormat(
                                               new CellBorderFormat( CellBorderStyle.SingleLine,
                                                                    CellBorderWeight.Normal,
                                                                    Color.Red ),
                                               CellBorder.Top | CellBorder.Left );
        // Restores a single-cell selection at the origin and scrolls there, so the temporary range
        // does not stay selected.
        sheet.CellRenderer.Selection = new CellRange( 0, 0 );
        this.ScrollToRow( 0 );
        this.ScrollToColumn( 0 );
      }

      // Recorded even when no used range was found, so an empty sheet is not checked again until
      // the next Render.
      this.m_AlreadyMarkedSheets.Add( sheet.Name );
    }

    /// <inheritdoc />
    protected override bool ShowMarkerOfAllSheetObjects
    {
      get
      {
        // Tells the base control to show markers for every sheet object, not only selected ones.
        return true;
      }
    }
  }
}
#pragma warning restore SA1402
#pragma warning restore SA1300
#pragma warning restore SA1200
