/*
 * Holds one audit trail property path as a single "Device.PropertyName" string plus the length of
 * its device part, and splits it back into device and property on request. Equality, hashing and
 * ToString all work on the full path alone, so two candidates with the same path in any letter
 * case count as the same.
 */
using System;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail
{
    public class AuditTrailMessageCandidate
    {
        readonly string m_FullPath;
        /// <summary>
        /// Index of the dot in m_FullPath; Device is everything before it and PropertyName
        /// everything after it.
        /// </summary>
        readonly int m_DeviceLength;


        public string Device
        {
            get
            { return m_FullPath.Substring(0, m_DeviceLength); }
        }

        public string PropertyName
        {
            // Skips the dot, so "Pump.Flow" with a device length of 4 gives "Flow"; this throws if
            // the device length plus one exceeds the path length.
            get
            { return m_FullPath.Substring(m_DeviceLength + 1); }
        }

        public string FullPath
        {
            get
            { return m_FullPath; }
        }

        public AuditTrailMessageCandidate(AuditTrailMessage auditMessage)
        {
            // the magic way teh device in the audit trail messages are composed in the logic utility
            m_FullPath = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", auditMessage.Device, auditMessage.PropertyName);
            // The device length comes from the message's own Device, so a dot inside the device
            // name still splits at the right place.
            m_DeviceLength = auditMessage.Device.Length;
        }
        /// <summary>
        /// The path is taken as given, so deviceLength must point at the separating dot for Device
        /// and PropertyName to split correctly.
        /// </summary>
        public AuditTrailMessageCandidate(string fullPath, int deviceLength)
        {
            m_FullPath = fullPath;
            m_DeviceLength = deviceLength;
        }
        
        public override bool Equals(object obj)
        {
            var other = obj as AuditTrailMessageCandidate;
            if(other == null)
            {
                return false;
            }
            // Paths compare case-insensitively here, and GetHashCode uses the matching
            // case-insensitive string hash.
            return string.Equals(FullPath, other.FullPath, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(FullPath);
        }

        public override string ToString()
        {
            return FullPath;
        }

        public bool ContainsPathFragment(string pathFragment)
        {
            return FullPath.ContainsSubName(pathFragment);
        }
    }
}
