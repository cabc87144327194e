using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Common.LogicUtil.Commands
{
    /// <summary>
    /// Stands for several change command targets at once (a multiple selection): a command runs on every
    /// target that allows it, a command may run when one of the targets allows it, a status is the targets'
    /// common answer (null where they differ), and the targets' status changes are handed on.
    /// </summary>
    public class MultiChangeCommandTargetLink : IChangeCommandTarget
    {
        private readonly List<IChangeCommandTarget> m_CommandTargets = new List<IChangeCommandTarget>();

        public int CommandTargetCount
        {
            get { return m_CommandTargets.Count; }
        }

        public IEnumerable<IChangeCommandTarget> CommandTargets
        {
            get { return m_CommandTargets; }
        }

        public void AddTarget(IChangeCommandTarget target)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            if (m_CommandTargets.Contains(target))
                return;
            m_CommandTargets.Add(target);
            target.StatusChanged += OnTargetStatusChanged;
        }

        public void ClearTargets()
        {
            foreach (IChangeCommandTarget target in m_CommandTargets)
                target.StatusChanged -= OnTargetStatusChanged;
            m_CommandTargets.Clear();
        }

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public virtual void Execute(IChangeCommand command)
        {
            foreach (IChangeCommandTarget target in m_CommandTargets.ToList())
            {
                if (target.MayExecute(command) == MayExecuteResult.OK)
                    target.Execute(command);
            }
        }

        /// <summary>OK when one target allows the command; else the first target's answer (Hide without targets).</summary>
        public virtual MayExecuteResult MayExecute(IChangeCommand command)
        {
            MayExecuteResult result = MayExecuteResult.Hide;
            for (int i = 0; i < m_CommandTargets.Count; i++)
            {
                MayExecuteResult targetResult = m_CommandTargets[i].MayExecute(command);
                if (targetResult == MayExecuteResult.OK)
                    return targetResult;
                if (i == 0)
                    result = targetResult;
            }
            return result;
        }

        /// <summary>The targets' common answer; null when they differ or there is no target.</summary>
        public virtual object QueryStatus(string statusId, object parameter)
        {
            object result = null;
            for (int i = 0; i < m_CommandTargets.Count; i++)
            {
                object value = m_CommandTargets[i].QueryStatus(statusId, parameter);
                if (i == 0)
                    result = value;
                else if (!Equals(result, value))
                    return null;
            }
            return result;
        }

        private void OnTargetStatusChanged(object sender, StatusChangedEventArgs e)
        {
            var handler = StatusChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
