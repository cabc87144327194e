using Mivotor.Chromeleon.Data;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
    /// <summary>
    /// Represents a collection of sequences in context of the export report wizard flow.
    /// </summary>
    public class BatchReportExportSequenceCollection : BatchReportSequenceCollection<BatchReportExportInjectionCollection>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BatchReportExportSequenceCollection"/> class.
        /// </summary>
        /// <param name="sequenceList">The sequences to store in the collection.</param>
        public BatchReportExportSequenceCollection(IEnumerable<ISequence> sequenceList) : base(sequenceList)
        {
        }

        /// <summary>
        /// Executed to create an instance of the batch report injection collection to include in the sequence collection.
        /// </summary>
        /// <param name="sequence">The current sequence to create a batch report collection for.</param>
        /// <returns>returns an instance of the batch report injection collection for the given sequence.</returns>
        protected override BatchReportExportInjectionCollection CreateBatchReportInjectionCollection(ISequence sequence)
        {
            // Each sequence gets its own export collection with its own cloned settings.
            return new BatchReportExportInjectionCollection(sequence);
        }

        public bool HaveDataToExport
        {
            get
            {
                // True when at least one sequence could export; false for an empty collection.
                return this.FirstOrDefault(item => item.CanExportDefaultReport) != null;
            }
        }

        /// <summary>
        /// Applies the same folder to every sequence; sequences that cannot export ignore it.
        /// </summary>
        public void SetFolder(string folder)
        {
            foreach (BatchReportExportInjectionCollection item in this)
            {
                item.SetFolder(folder);
            }
        }

        public void SetSubFolder(string subFolderFormula)
        {
            foreach (BatchReportExportInjectionCollection item in this)
            {
                item.SetSubFolder(subFolderFormula);
            }
        }

        /// <summary>
        /// Checks the folder once per sequence, since each one interprets it in its own report
        /// context.
        /// </summary>
        public void CheckFolder(string folder)
        {
            foreach (BatchReportExportInjectionCollection item in this)
            {
                item.CheckFolder(folder);
            }
        }

        /// <summary>
        /// As with CheckFolder, the formula is interpreted separately for each sequence.
        /// </summary>
        public void CheckSubFolder(string subFolderFormula)
        {
            foreach (BatchReportExportInjectionCollection item in this)
            {
                item.CheckSubFolder(subFolderFormula);
            }
        }
    }
}
