/*
 * Two state objects for StorageManager; both hold a storage folder and share a Load that reads the
 * archive through StorageHelper. Transform switches WaitingForRequests to StoringData and back,
 * each time returning a new object with the same DataStore. Only StoringData writes, since
 * WaitingForRequests.WriteToDisk is empty. StoreParams pairs a list type with the object to save.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    internal class StoreManagerStatusBase
    {
        public StoreManagerStatusBase()
        {
        }

        #region properties

        public DirectoryInfo DataStore { get; protected set; }

        #endregion

        #region interface implementations        

        public object Load(ILoadParams loadParams)
        {
            return StorageHelper.ReadFromZipFile(loadParams, DataStore);
        }

        #endregion
    }

    internal class WaitingForRequests: StoreManagerStatusBase, IStoreManagerStatus
    {
        public WaitingForRequests(DirectoryInfo directoryRootInfo)
        {
            DataStore = directoryRootInfo;
        }
        
        public string Name
        {
            get { return "Waiting";}
        }
        
        /// <summary>
        /// Empty because StorageManager switches to StoringData before it starts a write.
        /// </summary>
        public void WriteToDisk(IStoreParams[] listsToStore)
        {
        }

        public IStoreManagerStatus Transform()
        {
            return new StoringData(DataStore);
        }        
    }

    internal class StoringData : StoreManagerStatusBase, IStoreManagerStatus
    {
        public StoringData(DirectoryInfo dataStore)
        {
            DataStore = dataStore;
        }

        public string Name
        {
            get { return "Running";}
        }

        public void WriteToDisk(IStoreParams[] listsToStore)
        {
            // as the tasks might have been added multiple times to be stored,
            // we choose only the latest list added per specific TaskEngineType.
            var lastestListsToStore = new Dictionary<TaskEngineListTypes, IStoreParams>();
            // Walking the batch newest first keeps only the last request for each list type.
            // Example: [Definitions A, InstanceInfos B, Definitions C] writes C and B, and A is
            // skipped. The Where filter sees the entries added inside the loop because LINQ
            // evaluates it lazily, one item at a time.
            foreach (var listToStore in listsToStore.Reverse().Where(listToStore => !lastestListsToStore.ContainsKey(listToStore.TaskEngineList)))
            {
                lastestListsToStore.Add(listToStore.TaskEngineList, listToStore);
            }

            foreach (var listToStore in lastestListsToStore.Values)
            {
                // The lists are written one after another on the background thread that runs this
                // batch.
                StorageHelper.WriteToZipFile(listToStore, DataStore);
            }
        }

        public IStoreManagerStatus Transform()
        {
            return new WaitingForRequests(DataStore);
        }
    }

    /// <summary>
    /// Immutable pair of a list type and the object to save.
    /// </summary>
    internal class StoreParams : IStoreParams
    {
        private readonly TaskEngineListTypes m_TaskEngineList;
        private readonly object m_ObjectToStore;


        public StoreParams(TaskEngineListTypes taskEngineList, object objectToStore)
        {
            m_TaskEngineList = taskEngineList;
            m_ObjectToStore = objectToStore;
        }

        #region interface implementations

        public TaskEngineListTypes TaskEngineList
        {
            get { return m_TaskEngineList; }
        }

        public object ObjectToStore
        {
            get { return m_ObjectToStore; }
        }

        #endregion
    }
}
