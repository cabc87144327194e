/*
 * A field collection whose custom fields can be added, renamed and checked for clashing short or
 * long names. It raises events on add, remove and rename, and Rename returns a ParseResult.
 */
using System;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	public interface ICustomFieldCollection: IFieldCollection
	{
		event EventHandler CustomFieldAdded;
		event EventHandler CustomFieldRemoved;
		event EventHandler CustomFieldRenamed;
		ICustomField Add(string shortName, string longName, IType type);
		ParseResult Rename(ICustomField customField, string shortName, string longName);
		bool IsShortNameUsed(string shortName, out string infoMessage);
		bool IsLongNameUsed(string longName, out string infoMessage);
		IType CommonType { get; }
	}
}
