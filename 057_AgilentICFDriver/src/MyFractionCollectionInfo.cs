/*
 * Mutable fraction-collection parameters for one device, exposed read-only through
 * IICFractionCollectionInfo and also declared as IICRunParameter.
 */
using Agilent.InstrumentControl.Interface;

namespace Agilent.ICF.Driver
{
    internal class MyFractionCollectionInfo : IICFractionCollectionInfo, IICRunParameter
    {
        private string m_deviceID;
        private string m_StartLocation;
        private bool m_StartLocationSpecified;

        public MyFractionCollectionInfo(string deviceID)
        {
            m_deviceID = deviceID;
        }

        /// <summary>
        /// The only place StartLocationSpecified becomes true. It stays true even if startLocation
        /// is null, and nothing resets it.
        /// </summary>
        public void SetStartLocation(string startLocation)
        {
            m_StartLocationSpecified = true;
            m_StartLocation = startLocation;
        }

        #region IICFractionCollectionInfo Members

        public string DeviceID
        {
            get { return m_deviceID; }
        }

        public string StartLocation
        {
            get { return m_StartLocation; }
        }

        public bool StartLocationSpecified
        {
            get { return m_StartLocationSpecified; }
        }

        #endregion
    }
}
