namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Defines common properties of all <see cref="IDependentRedirectInfo"/> instances.
    /// </summary>
    internal interface IDependentRedirectInfo : IRedirectInfo
    {
        /// <summary>
        /// Gets the item the data of which is dependent.
        /// </summary>
        IDataItem Item { get; }
    }
}
