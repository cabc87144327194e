namespace Mivotor.Chromeleon.ConsoleFramework
{
    /// <summary>
    /// Provider of an <see cref="IConsoleEnvironment"/>.
    /// Can be used with Managed Extensibility Framework (MEF).
    /// </summary>
    public interface IConsoleEnvironmentProvider
    {
        /// <summary>
        /// Get the <see cref="IConsoleEnvironment"/>.
        /// </summary>
        IConsoleEnvironment ConsoleEnvironment { get; }
    }
}
