/*
 * Chromeleon 6 legacy checks, plus a lock that LockCmt and Release take for a given thread, with
 * ThreadUsingCmInt exposing a thread.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using System.Threading;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public interface IChromeleonLegacyAccess
    {
        bool IsCm6UserModeDisabled();
        bool CheckDataSourceMountPoint(CheckCm6DataSourcesRequest request);

        Thread ThreadUsingCmInt { get; }

        bool LockCmt(Thread currentThread);
        void Release(Thread currentThread);
    }
}
