/*
 * Builds a fresh status snapshot on each call from the TriPlusIIInstrumentManager it is given, the
 * same manager the virtual instrument service uses. The single service instance holds no state
 * besides that manager. Each GetStatus call only reads the manager's current device type,
 * versions, messages and liveness.
 */
using System;

using System.ServiceModel;

using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Instrument;

namespace Brimerel.TriPlusII.Services
{
    /// <summary>
    /// Implements <see cref="ITriPlusIIStatusService"/>, please see <see cref="TriPlusIIStatusData"/> for
    /// meanings of the status.
    /// </summary>
    [ServiceBehavior(Namespace = "Brimerel.TriPlusII.Services", InstanceContextMode = InstanceContextMode.Single)]
    public class TriPlusIIStatusService : ITriPlusIIStatusService
    {
        /// <summary>
        /// Instance of <see cref="TriPlusIIInstrumentManager"/>
        /// </summary>
        private TriPlusIIInstrumentManager m_instrument;

        /// <summary>
        /// Constructor
        /// </summary>
        public TriPlusIIStatusService(TriPlusIIInstrumentManager instrument)
        {
            m_instrument = instrument;
        }

        #region ITriPlusIIStatusService Members

        /// <summary>
        /// Implemented explicitly, so it is reachable only through an ITriPlusIIStatusService
        /// reference.
        /// </summary>
        TriPlusIIStatusData ITriPlusIIStatusService.GetStatus()
        {
            TriPlusIIStatusData status = new TriPlusIIStatusData();

            //The IPAL will not return the actual instanceID number if instance ID is 0 or 1
            // for backwards compatibility reasons.  If the instanceID is 2 or greater, we
            // are a PxP instance.  If that is the case, we want to know our instance ID number
            // so that we can distinguish one PxP from another.
            if (m_instrument.AppEnvironment.InstanceID >= 2)
            {
                // Example: "PxP Rack (2)"
                status.DeviceName = GenericUtilities.GetDeviceName((eTriPlusType)m_instrument.TriPlusType) + " (" + m_instrument.AppEnvironment.InstanceID + ")";
            }
            else
            {
                // Instance IDs 0 and 1 both give the plain device name, so they cannot be told
                // apart in the status.
                status.DeviceName = GenericUtilities.GetDeviceName((eTriPlusType)m_instrument.TriPlusType);
            }

            // Versions, status message and last run error are read from the manager's
            // TriPlusIIVirInstData at call time, so the snapshot reflects the instrument at that
            // moment.
            status.FirmwareVersion = m_instrument.TriPlusIIVirInstData.Version.FWVersion;
            status.HardwareVersion = m_instrument.TriPlusIIVirInstData.Version.HWVersion;
            status.StatusMessage = m_instrument.TriPlusIIVirInstData.StatusMessage;
            status.LastError = m_instrument.TriPlusIIVirInstData.SampleInfo.LastRunError;

            status.IsAlive = m_instrument.IsAlive;

            return status;
        }

        #endregion
    }
}
