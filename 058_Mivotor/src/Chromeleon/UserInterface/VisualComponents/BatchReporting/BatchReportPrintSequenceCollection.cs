using Mivotor.Chromeleon.Data;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
    /// <summary>
    /// Represents a collection of sequences in context of the print report wizard flow.
    /// </summary>
    public class BatchReportPrintSequenceCollection : BatchReportSequenceCollection<BatchReportPrintInjectionCollection>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BatchReportPrintSequenceCollection"/> class.
        /// </summary>
        /// <param name="sequenceList">The sequences to store in the collection.</param>
        public BatchReportPrintSequenceCollection(IEnumerable<ISequence> sequenceList) : base(sequenceList)
        {
        }

        /// <summary>
        /// Executed to create an instance of the batch report injection collection to include in the sequence collection.
        /// </summary>
        /// <param name="sequence">The current sequence to create a batch report collection for.</param>
        /// <returns>returns an instance of the batch report injection collection for the given sequence.</returns>
        protected override BatchReportPrintInjectionCollection CreateBatchReportInjectionCollection(ISequence sequence)
        {
            return new BatchReportPrintInjectionCollection(sequence);
        }

        /// <summary>
        /// True when at least one sequence can print; false for an empty collection.
        /// </summary>
        public bool HaveDataToPrint
        {
            get { return this.FirstOrDefault(item => item.CanPrintReport) != null; }
        }

        /// <summary>
        /// Every sequence gets the same printer; those that cannot print ignore it.
        /// </summary>
        public void CopyPrinterSettings(System.Drawing.Printing.PrinterSettings printerSettings, bool changedPrinterSettings)
        {
            foreach (BatchReportPrintInjectionCollection item in this)
            {
                item.CopyPrinterSettings(printerSettings, changedPrinterSettings);
            }
        }
    }
}
