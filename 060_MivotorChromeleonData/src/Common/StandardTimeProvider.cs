using System;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Provides the time from the system default time sources.
    /// </summary>
    public class StandardTimeProvider : ITimeProvider
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:StandardTimeProvider"/> class.
        /// </summary>
        public StandardTimeProvider() { }

        #endregion Constructor

        #region Properties

        /// <summary>
        ///  Gets a <see cref="T:System.DateTimeOffset"/> object that is set to the current date and time on this computer,
        /// expressed as the local time.
        /// </summary>
        /// <value>
        /// An object whose value is the current local date and time.
        /// </value>
        public DateTimeOffset Now
        {
            // Local time with its offset. Code that takes ITimeProvider can be given another
            // source instead of the system clock.
            get { return DateTimeOffset.Now; }
        }

        #endregion Properties
    }
}
