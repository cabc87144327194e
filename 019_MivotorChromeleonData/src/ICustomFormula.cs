/*
 * A serializable named formula with editable text, header, unit, format and description, plus a
 * template id and an equality check.
 */
using Mivotor.Common.Serialization;
using System;

namespace Mivotor.Chromeleon.Data
{
	public interface ICustomFormula : ICmFormattedSerializable
	{
		string Name { get; }
		string Formula { get; set; }
		string Header { get; set; }
		string Unit { get; set; }
		string Format { get; set; }
		string Description { get; set; }
		Guid TemplateId { get; }

		bool Equals(ICustomFormula other);
	}
}
