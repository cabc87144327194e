/*
 * Binds one data item and a primary operation type to a committable transaction and records every
 * operation type performed on the item. The primary type and any secondary types share one set,
 * which HasOperationType and AllOperationTypes read. When the transaction completes, the owning
 * context is informed, and the handler detaches itself.
 */
using System;
using System.Collections.Generic;
using System.Transactions;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    internal class FrameTransaction
    {
        private readonly IDataItem m_DataItem;
        private readonly CommittableTransaction m_Transaction;
        private readonly FrameTransactionContext m_TransactionContext;

        private DataItemOperationType m_OperationType;

        public FrameTransaction(FrameTransactionContext transactionContext, IDataItem dataItem, DataItemOperationType operationType)
            : this(transactionContext, dataItem, new CommittableTransaction(TimeSpan.MaxValue), operationType)
        { }

        /// <summary>
        /// Holds the primary type plus secondary ones; being a set, repeated additions are ignored.
        /// </summary>
        private readonly HashSet<DataItemOperationType> m_AllOperationTypes = new HashSet<DataItemOperationType>();

        public FrameTransaction(FrameTransactionContext transactionContext, IDataItem dataItem, CommittableTransaction transaction, DataItemOperationType operationType)
        {
            if (transactionContext == null)
                throw new ArgumentNullException("transactionContext");
            if (dataItem == null)
                throw new ArgumentNullException("dataItem");
            if (transaction == null)
                throw new ArgumentNullException("transaction");

            m_TransactionContext = transactionContext;
            m_DataItem = dataItem;
            m_Transaction = transaction;
            m_OperationType = operationType;
            m_AllOperationTypes.Add(m_OperationType);

            m_Transaction.TransactionCompleted += TransactionCompleted;
        }

        private void TransactionCompleted(object sender, TransactionEventArgs e)
        {
            m_TransactionContext.OnTransactionFinished(e);
            // Unsubscribing makes the context hear of this transaction only once and drops the
            // transaction's reference to this object.
            e.Transaction.TransactionCompleted -= TransactionCompleted;
        }

        public FrameTransactionContext TransactionContext
        {
            get { return m_TransactionContext; }
        }

        public IDataItem DataItem
        {
            get { return m_DataItem; }
        }

        public CommittableTransaction Transaction
        {
            get { return m_Transaction; }
        }

        public DataItemOperationType OperationType
        {
            get { return m_OperationType; }
            set
            {
                // Removing the old primary also drops it when it was added as a secondary, e.g.
                // primary A with secondary B, set to C, gives {B, C}, and set to B gives {B}.
                m_AllOperationTypes.Remove(m_OperationType);
                m_OperationType = value;
                m_AllOperationTypes.Add(m_OperationType);
            }
        }

        public IEnumerable<DataItemOperationType> AllOperationTypes
        {
            get { return m_AllOperationTypes; }
        }

        public void AddSecondaryOperationType(DataItemOperationType operationType)
        {
            // The primary is already in the set, so only differing types are added.
            if (operationType != m_OperationType)
                m_AllOperationTypes.Add(operationType);
        }

        public bool HasOperationType(DataItemOperationType operationType)
        {
            return m_AllOperationTypes.Contains(operationType);
        }
    }
}
