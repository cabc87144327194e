using System;
using System.Threading;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server.OpenFiles
{
    /// <summary>
    /// Provides access to the open file object in the server's cache. Keeps track of expected lifetime and of the
    /// number of threads accessing the file.
    /// </summary>
    class EntityHandle : IDisposable
    {
        public FileEntity Entity
        {
            get; private set;
        }

        /// <summary>
        /// Touching and incrementing in the constructor marks the entity as in use before any
        /// caller can work with it.
        /// </summary>
        public EntityHandle(FileEntity entity)
        {
            Entity = entity;
            // Mark immediately as in use
            entity.Touch();

            // Update user count
            Interlocked.Increment(ref entity.AccessingThreads);
        }

        /// <summary>
        /// Used only by Clone, which sets Entity itself and must not touch the entity again.
        /// </summary>
        private EntityHandle()
        {
        }

        /// <summary>
        /// Each handle must be disposed exactly once; a second Dispose would decrement the count
        /// again and throw off the thread count.
        /// </summary>
        public void Dispose()
        {
            Interlocked.Decrement(ref Entity.AccessingThreads);
        }

        public EntityHandle Clone()
        {
            EntityHandle clone = new EntityHandle();
            clone.Entity = Entity;

            // A clone takes its own reference count, so the clone and the original are each
            // disposed separately.
            Interlocked.Increment(ref clone.Entity.AccessingThreads);

            return clone;
        }
    }
}
