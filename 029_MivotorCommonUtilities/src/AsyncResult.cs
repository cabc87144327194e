using System;
using System.Threading;

namespace Mivotor.Common.Utilities
{
	/// <summary>
	/// Represents the status of an asynchronous operation of the specified type.
	/// </summary>
	/// <typeparam name="T">The type of the tag to store.</typeparam>
	public class AsyncResult<T> : IAsyncResult
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AsyncResult{T}"/> class.
		/// </summary>
		public AsyncResult() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="AsyncResult{T}"/> class.
		/// </summary>
		/// <param name="state">The tag to store.</param>
		public AsyncResult(T state)
		{
			// The tag is exposed untyped through AsyncState; CheckAsyncResult treats an
			// AsyncResult<Exception> whose tag is non-null as a failed operation.
			State = state;
		}
		
		/// <summary>
		/// Gets or sets the current status of an asynchronous operation.
		/// </summary>
		public T State { get; set; }

		#region IAsyncResult Members

		/// <summary>
		/// Gets the status of an asynchronous operation.
		/// </summary>
		public object AsyncState { get { return State; } }

		/// <summary>
		/// Gets or sets a <see cref="System.Threading.WaitHandle"/> that is used to wait for an asynchronous operation to complete.
		/// </summary>
		public WaitHandle AsyncWaitHandle { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the asynchronous operation completed synchronously.
		/// </summary>
		public bool CompletedSynchronously { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the asynchronous operation has completed.
		/// </summary>
		public bool IsCompleted { get; set; }
		#endregion
	}
}
