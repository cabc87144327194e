using System;


namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Configures a custom attribute for attaching to DetectioSetting EditDropdownValues.  The algorithm
    /// versions list only contains a few versions that have the specified mode as a known value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class KnownAlgorithmVersionAttribute : Attribute
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public KnownAlgorithmVersionAttribute(DetectionAlgorithmMode mode)
        {
            // Without the internalUse flag, a version is taken as not internal.
            this.Mode = mode;
                this.InternalUse = false;
        }

        /// <summary>
        /// Default constructor including specifying whether the algorithm is for internal use only.
        /// </summary>
        public KnownAlgorithmVersionAttribute(DetectionAlgorithmMode mode, bool internalUse)
        {
            this.Mode = mode;
            this.InternalUse = internalUse;
        }

        /// <summary>
        /// Algorithm mode the version are for, such as cobra, smart, alpha.
        /// </summary>
        public DetectionAlgorithmMode Mode { get; private set; }

        /// <summary>
        /// True if the algorthm is for internal use only.  Special calls to types that are marked AllowInternalUseOnly are needed to access such data.
        /// </summary>
        public bool InternalUse { get; private set; }
    }
}
