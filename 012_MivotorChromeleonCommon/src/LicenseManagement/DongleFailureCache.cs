/*
 * Records a dongle license snapshot together with the host name of the computer that made it, in a
 * form the serialization framework can persist. The public constructor deep-copies the given info
 * and captures the local host name. Activate marks the record active and restarts its expiry from
 * the current time. IsLocalComputer tells a reader whether a loaded record belongs to this
 * machine.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class DongleFailureCache : ICmExtensibleDataObject
    {
        [CmDataMember]
        private readonly string m_ComputerName;

        [CmDataMember]
        private readonly DongleLicenseInfo m_DongleLicenseInfo;

        [CmDataMember]
        private bool m_Activated;

        private static List<Type> s_KnownTypeList;

        public DongleFailureCache(DongleLicenseInfo info)
        {
            m_ComputerName = Dns.GetHostName();
            // The copy keeps the caller's object apart from this record, so the expiry Activate
            // sets later does not reach the caller's object.
            m_DongleLicenseInfo = new DongleLicenseInfo(info);
        }

        private DongleFailureCache()
        {}


        public DongleLicenseInfo LicenseInfo
        {
            get { return m_DongleLicenseInfo; }
        }

        public string ComputerName
        {
            get { return m_ComputerName; }
        }

        public Boolean Activated
        {
            get
            {
                return m_Activated;
            }
        }

        public void Activate()
        {
            m_Activated = true;
            if (LicenseInfo != null)
            {
                // With NfpDurationDays at 7, activating sets the expiry to seven days from this
                // moment and replaces any earlier date.
                LicenseInfo.ExpirationDate = DateTimeOffset.Now.Add(TimeSpan.FromDays(LicenseConstants.NfpDurationDays));
            }
        }

        public bool IsLocalComputer()
        {
            // Host names are compared without regard to case, so "LAB-PC" and "lab-pc" count as
            // the same computer.
            return string.Equals(ComputerName, Dns.GetHostName(), StringComparison.InvariantCultureIgnoreCase);
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            var retval = s_KnownTypeList;
            if (retval == null)
            {
                retval = new List<Type>
                {
                    typeof (DongleLicenseInfo)
                };
                s_KnownTypeList = retval;
            }

            return retval;
        }

        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion
    }
}
