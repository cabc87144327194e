namespace Mivotor.Chromeleon.Data.Common.Replication.Client
{
    /// <summary>
    /// For clients that keep one WCF channel open across calls. Close and Open cycle that channel.
    /// </summary>
    public interface ISupportsPersistentChannel
    {
        /// <summary>
        /// Close the underlying channel.
        /// </summary>
        void Close();

        /// <summary>
        /// Re-open the underlying channel.
        /// </summary>
        void Open();
    }
}
