// The custom variables (sequence and injection custom fields) an instrument method's symbol table
// publishes as properties (only the members callers use so far).
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Common.Symbols.Interfaces
{
    /// <summary>Where a symbol property's value comes from.</summary>
    public enum PropertySource
    {
        Custom,
        Sequence,
        Injection
    }

    /// <summary>A symbol table read from and written to XML.</summary>
    public interface IXmlSymbolTable
    {
        ICustomVariableProperties CustomVariables { get; }
    }

    /// <summary>The custom variable properties of a symbol table.</summary>
    public interface ICustomVariableProperties
    {
        void AddProperties(IEnumerable<CustomVariableInfo> infos);

        void AddProperties(params CustomVariableInfo[] infos);

        /// <summary>Removes all properties coming from the given source.</summary>
        void RemoveProperties(PropertySource source);

        void RemoveProperties(params CustomVariableInfo[] infos);

        /// <summary>Sets the values of the existing properties to the infos' values.</summary>
        void UpdatePropertyValues(params CustomVariableInfo[] infos);
    }

    /// <summary>
    /// One custom variable: the custom field's short name, where it comes from, its type and (when
    /// known) its value.
    /// </summary>
    public class CustomVariableInfo
    {
        public CustomVariableInfo(string shortName, PropertySource source, IType type)
        {
            ShortName = shortName;
            Source = source;
            Type = type;
        }

        public string ShortName { get; private set; }

        public PropertySource Source { get; private set; }

        public IType Type { get; private set; }

        public object Value { get; set; }

        /// <summary>Only a named, typed custom field can become a symbol property.</summary>
        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(ShortName) && Type != null; }
        }
    }
}
