/*
 * Base for parameters that must not run under certain WiX launch actions. XmlSerializer fills the
 * current bundle action and a list of blocking actions through the Xml* properties, undefined enum
 * values are rejected or dropped, and IsBlocked reports whether the current action is one of the
 * blocking ones.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Brimerel.Distribution.Helper
{
    [Serializable]
    public abstract class WixBundleActionParameter
    {
        private HashSet<LaunchAction> m_WixBlockingBundleActions;
        private LaunchAction? m_WixBundleAction;

        [XmlArray(ElementName = "BlockingBundleActions")]
        [XmlArrayItem(ElementName = "BundleAction")]
        public LaunchAction[] XmlBlockingBundleActions
        {
            get { return WixBlockingBundleActions.ToArray(); }

            set
            {
                // Null gives an empty set; values outside the enum are filtered out and duplicates
                // collapse, so Install listed twice is kept once.
                WixBlockingBundleActions = value == null
                                               ? new HashSet<LaunchAction>()
                                               : new HashSet<LaunchAction>(value.Where(item => Enum.IsDefined(typeof (LaunchAction), item)));
            }
        }

        [XmlElement(ElementName = "BundleAction")]
        public LaunchAction XmlWixBundleAction
        {
            get { return WixBundleAction; }

            set
            {
                // An undefined value throws, which aborts deserialization.
                if (!Enum.IsDefined(typeof (LaunchAction), value))
                {
                    throw new ArgumentException("value");
                }

                WixBundleAction = value;
            }
        }

        [XmlIgnore]
        internal HashSet<LaunchAction> WixBlockingBundleActions
        {
            get { return m_WixBlockingBundleActions ?? (m_WixBlockingBundleActions = new HashSet<LaunchAction>()); }

            private set
            {
                Logger.WriteLine("[INFO] Setting blocking WiX bundle actions");

                // A non-empty set is kept and only a missing or empty one is replaced, so the
                // first non-empty list wins.
                if (m_WixBlockingBundleActions == null || !m_WixBlockingBundleActions.Any())
                {
                    m_WixBlockingBundleActions = value;
                }

                var blockedBundleActions = new System.Text.StringBuilder();

                foreach (var blockedBundleAction in m_WixBlockingBundleActions)
                {
                    blockedBundleActions.Append(blockedBundleAction.ToString()).Append(' ');
                }

                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Blocking WiX bundle actions: {0}", blockedBundleActions));
            }
        }

        [XmlIgnore]
        internal LaunchAction WixBundleAction
        {
            // Unset reads as LaunchAction.Unknown, so without a BundleAction element IsBlocked is
            // true only when Unknown is listed.
            get { return m_WixBundleAction.HasValue ? m_WixBundleAction.Value : LaunchAction.Unknown; }

            private set
            {
                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Setting WiX bundle action: {0}", value));

                // only set once
                if (!m_WixBundleAction.HasValue)
                {
                    m_WixBundleAction = value;
                }

                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] WiX bundle action: {0}", m_WixBundleAction));
            }
        }

        internal bool IsBlocked()
        {
            Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Looking up blocking WiX bundle actions: {0}",
                                           string.Join(", ", WixBlockingBundleActions)));
            // An empty set never blocks.
            return WixBlockingBundleActions.Any(item => item == WixBundleAction);
        }
    }
}
