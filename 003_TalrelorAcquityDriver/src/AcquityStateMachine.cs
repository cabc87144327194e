using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Talrelor.Acquity.Common;

namespace Talrelor.Acquity.Driver
{
    /// <summary>
    /// Stores all actual used states and ensures synchronized access to it.
    /// </summary>
    internal class AcquityStateMachine
    {
        #region members

        /// <summary>
        /// All state access goes through synchronized methods, which lock on this instance.
        /// </summary>
        private AcquitySystemState m_LastState;
        private AcquitySystemState m_CurrentState;
        private readonly IList<AcquityBaseDevice> m_SubModules;
        /// <summary>
        /// Kept parallel to the sub module list, one state per module by index. It stays null when
        /// no module list is given.
        /// </summary>
        private readonly List<AcquitySystemState> m_SubModulesState;

        /// <summary>
        /// Null means unknown or reset, and true means the run was started. Only reset clears it,
        /// back to null.
        /// </summary>
        private bool? m_StartRunExecuted;
        private bool m_StartRunDetected;

        #endregion members

        #region con

        internal AcquityStateMachine(IList<AcquityBaseDevice> modules)
        {
            m_SubModules = modules;
            m_CurrentState = m_LastState = AcquitySystemState.Disconnected;
            if (m_SubModules != null)
            {
                m_SubModulesState = new List<AcquitySystemState>();
                for (int i = 0; i < m_SubModules.Count; i++)
                {
                    m_SubModulesState.Add(AcquitySystemState.Disconnected);
                }
            }
        }

        #endregion con

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal AcquitySystemState UpdateSystemState(AcquitySystemState state)
        {
            // A run start counts as detected only on the step into RunStart. It compares against
            // the state set by the previous update, since this check runs before the history
            // shifts.
            if (m_CurrentState != AcquitySystemState.RunStart && state == AcquitySystemState.RunStart)
            {
                m_StartRunDetected = true;
            }

            m_LastState = m_CurrentState;
            m_CurrentState = state;
            return CurrentState();
        }

        /// <summary>
        /// Updates all Acquity channels-sub modules.
        /// </summary>
        /// <remarks>
        /// Might be used for systems which does not support
        /// system state detection, or during occurance of certain
        /// verification events.
        /// Will replace trigger call.
        /// </remarks>
        /// <returns>Returns 'true' if all submodules are in the same state as the system
        /// otherwise 'false'.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal bool UpdateSubModulesStates()
        {
            // Returns false when no sub module is in the system state, or when any is in error.
            // With no modules it returns true.
            if (m_SubModules != null && m_SubModulesState != null)
            {
                for (int j = 0; j < m_SubModules.Count; ++j)
                {
                    m_SubModulesState[j] = m_SubModules[j].GetDeviceState;
                }

                if (!m_SubModulesState.Contains(CurrentState()))
                {
                    return false;
                }

                if (m_SubModulesState.Contains(AcquitySystemState.Error))
                {
                    return false;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal List<AcquitySystemState> GetSubModuleStates()
        {
            // Returns the live list, not a copy, so callers see later updates.
            return m_SubModulesState;
        }

        /// <summary>
        /// Returns the state that was current before the latest update.
        /// </summary>
        /// <returns>Last state which was detected.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal AcquitySystemState LastState()
        {
            return m_LastState;
        }

        /// <summary>
        /// Returns the state set by the latest update.
        /// </summary>
        /// <returns>Current state which was detected.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal AcquitySystemState CurrentState()
        {
            return m_CurrentState;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void ResetHistorie()
        {
            m_LastState = m_CurrentState = AcquitySystemState.Disconnected;
            if (m_SubModulesState != null)
            {
                for (int k = 0; k < m_SubModulesState.Count; k++)
                {
                    m_SubModulesState[k] = AcquitySystemState.Disconnected;
                }
            }
        }

        /// <summary>
        /// Signals that a call to StartRun was send to Acquity CM client.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void SetStartRunExecuted()
        {
            m_StartRunExecuted = true;
        }

        /// <summary>
        /// Tells if a call to StartRun was send to Acquity CM client.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal bool? WasStartRunExecuted()
        {
            return m_StartRunExecuted;
        }

        /// <summary>
        /// Tells if a call to StartRun was detected.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal bool WasStartRunDetected()
        {
            return m_StartRunDetected;
        }

        /// <summary>
        /// Reset flags triggered by call or detection of StartRun command.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void ResetStartRunFlags()
        {
            m_StartRunDetected = false;
            m_StartRunExecuted = null;
        }

        /// <summary>
        /// Resets flag triggered by call of StartRun command.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void ResetStartRunExecutedFlag()
        {
            m_StartRunExecuted = null;
        }
    }
}
