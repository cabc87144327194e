namespace Mivotor.Chromeleon.Data.Utilities
{
    /// <summary>Reads the MS raw data of an injection while it is acquired (placeholder, filled below).</summary>
    public class MSReaderInAcquisition
    {
        public MSReaderInAcquisition(IMSRawItem rawItem)
        {
            RawItem = rawItem;
        }

        public IMSRawItem RawItem { get; private set; }
    }
}
