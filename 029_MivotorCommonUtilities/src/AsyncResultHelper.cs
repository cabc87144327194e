using System;
using System.Runtime.Remoting.Messaging;
using System.Threading;

namespace Mivotor.Common.Utilities
{
	/// <summary>
	/// Provides some extension methods for objects of type <see cref="IAsyncResult"/>.
	/// </summary>
	public static class AsyncResultHelper
	{
		#region Public Methods
		/// <summary>
		/// Implements cleanup of resources held by <see cref="IAsyncResult"/> object.
		/// </summary>
		/// <param name="asyncResult">The IAsyncResult instance that holds the resources to cleanup.</param>
		public static void CheckAsyncResult(this IAsyncResult asyncResult, Action successAction, Action<Exception> exceptionAction)
		{
			try
			{
				// Delegate BeginInvoke results are remoting AsyncResult objects; EndInvoke must be
				// called on them to observe exceptions thrown on the worker thread.
				if (asyncResult is AsyncResult)
				{
					ParameterizedThreadStart asyncThreadStart = ((AsyncResult)asyncResult).AsyncDelegate as ParameterizedThreadStart;
					ThreadStart asyncStart = ((AsyncResult)asyncResult).AsyncDelegate as ThreadStart;

					// Delegates of other types are not ended here, yet successAction still runs
					// for them.
					if (asyncThreadStart != null)
						asyncThreadStart.EndInvoke(asyncResult);
					else if (asyncStart != null) asyncStart.EndInvoke(asyncResult);
					successAction();
				}
				else
				{
					// Any other IAsyncResult type reaches neither callback, but its wait handle is
					// still closed below.
					if (asyncResult is AsyncResult<Exception>)
					{
						var ar = (AsyncResult<Exception>)asyncResult;
						if (ar.State == null)
							successAction();
						else
							exceptionAction(ar.State);
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions rethrown by EndInvoke and exceptions thrown by successAction both end
				// up here.
				exceptionAction(ex);
			}
			finally
			{
				// The handle is closed whether the operation succeeded or failed, so callers must
				// not wait on it after this call.
				if (asyncResult.AsyncWaitHandle != null)
					asyncResult.AsyncWaitHandle.Close();
			}
		}

		/// <summary>
		/// Cleans up an <see cref="IAsyncResult"/> object.
		/// </summary>
		/// <param name="asyncResult">The IAsyncResult instance that holds the resources to cleanup.</param>
		public static void CleanupAsyncResult(this IAsyncResult asyncResult)
		{
			// Ends the operation and releases its handle, discarding the outcome; any exception is
			// swallowed.
			asyncResult.CheckAsyncResult(() => { }, exception =>
			{
			});
		}
		#endregion
	}
}
