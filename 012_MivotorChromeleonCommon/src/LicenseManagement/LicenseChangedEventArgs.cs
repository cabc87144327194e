#region Using directives

using System;

#endregion

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    /// <summary>
    /// Encapsulates license information for the license changed event
    /// </summary>
    public class LicenseChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Internal, so only this assembly raises the event; both values are stored as given,
        /// without null checks or copies.
        /// </summary>
        internal LicenseChangedEventArgs(LicenseUserIdentification userIdent, ILicenseInfo info)
        {
            UserIdentification = userIdent;
            LicenseInfo = info;
        }

        /// <summary>
        /// Gets the license info.
        /// </summary>
        public ILicenseInfo LicenseInfo { get; private set; }

        /// <summary>
        /// Gets the license user identification.
        /// </summary>
        public LicenseUserIdentification UserIdentification { get; private set; }
    }
}
