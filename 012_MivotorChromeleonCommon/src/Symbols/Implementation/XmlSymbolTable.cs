// The symbol table of an instrument read from its XML form, as the instrument controller hands it out:
// <Symbols System="instrument"> with <System> and <Device> elements, and below them <Property>, <Command>
// (with <Parameter>), <Struct> and <PropertyGroup> elements, each with its Name. A property tells its
// Type ("Numeric" or "String", with Min, Max, Digits, Unit or MaxLength) and its Value where known.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.Symbols.Xml;

namespace Mivotor.Chromeleon.Common.Symbols.Implementation
{
    /// <summary>A symbol backed by an element of the symbol table's XML.</summary>
    public interface ISymbolXmlAccess
    {
        /// <summary>The element of the symbol.</summary>
        IXPathNavigable Node { get; }
    }

    /// <summary>An instrument's symbol table over its XML form; the symbols are made once and kept.</summary>
    public class XmlSymbolTable : IXmlSymbolTable
    {
        private readonly XmlRootSymbol m_Root;
        private readonly XmlCustomVariableProperties m_CustomVariables;

        /// <summary>
        /// Private: a table is only made through GetSymbolTable, which checks the element for null
        /// first.
        /// </summary>
        private XmlSymbolTable(XPathNavigator element)
        {
            // The navigator is cloned, so a caller who later moves the navigator it passed in does
            // not move the table's root element.
            m_Root = new XmlRootSymbol(this, element.Clone());
            m_CustomVariables = new XmlCustomVariableProperties(this);
        }

        /// <summary>The table of the symbols below an element (the Symbols element of the document).</summary>
        public static IXmlSymbolTable GetSymbolTable(XPathNavigator element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            return new XmlSymbolTable(element);
        }

        /// <summary>The table of the symbols of an XML document (its document element is the Symbols element).</summary>
        public static IXmlSymbolTable GetSymbolTable(IXPathNavigable document)
        {
            // The navigator goes from the root node to its first child node, which is taken to be
            // the Symbols element.
            XPathNavigator navigator = document.CreateNavigator();
            navigator.MoveToRoot();
            navigator.MoveToFirstChild();
            return GetSymbolTable(navigator);
        }

        public ICustomVariableProperties CustomVariables { get { return m_CustomVariables; } }

        public ISymbolTable RootSymbol { get { return m_Root; } }

        /// <summary>
        /// The copy is parsed from the root element's OuterXml into a new XmlDocument, so editing
        /// the copy never changes this table and editing this table never changes the copy.
        /// </summary>
        public IXmlSymbolTable CreateOfflineSymbolTable(bool keepValues)
        {
            var document = new XmlDocument();
            document.LoadXml(((XPathNavigator)m_Root.Node).OuterXml);
            if (!keepValues)
            {
                // The Value attributes at any depth are collected into a list before any is
                // removed, so the removals do not disturb the XPath result while it is enumerated.
                // Afterwards OnlineSymbolValue is null for every property of the copy.
                foreach (XmlAttribute value in document.SelectNodes("//@Value").Cast<XmlAttribute>().ToList())
                {
                    value.OwnerElement.RemoveAttribute(value.Name);
                }
            }
            return GetSymbolTable(document);
        }

        internal XmlRootSymbol Root { get { return m_Root; } }

        /// <summary>
        /// Resolution expands the macros, splits the result at dots and walks down from the root
        /// one name at a time, with no regard to case. For example "{Pump}.Flow" with the macro
        /// Pump = "Pump1" becomes "Pump1.Flow": the root's child Pump1 is found, then its child
        /// Flow. If Pump1 has no Flow, the error names "Pump1.Flow" as the missing part.
        /// </summary>
        public ResolvePathResult ResolvePath(string path, ResolvePathOptions options, IDictionary<string, string> macros)
        {
            if (string.IsNullOrEmpty(path))
                return new ResolvePathResult("No symbol is named.");
            // With NoResolve the path is used as given, so braces stay part of the names.
            // Otherwise a null result means an unclosed brace or a macro that is missing from the
            // dictionary.
            string expanded = (options & ResolvePathOptions.NoResolve) != 0 ? path : ExpandMacros(path, macros);
            if (expanded == null)
                return new ResolvePathResult(string.Format(CultureInfo.CurrentCulture, "The path {0} uses a macro that has no value.", path));
            string[] names = expanded.Split('.');
            ISymbol symbol = m_Root.Child(names[0]);
            // The loop starts at the second name because the first was already looked up below the
            // root. It returns as soon as one name is missing, passing the path up to and
            // including that name.
            for (int i = 1; symbol != null && i < names.Length; i++)
            {
                ISymbol child = symbol.Child(names[i]);
                if (child == null)
                    return NotFound(expanded, string.Join(".", names, 0, i + 1), options);
                symbol = child;
            }
            if (symbol == null)
                return NotFound(expanded, names[0], options);
            // A struct is replaced by its default member, named by its Default attribute or else
            // "Value". When the struct has no such child, the struct itself is returned.
            if ((options & ResolvePathOptions.ConvertPathToPropertyPath) != 0 && symbol.Type == SymbolType.Struct)
            {
                string member = symbol.GetAttribute("Default") ?? "Value";
                ISymbol property = symbol.Child(member);
                if (property != null)
                    symbol = property;
            }
            // ReadAccess is checked after the struct conversion, so a struct whose default member
            // is a property passes, while a command, device or group fails.
            if ((options & ResolvePathOptions.ReadAccess) != 0 && !(symbol is IProperty))
                return new ResolvePathResult(string.Format(CultureInfo.CurrentCulture, "{0} is no property and cannot be read.", expanded));
            // Every symbol of the tree is an XmlSymbol, so the cast to ISymbolXmlAccess holds and
            // the result also carries the symbol's element.
            return new ResolvePathResult(symbol, ((ISymbolXmlAccess)symbol).Node);
        }

