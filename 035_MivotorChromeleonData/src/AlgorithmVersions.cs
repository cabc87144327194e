using System;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;
using System.Reflection;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Class to store the versions of the the trace peak finder algorithms.
    /// </summary>
    [CmDataContract]
    public class AlgorithmVersions : IAlgorithmVersions
    {
        #region Fields

        private const string VersionEntriesId = "VersionEntries";
        private const string UnknownVersionEntriesId = "UnknownVersionEntries";

        private readonly Dictionary<DetectionAlgorithmMode, Version> m_Versions
            = new Dictionary<DetectionAlgorithmMode, Version>();

        // stores versions from future Software Versions --> required when a pm is saved
        // but not when it's just used in the workspace wizard
        private Dictionary<string, string> m_UnknownVersions = new Dictionary<string, string>();

        #endregion

        #region constructor

        /// <summary>
        /// standard constructor
        /// </summary>
        public AlgorithmVersions()
        {
            // Every mode except GeneralExcludeAndAshPeaks gets an entry, so this mode is absent
            // unless it is read or set explicitly.
            ApplyUnknownVersion();
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="other">other algorithmVersions object</param>
        public AlgorithmVersions(AlgorithmVersions other)
        {
            // Both dictionaries are copied so that later changes to this instance do not reach the
            // other one. ApplyUnknownVersion is not called because every entry comes from the
            // other instance.
            m_Versions = new Dictionary<DetectionAlgorithmMode, Version>(other.m_Versions);
            m_UnknownVersions = new Dictionary<string, string>(other.m_UnknownVersions);
        }

        #endregion

        #region private methods

        /// <summary>
        /// new Version throws on null, empty, malformed or out-of-range input; every failure is
        /// reported as false with a null version.
        /// </summary>
        private bool TryParse(string input, out Version version)
        {
            var result = false;

            try
            {
                version = new Version(input);
                result = true;
            }
            catch (Exception)
            {
                result = false;
                version = null;
            }

            return result;
        }

        /// <summary>
        /// Replaces current versions by the latest versions with the same general version
        /// Example: 2_2 => 2_5, but 3_2 is unchanged)
        /// </summary>
        public void ApplyLatestVersion()
        {
            bool changed = false;
            foreach (DetectionAlgorithmMode mode in Enum.GetValues(typeof(DetectionAlgorithmMode)))
            {
                // skip special cases
                if (mode == DetectionAlgorithmMode.GeneralExcludeAndAshPeaks)
                    continue;
                Version latest = KnownAlgorithmVersions.GetLatest(mode);
                Version current;
                if (!m_Versions.TryGetValue(mode, out current))
                {
                    current = KnownAlgorithmVersions.Unknown;
                }
                // Version overloads != to compare the components, so equal versions in different
                // instances count as unchanged.
                if (current != latest)
                {
                    changed = true;
                    m_Versions[mode] = latest;
                }
            }

            if (changed)
            {
                // "Item[]" marks a change of the indexer. It is raised once after the loop, not
                // once per mode.
                NotifyPropertyChanged("Item[]");
            }
        }

        /// <summary>
        /// Replaces current versions by unknown
        /// </summary>
        private void ApplyUnknownVersion()
        {
            foreach (DetectionAlgorithmMode mode in Enum.GetValues(typeof(DetectionAlgorithmMode)))
            {
                // skip special cases
                if (mode == DetectionAlgorithmMode.GeneralExcludeAndAshPeaks)
                    continue;
                m_Versions[mode] = KnownAlgorithmVersions.Unknown;
            }
        }

        /// <summary>
        /// Replaces current versions by the initial versions
        /// </summary>
        public void ApplyInitialVersion()
        {
            bool changed = false;
            foreach (DetectionAlgorithmMode mode in Enum.GetValues(typeof(DetectionAlgorithmMode)))
            {
                // skip special cases
                if (mode == DetectionAlgorithmMode.GeneralExcludeAndAshPeaks)
                    continue;
                Version latest = KnownAlgorithmVersions.Initial;
                Version current;
                if (!m_Versions.TryGetValue(mode, out current))
                {
                    current = KnownAlgorithmVersions.Unknown;
                }
                if (current != latest)
                {
                    changed = true;
                    m_Versions[mode] = latest;
                }
            }

            if (changed)
            {
                NotifyPropertyChanged("Item[]");
            }
        }

        /// <summary>
        /// Initial is applied first so that every other mode is reset before the two overrides.
        /// These overrides raise no notification of their own.
        /// </summary>
        internal void Apply72AlgorithmVersions()
        {
            ApplyInitialVersion();

            // The notification from ApplyInitialVersion is the only one raised by this method.
            m_Versions[DetectionAlgorithmMode.Classic] = KnownAlgorithmVersions.Classic72;
            m_Versions[DetectionAlgorithmMode.Smart] = KnownAlgorithmVersions.Smart72;
        }

        #endregion

        #region IAlgorithmVersions implementation

        /// <summary>
        /// implementation of the INotifyPropertyChanged interface
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// implementation of the INotifyPropertyChanged interface
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reads the object from the specified serialization source.
        /// </summary>
        /// <param name="source">Serialization source.</param>
        /// <seealso cref="Mivotor.Common.Serialization.ICmSerializationSource"/>
        public void ReadFrom(ICmSerializationSource source)
        {
            // reads unkown versions first, as these may be overwritten by newly read versions.
            // If someone saved a package with a future version of the software and with other
            // algorithm versions and saves it, back and forth with the current version, these
            // versions are copied and preserved.
            m_UnknownVersions = source.ReadKnownObject<Dictionary<string, string>>(UnknownVersionEntriesId, false);
            // Null when the stored entry is absent; WriteTo leaves it out whenever there are no
            // unknown versions.
            if (m_UnknownVersions != null)
            {
                // we need to remove enums from the unknown dictionary, but we cannot do this while we iterate the
                // dictionary, so we must collect those keys that we want to remove in the end into a list and remove
                // them one by one in a second loop.
                var keysToRemove = new List<String>();

                foreach (var entry in m_UnknownVersions)
                {
                    // Check whether or not this is a known algorithm mode and version (e.g. in case of a roll back)
                    // If this is the case, there is no need to keep it unknown.
                    Version version;
                    // A key that names a mode and holds a parseable version, e.g. left by a newer
                    // release and read back after a roll back, moves into the known versions.
                    // Enum.IsDefined matches names case-sensitively, so a numeric or differently
                    // cased key stays unknown.
                    if (Enum.IsDefined(typeof(DetectionAlgorithmMode), entry.Key) && TryParse(entry.Value, out version))
                    {
                        // Enum.isDefined only checks for the name, not the value
                        var mode = (DetectionAlgorithmMode) Enum.Parse(typeof(DetectionAlgorithmMode), entry.Key);
                        m_Versions[mode] = version;
                        keysToRemove.Add(entry.Key);
                    }
                }

                foreach (var key in keysToRemove)
                {
                    // we move this algorithm to the known algorithms, so we need to remove the version
                    // from the unknown versions again
                    m_UnknownVersions.Remove(key);
                }
            }
            else
            {
                // we need at least an empty collection
                m_UnknownVersions = new Dictionary<string, string>();
            }

            // Read after the unknown entries so that a mode present in both keeps the value from
            // the known entries.
            var modeVersionEntries = source.ReadKnownObject<Dictionary<string, string>>(VersionEntriesId, false);
            if (modeVersionEntries != null)
            {
                foreach (var entry in modeVersionEntries)
                {
                    Version version;

                    // A known mode whose value does not parse is skipped and keeps its previous
                    // version; it is not moved to the unknown entries.
                    if (Enum.IsDefined(typeof(DetectionAlgorithmMode), entry.Key))
                    {
                        // Enum.isDefined only checks for the name, not the value
                        if (TryParse(entry.Value, out version))
                        {
                            var mode = (DetectionAlgorithmMode) Enum.Parse(typeof(DetectionAlgorithmMode), entry.Key);
                            m_Versions[mode] = version;
                        }
                    }
                    else
                    {
                        // this is an unknown algorithm
                        m_UnknownVersions[entry.Key] = entry.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the object to the specified serialization target.
        /// </summary>
        /// <param name="target">Serialization target.</param>
        /// <seealso cref="Mivotor.Common.Serialization.ICmSerializationTarget"/>
        public void WriteTo(ICmSerializationTarget target)
        {
            var modeVersionEntries =
                m_Versions.ToDictionary(kp => kp.Key.ToString(),
                    kp => kp.Value.ToString());
            // An empty section is not written; ReadFrom treats the missing entry as null.
            if (modeVersionEntries.Count > 0)
            {
                target.WriteObject(VersionEntriesId, modeVersionEntries);
            }

            if (m_UnknownVersions.Count > 0)
            {
                target.WriteObject(UnknownVersionEntriesId, m_UnknownVersions);
            }
        }

        #region indexer

        /// <summary>
        /// gets and sets the version
        /// </summary>
        /// <param name="mode">detection mode</param>
        public Version this[DetectionAlgorithmMode mode]
        {
            get
            {
                // A missing mode reads as Unknown without adding an entry.
                if (!m_Versions.ContainsKey(mode))
                {
                    return KnownAlgorithmVersions.Unknown;
                }

                return m_Versions[mode];
            }
            set
            {
                Version current;
                // A missing mode compares as Unknown, so assigning Unknown to it neither adds an
                // entry nor notifies.
                if (!m_Versions.TryGetValue(mode, out current))
                {
                    current = KnownAlgorithmVersions.Unknown;
                }
                if (current != value)
                {
                    m_Versions[mode] = value;
                    NotifyPropertyChanged("Item[]");
                }
            }
        }

        #endregion

        #region other methods

        /// <summary>
        /// Replaces the version of the given mode by the latest availabel one (with the same general version)
        /// Example: 2_2 => 2_5, but 3_2 is unchanged)
        /// </summary>
        /// <param name="mode">detection mode</param>
        public void UpgradeToLatest(DetectionAlgorithmMode mode)
        {
            // GeneralExcludeAndAshPeaks is not skipped here, unlike in ApplyLatestVersion.
            Version latest = KnownAlgorithmVersions.GetLatest(mode);
            Version current;
            if (!m_Versions.TryGetValue(mode, out current))
            {
                current = KnownAlgorithmVersions.Unknown;
            }
            if (current != latest)
            {
                m_Versions[mode] = latest;
                NotifyPropertyChanged("Item[]");
            }
        }

        /// <summary>
        /// Checks whether or not the version is the latest available
        /// </summary>
        /// <param name="mode">detection mode</param>
        public bool IsLatest(DetectionAlgorithmMode mode)
        {
            // A missing mode compares as Unknown, as in the indexer.
            var current = this[mode];
            var latest = KnownAlgorithmVersions.GetLatest(mode);
            return latest == current;
        }

        #endregion

        #region IHashable Members

        public void AddToHash(IHashWriter writer)
        {
            // The entries are sorted by mode value so the hash does not depend on dictionary
            // order. Unknown versions are not part of the hash.
            foreach (var kv in m_Versions.OrderBy(kv => kv.Key))
            {
                writer.WriteEnum(kv.Key);
                writer.WriteVersion(kv.Value);
            }
        }

        #endregion

        #region IFormattedSerializable Members

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            foreach (var kv in m_Versions.OrderBy(kv =>  kv.Key))
            {
                // ToString(2) prints only major and minor, e.g. 2.5.1 becomes "2.5".
                target.WriteProperty(kv.Key.ToLocalizedString(), kv.Value.ToString(2));
            }
        }

        #endregion

        #endregion
    }
}
