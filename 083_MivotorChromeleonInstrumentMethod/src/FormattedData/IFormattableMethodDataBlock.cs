namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces.FormattedData
{
    /// <summary>
    /// A data block of a method (e.g. the method of an outside program) that can write itself out
    /// for a report.
    /// </summary>
    public interface IFormattableMethodDataBlock : IMethodDataBlock
    {
        /// <summary>The name of the block's kind, as a report's section header gives it.</summary>
        string TypeLongDisplayName { get; }

        /// <summary>The short name of the block's kind, as a list of blocks gives it.</summary>
        string TypeShortDisplayName { get; }

        /// <summary>Which of several blocks of one kind (and id) this one is.</summary>
        string Instance { get; }

        /// <summary>The block's contents as formatted data (the XML a formatted data reader reads).</summary>
        string FormattedXmlData { get; }
    }

    /// <summary>A formattable block of a plug-in, known by the symbol of the device it belongs to.</summary>
    public interface IFormattablePlugInDataBlock : IFormattableMethodDataBlock
    {
        /// <summary>The name of the plug-in's device symbol (null or empty when none).</summary>
        string SymbolName { get; }
    }
}
