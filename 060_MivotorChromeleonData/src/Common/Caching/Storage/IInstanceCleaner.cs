using Mivotor.Chromeleon.Data.Common.Caching.Interfaces;

namespace Mivotor.Chromeleon.Data.Common.Caching.Storage
{
    /// <summary>
    /// Removes the files an instance has left on disk.
    /// </summary>
    interface IInstanceCleaner
    {
        //cleans up all cached files including layer folders.
        void CleanUp();
    }
}
