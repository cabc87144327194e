using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Transactions;
using Mivotor.Chromeleon.Data;
using BrimerelFisher.Foundation.IO;
using SampleType = BrimerelFisher.Foundation.IO.SampleType;
using Brimerel.DataImport.XcaliburImportPlugin.Properties;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities.Logging;

namespace Brimerel.DataImport.XcaliburImportPlugin
{
    /// <summary>
    /// Responsible for converting Xcalibur Raw Files or Xcalibur Sequences into a Chromeleon Sequence.
    /// </summary>
    internal class XcaliburSequenceConverter
    {
        // The number of files added or created before completing the transaction
        private static int NumberOfFilesPerBatch = 50;
        /// <summary>
        /// Extension appended to the raw file names read from sequence rows, without the dot; for
        /// example row "S1" looks for "S1.raw".
        /// </summary>
        public static readonly string RawFileExtension = "raw";
        internal static readonly string DefaultProcessingMethodName = "procmeth";

        // The Xcalibur Raw Files
        private readonly IEnumerable<FileInfo> m_Files;

        // The Chromeleon Parent Item
        private readonly IParentItem m_ParentItem;

        // The Processing Method Name
        private readonly string m_ProcessingMethodName;

        // The Xcalibur Raw File Sequence
        private readonly BrimerelFisher.Foundation.IO.Sequence m_XSequence;

        // The Chromeleon Sequence
        private ISequence m_Sequence;

        public string TransactionComment { get; set; }

        /// <summary>
        /// Initializes the XcaliburSequenceConverter with a Sequence and a processingMethod.
        /// The XcaliburSequenceConverter is responsible for converting Xcalibur Raw File Sequences into Chromeleon Sequences.
        /// </summary>
        /// <param name="xSequence">The Xcalibur Raw File Sequence to convert.</param>
        /// <param name="parentItem">The Parent IAuditItem in Chromeleon</param>
        /// <param name="processingMethodName">The name of the processing method</param>
        public XcaliburSequenceConverter(BrimerelFisher.Foundation.IO.Sequence xSequence, IParentItem parentItem, string processingMethodName) : this(parentItem, processingMethodName)
        {
            m_XSequence = xSequence;
        }

