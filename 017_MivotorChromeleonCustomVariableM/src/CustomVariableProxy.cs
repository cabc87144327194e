using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.CustomVariableManager
{
    /// <summary>
    /// Define the proxy for the custom variables
    /// </summary>
    internal class CustomVariableProxy
    {
        /// <summary>
        /// A map to convert the destination table name to the view name
        /// </summary>
        private static Dictionary<Type, string> s_DestinationTableToName = new Dictionary<Type, string>
                                                                               {
                                                                                   { typeof(IInjection), EnumHelper.GetEnumDescription(CustomFieldContext.Injection) },
                                                                                   { typeof(ISequence), EnumHelper.GetEnumDescription(CustomFieldContext.Sequence) },
                                                                                   { typeof(IComponent), EnumHelper.GetEnumDescription(CustomFieldContext.Component) },
                                                                                   { typeof(IReportDefinition), EnumHelper.GetEnumDescription(CustomFieldContext.ReportDefinition) },
                                                                                   { typeof(IProcessingMethod), EnumHelper.GetEnumDescription(CustomFieldContext.ProcessingMethod) }
                                                                               };

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomVariableProxy"/> class.
        /// </summary>
        /// <param name="customField">The custom field that will support the view</param>
        /// <param name="valueType">The value type, represented by a string, supported by the custom field</param>
        public CustomVariableProxy(CustomField customField, string valueType)
        {
            this.CustomField = customField;
            this.Description = CustomVariableManagerHelper.UnmaskDescription(customField.LongName, customField.MappingName);
            this.MappingName = customField.MappingName;
            this.ShortName = customField.ShortName;
            this.ValueType = valueType;

            if (customField.ValueItemType != null)
            {
                // The dictionary indexer throws KeyNotFoundException when the item type is not one
                // of the five mapped types.
                this.Context = s_DestinationTableToName[customField.ValueItemType];
            }
            else
            {
                // A field with no item type is shown in the Injection context.
                this.Context = EnumHelper.GetEnumDescription(CustomFieldContext.Injection);
            }
        }

        /// <summary>
        /// Gets or sets the context
        /// </summary>
        public string Context { get; set; }

        /// <summary>
        /// Gets or sets the CustomField
        /// </summary>
        public CustomField CustomField { get; set; }

        /// <summary>
        /// Gets or sets the variable description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the variable mapping name
        /// </summary>
        public string MappingName { get; set; }

        /// <summary>
        /// Gets or sets the variable name
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// Gets or sets the variable type
        /// </summary>
        public string ValueType { get; set; }

        /// <summary>
        /// Save the changes to the customField
        /// </summary>
        /// <param name="customFieldCollection">The custom field collection</param>
        public void Save(ICustomFieldCollection customFieldCollection)
        {
            // The proxy's edited values are written only here; changing the properties by
            // themselves leaves the field untouched.
            CustomVariableManagerHelper.Rename(this.CustomField, customFieldCollection, this.ShortName, this.Description);
        }
    }
}
