using System;

namespace Mivotor.Chromeleon.Data.Configuration
{
    /// <summary>
    /// Encapsulates parameters for creation of ChromeleonClassic 7 data vaults.
    /// </summary>
    public class CreateChromeleon7DataVaultParameters
    {
        /// <summary>
        /// Gets or sets the ChromeleonClassic 7 data vault settings.
        /// </summary>
        public Chromeleon7DataVaultSettings Settings { get; set; }

        /// <summary>
        /// Gets or sets the name of the data vault to create.
        /// </summary>
        public string DataVaultName { get; set; }

        /// <summary>
        /// Checks whether the properties are correctly set.
        /// </summary>
        /// <returns>
        /// <c>null</c> if the properties are correctly set, otherwise a
        /// corresponding expcetion.
        /// </returns>
        public virtual Exception CheckProperties()
        {
            // Checks run in a fixed order and only the first failure is returned, so a caller sees
            // one problem at a time.
            if (string.IsNullOrWhiteSpace(DataVaultName))
            {
                return new ArgumentException("Must not be null or whitespace", "DataVaultName");
            }
            if (Settings == null)
            {
                return new ArgumentNullException("Settings");
            }
            // Versioning and privileged actions depend on the item audit trail; either one set
            // without it is rejected rather than corrected.
            if (!Settings.ItemAuditTrailEnabled)
            {
                if (Settings.VersioningEnabled)
                {
                    return new ArgumentException("Must be false if ItemAuditTrail is disabled", "VersioningEnabled");
                }
                if (Settings.PrivilegedActionsEnabled)
                {
                    return new ArgumentException("Must be false if ItemAuditTrail is disabled", "PrivilegedActionsEnabled");
                }
            }
            // Null means valid; subclasses run this first and add their own checks only when it
            // returns null.
            return null;
        }
    }





}
