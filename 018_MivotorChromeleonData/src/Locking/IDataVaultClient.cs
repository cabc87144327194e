/*
 * Disposable client that tracks locked items and queues LockingAction requests one at a time or in
 * bulk. It returns results by waiting for a single action, by waiting for all of them, or by
 * handling them up to a stop action.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Locking
{
	internal interface IDataVaultClient: IDisposable
	{
		void AddLockedItem(DataItem lockedDataItem);
		void RemoveLockedItem(DataItem item);

		void Enqueue(LockingAction request);
		void Enqueue(IEnumerable<LockingAction> actions);
		IEnumerable<LockingAction> WaitForResult(LockingAction action);
		IEnumerable<LockingAction> WaitForAllResults();
		IEnumerable<LockingAction> HandleResults(LockingAction stopAt);

        void ResetCommunicationError();
        bool SimulationMode { get; }
        DataSourceServiceClient DataSourceServiceClient { get; }
        Guid DataSourceId { get; }
    }
}
