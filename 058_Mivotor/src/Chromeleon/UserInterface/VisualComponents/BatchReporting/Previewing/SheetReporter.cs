using System;

using Mivotor.Common.Controls;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using static Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities.CombinedFormulaInterpreter;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext;


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing {
  /// <summary>
  /// A helper class which allows reporting of a single injection into a sheet.
  /// </summary>
  /// <remarks>
  /// This class processes a <see cref="IReportDefinition"/> and interprets all
  /// injection specific variables. The result is a fully assigned printable
  /// sheet.
  /// </remarks>
  internal class SheetReporter : BaseInjectionReporter {
    SignatureVariablePrintContext m_SignatureVariablePrintContext;

    /// <summary>
    /// Ctor receiving a report definition and a renderer.
    /// </summary>
    /// <param name="reportDefinition">The report definition to apply.</param>
    /// <param name="renderer">The <see cref="IWorkbook"/> to use for rendering.</param>
    /// <param name="cloneReportDefinition">Indicates if the given report definition has to be cloned or not</param>
    public SheetReporter(IReportDefinition reportDefinition,
                        IWorkbook renderer,
                        bool cloneReportDefinition) {
      // With cloning, the caller's definition is left unchanged by the renderer and visibility
      // assignments below. The clone needs the original's environment and selected sheets copied
      // back onto it.
      if (cloneReportDefinition) {
        // Runs in the constructor, so this only disposes a definition that the base class may
        // already have set.
        if (ReportDefinition != null) {
          ReportDefinition.Dispose();
          ReportDefinition = null;
        }

        // The cast gives null if the clone is not an IReportDefinition, and the next line then
        // throws.
        ReportDefinition = reportDefinition.Clone() as IReportDefinition;
        ReportDefinition.Environment = reportDefinition.Environment;

        // Update selected sheets:
        ReportDefinition.SelectedSheets = reportDefinition.SelectedSheets;
      } else {
        ReportDefinition = reportDefinition;
      }

      // This must follow the assignment above, since both branches decide which definition's
      // environment context is used.
      ContextHelper = new DataPresentationContextHelper(ReportDefinition.Environment.Context);
      ReportDefinition.Renderer = renderer;
      ReportDefinition.Visible = true;
      using (new GeneralReportInfoScope()) {
        // Only the selected sheets are rendered, together with background pictures, before the
        // per-sheet header and footer infos are built.
        ReportDefinition.CurrentSheet.Render(RenderOptions.RenderAllSheetObjects);
      }

      InitializeSheetInfoCollection(ReportDefinition);
    }

    public SheetInfo CurrentSheetInfo {
      get {
        // Throws if the current sheet's name has no entry in the collection, for example after the
        // sheet is renamed.
        return SheetInfoCollection[ReportDefinition.CurrentSheet.Name];
      }
    }

    SignatureVariablePrintContext SignatureVariablePrintContext {
      get {
        // Created lazily and reused for every later sheet this reporter processes.
        if (m_SignatureVariablePrintContext == null) {
          m_SignatureVariablePrintContext = new SignatureVariablePrintContext();
        }

        return m_SignatureVariablePrintContext;
      }
    }

    /// <summary>
    /// Renders the sheet and computes the total number of pages.
    /// </summary>
    /// <param name="resetAutorepeatArea">Resets the autorepeat area.</param>
    /// <param name="renderMaxPages">Maximum of pages to be rendered at once</param>
    /// <param name="renderCompleted">Indicates if autorepeat area rendering has been completed</param>
    /// <returns>Total number of pages of the current sheet.</returns>
    public int ComputeNumberOfPagesToPrint(bool resetAutorepeatArea, int renderMaxPages, out bool renderCompleted) {
      // Rendering may stop after renderMaxPages pages. While renderCompleted is false, the caller
      // must call again with resetAutorepeatArea false to continue.
      return ProcessCurrentSheet(resetAutorepeatArea, renderMaxPages, out renderCompleted);
    }
    
    /// <summary>
    /// Prepares the <see cref="SheetInfo"/> object to reflect the header and footer
    /// strings of the <see cref="ISheet"/> object.
    /// </summary>
    public void ReadFromPageSetup() {
      CurrentSheetInfo.ReadFromPageSetup();
    }

    /// <summary>
    /// Exports header and footer data to the <see cref="ISheet"/> object.
    /// This is to avoid triggering events caused by changing header and footer strings.
    /// In this case, view of the sheet will not be updated.
    /// This method should be called after printing is completed, just to make sure
    /// that the sheet shows the correct header and footer strings.
    /// </summary>
    public void WriteToPageSetup() {
      CurrentSheetInfo.WriteToPageSetup();
    }

    #region Working Methods

    int ProcessCurrentSheet(bool resetAutorepeatArea, int renderMaxPages, out bool renderCompleted) {
      try {
        using (new GeneralReportInfoScope()) {
          ISheetDescription sheet = ReportDefinition.CurrentSheet;
          // This switch changes the view scale to a factor equal to 1.
          ResetViewScale(sheet);
          // Forces an update of the data presentation context associated with the
          // autorepeat area. The autorepeat area will be re-rendered.
          sheet.AutoRepeatAreaDescription.UpdateDataPresentationContext(resetAutorepeatArea);
          // Only a reset forgets which injections were already repeated. Without a reset the next
          // Render call continues after them.
          if (resetAutorepeatArea) {
            sheet.AutoRepeatAreaDescription.ClearListOfAlreadyRepeatedInjections();
          }

          renderCompleted = sheet.AutoRepeatAreaDescription.Render(renderMaxPages);

          // Restores header and footer — as specified in the report definition,
          // in case they were modified by the previous injection.
          SheetInfo sheetInfo = SheetInfoCollection[sheet.Name];
          // The header and footer must be restored before formulas are interpreted. Otherwise the
          // previous injection's resolved text would be kept instead of the template formulas.
          RestoreHeaderFooter(sheetInfo);
          string resultValue;
          Utilities.InterpretChromeleonFormulaOfHeaderFooter(sheet.Renderer, sheet.Parent.CurrentReportContext,
                                                            new InterpretationOptions(true, false), out resultValue);
          // Interpret the page number and the page count in the header and footer before printing occurs
          if (renderCompleted) {
            // A page count of -1 appears to mark the total as still unknown, because the
            // autorepeat area is not fully rendered yet.
            InterpretPagesOfHeaderFooter(sheetInfo, 0, 0);
          } else {
            InterpretPagesOfHeaderFooter(sheetInfo, 0, -1);
          }

          // Adding signature variables as the last step.
          Utilities.InterpretChromeleonFormulaOfHeaderFooter(sheet.Renderer, SignatureVariablePrintContext,
                                                            new InterpretationOptions(false, true), out resultValue);

          // Gets the total number of pages in order to process everything else within PageInfo.
          return ReportDefinition.Renderer.PrintEngine.ComputeNumberOfPagesToPrint();
        }
      } catch (Exception) {
        // Rethrowing leaves the exception and its stack unchanged. Nothing is restored when this
        // throws.
        throw;
      }
    }

    #endregion // Working Methods
  }
}
