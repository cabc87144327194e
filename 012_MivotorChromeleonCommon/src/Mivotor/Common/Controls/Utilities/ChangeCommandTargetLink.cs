using System;

namespace Mivotor.Common.LogicUtil.Commands
{
    /// <summary>
    /// Stands for a change command target that may be replaced or missing: it forwards commands and
    /// status queries to the current target (answering none while there is none) and hands on the
    /// current target's status changes.
    /// </summary>
    public class ChangeCommandTargetLink : IChangeCommandTarget
    {
        private IChangeCommandTarget m_CommandTarget;

        public ChangeCommandTargetLink(IChangeCommandTarget commandTarget)
        {
            CommandTarget = commandTarget;
        }

        /// <summary>The target commands and queries go to.</summary>
        public IChangeCommandTarget CommandTarget
        {
            get { return m_CommandTarget; }
            set
            {
                if (m_CommandTarget == value)
                    return;
                if (m_CommandTarget != null)
                    m_CommandTarget.StatusChanged -= OnTargetStatusChanged;
                m_CommandTarget = value;
                if (m_CommandTarget != null)
                    m_CommandTarget.StatusChanged += OnTargetStatusChanged;
            }
        }

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public void Execute(IChangeCommand command)
        {
            if (m_CommandTarget != null)
                m_CommandTarget.Execute(command);
        }

        public MayExecuteResult MayExecute(IChangeCommand command)
        {
            return m_CommandTarget != null ? m_CommandTarget.MayExecute(command) : MayExecuteResult.ShowDisabled;
        }

        /// <summary>Executes the command when the target allows it; tells what the target answered. A null command (a builder's
        /// "nothing changed") does nothing and answers Hide.</summary>
        public MayExecuteResult TryExecuteCommand(IChangeCommand command)
        {
            if (command == null)
                return MayExecuteResult.Hide;
            MayExecuteResult result = MayExecute(command);
            if (result == MayExecuteResult.OK)
                m_CommandTarget.Execute(command);
            return result;
        }

        public object QueryStatus(string statusId, object parameter)
        {
            return m_CommandTarget != null ? m_CommandTarget.QueryStatus(statusId, parameter) : null;
        }

        public object QueryStatus(string statusId)
        {
            return QueryStatus(statusId, null);
        }

        /// <summary>The answer to a status query as a T (its default when the answer is none or another type).</summary>
        public T QueryStatusObject<T>(string statusId)
        {
            object status = QueryStatus(statusId);
            return status is T ? (T)status : default(T);
        }

        public bool QueryStatusBoolean(string statusId)
        {
            return QueryStatusObject<bool>(statusId);
        }

        public int QueryStatusInteger(string statusId)
        {
            return QueryStatusObject<int>(statusId);
        }

        private void OnTargetStatusChanged(object sender, StatusChangedEventArgs e)
        {
            var handler = StatusChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
