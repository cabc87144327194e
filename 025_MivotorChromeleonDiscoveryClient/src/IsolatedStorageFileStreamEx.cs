using System.IO;
using System.IO.IsolatedStorage;

namespace Mivotor.Chromeleon.Discovery.Client
{
    /// <summary>
    /// Isolated Storage File Stream Extension. 
    /// </summary>
    internal class IsolatedStorageFileStreamEx : IsolatedStorageFileStream
    {
        /// <summary>
        /// Own the Store. 
        /// </summary>
        public bool OwnsStore { get; set; }

        /// <summary>
        /// Storage. 
        /// </summary>
        public IsolatedStorageFile Storage { get; set; }

        /// <summary>
        /// Creates an instance of <see cref="IsolatedStorageFileStreamEx"/> class.
        /// </summary>
        /// <param name="path">The relative path of a file within isolated storage to open, create, or append to. </param>
        /// <param name="mode">A constant that determines how to open or create the file. </param>
        /// <param name="access">A constant that determines how the file can be accessed. </param>
        /// <param name="share">A constant that determines how the file will be shared by processes.</param>
        /// <param name="isf">The isolated storage file in which to open the stream. </param>
        /// <param name="ownsStore">Own the storage. </param>
        public IsolatedStorageFileStreamEx(string path, FileMode mode, FileAccess access, FileShare share, IsolatedStorageFile isf, bool ownsStore)
            : base(path, mode, access, share, isf)
        {
            // The store is kept so this stream can close it later when it owns it.
            Storage = isf;
            OwnsStore = ownsStore;
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the <see cref="IsolatedStorageFileStreamEx"/> is
        /// reclaimed by garbage collection. Dispose the isolated file.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The stream is closed before the store so the file is released while its store is
            // still open.
            base.Dispose(disposing);
            // Only a stream created with ownsStore true closes the store; otherwise the caller
            // keeps ownership and must dispose it.
            if (OwnsStore)
            {
                // This runs on both the dispose and finalizer paths, and a store set to null after
                // construction would throw here.
                Storage.Dispose();
            }
        }
    }
}
