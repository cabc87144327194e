/*
 * Exposes one concentration level of a Component as a bindable property. Reads and writes go
 * through the component's ConcentrationValues, looked up by the custom field's mapping name. A
 * descriptor whose Name ends in "_BindingValue" reads or writes the entry's BindingValue rather
 * than the value itself.
 */
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	public class ConcentrationLevelPropertyDescriptor : CustomFieldPropertyDescriptor
	{
		#region Constructors

		public ConcentrationLevelPropertyDescriptor(ConcentrationLevel concentrationLevel)
			: base(concentrationLevel)
		{ }

		public ConcentrationLevelPropertyDescriptor(ConcentrationLevel concentrationLevel, string mappingName)
			: base(concentrationLevel, mappingName)
		{ }
		#endregion Constructors

		#region PropertyDescriptor Members

		public override Type ComponentType
		{
			get
			{
				return typeof(Component);
			}
		}

		public override Object GetValue(object component)
		{
			Component c = component as Component;
			if (c != null)
			{
				// A component with no entry for this mapping name yields null instead of a lookup.
				if (!c.ConcentrationValues.ContainsMappingName(m_CustomField.MappingName))
					return null;

				if (Name.EndsWith("_BindingValue"))
				{
					return c.ConcentrationValues.GetByMappingName(m_CustomField.MappingName).Value.BindingValue;
				}
				else
				{
					return c.ConcentrationValues.GetByMappingName(m_CustomField.MappingName).Value;
				}
			}
			// Anything that isn't a Component, including null, reads as null.
			return null;
		}

		public override string DisplayName
		{
			get
			{
				return m_CustomField.ShortName;
			}
		}

		public override void ResetValue(object component)
		{ }

		public override void SetValue(object component, object value)
		{
			Component c = component as Component;
			if (c != null)
			{
				// A missing entry makes the write a silent no-op.
				if (!c.ConcentrationValues.ContainsMappingName(m_CustomField.MappingName))
					return;

				var p = c.ConcentrationValues.GetByMappingName(m_CustomField.MappingName);
				NumericValue nv = value as NumericValue;
				NumericValue nc = p.Value as NumericValue;
				if (Name.EndsWith("_BindingValue"))
				{
					// A value that isn't a string is stored as null, because of the as cast.
					p.Value.BindingValue = value as string;
				}
				else
				{
					// Copies the number into the existing NumericValue in place instead of
					// replacing the stored object.
					nc.Value = nv.Value;
				}
			}
		}

		#endregion  //PropertyDescriptor Members
	}
}