        /// <summary>
        /// With ShowError the message also names the first missing part of the path; without it,
        /// only the whole path is named.
        /// </summary>
        private static ResolvePathResult NotFound(string path, string missing, ResolvePathOptions options)
        {
            return new ResolvePathResult((options & ResolvePathOptions.ShowError) != 0
                ? string.Format(CultureInfo.CurrentCulture, "The symbol {0} is unknown: the instrument has no {1}.", path, missing)
                : string.Format(CultureInfo.CurrentCulture, "The symbol {0} is unknown.", path));
        }

        /// <summary>The path with each {name} replaced by the macro's value; null when a macro has none.</summary>
        private static string ExpandMacros(string path, IDictionary<string, string> macros)
        {
            // Each {name} is replaced in turn, and the search for the next brace resumes right
            // after the inserted value, so braces inside a value are not expanded again. For
            // "{A}.{B}" with A = "X" and B = "Y", the first pass gives "X.{B}" and searches from
            // index 1, finding the brace at 2. The second pass gives "X.Y" and finds no further
            // brace. A path without '{' comes back unchanged even when macros is null.
            int open = path.IndexOf('{');
            while (open >= 0)
            {
                int close = path.IndexOf('}', open);
                if (close < 0)
                    return null;
                string name = path.Substring(open + 1, close - open - 1);
                string value;
                if (macros == null || !macros.TryGetValue(name, out value))
                    return null;
                path = path.Substring(0, open) + value + path.Substring(close + 1);
                open = path.IndexOf('{', open + value.Length);
            }
            return path;
        }

        /// <summary>
        /// The path is built bottom up: each element's Name is put in front until the Symbols
        /// element, or a node that is no element, is reached. So a Flow property below the Pump
        /// device gives "Pump.Flow". The node is cloned so the caller's navigator is not moved.
        /// </summary>
        public string FormatPath(XPathNavigator node, SymbolPathFormatOption option)
        {
            var names = new List<string>();
            XPathNavigator current = node.Clone();
            while (current.NodeType == XPathNodeType.Element && current.LocalName != XmlSymbol.SymbolsElement)
            {
                names.Insert(0, current.GetAttribute("Name", string.Empty));
                if (!current.MoveToParent())
                    break;
            }
            return string.Join(".", names);
        }
    }

    /// <summary>A symbol of the table: a device, the system, a property, a command, a parameter, a struct or a group.</summary>
    public class XmlSymbol : ISymbolInTree, ISymbolXmlAccess
    {
        internal const string SymbolsElement = "Symbols";

        private readonly XPathNavigator m_Node;
        /// <summary>
        /// Null until Symbols is first read; after that it holds the cached child symbols in
        /// document order.
        /// </summary>
        private List<XmlSymbol> m_Children;

        internal XmlSymbol(XmlSymbolTable table, XmlSymbol parent, XPathNavigator node)
        {
            Table = table;
            ParentSymbol = parent;
            m_Node = node;
        }

        internal XmlSymbolTable Table { get; private set; }
        internal XmlSymbol ParentSymbol { get; private set; }

        /// <summary>Makes the symbol of an element, by the element's name (null for an element that is no symbol).</summary>
        internal static XmlSymbol Create(XmlSymbolTable table, XmlSymbol parent, XPathNavigator node)
        {
            // The element's local name alone picks the class. Parameter, Struct and PropertyGroup
            // share the plain XmlSymbol, whose Type tells them apart. Any other element gives
            // null, which Symbols skips.
            switch (node.LocalName)
            {
                case "Device":
                case "System": return new XmlDevice(table, parent, node);
                case "Property": return new XmlProperty(table, parent, node);
                case "Command": return new XmlCommand(table, parent, node);
                case "Parameter":
                case "Struct":
                case "PropertyGroup": return new XmlSymbol(table, parent, node);
                default: return null;
            }
        }

