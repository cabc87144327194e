/*
 * Forwards command execution, permission checks and status queries to whichever target is
 * currently active, and re-raises that target's status-change events as its own. Changing the
 * active target moves the event subscription, so listeners on this proxy follow the new target
 * without resubscribing.
 */
using Mivotor.Common.LogicUtil.Commands;
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities
{
	internal class UndoRedoChangeCommandTargetProxy : IChangeCommandTarget
	{
		private IChangeCommandTarget m_ActiveChangeCommandTarget;

		private IChangeCommand m_CurrentlyExecutedCommand;

		public IChangeCommandTarget ActiveChangeCommandTarget
		{
			get
			{
				return this.m_ActiveChangeCommandTarget;
			}
			set
			{
				// Skipping an unchanged value keeps the handler from being subscribed twice to one
				// target.
				if (value != this.m_ActiveChangeCommandTarget)
				{
					if (this.m_ActiveChangeCommandTarget != null)
					{
						this.m_ActiveChangeCommandTarget.StatusChanged -= new EventHandler<StatusChangedEventArgs>(this.OnStatusChanged);
					}
					this.m_ActiveChangeCommandTarget = value;
					if (this.m_ActiveChangeCommandTarget != null)
					{
						this.m_ActiveChangeCommandTarget.StatusChanged += new EventHandler<StatusChangedEventArgs>(this.OnStatusChanged);
					}
				}
			}
		}

		public event EventHandler<StatusChangedEventArgs> StatusChanged;

		public void Execute(IChangeCommand command)
		{
			// The same command passed again in a row is ignored rather than run twice.
			if (this.m_CurrentlyExecutedCommand != command)
			{
				// An active target must be set before any forwarding call.
				this.ActiveChangeCommandTarget.Execute(command);
				// Recorded only after the target's Execute returns, so a command that throws can
				// be retried.
				this.m_CurrentlyExecutedCommand = command;
			}
		}

		public MayExecuteResult MayExecute(IChangeCommand command)
		{
			return this.ActiveChangeCommandTarget.MayExecute(command);
		}

		public object QueryStatus(string statusId, object parameter)
		{
			return this.ActiveChangeCommandTarget.QueryStatus(statusId, parameter);
		}

		private void OnStatusChanged(object sender, StatusChangedEventArgs e)
		{
			if (this.StatusChanged != null)
			{
				// The original sender is passed on, not this proxy.
				this.StatusChanged(sender, e);
			}
		}
	}
}
