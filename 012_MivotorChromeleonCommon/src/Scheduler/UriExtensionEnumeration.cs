namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// Kinds of files that have a moniker of their own: query files and sequence files.
    /// </summary>
    public enum UriExtensionEnumeration
    {
        QRF,
        SEQ
    }

    /// <summary>
    /// Marks an implementation that exists only to say that its feature is not supported.
    /// </summary>
    public interface INotSupported
    {
    }
}