        public IXPathNavigable Node { get { return m_Node; } }

        /// <summary>
        /// A missing Name attribute gives an empty string rather than null, because
        /// XPathNavigator.GetAttribute returns an empty string for an absent attribute.
        /// </summary>
        public string Name { get { return m_Node.GetAttribute("Name", string.Empty); } }

        /// <summary>
        /// Used for Parameter, Struct and PropertyGroup elements; any other element reaching this
        /// class is reported as a property group.
        /// </summary>
        public virtual SymbolType Type
        {
            get
            {
                switch (m_Node.LocalName)
                {
                    case "Parameter": return SymbolType.Parameter;
                    case "Struct": return SymbolType.Struct;
                    default: return SymbolType.PropertyGroup;
                }
            }
        }

        /// <summary>The symbol above; null for the symbols at the top of the table.</summary>
        public ISymbol Parent { get { return ParentSymbol is XmlRootSymbol ? null : ParentSymbol; } }

        /// <summary>
        /// The dotted path from the topmost symbol, leaving out the root: a Flow property under the
        /// Pump device gives "Pump.Flow".
        /// </summary>
        public string Path
        {
            get { return ParentSymbol == null || ParentSymbol is XmlRootSymbol ? Name : ParentSymbol.Path + "." + Name; }
        }

        /// <summary>
        /// Reads through a clone so that m_Node stays on the element. Unlike Name, a missing
        /// attribute gives null here.
        /// </summary>
        public string GetAttribute(string name)
        {
            XPathNavigator attribute = m_Node.Clone();
            return attribute.MoveToAttribute(name, string.Empty) ? attribute.Value : null;
        }

        public IEnumerable<ISymbol> Children { get { return Symbols; } }

