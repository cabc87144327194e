/*
 * Exposes one named string entry of a PropertyBag as a writable component-model property, so
 * property grids and binding can read, set, reset and persist it by name. Resetting stores null,
 * and a value counts for serialization only while it is non-null.
 */
using System;
using System.ComponentModel;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
	internal class PropertyBagPropertyDescriptor : PropertyDescriptor
	{
		public PropertyBagPropertyDescriptor(string name)
			: base(name, null)
		{
		}

		public override object GetValue(object component)
		{
			return ((PropertyBag)component)[this.Name];
		}

		/// <summary>
		/// The cast throws InvalidCastException for any non-string value.
		/// </summary>
		public override void SetValue(object component, object value)
		{
			((PropertyBag)component)[this.Name] = (string)value;
		}

		public override void ResetValue(object component)
		{
			((PropertyBag)component)[this.Name] = null;
		}

		public override bool CanResetValue(object component)
		{
			return true;
		}

		public override bool ShouldSerializeValue(object component)
		{
			return (((PropertyBag)component)[this.Name] != null);
		}

		public override Type PropertyType
		{
			get { return typeof(string); }
		}

		public override bool IsReadOnly
		{
			get { return false; }
		}

		public override Type ComponentType
		{
			get { return typeof(PropertyBag); }
		}
	}    
}
