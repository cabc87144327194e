using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.CustomVariableManager
{
    /// <summary>
    /// Defines the context in which the custom variable manager is used
    /// </summary>
    public class CustomVariablesContext : ICloneable
    {
        /// <summary>
        /// Gets or sets the datasource of the variable
        /// </summary>
        public IDataSource DataSource { get; set; }

        /// <summary>
        /// Gets or sets the type of the custom field to filter
        /// </summary>
        public CustomFieldContext CustomFieldType { get; set; }

        /// <summary>
        /// Gets or sets the type of the container to filter
        /// </summary>
        public CustomFieldContext ContainerType { get; set; }

        /// <summary>
        /// Not documented here; Clone copies this reference, so the copy and the original share one
        /// collection.
        /// </summary>
        public ICustomFieldCollection FilteredFields { get; set; }

        /// <summary>
        /// Implements the ICloneable Method
        /// </summary>
        /// <returns>A shallow copy</returns>
        public object Clone()
        {
            // A shallow copy, so the clone shares DataSource and FilteredFields with the original.
            return this.MemberwiseClone();
        }
    }
}
