/*
 * Runs an Action through SwitchThread, with an ItemCache passed alongside it.
 */
using System;

namespace Mivotor.Chromeleon.Data.Locking
{
    public interface IThreadSwitcher
    {
        void SwitchThread(Action code, ItemCache cache);
    }
}
