using System;
using System.Threading;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	internal class TryLoop
	{
		private Random RetryWaitRandom { get; set; }

		private int Timeout { get; set; }

		private int MinAttempts { get; set; }

		/// <summary>
		/// The instrument controller gets 180 s and 3 attempts, other applications 5 s and 2
		/// attempts.
		/// </summary>
		public TryLoop(ApplicationHint hint)
			: this(hint == ApplicationHint.InstrumentController ? 180 * 1000 : 5 * 1000, hint == ApplicationHint.InstrumentController ? 3 : 2)
		{
			// Generic timeout of 5s for (C) or client (SII) applications,
			// instrument server needs to wait for user input, so its timeout is 180s. (#8409, #38525, #41707)
			// Attempts default is 3 for instrument controller, and generically 2 (#60063)
		}

		public TryLoop(int timeout /* in ms */, int minAttempts)
		{
			Timeout = timeout;
			MinAttempts = minAttempts;
			RetryWaitRandom = new Random();
		}

		/// <summary>
		/// Runs operation until it succeeds; test decides per exception whether to retry, rethrow
		/// or treat it as done. The attempt number passed in starts at 1.
		/// </summary>
		public void TryOperation(Action<int> operation, Func<Exception, ExceptionTestResult> test, Action<Exception, int> onRetry)
		{
			long tickStart = DateTime.Now.Ticks;
			int tries = 0;
			while (true)
			{
				try
				{
					++tries;
					operation(tries);
					break; // success
				}
				catch (Exception exception)
				{
					ExceptionTestResult result = test(exception);
					switch (result)
					{
						case ExceptionTestResult.Retry:
							// For administration we do not want to retry unlimited times as we normally
							// need to wait for user input e.g. when fixing the schema in the setup (startOnly==true)
							if (tries < MinAttempts || (DateTime.Now.Ticks - tickStart) < (Timeout * 10000L))
							{
								if (onRetry != null)
									onRetry(exception, tries);

								// Additional random loop to prevent deadlocks on
								// high stress level (a lot of parallel attempts).
								// Tests on stress level 4 normally passed after 8-10 attempts.
								// See IR#6819
								Thread.Sleep(RetryWaitRandom.Next(100, 300) * tries);
							}
							else
							{
								throw;
							}
							break;

						case ExceptionTestResult.Abort:
							throw;

						case ExceptionTestResult.Success:
							return;

						// Any other result retries at once, without the attempt limit or wait.
						default:
							break;
					}
				}
			}
		}
	}
}
