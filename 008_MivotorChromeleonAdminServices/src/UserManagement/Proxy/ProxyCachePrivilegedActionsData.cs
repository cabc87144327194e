using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using log4net;
using Mivotor.Chromeleon.AdminServices.UserManagement.Common;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy
{
    /// <summary>
    /// In-Memory cache of privileged actions and their settings.
    /// If clearing the data container the next command sent to server will load data again from server if needed
    /// (for example to report additional right to client).
    /// </summary>
    internal class ProxyCachePrivilegedActionsData
    {
        /// <summary>
        /// Set by every change that reaches the container; DoSaveDirtyData writes the file only
        /// while it is true and clears it only after a successful write.
        /// </summary>
        private bool m_Dirty;
        private CmUserPrivilegedActionsData m_Data;

        public ILog Log { get; set; }

        private string DataFileLocation { get { return CmUserFileAccess.PrivilegedActionsNfpDataFilePathName; } }

        public CmUserPrivilegedActionsData Data
        {
            get
            {
                // Created lazily, so any write through Data after Clear starts from an empty
                // container. Readers use m_Data instead so that a lookup never creates one.
                if (m_Data == null) m_Data = new CmUserPrivilegedActionsData();
                return m_Data;
            }
        }

        /// <summary>
        /// Clear Data and forget all Changes if Data gets set to null.
        /// </summary>
        private void Clear()
        {
            m_Data = null;
        }


        /// <summary>
        /// Merge the given settings for the privileged actions in the given user Unit.
        /// </summary>
        /// <param name="orgUnitId"></param>
        /// <param name="settings"></param>
        private void ChangePrivilegedActionSettings(Guid orgUnitId, PoliciesSet settings)
        {
            if (settings == null) return;

            // The settings of an org unit are replaced as a whole, not merged field by field. A
            // null value is skipped above and leaves the flag unchanged.
            Data.PrivilegedActionSettings[orgUnitId] = settings;
            m_Dirty = true;
        }

        /// <summary>
        /// Change and add the given privileged actions in the given user Unit if they exist. If they do not exist, they are added.
        /// </summary>
        /// <param name="orgUnitId"></param>
        /// <param name="actions"></param>
        private void ChangePrivilegedActions(Guid orgUnitId, IEnumerable<PrivilegedAction> actions)
        {
            // An empty sequence changes nothing and does not mark the cache dirty.
            if (actions == null || !actions.Any()) return;

            foreach (var action in actions)
            {
                Data.ChangePrivilegedAction(orgUnitId, action);
            }
            
            m_Dirty = true;
        }

        /// <summary>
        /// Delete the given actions from in the given orgUnit.
        /// </summary>
        /// <param name="orgUnitId"></param>
        /// <param name="actions"></param>
        private void DeletePrivilegedActions(Guid orgUnitId, IEnumerable<string> actions)
        {
            // With nothing cached there is nothing to delete, and the container is not created
            // just for this.
            if (m_Data == null) return;

            if (actions == null || !actions.Any()) return;

            foreach (var action in actions)
            {
                // Marks the cache dirty only when an entry was actually removed.
                if (Data.DeletePrivilegedAction(orgUnitId, action)) m_Dirty = true;
            }
        }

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
                    var data = CmUserFileAccess.ReadObjectFromBinaryFile<CmUserPrivilegedActionsData>(loc);
                    // A null read result leaves the cache empty; the next access through Data
                    // creates a fresh container.
                    if (data == null)
                    {
                        // neu
                        Clear();
                    }
                    else
                    {
                        // merge
                        Clear();

                        // The loaded object becomes the container as is and replaces, rather than
                        // extends, what was cached.
                        m_Data = data;
                    }
                }
                catch (Exception ex)
                {
                    if (Log != null)
                    {
                        Log.Error("Error reading cache file " + loc + ". Cleaning privileged actions cache.", ex);
                        Clear();
                    }
                }
            }
        }


        /// <summary>
        /// Cache the data in the Command/Result container. Changes are cached as is i.e. no check if the actual 
        /// informations are changed. 
        /// Also no check for deletion if the informations do not exist. 
        /// The caching procedure is responsible for sending only as much (changed or deleted) informations as they are still not cached here
        /// in the future request. For example send all privilegedActions in a group with ids
        /// if any of them are missing in cache.
        /// All informations has to be updated (or deleted) otherwise GetActions could return outdated information when the cache has changed
        /// but not all the informations (for example actions with added descriptions.
        /// No need to worry about duplication of informations.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="result"></param>
        public void CacheData(ManagePrivilegedActionsCommand command, ManagePrivilegedActionsResult result)
        {
            // add new action actions and settings
            if (result.PrivilegedActions != null)
            {
                foreach (var action in result.PrivilegedActions)
                {
                    var orgUnitId = action.Key;
                    var actions = action.Value;

                    // ensure that either a list or collection or null is added.
                    if (actions == null) actions = new List<PrivilegedAction>();

                    // The whole action list of the unit is replaced. A null value is stored as an
                    // empty list, so GetActionsOfOrgUnit returns an empty list for a unit known to
                    // have no actions and null only for a unit not cached.
                    Data.PrivilegedActions[orgUnitId] = actions;

                }

                // Set even when the result dictionary is empty.
                m_Dirty = true;
            }

            if (result.PrivilegedActionSettings != null)
            {
                foreach (var entry in result.PrivilegedActionSettings)
                {
                    var orgUnitId = entry.Key;
                    var settings = entry.Value;

                    // A null value is stored as is, so GetSettingsOfOrgUnit returns null for it
                    // just as for a unit that is not cached.
                    Data.PrivilegedActionSettings[orgUnitId] = settings;
                }

                m_Dirty = true;
            }
        }

        /// <summary>
        /// Merge the changes of the command into the cache.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="result"></param>
        public void CacheData(SetGlobalPoliciesCommand command, SetGlobalPoliciesResult result)
        {
            if (command == null) return;

            // delete script actions before changing them to ensure removal if modified in one command.
            DeletePrivilegedActions(command.OrgUnitId, command.DeletePrivilegedActions);

            // Runs after the delete, so an action both deleted and changed in one command ends up
            // present with its new values.
            ChangePrivilegedActions(command.OrgUnitId, command.ChangePrivilegedActions);

            ChangePrivilegedActionSettings(command.OrgUnitId, command.ChangePrivilegedActionSettings);
        }

        /// <summary>
        /// Return given act.setting if present for a user unit or null
        /// </summary>
        /// <param name="orgUnitId"></param>
        /// <returns></returns>
        public PoliciesSet GetSettingsOfOrgUnit(Guid orgUnitId)
        {
            if (m_Data == null) return null;

            PoliciesSet settings;
            m_Data.PrivilegedActionSettings.TryGetValue(orgUnitId, out settings);

            return settings;
        }

        /// <summary>
        /// Return the list of action for a user unit or null if not present.
        /// </summary>
        /// <param name="orgUnitId"></param>
        /// <returns></returns>
        public List<PrivilegedAction> GetActionsOfOrgUnit(Guid orgUnitId)
        {
            if (m_Data == null) return null;

            List<PrivilegedAction> actions;
            m_Data.PrivilegedActions.TryGetValue(orgUnitId, out actions);

            return actions;
        }


        /// <summary>
        /// Convenient call internal synchronize if internally not already locked.
        /// This operation is thread safe.
        /// </summary>
        /// <returns></returns>
        public int DoSaveDirtyData()
        {
            // Returns 1 when the file was written and 0 when there was nothing to write or the
            // write failed.
            if (!m_Dirty) return 0;

            var loc = DataFileLocation;

            lock (this)
            {
                try
                {
                    // Goes through Data, so after a Clear an empty container is written, not null.
                    CmUserFileAccess.WriteObjectToBinaryFile(Data, loc);
                    // Cleared only after the write succeeded, so a failed write is retried on the
                    // next call.
                    m_Dirty = false;
                    return 1;
                }
                catch (Exception ex)
                {
                    Log.Error("Error writing privileged actions to cache: " + loc, ex);
                }


                return 0;
            }
        }
    }
}
