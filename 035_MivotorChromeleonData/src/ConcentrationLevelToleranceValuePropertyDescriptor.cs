/*
 * Exposes one concentration tolerance of a Component as a bindable property. The custom field held
 * by the descriptor supplies the display name and the mapping name, and reads and writes look that
 * mapping name up in the component's ConcentrationTolerances. A descriptor whose name ends in
 * "_BindingValue" works on the value's text form; any other descriptor reads the value object and
 * writes only its number.
 */
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    public class ConcentrationLevelToleranceValuePropertyDescriptor : CustomFieldPropertyDescriptor
    {
        public ConcentrationLevelToleranceValuePropertyDescriptor( ConcentrationLevel concentrationLevel )
            : base( concentrationLevel )
        {
        }

        public ConcentrationLevelToleranceValuePropertyDescriptor( ConcentrationLevel concentrationLevel, String mappingName )
            : base( concentrationLevel, mappingName )
        {
        }

        #region PropertyDescriptor members

        public override Type ComponentType
        {
            get
            {
                return typeof( Component );
            }
        }

        public override string DisplayName
        {
            get
            {
                return m_CustomField.ShortName;
            }
        }

        public override void ResetValue( object component )
        {
        }

        public override object GetValue( object component )
        {
            // A component of another type, or one with no tolerance under this mapping name,
            // yields null rather than an exception.
            Component comp = component as Component;
            if( comp == null ) 
                return null;
            if( ! comp.ConcentrationTolerances.ContainsMappingName( m_CustomField.MappingName))
                return null;
            ICustomFieldValue fieldValue = comp.ConcentrationTolerances.GetByMappingName( m_CustomField.MappingName );
            // For example, a descriptor named "X_BindingValue" returns the binding text of the
            // tolerance, while one named "X" returns the IValue object itself.
            return ( this.Name.EndsWith( "_BindingValue" ) ? fieldValue.Value.BindingValue : fieldValue.Value );
        }

        public override void SetValue( object component, object value )
        {
            Component comp = component as Component;
            if( comp == null ) 
                return;
            // As in GetValue, a missing component or mapping name makes the write do nothing.
            if( ! comp.ConcentrationTolerances.ContainsMappingName( m_CustomField.MappingName))
                return;
            ICustomFieldValue fieldValue = comp.ConcentrationTolerances.GetByMappingName( m_CustomField.MappingName );
            if( this.Name.EndsWith( "_BindingValue" ) )
            {
                fieldValue.Value.BindingValue = value as string;
            }
            else
            {
                // Only the number is copied into the NumericValue already stored, so the stored
                // object stays the same instance and existing subscriptions to it remain in place.
                NumericValue newNumCustomValue = value as NumericValue;
                NumericValue numCustomValue = fieldValue.Value as NumericValue;
                numCustomValue.Value = newNumCustomValue.Value;
            }
        }
    }

    #endregion
}
