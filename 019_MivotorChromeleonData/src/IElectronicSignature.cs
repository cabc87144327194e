using System.Collections.Generic;
using System.ComponentModel;
using System.Transactions;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// An Electronic Signature for a particular item. Signature functionality is implemented on an individual item basis.
    /// New signatures Submit, Review and Approve, can be layered on top of any stable item, giving 
    /// additional control to determine which items must be reviewed and approved before any item can be submitted.
    /// </summary>
    public interface IElectronicSignature : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the current workflow status of the signature.
        /// </summary>
        SignatureStatus Status { get; }

        /// <summary>
        /// Gets the <see cref="ITransactionLogEntry"/> associated with the <see cref="SignatureStatus.Submitted"/> workflow status
        /// </summary>
        ITransactionLogEntry SubmitLogEntry { get; }

        /// <summary>
        /// Gets the <see cref="ITransactionLogEntry"/> associated with the <see cref="SignatureStatus.Reviewed"/> workflow status
        /// </summary>
        ITransactionLogEntry ReviewLogEntry { get; }

        /// <summary>
        /// Gets the <see cref="ITransactionLogEntry"/> associated with the <see cref="SignatureStatus.Approved"/> workflow status
        /// </summary>
        ITransactionLogEntry ApproveLogEntry { get; }

        /// <summary>
        /// Submits the specified signature token configuration.
        /// </summary>
        /// <param name="userToken">The user token Can not be null.</param>
        /// <param name="comment">The comment. May be null.</param>
        void Submit(SignatureUserToken userToken, string comment);

        /// <summary>
        /// Submits the specified signature token configuration.
        /// </summary>
        /// <param name="userToken">The user token Can not be null.</param>
        /// <param name="comment">The comment. May be null.</param>
        /// <param name="progressCallback">The progress callback delegate. May be null.</param>
        void Submit(SignatureUserToken userToken, string comment, ElectronicSignatureProgressCallback progressCallback);

        /// <summary>
        /// Reviews the specified user token.
        /// </summary>
        /// <param name="userToken">The user token Can not be null.</param>
        /// <param name="comment">The comment. May be null.</param>
        void Review(SignatureUserToken userToken, string comment);

        /// <summary>
        /// Approves the specified user token.
        /// </summary>
        /// <param name="userToken">The user token Can not be null.</param>
        /// <param name="comment">The comment. May be null.</param>
        void Approve(SignatureUserToken userToken, string comment);

        /// <summary>
        /// Removes the specified item's signature
        /// </summary>
        /// <param name="userToken">The user token Can not be null.</param>
        /// <param name="comment">The comment. May be null.</param>
        /// <param name="implicitUpdate">Implicit update to <see cref="IDataItem.StatusUpdateTime">Status Update Time</see></param>
        void Remove(SignatureUserToken userToken, string comment, bool implicitUpdate = false);

        /// <summary>
        /// Independantly Verifies that author of signature correctly signed the item
        /// </summary>
        /// <returns>A collection of errors. Empty collection for successful signature verification</returns>
        ICollection<System.Exception> Verify();

        /// <summary>
        /// Independantly Verifies that author of signature correctly signed the item facilitating progress reporting
        /// </summary>
        /// <param name="progressCallback">The progress callback delegate. May be null.</param>
        /// <returns>A collection of errors. Empty collection for successful signature verification</returns>
        ICollection<System.Exception> Verify(ElectronicSignatureProgressCallback progressCallback);
    }
}
