/*
 * A log4net logger that is also disposable and can be switched on and off.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication
{
    using System;

    using log4net;

    internal interface IReplicationLogger : ILog, IDisposable
    {
        void Enable();

        void Disable();
    }
}
