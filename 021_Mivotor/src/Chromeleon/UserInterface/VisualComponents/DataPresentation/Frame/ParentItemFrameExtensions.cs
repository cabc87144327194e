using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// Opens the window that shows an item of a sequence or folder (the object audit trail opens the restored item so).
    /// </summary>
    public static class ParentItemFrameExtensions
    {
        /// <summary>
        /// Opens (or brings to front) the window of <paramref name="item"/>: the window of the sequence
        /// <paramref name="parent"/> with the item shown there, else the item's own window, opened in
        /// <paramref name="transactionContext"/> where one is given.
        /// </summary>
        public static FrameInfo ActivateFrame(this IParentItem parent, IDataItem item, FrameTransactionContext transactionContext)
        {
            var sequence = parent as ISequence ?? item as ISequence;
            if (sequence != null)
                return FrameManager.OpenSequenceFrame(sequence, item as IInjection, null, item as IDataPresentationLayout, transactionContext);
            if (transactionContext == null)
                return FrameManager.OpenFrame(item);
            if (item is IInstrumentMethod)
                return FrameManager.OpenInstrumentMethodFrame((IInstrumentMethod)item, transactionContext);
            if (item is IProcessingMethod)
                return FrameManager.OpenProcessingMethod((IProcessingMethod)item, transactionContext);
            if (item is ISpectraLibrary)
                return FrameManager.OpenSpectralLibrary((ISpectraLibrary)item, transactionContext);
            if (item is IReportDefinition)
                return FrameManager.OpenReportDefinition((IReportDefinition)item, transactionContext);
            if (item is IElectronicReport)
                return FrameManager.OpenElectronicReport((IElectronicReport)item, transactionContext);
            if (item is IInjectionQueryDataItem)
                return FrameManager.OpenQueryFrame((IInjectionQueryDataItem)item, transactionContext);
            return FrameManager.OpenFrame(item);
        }
    }
}
