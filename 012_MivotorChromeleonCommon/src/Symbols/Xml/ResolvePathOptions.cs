namespace Mivotor.Chromeleon.Common.Symbols.Xml
{
    /// <summary>
    /// How a symbol path is resolved in a symbol table.
    /// </summary>
    [System.Flags]
    public enum ResolvePathOptions
    {
        /// <summary>The path is resolved with the options the table applies by default.</summary>
        ApplyOptions = 0,
        /// <summary>The error message of a failed resolution names the path and the part not found.</summary>
        ShowError = 1,
        /// <summary>The symbol is to be read (a command cannot be).</summary>
        ReadAccess = 2,
        /// <summary>A path to a struct resolves to its default member (the property that holds its value).</summary>
        ConvertPathToPropertyPath = 4,
        /// <summary>The path is taken as written: macros stay unresolved.</summary>
        NoResolve = 8
    }

    /// <summary>How the path of a symbol is written.</summary>
    public enum SymbolPathFormatOption
    {
        /// <summary>The names from the device down, joined by dots.</summary>
        Normal
    }

    /// <summary>What resolving a symbol path gave: the symbol and its XML node, or why none was found.</summary>
    public class ResolvePathResult
    {
        public ResolvePathResult(Interfaces.ISymbol resolvedSymbol, System.Xml.XPath.IXPathNavigable resolvedNode)
        {
            ResolvedSymbol = resolvedSymbol;
            ResolvedNode = resolvedNode;
        }

        public ResolvePathResult(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public bool Success { get { return ResolvedSymbol != null; } }

        public Interfaces.ISymbol ResolvedSymbol { get; private set; }

        public System.Xml.XPath.IXPathNavigable ResolvedNode { get; private set; }

        public string ErrorMessage { get; private set; }
    }
}
