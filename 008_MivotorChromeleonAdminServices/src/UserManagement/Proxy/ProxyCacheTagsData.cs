using Mivotor.Chromeleon.AdminServices.UserManagement.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using log4net;
using System;

using System.Collections.Generic;


namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy
{
    /// <summary>
    /// In-Memory cache of data
    /// If clearing the data container the next command sent to server will load data again from server if needed
    /// (for example to report additional right to client).
    /// </summary>
    internal class ProxyCacheTagsData : TagContainer
    {
        /// <summary>
        /// Set by ReplaceTagsOfCategory; DoSaveDirtyData writes the file only while it is true.
        /// </summary>
        private bool m_Dirty;

        public ILog Log { get; set; }

        private string DataFileLocation { get { return CmUserFileAccess.TagsNfpDataFilePathName; } }

        /// <summary>
        /// Loads the current data from the specified NFP file.
        /// If reading fails, the current data container is cleared.
        /// This operation is thread safe.
        /// </summary>
        public void Load()
        {
            // Same monitor as DoSaveDirtyData, so a reload and a write of the file never
            // interleave.
            lock (this)
            {
                var loc = DataFileLocation;
                try
                {
                    // local in-memory cache reload
                    var data = CmUserFileAccess.ReadObjectFromBinaryFile<CmUserTagData>(loc);
                    if (data == null)
                    {
                        // neu
                        Clear();
                    }
                    else
                    {
                        // merge
                        Clear();

                        // Entries are copied into this container after Clear, so the file contents
                        // replace the cached tags.
                        foreach (var tag in data.Tags)
                        {
                            TagCategoryId id = tag.Key;
                            Tags val = tag.Value;
                            AddTags(id, val);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (Log != null)
                    {
                        Log.Error("Error reading cache file " + loc + ". Cleaning tag cache.", ex);
                        Clear();
                    }
                }
            }
        }


        /// <summary>
        /// Convenient call internal synchronize if internally not already locked.
        /// This operation is thread safe.
        /// </summary>
        /// <returns></returns>
        public int DoSaveDirtyData()
        {
            if (!m_Dirty) return 0;


            // The file gets a separate CmUserTagData filled from the current tags, not this
            // container itself.
            var toSave = new CmUserTagData();
            var loc = DataFileLocation;
            
            lock (this) 
            {
                try
                {
                    // Copied under the lock, so the snapshot is never taken halfway through a
                    // Load.
                    toSave.AddTags(Tags);

                    CmUserFileAccess.WriteObjectToBinaryFile(toSave, loc);
                    // Cleared only after the write succeeded, so a failed write is retried on the
                    // next call.
                    m_Dirty = false;
                    return 1;
                }
                catch (Exception ex)
                {
                    Log.Error("Error writing tags to cache: " + loc, ex);
                }


                return 0;
            }
        }

        /// <summary>
        /// Replaces the tags of a category with new ones.
        /// Avoids partially changed or deleted categories in client cache.
        /// </summary>
        /// <param name="category"></param>
        /// <param name="tags"></param>
        internal void ReplaceTagsOfCategory(TagCategoryId category, Tags tags)
        {
            if (category == null) return;

            // Removing first replaces the category as a whole. With null tags the category stays
            // removed, yet the cache is still marked dirty.
            lock (this)
            {
                Tags.Remove(category);
                if (tags != null) Tags.Add(category, tags);
                m_Dirty = true;
            }
        }
    }
}
