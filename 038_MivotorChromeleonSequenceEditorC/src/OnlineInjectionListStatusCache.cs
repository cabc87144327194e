/*
 * Keeps a shared cache of injection list status maps, one per pair of sequence URI and instrument
 * URI, which is filled in the background. Add pushes the pair onto a static work stack and starts
 * a worker task if none is running. The worker drains the stack, queries each ready instrument and
 * stores the result. It then raises the update event with the sequence URI. A continuation either
 * starts a new worker or clears the task field, under the same lock as Add. Get returns the cached
 * map or null, and Remove drops an entry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
	internal class OnlineInjectionListStatusCache
	{
		private class CacheKey
		{
			public Uri SequenceUri { get; private set; }
			public Uri InstrumentUri { get; private set; }

			public CacheKey(Uri sequenceUri, Uri instrumentUri)
			{
				this.SequenceUri = sequenceUri;
				this.InstrumentUri = instrumentUri;
			}

			public override bool Equals(object obj)
			{
				var other = obj as CacheKey;
				return other != null
				   && Mivotor.Common.Utilities.UriHelper.IsUriMatch(this.SequenceUri, other.SequenceUri)
				   && Mivotor.Common.Utilities.UriHelper.IsUriMatch(this.InstrumentUri, other.InstrumentUri);
			}

			public override int GetHashCode()
			{
				// XOR of both URI hashes; a null URI in either part throws here.
				return this.SequenceUri.GetHashCode() ^ this.InstrumentUri.GetHashCode();
			}
		}

		private readonly DataEventManager<Uri> m_InjectionListStatusUpdated = new DataEventManager<Uri>();
		private Task m_InjectionListStatusTask;

		private static readonly ConcurrentDictionary<CacheKey, IReadOnlyDictionary<int, int>> s_Cache =
			new ConcurrentDictionary<CacheKey, IReadOnlyDictionary<int, int>>();

		/// <summary>
		/// LIFO, so the most recently added pairs are queried first.
		/// </summary>
		private static readonly ConcurrentStack<CacheKey> s_WorkStack = new ConcurrentStack<CacheKey>();

		private static readonly Lazy<OnlineInjectionListStatusCache> s_Instance =
			new Lazy<OnlineInjectionListStatusCache>(() => { return new OnlineInjectionListStatusCache(); });

		private OnlineInjectionListStatusCache()
		{
		}

		public static OnlineInjectionListStatusCache Instance
		{
			get { return s_Instance.Value; }
		}

		public event EventHandler<DataEventArgs<Uri>> InjectionListStatusUpdated
		{
			add { this.m_InjectionListStatusUpdated.Add(value); }
			remove { this.m_InjectionListStatusUpdated.Remove(value); }
		}

		public void Add(Uri sequenceUri, Uri instrumentUri)
		{
			var key = new CacheKey(sequenceUri, instrumentUri);
			s_WorkStack.Push(key);

			// A null task field means no worker is running; the lock keeps Add and the
			// continuation from both starting one.
			lock (this)
			{
				if (this.m_InjectionListStatusTask == null)
				{
					this.m_InjectionListStatusTask =
						Task
							.Run(new Action(GetInjectionListStatus))
							.ContinueWith(this.CompleteInjectionListStatus);
				}
			}
		}

		public IReadOnlyDictionary<int, int> Get(Uri sequenceUri, Uri instrumentUri)
		{
			var key = new CacheKey(sequenceUri, instrumentUri);
			IReadOnlyDictionary<int, int> injectionListStatus;
			return s_Cache.TryGetValue(key, out injectionListStatus) ? injectionListStatus : null;
		}

		public void Remove(Uri sequenceUri, Uri instrumentUri)
		{
			var key = new CacheKey(sequenceUri, instrumentUri);
			IReadOnlyDictionary<int, int> injectionListStatus;
			s_Cache.TryRemove(key, out injectionListStatus);
		}

		private void GetInjectionListStatus()
		{
			var instrumentAccess = new InstrumentAccess();
			var processedKeys = new List<CacheKey>();

			CacheKey key;
			while (s_WorkStack.TryPop(out key))
			{
				// Uses CacheKey.Equals, so Add(A), Add(B), Add(A) pops A, B, A and queries A only
				// once per pass.
				if (processedKeys.Contains(key))
					continue;

				IInstrument instrument;
				if (instrumentAccess.TryFindInstrument(key.InstrumentUri, out instrument))
				{
					// Pairs whose instrument is missing or not ready are still marked processed
					// and are not retried unless added again.
					if ((instrument as IConnectable).Connection == Progress.Ready)
					{
						var sequenceData = instrument.QueueControl.GetSequenceData(key.SequenceUri);
						if (sequenceData != null)
						{
							IReadOnlyDictionary<int, int> injectionListStatus =
								sequenceData
									.InjectionListStatus
									.ToDictionary(item => item.Key, item => item.Value);

							s_Cache.AddOrUpdate(key, injectionListStatus, (_key, value) => injectionListStatus);
							// Raised on the worker thread, not the caller's.
							this.m_InjectionListStatusUpdated.RaiseEvent(key.SequenceUri, this);
						}
					}
				}

				processedKeys.Add(key);
			}
		}

		private void CompleteInjectionListStatus(Task task)
		{
			lock (this)
			{
				// Picks up keys pushed after the worker's last pop, since Add saw a non-null task
				// and started nothing.
				this.m_InjectionListStatusTask = !s_WorkStack.IsEmpty
					? Task
						.Run(new Action(GetInjectionListStatus))
						.ContinueWith(this.CompleteInjectionListStatus)
					: null;
			}
		}
	}
}
