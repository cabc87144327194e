using System.IO;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// A state of the store manager; Transform returns the next state.
    /// </summary>
    interface IStoreManagerStatus
    {
        /// <summary>
        /// Name of this state.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// root folder of all marshaled objects
        /// </summary>
        DirectoryInfo DataStore { get; }

        /// <summary>
        /// Reads the objects from the disk. Deserializing object during a database refresh is not allowed but the current thread can do that
        /// </summary>
        /// <returns>NULL or objects</returns>
        object Load(ILoadParams loadParams);

        /// <summary>
        /// Writes the object to the disk. Serializing objecs during database refresh is not allowed but the current listener can do that
        /// </summary>
        void WriteToDisk(IStoreParams[] storeParamses);

        /// <summary>
        /// Returns the state that follows this one.
        /// </summary>
        IStoreManagerStatus Transform();
    }
}
