/*
 * A TimeoutException subtype that carries only a caller-supplied message.
 */
using System;

namespace Mivotor.Chromeleon.Data
{
	public class MutexScopeTimeoutException : TimeoutException
	{
		public MutexScopeTimeoutException(string message) : base(message)
		{
		}
	}
}
