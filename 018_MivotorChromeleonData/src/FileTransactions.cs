using log4net;
using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// This is used to serialize file transaction information to file so that file operations are properly
    /// protected from corruption even in the event of an unexpected termination of Chromeleon or the computer.
    /// </summary>
    internal class FileTransactions
    {
        /// <summary>
        /// Parameterless public constructor with a settable property, so a serializer can create
        /// the instance and fill DeleteFileTransactionId when reading it back.
        /// </summary>
        public FileTransactions()
        {
        }

        /// <summary>
        /// The document being delete if a delete transaction.
        /// </summary>
        public Guid DeleteFileTransactionId { get; set; }
    }
}
