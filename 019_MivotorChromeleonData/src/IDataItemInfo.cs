/*
 * Carries only a data item's Guid id and its name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Transactions;

namespace Mivotor.Chromeleon.Data
{
	public interface IDataItemInfo
	{
		Guid Id { get; }
		String Name { get; }
	}
}
