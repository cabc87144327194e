namespace Mivotor.Chromeleon.RawData
{
    /// <summary>
    /// A mass range of an MS signal extraction (the 080 MassRange is one; it should list this
    /// interface once the interface moves to 080).
    /// </summary>
    public interface IMassRange
    {
        double Low { get; }

        double High { get; }
    }
}
