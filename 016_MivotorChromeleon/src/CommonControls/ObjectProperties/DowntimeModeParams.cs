using System;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    /// <summary>
    /// Contains parameters to drive the way the DowntimeMode panel should behave and display its content.
    /// </summary>
    public sealed class DowntimeModeParams
    {
        /// <summary>
        /// All fields are set once in the constructor; Exception is the only member that can change
        /// after construction.
        /// </summary>
        private readonly bool m_IsReadonly;
        private readonly bool m_MustBeSwitchedOff;
        private readonly UnavailabilitySchedule m_UnavailabilitySchedule;
        private readonly MustBeAlwaysUpReason m_MustBeMustBeAlwaysUpReason;

        /// <summary>
        /// Initializes new instance of <see cref="DowntimeModeParams"/>.
        /// </summary>
        /// <param name="isReadonly">Represents content of the related panel as read-only.</param>
        /// <param name="mustBeSwitchedOff">Toggle mode button will be disabled and permanently in switched off state.</param>
        /// <param name="unavailabilitySchedule">Schedule to be shown and modified / used by panel.</param>
        /// <param name="mustBeAlwaysUpReason"><see cref="MustBeAlwaysUpReason"/> - It might be copy of existing schedule; obsolete later, pinch panel content later</param>
        public DowntimeModeParams(bool isReadonly, bool mustBeSwitchedOff, UnavailabilitySchedule unavailabilitySchedule, MustBeAlwaysUpReason mustBeAlwaysUpReason)
        {
            // No argument is checked, so a null schedule or reason is stored as given and handed
            // to the panel unchanged.
            m_IsReadonly = isReadonly;
            m_MustBeSwitchedOff = mustBeSwitchedOff;
            m_UnavailabilitySchedule = unavailabilitySchedule;
            m_MustBeMustBeAlwaysUpReason = mustBeAlwaysUpReason;
        }

        /// <summary>
        /// Gets if panel is read-only.
        /// </summary>
        public bool IsReadonly { get { return m_IsReadonly; } }

        /// <summary>
        /// Gets if the toggle mode button should be disabled & switched off.
        /// </summary>
        public bool MustBeSwitchedOff { get { return m_MustBeSwitchedOff; } }

        /// <summary>
        /// Gets the schedule to be shown and modified / used by panel.
        /// </summary>
        public UnavailabilitySchedule UnavailabilitySchedule { get { return m_UnavailabilitySchedule; } }

        /// <summary>
        /// Exception thrown during the call to GetDowntimeModeParams.
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Only this assembly can read the always-up reason; public callers see just the flags and
        /// the schedule.
        /// </summary>
        internal MustBeAlwaysUpReason MustBeMustBeAlwaysUpReason { get { return m_MustBeMustBeAlwaysUpReason; } }
    }
}
