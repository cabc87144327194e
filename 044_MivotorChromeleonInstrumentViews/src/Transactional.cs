// Written from the callers in QueuePanel: a value that a rolled back transaction sets back, and the wrapper that
// runs a request on the instrument in a transaction (its values set back and the error handled when it fails).
using System;
using System.Transactions;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>A value whose changes inside a transaction are undone when the transaction rolls back.</summary>
    internal class Transactional<T> : IEnlistmentNotification
    {
        private T m_Value;
        private T m_ValueBefore;
        private Transaction m_Enlisted;

        public T Value
        {
            get { return m_Value; }
            set
            {
                Transaction current = Transaction.Current;
                if (current != null && m_Enlisted != current)
                {
                    m_ValueBefore = m_Value;
                    m_Enlisted = current;
                    current.EnlistVolatile(this, EnlistmentOptions.None);
                }
                m_Value = value;
            }
        }

        public static implicit operator T(Transactional<T> transactional)
        {
            return transactional.m_Value;
        }

        void IEnlistmentNotification.Prepare(PreparingEnlistment preparingEnlistment)
        {
            preparingEnlistment.Prepared();
        }

        void IEnlistmentNotification.Commit(Enlistment enlistment)
        {
            m_Enlisted = null;
            enlistment.Done();
        }

        void IEnlistmentNotification.Rollback(Enlistment enlistment)
        {
            m_Value = m_ValueBefore;
            m_Enlisted = null;
            enlistment.Done();
        }

        void IEnlistmentNotification.InDoubt(Enlistment enlistment)
        {
            Rollback(enlistment);
        }

        private void Rollback(Enlistment enlistment)
        {
            ((IEnlistmentNotification)this).Rollback(enlistment);
        }
    }

    /// <summary>Runs a method in a transaction: its transactional values are kept when it succeeds and set back when it throws.</summary>
    internal static class TransactionalMethodWrapper
    {
        public static void Invoke(Action method, Action<Exception> errorHandler)
        {
            try
            {
                using (var scope = new TransactionScope())
                {
                    method();
                    scope.Complete();
                }
            }
            catch (Exception exception)
            {
                if (errorHandler == null)
                    throw;
                errorHandler(exception);
            }
        }
    }
}