        /// <summary>
        /// It will convert the given files. It takes the files as input in an enumerable, the processingMethod
        /// to assign to all the files, and the parent item to add the converted sequence to.
        /// </summary>
        /// <param name="files">The File System Info list of the files to convert</param>
        /// <param name="parentItem">The Parent IAuditItem in Chromeleon</param>
        /// <param name="processingMethodName">The name of the processing method</param>
        public XcaliburSequenceConverter(IEnumerable<FileInfo> files, IParentItem parentItem, string processingMethodName) : this(parentItem, processingMethodName)
        {
            m_Files = files;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XcaliburSequenceConverter"/> class.
        /// </summary>
        /// <param name="parentItem">Parent item (LCSystem, AuditItem, etc.)</param>
        /// <param name="processingMethodName">Name of the processing method</param>
        private XcaliburSequenceConverter(IParentItem parentItem, string processingMethodName)
        {
            m_ParentItem = parentItem;
            // A null name falls back to the default processing method name; the file-based
            // constructor is always called with null, so multi-file imports always use the
            // default.
            m_ProcessingMethodName = processingMethodName ?? DefaultProcessingMethodName;
        }

        /// <summary>
        /// Gets the Chromeleon Sequence
        /// </summary>
        public ISequence Sequence
        {
            // The conversion runs once, on the first read; later reads return the cached sequence.
            // A sequence file takes priority when one is set, and null is returned if neither a
            // sequence file nor files were given.
            get
            {
                if (m_Sequence == null)
                {
                    if (m_XSequence != null)
                    {
                        CreateFromSequence();
                    }
                    else if (m_Files != null)
                    {
                        CreateFromFiles();
                    }
                }

                return m_Sequence;
            }
        }

        /// <summary>
        /// Creates a Chromeleon Sequence from a set of Xcalibur Raw Files. This is done when a user selects an array
        /// of Raw Files in the Import dialog.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
            Justification = "Resetting the CacheTransactionScope variable (setting to null). Which violates the dispose before leaving condition. This is done to commit the transaction and keep CMBX size small")]
        private void CreateFromFiles()
        {
            m_Sequence = new Mivotor.Chromeleon.Data.Sequence();

            // The first transaction is opened before the sequence is parented and the processing
            // method added, so that setup is committed with the first batch.
            var currentCacheTransaction = new CacheTransactionScope();
            TransactionHelper.SetVersioningEnabled(Transaction.Current, false);
            TransactionHelper.SetTransactionComment(Transaction.Current, TransactionComment);
 
            m_Sequence.Parent = m_ParentItem;
            
            // Create the Processing method
            var newProcessingMethod = m_Sequence.ProcessingMethods.AddNew() as IProcessingMethod;
            if (newProcessingMethod != null)
            {
                newProcessingMethod.Name = m_ProcessingMethodName;
            }

            // The counter starts at 1 because the first scope is already open; a value of 0 means
            // the previous batch was committed and a new scope must be opened before the next
            // file.
            var transactionCounter = 1;

            // With no files the loop never runs, so the open scope is completed and disposed here
            // instead.
            if (!(m_Files.Any()))
            {
                currentCacheTransaction.Complete();
                currentCacheTransaction.Dispose();
            }
            // For each Xcalibur raw file passed in.
            foreach (var file in m_Files)
            {
                if (transactionCounter == 0)
                {
                    currentCacheTransaction = new CacheTransactionScope();
                }

                transactionCounter++;

                // Versioning and the comment are set again for each file because a new ambient
                // transaction may have been opened since the last batch.
                TransactionHelper.SetVersioningEnabled(Transaction.Current, false);
                TransactionHelper.SetTransactionComment(Transaction.Current, TransactionComment);

                // Opens the Raw File.
                using (var rawFile = new RawFile())
                {
                    if (rawFile.Open(file.FullName))
                    {
                        // If succesful, converts the injection in the Raw File and adds it to
                        // the Sequence.
                        var converter = new XcaliburRawFileConverter(rawFile, m_Sequence);

                        // A failed conversion is reported and skipped, so one bad file does not
                        // stop the rest; a file that fails to open is skipped with no event.
                        IInjection injection = null;
                        try
                        {
                            injection = converter.Injection;
                        }
                        catch (Exception exception)
                        {
                                ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(exception));
                        }
                        
                        if (injection != null)
                        {
                            m_Sequence.Injections.Add(injection);
                            injection.ProcessingMethod = newProcessingMethod;
                        }
                    }
                }

                // Process the transactions to keep the CMBX size small
                // Also if we have reached the last file, just commit the data even if all the files couldn't be processed together
                if (transactionCounter == NumberOfFilesPerBatch || m_Files.Last().Equals(file))
                {
                    if (currentCacheTransaction != null)
                    {
                        currentCacheTransaction.Complete();
                        currentCacheTransaction.Dispose();
                    }

                    transactionCounter = 0;
                }
            }
        }

        /// <summary>
        /// Creates a Chromeleon Sequence from a Xcalibur Raw File Sequence. This is typically done when a user
        /// selects a Xcalibur Raw File Sequence ( .sld ) to open in the Import Dialog.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
            Justification = "Resetting the CacheTransactionScope variable (setting to null). Which violates the dispose before leaving condition. This is done to commit the transaction and keep CMBX size small")]
        private void CreateFromSequence()
        {
            m_Sequence = new Mivotor.Chromeleon.Data.Sequence();

            // Same batching scheme as the file import; here the processing method is named after
            // the sequence file.
            var currentCacheTransaction = new CacheTransactionScope();
            TransactionHelper.SetVersioningEnabled(Transaction.Current, false);
            TransactionHelper.SetTransactionComment(Transaction.Current, TransactionComment);
 
            m_Sequence.Parent = m_ParentItem;
            
            // Create the Processing method
            var newProcessingMethod = m_Sequence.ProcessingMethods.AddNew() as IProcessingMethod;

            var xFilePath = m_XSequence.FileName;
            string sequenceName = Path.GetFileNameWithoutExtension(xFilePath);

            if ((sequenceName != null) && (newProcessingMethod != null))
            {
                newProcessingMethod.Name = sequenceName;
            }

            var transactionCounter = 1;
            var rowCount = m_XSequence.RowCount;
            if (0 == rowCount)
            {
                currentCacheTransaction.Complete();
                currentCacheTransaction.Dispose();
            }

            for (var i = 0; i < rowCount; i++)
            {
                if (transactionCounter == 0)
                {
                    currentCacheTransaction = new CacheTransactionScope();
                }

                transactionCounter++;

                TransactionHelper.SetVersioningEnabled(Transaction.Current, false);
                TransactionHelper.SetTransactionComment(Transaction.Current, TransactionComment);

                var row = m_XSequence.GetRow(i);
                var fullRowPath = row.Path;
                var rawFileName = string.Format("{0}.{1}", row.RawFile, RawFileExtension);
                var fileNameAttempt = Path.Combine(fullRowPath, rawFileName);
                string rawFileFullName = null;
                // The raw file is looked up first in the row's own path and then in the folder of
                // the sequence file; if it is in neither, an error is raised and the row is
                // skipped.
                if (File.Exists(fileNameAttempt))
                {
                    rawFileFullName = fileNameAttempt;
                }
                else
                {
                    // search in the same folder as the sequence
                    var seqDirectory = Path.GetDirectoryName(m_XSequence.FileName);
                    if (seqDirectory != null)
                    {
                        fileNameAttempt = Path.Combine(seqDirectory, rawFileName);
                        if (File.Exists(fileNameAttempt))
                        {
                            rawFileFullName = fileNameAttempt;
                        }
                    }
                }

                if (rawFileFullName == null)
                {
                    var msg = string.Format(Resources.UnableToLocateRawFile, rawFileName);
                    var importEvent = ImportEventArgs.GeneralError(msg);
                    ImportHelper.RaiseImportEvent(this, importEvent);
                }
                else
                {
                    // open the Raw File.
                    using (var rawFile = new RawFile())
                    {
                        if (rawFile.Open(rawFileFullName))
                        {
                            // If succesful, converts the injection in the Raw File and adds it to
                            // the Sequence.
                            // Also set any properties if they weren't explicitly set by the converter
                            // (E.g. happens when the raw file is not available and we need to set stuff from the
                            // sld file)
                            var converter = new XcaliburRawFileConverter(rawFile, m_Sequence);

                            IInjection injection = null;
                            try
                            {
                                // Values stored in the raw file take priority; sequence row values
                                // are used only where the injection was left empty, or with type 0
                                // or no type.
                                injection = converter.Injection;

                                // The reason we have to reassign values, instead of just doing a simple
                                // ?? operation is because there's no way to tell if a value has been
                                // set or not. So the only option we have is to check for null or default
                                // values
                                if (String.IsNullOrEmpty(injection.Comment.Value))
                                {
                                    injection.Comment.Value = row.Comment;
                                }
                                if (injection.Type.Value == 0 ||  !injection.Type.Value.HasValue)
                                {
                                    injection.Type.Value = (double)XcaliburRawFileConverter.GetSampleType(row.Sample);
                                }
                                if (String.IsNullOrEmpty(injection.Position.Value))
                                {
                                    injection.Position.Value = row.Vial;
                                }
                            }
                            catch (Exception ex)
                            {
                                ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(ex));
                            }

                            if (injection != null)
                            {
                                m_Sequence.Injections.Add(injection);
                                injection.ProcessingMethod = newProcessingMethod;
                            }
                        }
                        else
                        {
                         
                            ImportHelper.RaiseImportEvent(
                                this,
                                ImportEventArgs.GeneralError(string.Format(Resources.UnableToOpenRawFile, rawFileFullName)));
                        }
                    }
                }

                // Process the transactions to keep the CMBX size small
                // Also if we have reached the last file, just commit the data even if all the files couldn't be processed together
                if (transactionCounter == NumberOfFilesPerBatch || (i == rowCount - 1))
                {
                    if (currentCacheTransaction != null)
                    {
                        currentCacheTransaction.Complete();
                        currentCacheTransaction.Dispose();
                    }

                    transactionCounter = 0;
                }
            }

        }
    }
}
