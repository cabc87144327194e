using System;
using System.Linq;
using System.Reflection;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The versions of the peak detection algorithms a processing method can be set to: no version
    /// (unknown), the first version of every algorithm, and the later versions of the algorithms they
    /// are marked for. The latest version of an algorithm is the highest one marked for it.
    /// </summary>
    public static class KnownAlgorithmVersions
    {
        /// <summary>No version known (methods of software that did not record one).</summary>
        public static readonly Version Unknown = new Version(0, 0);

        /// <summary>The first version of every algorithm.</summary>
        public static readonly Version Initial = new Version(1, 0);

        /// <summary>The classic detection of version 7.2.</summary>
        [KnownAlgorithmVersion(DetectionAlgorithmMode.Classic)]
        public static readonly Version Classic72 = new Version(2, 0);

        /// <summary>The smart detection of version 7.2.</summary>
        [KnownAlgorithmVersion(DetectionAlgorithmMode.Smart)]
        public static readonly Version Smart72 = new Version(2, 0);

        /// <summary>The smart detection of version 7.2 SR3 (numeric range parameters, extended retention time field).</summary>
        [KnownAlgorithmVersion(DetectionAlgorithmMode.Smart)]
        public static readonly Version Smart72SR3 = new Version(2, 1);

        /// <summary>The classic detection of version 7.2 SR3 (peak shoulder fixes, 011).</summary>
        [KnownAlgorithmVersion(DetectionAlgorithmMode.Classic)]
        public static readonly Version Classic72SR3 = new Version(2, 1);

        /// <summary>The classic detection of version 7.2 SR5 (valleys with peak groups, 011).</summary>
        [KnownAlgorithmVersion(DetectionAlgorithmMode.Classic)]
        public static readonly Version Classic72SR5 = new Version(2, 2);

        /// <summary>The smart detection of version 7.2 SR5 (peak centers for skimming and building peak groups, 011).</summary>
        [KnownAlgorithmVersion(DetectionAlgorithmMode.Smart)]
        public static readonly Version Smart72SR5 = new Version(2, 2);

        /// <summary>The highest version marked for the algorithm (internal versions left out); the initial version for the others.</summary>
        public static Version GetLatest(DetectionAlgorithmMode mode)
        {
            return typeof(KnownAlgorithmVersions).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => field.FieldType == typeof(Version))
                .Where(field => field.GetCustomAttributes(typeof(KnownAlgorithmVersionAttribute), false)
                    .Cast<KnownAlgorithmVersionAttribute>().Any(attribute => attribute.Mode == mode && !attribute.InternalUse))
                .Select(field => (Version)field.GetValue(null))
                .DefaultIfEmpty(Initial)
                .Max();
        }
    }
}
