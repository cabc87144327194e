namespace Mivotor.Chromeleon.RawData
{
    /// <summary>
    /// A mass range of an MS signal extraction.
    /// </summary>
    public interface IMassRange
    {
        double Low { get; }

        double High { get; }
    }
}
