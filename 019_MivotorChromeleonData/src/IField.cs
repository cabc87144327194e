using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Provides access to a single table field definition.
    /// </summary>
    public interface IField : ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the mapping name of the field.
        /// </summary>
        string MappingName { get; }

        /// <summary>
        /// Gets the long name of the field.
        /// </summary>
        string LongName { get; }

        /// <summary>
        /// Gets the short name of the field.
        /// </summary>
        string ShortName { get; }

        /// <summary>
        /// Gets the type definitions of the field.
        /// </summary>
        ReadOnlyDictionary<string, IType> TypeDefinitionCollection { get; }
    }
}
