namespace Mivotor.Chromeleon.RawData
{
    /// <summary>Enumerates a result reading a data block.</summary>
    /// <seealso cref="T:Mivotor.Chromeleon.RawData.RawFile"/>
    public enum ReadResult
    {
        /// <summary>Sucessfully read actual record.</summary>
        Success = 0,
        /// <summary>Indicates that the end of actual DataBlock has been reached.</summary>
        EndOfDataBlock = 1,
        /// <summary>Indicates that the end of the data stream has been reached.</summary>
        EndOfStream = 2,
    }
}