        /// <summary>
        /// Names are compared ordinally without case; when siblings share a name, the first in
        /// document order wins.
        /// </summary>
        public ISymbol Child(string name)
        {
            return Symbols.FirstOrDefault(child => string.Equals(child.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Built on first read from the element's child elements and then kept; later edits of the
        /// XML are only seen through Add and Remove.
        /// </summary>
        internal List<XmlSymbol> Symbols
        {
            get
            {
                if (m_Children == null)
                {
                    var children = new List<XmlSymbol>();
                    XPathNavigator child = m_Node.Clone();
                    if (child.MoveToFirstChild())
                    {
                        do
                        {
                            // Text, comment and other non-element nodes are skipped. Continue
                            // inside a do-while still evaluates the MoveToNext condition, so the
                            // walk goes on.
                            if (child.NodeType != XPathNodeType.Element)
                                continue;
                            // Each symbol gets its own clone because the walking navigator keeps
                            // moving; without the clone, all children would end up on the last
                            // sibling.
                            XmlSymbol symbol = Create(Table, this, child.Clone());
                            if (symbol != null)
                                children.Add(symbol);
                        }
                        while (child.MoveToNext());
                    }
                    m_Children = children;
                }
                return m_Children;
            }
        }

        /// <summary>Adds an element below this symbol's and its symbol.</summary>
        internal XmlSymbol Add(string element, string name)
        {
            // The new element is appended as the last child, so the navigator moves to the first
            // child and then on to the last element sibling to reach it. Appending needs an
            // editable navigator, such as one over an XmlDocument.
            m_Node.AppendChildElement(null, element, null, null);
            XPathNavigator added = m_Node.Clone();
            added.MoveToFirstChild();
            while (added.MoveToNext(XPathNodeType.Element))
            {
            }
            // The Name attribute is set before Create, so the new symbol has its name at once.
            added.CreateAttribute(null, "Name", null, name);
            XmlSymbol symbol = Create(Table, this, added);
            Symbols.Add(symbol);
            return symbol;
        }

        /// <summary>Removes a symbol below this one, and its element.</summary>
        internal void Remove(XmlSymbol child)
        {
            // The cached symbol is dropped first; then its element is deleted from the document
            // through the symbol's own navigator.
            Symbols.Remove(child);
            ((XPathNavigator)child.Node).DeleteSelf();
        }

        public override string ToString()
        {
            return Path;
        }
    }

    /// <summary>A device, or the instrument's system.</summary>
    public class XmlDevice : XmlSymbol, IDevice
    {
        internal XmlDevice(XmlSymbolTable table, XmlSymbol parent, XPathNavigator node)
            : base(table, parent, node)
        {
        }

        /// <summary>
        /// A System element is always the system. A Device element is a channel or virtual channel
        /// only for the exact, case-sensitive Kind values Channel or VirtualChannel; otherwise it
        /// is a plain device.
        /// </summary>
        public override SymbolType Type
        {
            get
            {
                if (((XPathNavigator)Node).LocalName == "System")
                    return SymbolType.System;
                string kind = GetAttribute("Kind");
                return kind == "Channel" ? SymbolType.Channel : kind == "VirtualChannel" ? SymbolType.VirtualChannel : SymbolType.Device;
            }
        }
    }

    /// <summary>A command; its parameters are its children.</summary>
    public class XmlCommand : XmlSymbol, ICommand
    {
        internal XmlCommand(XmlSymbolTable table, XmlSymbol parent, XPathNavigator node)
            : base(table, parent, node)
        {
        }

        public override SymbolType Type { get { return SymbolType.Command; } }
    }

    /// <summary>A property, with its type and (where the table has it) its value.</summary>
    public class XmlProperty : XmlSymbol, IProperty, INumericProperty, IStringProperty
    {
        /// <summary>
        /// Built once on the first read of ValueType; later changes to the type attributes are not
        /// seen.
        /// </summary>
        private IType m_Type;

        internal XmlProperty(XmlSymbolTable table, XmlSymbol parent, XPathNavigator node)
            : base(table, parent, node)
        {
        }

        public override SymbolType Type
        {
            // Only properties directly below a device of Kind Channel count as channel properties;
            // those below a virtual channel are plain properties.
            get { return ParentSymbol is XmlDevice && ParentSymbol.Type == SymbolType.Channel ? SymbolType.ChannelProperty : SymbolType.Property; }
        }

        /// <summary>
        /// Only Type "String" gives a string type, with MaxLength defaulting to int.MaxValue. Any
        /// other or missing Type gives a numeric type whose missing bounds are the full double
        /// range, with Digits 2 and an empty Unit. For example, Min="0" and Max="10" with no Digits
        /// give the range 0 to 10 with two digits.
        /// </summary>
        public IType ValueType
        {
            get
            {
                if (m_Type == null)
                {
                    if (GetAttribute("Type") == "String")
                        m_Type = new TypeString(ReadInt("MaxLength", int.MaxValue));
                    else
                        m_Type = new TypeNumeric(new Range<double>(ReadDouble("Min", double.MinValue), ReadDouble("Max", double.MaxValue)), null,
                            ReadInt("Digits", 2), GetAttribute("Unit") ?? string.Empty);
                }
                return m_Type;
            }
        }

        public PropertySource Source
        {
            get
            {
                PropertySource source;
                // Enum.TryParse takes the exact member name (case-sensitive) or a number; a
                // missing or unknown Source gives Instrument.
                return Enum.TryParse(GetAttribute("Source"), out source) ? source : PropertySource.Instrument;
            }
        }

        /// <summary>
        /// Only the exact lowercase text true turns ramp syntax on.
        /// </summary>
        public bool IsRampSyntax { get { return GetAttribute("Ramp") == "true"; } }

        /// <summary>The value the table holds for the property (null when it has none).</summary>
        public IValue OnlineSymbolValue
        {
            get
            {
                // A new value object is made on each read. Numbers are parsed with the invariant
                // culture, so "1.5" is read but "1,5" leaves the unchecked value null. String
                // values are taken as they stand, without being checked against the type.
                string text = GetAttribute("Value");
                if (text == null)
                    return null;
                var numeric = ValueType as ITypeNumeric;
                if (numeric == null)
                    return new StringValue((ITypeString)ValueType) { UncheckedValue = text };
                double number;
                return new NumericValue(numeric) { UncheckedValue = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : null };
            }
        }

        /// <summary>
        /// ReadInt and ReadDouble return the default for a missing or unparseable attribute. They
        /// parse with the invariant culture, so the table reads the same whatever the machine's
        /// locale.
        /// </summary>
        private int ReadInt(string name, int defaultValue)
        {
            int value;
            return int.TryParse(GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        private double ReadDouble(string name, double defaultValue)
        {
            double value;
            return double.TryParse(GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }

    /// <summary>The top of the table: the symbols below the Symbols element.</summary>
    public class XmlRootSymbol : XmlSymbol, ISymbolTable
    {
        /// <summary>
        /// The root has no parent; the symbols directly below it report Parent as null and start
        /// their Path with their own name.
        /// </summary>
        internal XmlRootSymbol(XmlSymbolTable table, XPathNavigator node)
            : base(table, null, node)
        {
        }

        public override SymbolType Type { get { return SymbolType.System; } }

        /// <summary>
        /// Only top-level Device elements count; the System element, though it is an XmlDevice, is
        /// filtered out by its type.
        /// </summary>
        public IEnumerable<ISymbol> Devices { get { return Symbols.OfType<XmlDevice>().Where(device => device.Type != SymbolType.System); } }

        public IXmlSymbolTable XmlSymbolTable { get { return Table; } }

        /// <summary>The table's values are read with it and do not change afterwards: it raises no change.</summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
