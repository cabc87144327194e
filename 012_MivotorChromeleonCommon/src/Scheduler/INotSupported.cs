namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// Marks an implementation that exists only to say that its feature is not supported.
    /// </summary>
    public interface INotSupported
    {
    }
}
