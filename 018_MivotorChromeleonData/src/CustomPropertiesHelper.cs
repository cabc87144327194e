using System;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Helper class that wraps custom field collections
    /// to provide change tracking when adding/removing properties.
    /// </summary>
    public class CustomPropertiesHelper : CustomFieldsAndValuesHelperBase
    {
        #region Construction

        /// <summary>
        /// Constructs an instance of a CustomPropertiesHelper by initializing
        /// base and stores the item reference used to mark change when custom
        /// field values are added/removed.
        /// </summary>
        public CustomPropertiesHelper(ICustomFieldCollection fields, ICustomFieldValueCollection values, IDataItem item) : base(fields)
        {
            // The value collection must be the concrete CustomFieldValueCollection, because the
            // handlers call its Add and Remove directly; any other implementation is rejected with
            // an ArgumentException before any state is stored.
            if (values == null)
                throw new ArgumentNullException("values");
            if (!(values is CustomFieldValueCollection))
                throw new ArgumentException();
            if (item == null)
                throw new ArgumentNullException("item");

            DataItem = item;
            Values = values as CustomFieldValueCollection;

            // Handlers are registered last, so an event never reaches a helper whose Values or
            // DataItem is still unset.
            RegisterHandlers();
        }

        #endregion

        private CustomFieldValueCollection Values { get; set; }

        private IDataItem DataItem { get; set; }

        #region Interceptors
        /// <summary>
        /// Implementation for CustomFieldsAndValuesHelperBase custom property added event handler.
        /// </summary>
        protected override void CustomFieldAddedHandler(object sender, EventArgs e)
        {
            // The cast assumes the base only raises this handler with
            // CustomFieldCollectionEventArgs; other argument types make cfea null and the next
            // line throws.
            CustomFieldCollectionEventArgs cfea = e as CustomFieldCollectionEventArgs;
            ICustomField customField = cfea.PropertyDescriptor.CustomField;

            // A new field gets a matching value entry, which keeps the value collection in step
            // with the field collection.
            Values.Add(new CustomFieldValue(customField));
            (DataItem as DataItem).SetChanged();
        }

        /// <summary>
        /// Implementation for CustomFieldsAndValuesHelperBase custom property removed event handler.
        /// </summary>
        protected override void CustomFieldRemovedHandler(object sender, EventArgs e)
        {
            CustomFieldCollectionEventArgs cfea = e as CustomFieldCollectionEventArgs;
            ICustomField customField = cfea.PropertyDescriptor.CustomField;
            ITypeDefinition typeDef = customField.TypeDefinition;

            // Values are keyed by the field's mapping name, so removal goes by MappingName rather
            // than by the field object.
            Values.Remove(customField.MappingName);
            (DataItem as DataItem).SetChanged();
        }
        #endregion
    }
}
