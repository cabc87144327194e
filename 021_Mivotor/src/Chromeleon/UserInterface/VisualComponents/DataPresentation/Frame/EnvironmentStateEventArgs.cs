using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// Carries both the old and the new environment state so that handlers can react to the
    /// transition and not only to the end result.
    /// </summary>
    public class EnvironmentStateEventArgs : EventArgs
    {
        private EnvironmentState m_StateBefore;
        private EnvironmentState m_State;
        /// <summary>
        /// Creates an instance of the <see cref="EnvironmentStateEventArgs"/> class
        /// </summary>
        /// <param name="state">The future state</param>
        /// <param name="stateBefore">The state before</param>
        public EnvironmentStateEventArgs(EnvironmentState state, EnvironmentState stateBefore)
        {
            m_State = state;
            m_StateBefore = stateBefore;
        }
        /// <summary>
        /// Specifies the environment state before the event occurred
        /// </summary>
        public EnvironmentState StateBefore { get { return m_StateBefore; } }
        /// <summary>
        /// Specifies the new environment state
        /// </summary>
        public EnvironmentState State { get { return m_State; } }
    }
}
