/*
 * Tracks one task action's progress as the string stored under the action's id in a state map. No
 * entry means the action never started, an empty string means started or reset, and "Done",
 * "Failed" or "OldItemsLeft" record outcomes. Callers ask StartOrRestart, call InitOrResetStatus
 * before running, then SetIsDone or Update afterwards.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList
{
    public class ActionStatus
    {
        private readonly string m_TaskActionId;
        private readonly SortedDictionary<string, string> m_ActionStateMap;

        public ActionStatus(string taskActionId, SortedDictionary<string, string> actionStateMap)
        {
            m_TaskActionId = taskActionId;
            m_ActionStateMap = actionStateMap;
        }

        public string TaskActionId
        {
            get { return m_TaskActionId; }
        }

        /// <summary>
        /// True for a missing entry, "", "Failed" or "OldItemsLeft"; false for "Done" or any other
        /// value. For example, {A: "Done"} skips A and {A: "Failed"} reruns it.
        /// </summary>
        internal bool StartOrRestart()
        {
            return IsFirstStart() || IsFailedOrNotFinished();
        }

        /// <summary>
        /// The id must already be in the map; the dictionary indexer throws KeyNotFoundException
        /// for a missing key.
        /// </summary>
        internal bool CleanUpOldItems()
        {
            return m_ActionStateMap[TaskActionId].Equals("OldItemsLeft");
        }

        /// <summary>
        /// "OldItemsLeft" survives a restart unchanged; any other existing value is reset to "",
        /// and a missing entry is added as "".
        /// </summary>
        internal void InitOrResetStatus()
        {
            if (m_ActionStateMap.ContainsKey(TaskActionId))
            {
                if (m_ActionStateMap[TaskActionId].Equals("OldItemsLeft"))
                {
                    return;
                }
                m_ActionStateMap[TaskActionId] = string.Empty;
            }
            else
            {
                m_ActionStateMap.Add(TaskActionId, string.Empty);
            }
        }

        internal void SetIsDone()
        {
            m_ActionStateMap[TaskActionId] = "Done";
        }

        /// <summary>
        /// OldDataItemLeftException records "OldItemsLeft", which StartOrRestart still treats as
        /// rerunnable; every other error type records "Failed".
        /// </summary>
        internal void Update(TaskInstanceErrorExceptionBase taskInstanceErrorExceptionBase)
        {
            if (taskInstanceErrorExceptionBase is OldDataItemLeftException)
            {
                SetOldItemsLeft();
                return;
            }
            SetIsFailed();
        }

        private bool IsFirstStart()
        {
            return !m_ActionStateMap.ContainsKey(TaskActionId);
        }

        private bool IsFailedOrNotFinished()
        {
            return m_ActionStateMap.ContainsKey(TaskActionId) &&
                   (m_ActionStateMap[TaskActionId].Equals("Failed") ||
                    m_ActionStateMap[TaskActionId].Equals(string.Empty) ||
                    m_ActionStateMap[TaskActionId].Equals("OldItemsLeft"));
        }

        private void SetIsFailed()
        {
            m_ActionStateMap[TaskActionId] = "Failed";
        }

        private void SetOldItemsLeft()
        {
            m_ActionStateMap[TaskActionId] = "OldItemsLeft";
        }
    }
}
