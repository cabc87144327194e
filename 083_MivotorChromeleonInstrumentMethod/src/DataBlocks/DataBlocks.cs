namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces.DataBlocks
{
    /// <summary>A data block of another program the instrument gets with the method, as bytes under the block's id.</summary>
    public interface IPlugInBinaryDataBlock : IMethodDataBlock
    {
        byte[] Data { get; }
    }

    /// <summary>The id under which a plug-in's data travels to the instrument.</summary>
    public interface IPlugInDataBlockId
    {
        string GetCustomDataId();

        /// <summary>The name of the device symbol the block belongs to (null or empty when none).</summary>
        string SymbolName { get; }
    }

    /// <summary>A data block of a method editor plug-in, with its binary form for the instrument.</summary>
    public interface IPlugInDataBlock : IMethodDataBlock
    {
        IPlugInDataBlockId DataBlockId { get; }

        byte[] BinaryData { get; }
    }
}
