namespace Mivotor.Chromeleon.Data
{
    public abstract partial class DataItem
    {
        /// <summary>
        /// Called by the cache transaction on every item of a rollback before any of them is rolled back
        /// (<see cref="OnRolledBack"/>).
        /// </summary>
        internal virtual void OnRollingBack()
        {
        }
    }
}
