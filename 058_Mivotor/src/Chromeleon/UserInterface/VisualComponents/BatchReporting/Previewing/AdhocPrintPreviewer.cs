/*
 * Previews a report like its base previewer, but printing hands the inherited report definition
 * and the caller's printer settings to a new batch print engine.
 */
using System.Drawing.Printing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing
{
    public class AdhocPrintPreviewer : ElectronicReportPreviewer
    {
        public AdhocPrintPreviewer(IWorkbook renderer, DataPresentationContextHelper contextHelper, IUndoRedo undoRedo) :
            base(renderer, contextHelper, undoRedo)
        {
        }

        public override void Print(PrinterSettings printerSettings)
        {
            // A fresh engine is created on every call, so no print state carries over between
            // calls.
            BatchPrintEngine batchPrintEngine = new BatchPrintEngine();
            batchPrintEngine.PrintAdhocPreview(ElectronicReportDefinition, printerSettings);
        }
    }
}
