/*
 * Defines the exception raised when chromatogram cache data cannot be read or written. It offers
 * static factories for each kind of failure and a constructor that wraps another exception.
 */
namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache
{
    using System;
    using System.Globalization;

    using JetBrains.Annotations;

    public class ChromatogramSerializationException : Exception
    {
        /// <summary>
        /// Private, so message-only instances come from the factories below.
        /// </summary>
        private ChromatogramSerializationException(string message)
            : base(message)
        {
        }

        public ChromatogramSerializationException(Exception ex)
            : base(Resources.ErrorChromatogramSerializationFailed, ex)
        {
        }

        /// <summary>
        /// Set only by NotSupportedVersion and NotSupportedPeakDetectionAlgorithm, which lets
        /// callers tell unsupported data apart from corrupt data.
        /// </summary>
        public bool IsNotSupportedVersionError { get; private set; }

        [PureAttribute]
        internal static ChromatogramSerializationException NotSupportedVersion(string name, Version maxSupportedVersion, Version requestedVersion)
        {
            // The format arguments are passed in the order name, requested version, then maximum
            // supported version.
            var msg = string.Format(CultureInfo.CurrentCulture, Resources.ErrorFutureVersionOfChromatogramCacheData_3, name, requestedVersion, maxSupportedVersion);
            return new ChromatogramSerializationException(msg) { IsNotSupportedVersionError = true };
        }

        [PureAttribute]
        internal static ChromatogramSerializationException NotSupportedPeakDetectionAlgorithm()
        {
            return new ChromatogramSerializationException(Resources.ErrorNotSupportedPeakDetectionAlgorithm) { IsNotSupportedVersionError = true };
        }

        [PureAttribute]
        internal static ChromatogramSerializationException DuplicateDataBlock(uint tagId)
        {
            // The tagId is formatted into the resource message using the current culture.
            var msg = string.Format(CultureInfo.CurrentCulture, Resources.ErrorDuplicateChromatogramCacheDataBlock_1, tagId);
            return new ChromatogramSerializationException(msg);
        }

        [PureAttribute]
        internal static ChromatogramSerializationException InvalidData()
        {
            return new ChromatogramSerializationException(Resources.ErrorInvalidChromatogramCacheData);
        }
    }
}
