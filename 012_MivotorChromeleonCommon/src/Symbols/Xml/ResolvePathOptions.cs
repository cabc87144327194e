namespace Mivotor.Chromeleon.Common.Symbols.Xml
{
    /// <summary>
    /// How a symbol path is resolved in a symbol table.
    /// </summary>
    public enum ResolvePathOptions
    {
        /// <summary>The path is resolved with the options the table applies by default.</summary>
        ApplyOptions
    }
}
