using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Data;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities.Common.Extensions;
using Brimerel.DataImport.Utilities.Logging;
using BrimerelFisher.Foundation.IO;
using Brimerel.DataImport.Utilities.Properties;

namespace Brimerel.DataImport.XcaliburImportPlugin
{
    /// <summary>
    /// Import Xcalibur sequence plugin
    /// </summary>
    internal class XcaliburSldImporter : ImportPluginBase
    {
        /// <summary>
        /// Imports exactly one sequence file; any other count throws. Raw files named by its rows
        /// are imported where they can be found.
        /// </summary>
        protected override IDataItem Import(IEnumerable<FileInfo> files, IParentItem parent, out bool requiresLock)
        {
            requiresLock = false;

            if (!(Mivotor.Chromeleon.Common.UserManagement.Logon.LogonData.HasPrivilege("ImportNonChromeleonData")))
            {
                ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralError(Resources.NoPrivilege_NonCMBX));
                return null;
            }

            ISequence sequence = null;

            var fileArray = files.ToArray();
            if (fileArray.Length != 1)
            {
                throw new InvalidOperationException();
            }
            // import sequence file in conjunction with Raw files if available

            var xSequence = new BrimerelFisher.Foundation.IO.Sequence();
            // If the sequence file cannot be opened, null is returned and no error event is
            // raised.
            if (xSequence.Open(fileArray[0].FullName))
            {
                var xFilePath = xSequence.FileName;
                string sequenceName = Path.GetFileNameWithoutExtension(xFilePath);

                // The sequence file name without its extension is passed as the processing method
                // name, so it is never the default when the name is known.
                var converter = new XcaliburSequenceConverter(xSequence, parent, sequenceName);
                // The comment must be set before Sequence is read, because reading it performs the
                // whole conversion.
                converter.TransactionComment = TransactionComment;
                sequence = converter.Sequence;
            }
            requiresLock = false;

            return sequence;
        }

        public override bool RequiresTransactionWrapper
        {
            // Returns false so the framework does not wrap the import in one transaction; the
            // converter commits its own batches.
            get
            {
                // As the injection creation takes some time, especially for MS data,
                // the injections are not written within the same transaction as the run
                // import. This is important, as the ConcreteMethod import transaction 
                // might be open for a considerable time and this would prevent cleanup.
                return false;
            }
        }
    }
}
