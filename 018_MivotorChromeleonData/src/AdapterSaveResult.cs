#region Using Directives

using System;

#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Intermediate save result in ChromData context.
    /// </summary>
    internal class AdapterSaveResult
    {
        /// <summary>
        /// Both arguments are required; the transaction may differ from the one the result itself
        /// carries.
        /// </summary>
        public AdapterSaveResult(Server.SaveResult result, ITransactionLogEntry currentTransaction)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }
            if (currentTransaction == null)
            {
                throw new ArgumentNullException("currentTransaction");
            }
            // Both properties are set only here, so an instance never holds a null result or
            // transaction.
            Result = result;
            CurrentTransaction = currentTransaction;
        }

        /// <summary>
        /// The underlying save result on server
        /// </summary>
        public Server.SaveResult Result { get; private set; }

        /// <summary>
        /// The transaction entry that was valid when the save result was created. This might be
        /// different from the results transaction entry if the result was created from an unsubmitted
        /// save result in a pending clipboard transaction.
        /// </summary>
        public ITransactionLogEntry CurrentTransaction { get; private set; }
    }
}
