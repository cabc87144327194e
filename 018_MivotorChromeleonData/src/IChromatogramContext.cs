using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Internal interface that expose internal FileStorage data
    /// </summary>
    internal interface IChromatogramContext
    {
        /// <summary>
        /// Injection that owns this chromatogram.
        /// </summary>
        IInjection Injection { get; }

        /// <summary>
        /// Reader for the signal data; may become unusable once the chromatogram has been made
        /// persistent.
        /// </summary>
        ISignalReader SignalReader { get; }

        /// <summary>
        /// Gets whether the chromatogram can be made persistent
        /// </summary>
        /// <remarks>
        /// 
        /// If the data file represented by this chromatogram object is a temporary file, its contents will be written to file before the FileStorage structure is saved.
        /// To allow for an out of process file write to be performed in case the temporary file is still open either for write or for read, the temporary file needs to be closed.
        /// This means that the chromatogram object cannot be accessed anymore. Thus before making temporary chromatograms of an injection persistent, <see cref="ChromatogramCanBeMadePersistent"/> is queried.
        /// If it returns false, no temporary chromatograms of that injection can be made persistent. 
        /// No temporary signals will be written, evaluation results will not be written to the result table. 
        /// Evaluation reports that point to a temporary chromatogram file will still be written, as the chromatogram file name is exchanged with the final file name in the report.
        /// Sequence table columns will not be calculated, although the cached values are used for writing
        /// 
        /// The following chromatogram instance might be affected by <see cref="ChromatogramCanBeMadePersistent"/>:
        /// - ISignalReader instances, that are connected to temporary chromatograms
        /// The following instances might depend on this chromatogram and can't be accessed any more once MakeChromatogramPersistent has been called
        /// - IStorageProviderReader and all derived classes IWriterStorageProviderReader, INiosAcquisitionReader, IRawInputReader, ISignalReader, ISignalRecordingReader, IWavelengthSignalRecordingReader, ITuneResultsReader, IUvSpectraReader
        /// </remarks>
        bool ChromatogramCanBeMadePersistent { get; }

        /// <summary>
        /// Closes the temporary file and writes it out, so query ChromatogramCanBeMadePersistent
        /// first; afterwards the chromatogram and readers depending on it cannot be accessed.
        /// </summary>
        void MakeChromatogramPersistent();
    }
}
