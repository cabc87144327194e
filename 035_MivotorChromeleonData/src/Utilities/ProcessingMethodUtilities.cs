using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Utilities
{
    /// <summary>
    /// This class contains the utilities for the processing method elements
    /// </summary>
    public class ProcessingMethodUtilities
    {
        /// <summary>
        /// Rebuilt on every read of DetectionDiscreteNameFix; it holds no state between calls.
        /// </summary>
        private static Dictionary<string, string> s_DetectionLocalizationDict;

        /// <summary>
        /// Retrieves the Chromeleon defined name when called with trying to convert from
        /// the internal invariant values.
        /// </summary>
        /// <param name="channelName">The channel name to retrieve the localized value for</param>
        /// <returns></returns>
        public static string TryGetChannelLocalizedName(string channelName)
        {
            string value = channelName;

            // Matching ignores case, so "tic" and "TIC" both map to the display name; unknown
            // names are returned unchanged, including null.
            if (string.Equals(channelName, "MS_Quantitation", StringComparison.OrdinalIgnoreCase))
            {
                value = ProcessingMethod.MsQuanChannelDisplayName;
            }
            else if (string.Equals(channelName, "TIC", StringComparison.OrdinalIgnoreCase))
            {
                value = ProcessingMethod.TicChannelDisplayName;
            }
            else if (string.Equals(channelName, "All_Channels", StringComparison.OrdinalIgnoreCase))
            {
                value = ProcessingMethod.AllChannelsDisplayName;
            }

            return value;
        }

        /// <summary>
        /// Converts the value to the invariant channel name by provided localized name
        /// </summary>
        /// <param name="channelName">The channel name to retrieve the invariant value for</param>
        /// <returns></returns>
        public static string TryGetChannelInvariantName(string channelName)
        {
            string value = channelName;

            // Inverse of TryGetChannelLocalizedName; a name equal to none of the three display
            // names passes through untouched.
            if (string.Equals(channelName, ProcessingMethod.MsQuanChannelDisplayName, StringComparison.OrdinalIgnoreCase))
            {
                value = "MS_Quantitation";
            }
            else if (string.Equals(channelName, ProcessingMethod.TicChannelDisplayName, StringComparison.OrdinalIgnoreCase))
            {
                value = "TIC";
            }
            else if (string.Equals(channelName, ProcessingMethod.AllChannelsDisplayName, StringComparison.OrdinalIgnoreCase))
            {
                value = "All_Channels";
            }

            return value;
        }

        /// <summary>
        /// Return the overload variant of the fully localized detection discrete dictionary.
        /// </summary>
        internal static IDictionary<string, string> DetectionDiscreteNameFix
        {
            get 
            {
                // Only the assignment is locked; the returned reference can be replaced by another
                // caller right after the lock is released, so callers should not rely on it
                // staying the same instance.
                lock (s_SyncRoot)
                {
                    // The initializer gets out of Sync quite often. Therefore, we just create a new dictionary as
                    // the amount of entries is not greater than usual.
                    s_DetectionLocalizationDict = new Dictionary<string, string>
                    {
                        { "all channels", "All_Channels" },
                        { "check standard", "Validation" },
                        { "calibration standard", "Standard" },
                        { "valley to valley", "ValleyToValley" },
                        { "drop perpendicular", "DropPerpendicular" },
                        { "lock at current level", "LockAtCurrentLevel" },
                        { "lock at global minimum", "LockAtGlobalMinimum" },
                        { "lock at global level", "LockAtGlobalMinimum" }, // Correct invariant name should be used but here is a bug present in the past.
                        { "tangential at lower peak end", "TangentialAtLowerPeakEnd" },
                        { "tangential at both peak ends", "TangentialAtBothPeakEnds" },
                        { "on don't label", "OnDontLabel" },
                        { "at global minimum", "AtGlobalMinimum" },
                        { "at current level", "AtCurrentLevel" },
                        { "front only", "FrontOnly" },
                        { "tail only", "TailOnly" },
                    };
                }
                
                // Keys are lowercase and the dictionary uses the default case-sensitive comparer,
                // so callers must lowercase the display text before looking it up.
                return s_DetectionLocalizationDict;
            }
        }

        /// <summary>
        /// Synchronization object which is used for singleton operations of the entire type.
        /// </summary>
        private static readonly object s_SyncRoot = new Object();
    }
}
