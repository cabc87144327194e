/*
 * A background queue that merges runs of bulkable actions. When the entries at the head are
 * IBulkableAction, the consecutive ones are folded into a single bulk entry before they are handed
 * out for execution.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Mivotor.Chromeleon.Common;
using log4net;

namespace Mivotor.Chromeleon.Data.Locking
{
	public class BulkingQueue : BackgroundQueue
	{
		public BulkingQueue()
		{
		}

		public BulkingQueue(Action<IQueueEntry> execute)
			: base(execute)
		{
		}

		[SuppressMessage("ReSharper", "ConvertClosureToMethodGroup")]
		protected override IQueueEntry GetNextEntry()
		{
			// Only the leading run counts. For example, [B1,B2,X,B3] yields B1 and B2 as one bulk
			// created by B1, leaving [X,B3]. A run of one, or a non-bulkable head, is dequeued
			// normally.
			var actionsToExecute = m_Queue.TakeWhile(action => action is IBulkableAction).Cast<IBulkableAction>().ToList();
			if (actionsToExecute.Count > 1)
			{
				m_Queue = new Queue<IQueueEntry>(m_Queue.SkipWhile(action => action is IBulkableAction));
				return actionsToExecute[0].CreateBulk(actionsToExecute);
			}
			return m_Queue.Dequeue();
		}
	}
}
