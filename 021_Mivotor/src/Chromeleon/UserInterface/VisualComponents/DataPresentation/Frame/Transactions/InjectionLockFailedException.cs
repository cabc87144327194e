/*
 * An exception type that only carries a message, extending Exception directly.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
	public class InjectionLockFailedException : Exception
	{
		public InjectionLockFailedException(string message) : base(message)
		{
		}
	}
}
