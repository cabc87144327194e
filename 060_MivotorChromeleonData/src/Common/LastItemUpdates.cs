/*
 * Plain mutable holder of two transaction numbers and a transaction id; a new instance starts at
 * zero and Guid.Empty.
 */
using System;

namespace Mivotor.Chromeleon.Data.Common
{
	public class LastItemUpdates
	{
		public LastItemUpdates()
		{
		}

		public long LastTransactionNumber { get; set; }
		public long LastExclusiveTransactionNumber { get; set; }
		public Guid LastTransactionId { get; set; }
	}
}
