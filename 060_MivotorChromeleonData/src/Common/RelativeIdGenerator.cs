/*
 * Produces int ids that avoid a given set of reserved values. The public overloads only choose a
 * value range, by item type; the private worker then mixes the GUID's string hash with a shared
 * static counter and retries until it lands on a value that is not reserved.
 */
namespace Mivotor.Chromeleon.Data.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Used to generate randomized relative Ids in an environment with a variable number of collisions.
    /// </summary>
    public static class RelativeIdGenerator
    {
        /// <summary>
        /// Process-wide counter that is incremented atomically on every attempt by every call. It
        /// is what varies the result between calls and between retries.
        /// </summary>
        private static int s_RelativeIdCounter;

        public static int CreateRelativeId(Guid id)
        {
            return CreateRelativeId(id, new int[0]);
        }

        public static int CreateRelativeId(Guid id, ICollection<int> reservedIds)
        {
            return CreateRelativeId(id, reservedIds, ItemTypeId.None);
        }

        /// <summary>
        /// Injections switch to the wider range once 300 or more ids are reserved. For example, 10
        /// reserved ids give a value from 100 to 999, while 300 give a value from 10000 to 99999.
        /// Unlisted types, including None, also use 10000 to 99999.
        /// </summary>
        public static int CreateRelativeId(Guid id, ICollection<int> reservedIds, ItemTypeId typeId)
        {
            int min, max;
            switch (typeId)
            {
                case ItemTypeId.Injection:
                    if (reservedIds.Count < 300)
                    {
                        min = 100;
                        max = 1000;
                    }
                    else
                    {
                        min = 10000;
                        max = 100000;
                    }

                    break;
                case ItemTypeId.Component:
                    min = 100000000;
                    max = 1000000000;
                    break;
                case ItemTypeId.DetectionSetting:
                    min = 100000;
                    max = 200000;
                    break;
                case ItemTypeId.UnidentifiedPeakGroup:
                    min = 200000;
                    max = 300000;
                    break;
                case ItemTypeId.AssociatedFile:
                    min = 300000;
                    max = 400000;
                    break;
                default:
                    min = 10000;
                    max = 100000;
                    break;
            }

            return CreateRelativeId(id, reservedIds, min, max);
        }

        /// <summary>
        /// Applies the same injection rule but takes a count instead of a set, and passes no
        /// reserved ids, so the result is never checked for collisions.
        /// </summary>
        public static int CreateRelativeInjectionId(Guid id, int numberOfExistingIds)
        {
            int min, max;
            if (numberOfExistingIds < 300)
            {
                min = 100;
                max = 1000;
            }
            else
            {
                min = 10000;
                max = 100000;
            }

            return CreateRelativeId(id, new int[0], min, max);
        }

        private static int CreateRelativeId(Guid id, IEnumerable<int> reservedIds, int min, int max)
        {
            var reservedIdsSet = reservedIds as HashSet<int> ?? new HashSet<int>(reservedIds);

            var idString = id.ToString();
            while (true)
            {
                Interlocked.Increment(ref s_RelativeIdCounter);

                var hashInput = idString.GetHashCode() ^ s_RelativeIdCounter;
                // The lower bound is inclusive and the upper bound exclusive. With min 100 and max
                // 1000 the modulus is 900, which gives 100 to 999.
                var id2 = Math.Abs(hashInput) % (max - min) + min;

                if (!reservedIdsSet.Contains(id2))
                {
                    return id2;
                }

                // Appending a character changes the string hash, so the next attempt starts from a
                // different input as well as a new counter value.
                idString += "#";
            }
        }
    }
}
