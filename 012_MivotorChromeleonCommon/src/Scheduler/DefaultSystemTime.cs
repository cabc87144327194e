namespace Mivotor.Chromeleon.Common.Scheduler
{
	using System;
	/// <summary>
	/// This is the default System Time
	/// </summary>
    public class DefaultSystemTime : ISchedulerEngineTime
	{
		/// <summary>
		///     The current time 
		/// </summary>
		public DateTime Now
		{
			get
            {
                return DateTime.Now;
            }
			// Writes are dropped on purpose; Now always returns the system local time.
			set
            {
                // ignore
            }
		}
	}
}
