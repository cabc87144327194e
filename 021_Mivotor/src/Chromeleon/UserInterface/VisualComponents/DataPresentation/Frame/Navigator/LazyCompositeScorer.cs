using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	/// <summary>
	/// A service for individual component composite scores.
	/// </summary>
	/// <remarks>
	/// Composite scoring can be very expensive, so this class provides a lazy service where
	/// components are scored only when the application is idle.
	/// Components are added to a queue until the system is idle, then scored in order.
	/// </remarks>
	internal class LazyCompositeScorer : IDisposable
	{
		private readonly LazyWorkQueue m_WorkQueue;
		private bool m_Disposed;

		#region Constructors

		public LazyCompositeScorer()
		{
			// Work items run on the UI thread during Application.Idle, not at enqueue time.
			m_WorkQueue = new LazyWorkQueue(DoWork);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// A request for the same chromatogram and component references is queued only once, and
		/// the first request's callback is kept. The callback runs on a later idle pass, and never
		/// if Reset is called first.
		/// </summary>
		public void Score(IChromatogram chromatogram, IComponent component, Action<KeyValuePair<Guid, CompositeScoringResult>> componentScoredCallback)
		{
			var workItem = new WorkItem
			{
				Chromatogram = chromatogram,
				Component = component,
				WorkCompletedCallback = componentScoredCallback
			};
			m_WorkQueue.Enqueue(workItem);
		}

		public void Reset()
		{
			m_WorkQueue.Clear();
		}

		#endregion

		#region Implementation

		private void DoWork(WorkItem workItem)
		{
			IProcessingMethod processingMethod = ComponentHelper.GetProcessingMethod(workItem.Component);
			// Components without a processing method or composite scoring are dropped without
			// invoking the callback.
			if (processingMethod != null && processingMethod.CompositeScoring != null)
			{
				CompositeScoringResult result = processingMethod.CompositeScoring.Score(workItem.Chromatogram, workItem.Component);
				workItem.WorkCompletedCallback(new KeyValuePair<Guid, CompositeScoringResult>(workItem.Component.Id, result));
			}
		}

		#endregion

		#region IDisposable

		protected bool Disposed
		{
			get
			{
				lock (this)
				{
					return m_Disposed;
				}
			}
		}

		public void Dispose()
		{
			lock (this)
			{
				if (!m_Disposed)
				{
					Dispose(true);
					m_Disposed = true;
					GC.SuppressFinalize(this);
				}
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				Reset();
		}

		~LazyCompositeScorer()
		{
			Dispose(false);
		}

		protected void CheckDisposed()
		{
			if (Disposed)
				throw new ObjectDisposedException(ToString());
		}

		#endregion

		#region Nested Types

		private class WorkItem
		{
			public IChromatogram Chromatogram { get; set; }
			public IComponent Component { get; set; }
			public Action<KeyValuePair<Guid, CompositeScoringResult>> WorkCompletedCallback { get; set; }

			public override bool Equals(object obj)
			{
				var other = obj as WorkItem;
				// Equality ignores the callback so that List.Contains treats repeat requests as
				// duplicates.
				return other != null && ReferenceEquals(Chromatogram, other.Chromatogram) && ReferenceEquals(Component, other.Component);
			}

			public override int GetHashCode()
			{
				return Chromatogram.GetHashCode() ^ Component.GetHashCode();
			}
		}

		private class LazyWorkQueue
		{
			private readonly Action<WorkItem> m_DoWork;
			private readonly List<WorkItem> m_WorkList = new List<WorkItem>();

			public LazyWorkQueue(Action<WorkItem> doWork)
			{
				m_DoWork = doWork;
			}

			public void Enqueue(WorkItem workItem)
			{
				// first turn off handler, e.g. so if LazyCompositeScorer.Score gets called while processing queue
				Application.Idle -= OnApplicationIdle;

				if (!m_WorkList.Contains(workItem))
					m_WorkList.Add(workItem);

				// turn ON handler
				Application.Idle += OnApplicationIdle;
			}

			public void Clear()
			{
				// turn OFF handler
				Application.Idle -= OnApplicationIdle;
				m_WorkList.Clear();
			}

			private void OnApplicationIdle(object sender, EventArgs e)
			{
				if (m_WorkList.Count > 0)
				{
					// process up to the next 2 items on the list
					int itemsToProcess = Math.Min(m_WorkList.Count, 2);
					// Limiting each Idle call to two items bounds how long the UI thread is
					// blocked at one time.
					for (int i = 0; i < itemsToProcess; i++)
					{
						WorkItem item = m_WorkList[i];
						m_DoWork(item);
					}

					// Items are removed only after the whole batch ran. If DoWork throws, the same
					// items stay at the front and are tried again on the next idle pass.
					m_WorkList.RemoveRange(0, itemsToProcess);
				}
				if (m_WorkList.Count == 0)
				{
					// turn OFF handler
					Application.Idle -= OnApplicationIdle;
				}
			}
		}

		#endregion
	}
}
