/*
 * Gives a custom field value both as an object and as a string.
 */
using System;

namespace Mivotor.Chromeleon.Data
{
	public interface ICustomFieldValueInfo
	{
		Object Value { get; }
		String StringValue { get; }
	}
}
