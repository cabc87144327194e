/*
 * Orders channel names so that "TIC" comes first, "MS_Quantitation" second, and every other name
 * follows in NaturalCompare order. Both special names are matched ignoring case, so "tic" also
 * sorts first. A shared instance is exposed for reuse.
 */
using System;
using System.Collections.Generic;

using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
    /// <summary>
    /// This class is an IComparer implementation that will place items in the correct channel order
    /// </summary>
    public class ChannelNameComparer : IComparer<string>
    {
        /// <summary>
        /// Holds no state, so one shared instance can serve every sort.
        /// </summary>
        public static readonly ChannelNameComparer Instance = new ChannelNameComparer();

        public Int32 Compare(String x, String y)
        {
            Boolean xTIC = String.Equals(x, "TIC", StringComparison.OrdinalIgnoreCase);
            Boolean yTIC = String.Equals(y, "TIC", StringComparison.OrdinalIgnoreCase);
            if (xTIC && !yTIC)
            {
                return -1;
            }

            if (!xTIC && yTIC)
            {
                return 1;
            }

            Boolean xMSQuan = String.Equals(x, "MS_Quantitation", StringComparison.OrdinalIgnoreCase);
            Boolean yMSQuan = String.Equals(y, "MS_Quantitation", StringComparison.OrdinalIgnoreCase);
            if (xMSQuan && !yMSQuan)
            {
                return -1;
            }

            if (!xMSQuan && yMSQuan)
            {
                return 1;
            }

            // Reached when both names are TIC or neither is, and likewise for MS_Quantitation, so
            // two TIC names are ordered here by NaturalCompare.
            return x.NaturalCompare(y);
        }
    }
}
