using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Transactions;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities.Common.Extensions;
using Brimerel.DataImport.Utilities.Logging;
using BrimerelFisher.Foundation.IO;
using Brimerel.DataImport.Utilities.Properties;

namespace Brimerel.DataImport.XcaliburImportPlugin
{
    /// <summary>
    /// Import Xcalibur Raw files plugin
    /// Imports the Raw file and then constructs:
    /// * for a single Raw file a Chromeleon Injection
    /// * for multiple Raw files a Chromeleon sequence containing injections
    /// </summary>
    internal class XcaliburRawImporter : ImportPluginBase
    {
        /// <summary>
        /// Turns the selected files into one data item: a single file becomes a sequence holding
        /// one injection, two or more become a sequence with one injection per file, and none at
        /// all throws. Returns null when the user lacks the privilege or when a single file cannot
        /// be opened.
        /// </summary>
        protected override IDataItem Import(IEnumerable<FileInfo> files, IParentItem parent, out bool requiresLock)
        {
            requiresLock = false;
    
            // The privilege is checked before anything is read or created, so a user without it
            // gets a general error event and nothing is written.
            if (!(Mivotor.Chromeleon.Common.UserManagement.Logon.LogonData.HasPrivilege("ImportNonChromeleonData")))
            {
                ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralError(Resources.NoPrivilege_NonCMBX));
                return null;
            }
            var fileArray = files.ToArray();
            ISequence sequence = null;
            if (fileArray.Length == 1)
            {
                // The whole single-file import runs in one cache transaction; it is completed even
                // when the file fails to open, in which case nothing was added and null is
                // returned.
                using (var t = new CacheTransactionScope())
                {
                    TransactionHelper.SetTransactionComment(Transaction.Current, TransactionComment);
                    // import single files as an Injection
                    using (var rawFile = new RawFile())
                    {
                        if (rawFile.Open(fileArray[0].FullName))
                        {
                            // create a Sequence and a Processing method on the fly
                            // for the Injection
                            // add the injection to the sequence
                            // set the processing method to be the processing method
                            sequence = new Mivotor.Chromeleon.Data.Sequence { Parent = parent };
                            // AddNew goes through IBindingList so the new processing method is
                            // created inside the sequence's own collection; the "as" cast means
                            // the name is only set when the item really is an IProcessingMethod.
                            var procmeth = sequence.ProcessingMethods.AddNew() as IProcessingMethod;
                            if (procmeth != null) procmeth.Name = XcaliburSequenceConverter.DefaultProcessingMethodName;
                            var converter = new XcaliburRawFileConverter(rawFile, sequence);
                            // Reading Injection is what runs the conversion; the injection is
                            // parented to the sequence before it is added to the list.
                            var injection = converter.Injection;
                            sequence.Injections.Add(injection);
                            injection.ProcessingMethod = procmeth;
                            rawFile.Close();
                        }
                    }
                    t.Complete();
                }
            }
            else if (fileArray.Length > 1)
            {
                // import multiple files as a sequence with associated injections
                var converter = new XcaliburSequenceConverter(fileArray, parent, null);
                // The comment must be set before Sequence is read, because that getter does all
                // the work and stamps this comment on each batch transaction.
                converter.TransactionComment = TransactionComment;
                sequence = converter.Sequence;
            }
            else
            {
                // An empty file list is not a valid call and is treated as a caller error.
                throw new InvalidOperationException();
            }

            return sequence;

        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public override IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> PreImport(IEnumerable<FileInfo> allFiles)
        {
            // No splitting is done: every selected file goes into a single group under the shared
            // all-files key, so a multi-file import yields one sequence.
            var groups = new Dictionary<string, IEnumerable<FileInfo>>();
            groups.Add(ImportPluginManager.AllFilesKey, allFiles);
            return groups;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public override DateTime GetDateTime(FileInfo file)
        {
            // This file handle is not disposed here, only closed after a successful open.
            var rawFile = new RawFile();
            DateTime dt;
            if (rawFile.Open(file.FullName))
            {
                dt = rawFile.CreationDate;
                rawFile.Close();
            }
            else
            {
                dt = default(DateTime);
            }

            if (dt == default(DateTime))
            {
                // no valid DateTime from Xcalibur
                // this might happen for Raw files from on board RS232 output of LXQ, etc.
                // set this to DateTime.MaxValue so files get listed at the end of the directory list.
                dt = DateTime.MaxValue;
            }

            return dt;
        }

        /// <summary>
        /// Multi-file import is supported, so several raw files reach Import together in one call.
        /// </summary>
        public override bool SupportsMultiFileImport
        {
            get
            {
                return true;
            }
        }

        public override bool RequiresTransactionWrapper
        {
            get
            {
                // As the injection creation takes some time, especially for MS data,
                // the injections are not written within the same transaction as the run
                // import. This is important, as the ConcreteMethod import transaction 
                // might be open for a considerable time and this would prevent cleanup.
                return false;
            }
        }

        /// <summary>
        /// Pairs a trace type with a channel name.
        /// </summary>
        internal class TraceChannel
        {
            public TraceChannel(ChromatogramSettings.TraceType type, string channelName)
            {
                TraceType = type;
                ChannelName = channelName;
            }

            public ChromatogramSettings.TraceType TraceType { get; private set; }
            public string ChannelName { get; private set; }
        }

    }

}
