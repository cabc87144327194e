using Mivotor.Chromeleon.Data.Server.Locking;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// The interface provided by instances of <see cref="DataVaultServiceHost" />
    /// </summary>
    internal interface ILockServiceProvider
    {
        /// <summary>
        /// LockingService containing all current locks and provide access to the database table which holds them.
        /// </summary>
        LockingService LockingService { get; }
    }
}
