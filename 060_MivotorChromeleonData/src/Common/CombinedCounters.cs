/*
 * Pairs a PerformanceTimer and a StatementCounter, both built from the same category, count,
 * instance and log, so one object can be created and disposed for both. Disposing it disposes the
 * timer first, then the counter.
 */
using log4net;
using System;

namespace Mivotor.Chromeleon.Data.Common
{
	#region Using directives.

	#endregion

	public class CombinedCounters : IDisposable
	{
		/// <summary>
		/// Uses a count of 0 for both counters.
		/// </summary>
		public CombinedCounters(string category, string instance, ILog log)
		 : this(category, 0, instance, log)
		{
		}

		public CombinedCounters(string category, int count, string instance, ILog log)
		{
			if (category == null)
			{
				throw new ArgumentNullException(nameof(category));
			}
			if (instance == null)
			{
				throw new ArgumentNullException(nameof(instance));
			}
			if (log == null)
			{
				throw new ArgumentNullException(nameof(log));
			}

			Timer = new PerformanceTimer(category, count, instance, log);
			Counter = new StatementCounter(category, count, instance, log);
		}

		public PerformanceTimer Timer { get; private set; }

		public StatementCounter Counter { get; private set; }

		public void Dispose()
		{
			Timer.Dispose();
			Counter.Dispose();
		}
	}
}
