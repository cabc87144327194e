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
        Injection,
        /// <summary>A property of the instrument.</summary>
        Instrument
    }

    /// <summary>A symbol table read from and written to XML.</summary>
    public interface IXmlSymbolTable
    {
        ICustomVariableProperties CustomVariables { get; }

        /// <summary>The table of the symbols (its top symbols are the instrument's devices and system).</summary>
        ISymbolTable RootSymbol { get; }

        /// <summary>Finds the symbol a dotted path names (with {name} macros replaced by their values).</summary>
        Xml.ResolvePathResult ResolvePath(string path, Xml.ResolvePathOptions options, IDictionary<string, string> macros);

        /// <summary>The dotted path of the symbol of an XML node of the table.</summary>
        string FormatPath(System.Xml.XPath.XPathNavigator node, Xml.SymbolPathFormatOption option);

        /// <summary>
        /// A copy of the table that no longer follows the instrument; with <paramref name="keepValues"/> it keeps the
        /// values the table holds, else its properties hold none.
        /// </summary>
        IXmlSymbolTable CreateOfflineSymbolTable(bool keepValues);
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

        /// <summary>Adds the custom variables written as XML (see WritePropertiesToXml), with their values.</summary>
        void ReadPropertiesFromXml(string xml);

        /// <summary>The custom variables as XML: &lt;CustomVariables&gt; with a &lt;Variable Name Source Type [Value]/&gt; each.</summary>
        string WritePropertiesToXml();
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
