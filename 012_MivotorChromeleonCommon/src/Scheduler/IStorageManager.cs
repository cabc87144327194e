/*
 * Loads and stores scheduler data through load and store params; Store returns a bool, and
 * IsStoring reports whether storing is underway.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler.Utilities;
namespace Mivotor.Chromeleon.Common.Scheduler
{
    public interface IStorageManager : IDisposable
    {
        object Load(ILoadParams loadParams);

        bool Store(IStoreParams storeParams);

        void RenewDataStore();

        bool IsUnitTest { get; }


        bool IsStoring { get; }
    }
}
